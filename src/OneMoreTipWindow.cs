/*
 * A popup that picks a background image and a button set from GameManager.tipStyle each time it
 * opens. Every listed style except exit shows the Know button, which disconnects the socket and
 * returns to JoinClassRoomWindow. The exit style shows the Btn group instead: its sure button
 * sends a quit-classroom request before returning there, and its cancle button only closes the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneMoreTipWindow : BaseUIWindow
{
    Image bg;
    GameObject know, btn;
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;  //普通提示弹窗
        CurrentUIType.uiWindowType = UIWindowType.PopUp;    //弹窗类型
        bg = transform.Find("bg").GetComponent<Image>();
        know = transform.Find("Know").gameObject;
        btn = transform.Find("Btn").gameObject;
    }

    void Start()
    {
        EventTriggerListener.Get(know).onUp = delegate (GameObject go)
        {
            CloseUIWindow();
            // Know drops the socket directly, whereas sure leaves the classroom through a server
            // request.
            SocketUnity.GetInstance(null).Disconnect();
            UIManager.GetInstance().CloseAllWindow();
            OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
        };
        RegisterEventClick("sure", delegate (GameObject go)
        {
            UIManager.GetInstance().CloseAllWindow();
            OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
            // The reply to this request is handled by GameInterface's QuitClassRoom, not by this
            // window.
            MidaFenGameNet.GetInstance(null).EnterOrQuitClassRoom(Singleton<GameManager>.Instance.classRoomInfo.classNumber, 2,
    new MidaFenGameNet.ProcessingDataOne(GameInterface.GetInstance(null).QuitClassRoom));
        }, true);
        RegisterEventClick("cancle", delegate (GameObject go) { CloseUIWindow(); }, true);
    }

    private void OnEnable()
    {
        // This is cleared every time any tip is shown, whatever its style.
        SocketUnity.GetInstance(null).isClassSong = false;
        ShowTip();
    }

    public void ShowTip()
    {
        // A style not listed here leaves the buttons and the image as they were last shown.
        switch (Singleton<GameManager>.Instance.tipStyle)
        {
            case TipStyle.kick:
                this.know.Show();
                this.btn.Hide();
                ShowTipContent("kict");
                break;
            // scatterd and abNormal share the same "end" image.
            case TipStyle.scatterd:
            case TipStyle.abNormal:
                this.know.Show();
                this.btn.Hide();
                ShowTipContent("end");
                break;
            case TipStyle.exit:
                this.know.Hide();
                this.btn.Show();
                ShowTipContent("exit");
                break;
            case TipStyle.noCoin:
                this.know.Show();
                this.btn.Hide();
                ShowTipContent("noCoin");
                break;
            case TipStyle.socketExp:
                this.know.Show();
                this.btn.Hide();
                ShowTipContent("socketExp");
                break;
            case TipStyle.connectTimeOut:
                this.know.Show();
                this.btn.Hide();
                ShowTipContent("timeOut");
                break;
        }
    }

    private void ShowTipContent(string name)
    {
        bg.sprite = Resources.Load<Sprite>("Image/OneMore/" + name);
        // SetNativeSize resizes bg to the loaded sprite, so tip images of different sizes are
        // shown at their own size.
        bg.SetNativeSize();
    }

}
