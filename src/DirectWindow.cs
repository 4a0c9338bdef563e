/*
 * Menu window with three buttons that each open VideoWindow. Each click sends an "InitData" event
 * whose second value is 1, 2 or 3 depending on the button. The back button opens MainWindow.
 * Because the show mode is HideOther, opening this window hides the others. Each time it is
 * enabled, it records itself as GameManager's chosen window and resets its scrollbar.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
public class DirectWindow : BaseUIWindow
{
    private GameObject btn_back;
    private GameObject btn_software;
    private GameObject btn_roland;
    private GameObject btn_handdrum;

    private GameObject page_video;
    private GameObject page_pic;
    private Toggle toggle_video;
    private Toggle toggle_pic;
    private Scrollbar bar;
    private Color oneColor = new Color(235 / 255.0f, 169 / 255.0f, 254 / 255.0f, 1.0f);
    private Color twoColor = new Color(120 / 255.0f, 51 / 255.0f, 140 / 255.0f, 1.0f);


    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_software = transform.Find("pageVideo/software").gameObject;
        btn_roland = transform.Find("pageVideo/roland").gameObject;
        btn_handdrum = transform.Find("pageVideo/handDrum").gameObject;
        toggle_pic = transform.Find("togglePicture").GetComponent<Toggle>();
        toggle_video = transform.Find("toggleVideo").GetComponent<Toggle>();
        page_pic = transform.Find("pagePicture").gameObject;
        page_video = transform.Find("pageVideo").gameObject;
        bar = transform.Find("Scrollbar").GetComponent<Scrollbar>();

        // Goes back by opening MainWindow instead of calling CloseUIWindow.
        EventTriggerListener.Get(btn_back).onClick = delegate {OpenUIWindow(WindowName.MainWindow.ToString()); };
        EventTriggerListener.Get(btn_software).onClick = delegate
        {
            // The window is opened before the event is sent, so VideoWindow exists to receive
            // InitData.
            OpenUIWindow(WindowName.VideoWindow.ToString());
            // The argument array is (1,1) here, (1,2) for the second button and (1,3) for the
            // third.
            MsgDispatcher.SendEvent(this, WindowName.VideoWindow, "InitData", SystemTool.GetObjectAry(1,1));
        };
        EventTriggerListener.Get(btn_roland).onClick = delegate
        {
            OpenUIWindow(WindowName.VideoWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.VideoWindow, "InitData", SystemTool.GetObjectAry(1,2));
        };
        EventTriggerListener.Get(btn_handdrum).onClick = delegate
        {
            OpenUIWindow(WindowName.VideoWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.VideoWindow, "InitData", SystemTool.GetObjectAry(1,3));
        };
    }

    private void OnEnable()
    {
        // Runs each time the window is shown, so GameManager records this as the chosen window.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.DirectWindow;
        bar.value = 1;
    }

}
