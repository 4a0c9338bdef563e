/*
 * Shows a pop-up with a QR code built from the user's share URL. Depending on platform, it offers
 * either two share buttons or one save button. On Windows editor and player, the save button
 * captures a 1080x2000 screenshot and opens the share folder under persistentDataPath through
 * cmd.exe on a worker thread. Elsewhere, the share buttons capture a 540x1000 screenshot with the
 * button group hidden around the call, then pass WXSceneSession or WXSceneTimeline to the Android
 * or iOS interface.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System.Threading;
using System.Diagnostics;

/// <summary>
/// 分享窗口
/// </summary>
public class InvitationShareWindow : BaseUIWindow
{

    private GameObject btn_close;
    private GameObject btn_friend;
    private GameObject btn_online;

    private GameObject btn_openFile;

    private GameObject Btn;

    private Image qrCode;
    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        btn_close = transform.Find("shadow").gameObject;
        btn_friend = transform.Find("Btn/btn_friend").gameObject;
        btn_online = transform.Find("Btn/btn_online").gameObject;
        Btn = transform.Find("Btn").gameObject;
        qrCode = transform.Find("qrCode/qrCode").GetComponent<Image>();
        btn_openFile = transform.Find("Button").gameObject;
        // This handler can only be reached on Windows, because OnEnable shows btn_openFile only
        // there. The button is hidden just around the capture call.
        EventTriggerListener.Get(btn_openFile).SetScaleChange(false).onClick = (go) =>
        {
            btn_openFile.Hide();
            GameManager.Instance.CaptureScreenshot(1080, 2000);
            btn_openFile.Show();
            if (Application.platform!=RuntimePlatform.Android)
            {
                OpenDirectory(Application.persistentDataPath + "/share");
            }
        };
        EventTriggerListener.Get(btn_close).SetScaleChange(false).onClick = (go) =>
        {
            CloseUIWindow();
        };
        // Uses onUp, so the share starts when the press is released. On Android, ShareImage is
        // deferred 0.1 s through DelayDoRealTime, while iOS shares at once. Other platforms only
        // capture.
        EventTriggerListener.Get(btn_friend).SetScaleChange(false).onUp = (go) =>
        {
            Btn.Hide();
            GameManager.Instance.CaptureScreenshot(540, 1000);
            Btn.Show();
            if (Application.platform == RuntimePlatform.Android)
            {

              CommonInterface.GetInstance().DelayDoRealTime(() => {
                    AndroidInterface.GetInstance().ShareImage(WXScene.WXSceneSession, 90, 160);
                }, 0.1f);
                
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IOSInterface.GetInstance().ShareImage(WXScene.WXSceneSession);
            }
        };
        // Same flow as btn_friend, but it targets WXSceneTimeline.
        EventTriggerListener.Get(btn_online).SetScaleChange(false).onUp = (go) =>
        {
            Btn.Hide();
            GameManager.Instance.CaptureScreenshot(540, 1000);
            Btn.Show();
            if (Application.platform == RuntimePlatform.Android)
            {
              CommonInterface.GetInstance().DelayDoRealTime(() => {
                    AndroidInterface.GetInstance().ShareImage(WXScene.WXSceneTimeline, 90, 160);
                }, 0.1f);
                
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IOSInterface.GetInstance().ShareImage(WXScene.WXSceneTimeline);
            }
        };
    }
    void OnEnable()
    {
        // The QR sprite is rebuilt from the current share URL on every enable. The button layout
        // is reset each time before the Windows check swaps it.
        qrCode.sprite = GameManager.Instance.CreatQrSprite(GameManager.Instance.userInfo.shareUrl);
        Btn.Show();
        btn_openFile.Hide();
        if (Application.platform == RuntimePlatform.WindowsEditor ||Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Btn.Hide();
            btn_openFile.Show();
        }
    }

    public void OpenDirectory(string path)
    {
        // Runs the process on its own thread, so WaitForExit in CmdOpenDirectory does not block
        // the thread that handled the click.
        Thread thread = new Thread(new ParameterizedThreadStart(CmdOpenDirectory));
        thread.Start(path); //开始线程
    }
    private void CmdOpenDirectory(object obj)
    {
        Process process = new Process();
        process.StartInfo.FileName = "cmd.exe";
        // Double quotes are removed from the path so it stays one quoted argument. The empty ""
        // fills start's window-title slot, so C:/data/share becomes /c start "" "C:/data/share".
        process.StartInfo.Arguments = "/c start \"\" \"" + obj.ToString().Replace("\"", string.Empty) + "\"";
        UnityEngine.Debug.Log(process.StartInfo.Arguments);
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardInput = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        process.StartInfo.CreateNoWindow = true;
        process.Start();
        process.WaitForExit();
        process.Close();

    }
}
