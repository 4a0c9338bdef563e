/*
 * Shows a pop-up whose two buttons pass WXSceneSession or WXSceneTimeline to the Android or iOS
 * share interface and then close the window. The shadow closes it directly, and no screenshot is
 * taken here.
 */
using UnityEngine;

/// <summary>
/// 分享窗口
/// </summary>
public class ShareWindow : BaseUIWindow
{

    private GameObject btn_close;
    private GameObject btn_friend;
    private GameObject btn_online;

    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        btn_close = transform.Find("shadow").gameObject;
        btn_friend = transform.Find("btn_friend").gameObject;
        btn_online = transform.Find("btn_online").gameObject;
        EventTriggerListener.Get(btn_close).SetScaleChange(false).onClick = (go) =>
        {
            CloseUIWindow();
        };
        // Unlike the close button, these listeners do not call SetScaleChange(false). Android gets
        // 160 and 90, where InvitationShareWindow passes 90 and 160. On any other platform the
        // click only closes the window.
        EventTriggerListener.Get(btn_friend).onClick = (go) =>
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidInterface.GetInstance().ShareImage(WXScene.WXSceneSession, 160, 90);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IOSInterface.GetInstance().ShareImage(WXScene.WXSceneSession);
            }
            CloseUIWindow();
        };
        EventTriggerListener.Get(btn_online).onClick = (go) =>
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidInterface.GetInstance().ShareImage(WXScene.WXSceneTimeline, 160, 90);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IOSInterface.GetInstance().ShareImage(WXScene.WXSceneTimeline);
            }
            CloseUIWindow();
        };
    }
    void OnEnable()
    {

    }
}
