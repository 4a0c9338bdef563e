/*
 * Pop-up that shows one of two VIP notices when it receives an "OpenVipTip" message carrying a
 * VipTipsName. OnEnable hides every part, and OpenVipTip shows only the parts for the requested
 * notice. In the remaining-time notice, the "don't remind" button adds the user's token to the
 * local settings, writes them out encrypted as JSON and closes.
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;

using DG.Tweening;

public class VipTipsWindow : BaseUIWindow {
    GameObject object_buyTips;
    GameObject object_remianTips;
    Text text_vipDay;
    GameObject btn_iKnow;
    GameObject btn_notTip;
    VipTipsName vipTipsName;
    Vector3 posC;
    Vector3 posR;
    GameManager gameManager;
    void Awake() {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;

        MsgDispatcher.RegisterEvent(this, WindowName.VipTipsWindow, "OpenVipTip", OpenVipTip);

        gameManager = Singleton<GameManager>.Instance;

        object_buyTips = transform.Find("buy/buytip").gameObject;
        object_remianTips = transform.Find("buy/remaintip").gameObject;
        text_vipDay = object_remianTips.transform.Find("day").GetComponent<Text>();
        btn_iKnow = transform.Find("buy/iknow").gameObject;
        btn_notTip = transform.Find("buy/notTips").gameObject;

        posC = new Vector3(0, -300, 0);
        posR = new Vector3(200, -300, 0);

        InitBtnFunc();
    }

    void OnEnable() {
        object_buyTips.Hide();
        object_remianTips.Hide();
        btn_iKnow.Hide();
        btn_notTip.Hide();
    }

    /// <summary>
    /// The type is stored in the field because the notTip handler reads it later; any value other
    /// than these two cases shows nothing.
    /// </summary>
    public void OpenVipTip(object[] param)
    {
        VipTipsName vipTipsName = (VipTipsName)param[0];
        this.vipTipsName = vipTipsName;
        switch(vipTipsName)
        {
            case VipTipsName.buyVip:
                object_buyTips.Show();
                btn_iKnow.Show();
			    btn_iKnow.transform.localPosition = posC;
                break;
            case VipTipsName.remainTime:
                object_remianTips.Show();
                text_vipDay.text = "" + Singleton<GameManager>.Instance.userInfo.vipResidueTime;
                btn_iKnow.Show();
                btn_notTip.Show();
                btn_iKnow.transform.localPosition = posR;
                break;
        }
    }

    void InitBtnFunc() {
        EventTriggerListener.Get(btn_iKnow).onClick = delegate(GameObject go) {
            CloseUIWindow();
        };

        EventTriggerListener.Get(btn_notTip).onClick = delegate(GameObject go) {
            switch(vipTipsName)
            {
                // buyVip never shows this button, so this case only closes the window.
                case VipTipsName.buyVip:
                    CloseUIWindow();
                    break;
                case VipTipsName.remainTime:
                    // The token is added to vipUserTime, and the whole settings object is
                    // serialised and saved encrypted to the user-info path before the window
                    // closes.
                    gameManager.localSetInfo.vipUserTime.Add(gameManager.userInfo.token);
                    string jsonData = JsonMapper.ToJson(gameManager.localSetInfo);
                    FileTool.EncryptCreateFile(Singleton<AliYunManager>.Instance.userInfoPath, jsonData);
                    CloseUIWindow();
                    break;
            }
        };
    }
}
