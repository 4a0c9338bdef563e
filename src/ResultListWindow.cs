/*
 * Shows the player's report card. Awake caches the text fields and wires the back and share
 * buttons. Each OnEnable requests the report from the server with ResultListServer as callback. On
 * a success reply that callback fills the record and rank texts and builds a QR code sprite.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ResultListWindow : BaseUIWindow
{
    
    private Text names, NameText, joinTime, firstSong,dayNum, 
        songNum, timeNum, practiceNum, confirmNum,pkNum,
        fullSongNum, invateNum, integralNum,
        world, world_num, confirm, confirm_num,pk, pk_num;
    private GameObject btn_back,qrCode,btn_share;
    public ResultListWindow()
    {

    }


    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        names = transform.Find("Title/Name").GetComponent<Text>();
        NameText = transform.Find("Title/Name/Name").GetComponent<Text>();
        joinTime = transform.Find("Title/JoinTime").GetComponent<Text>();
        firstSong = transform.Find("Title/FirstSong").GetComponent<Text>();
        dayNum = transform.Find("Title/DayNum").GetComponent<Text>();

        confirmNum = transform.Find("Record/ConfirmNum").GetComponent<Text>();
        practiceNum = transform.Find("Record/PracticeNum").GetComponent<Text>();
        timeNum = transform.Find("Record/TimeNum").GetComponent<Text>();
        songNum = transform.Find("Record/SongNum").GetComponent<Text>();
        pkNum = transform.Find("Record/PkNum").GetComponent<Text>();
        fullSongNum = transform.Find("Record/FullSongNum").GetComponent<Text>();
        invateNum = transform.Find("Record/InvateNum").GetComponent<Text>();
        integralNum = transform.Find("Record/IntegralNum").GetComponent<Text>();

        world = transform.Find("Rank/World").GetComponent<Text>();
        world_num = transform.Find("Rank/World/Num").GetComponent<Text>();
        confirm = transform.Find("Rank/Confirm").GetComponent<Text>();
        confirm_num = transform.Find("Rank/Confirm/Num").GetComponent<Text>();
        pk= transform.Find("Rank/Pk").GetComponent<Text>();
        pk_num = transform.Find("Rank/Pk/Num").GetComponent<Text>();
        btn_back = transform.Find("Btn_Back").gameObject;
        qrCode= transform.Find("QRcode").gameObject;
        btn_share= transform.Find("share").gameObject;
        EventTriggerListener.Get(btn_back).SetScaleChange(false).onUp = (GameObject go) => {
            OpenUIWindow(WindowName.MyResultWindow.ToString());
        };
        // On the 1080 screen ratio the back button is shifted by the WindowManager's pos1080
        // offset.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
        // Sharing is unavailable on the Windows player and editor, so the share button stays
        // hidden there.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            btn_share.Hide();
        // Both buttons are hidden before the capture so that they are absent from the screenshot,
        // then restored before the share window opens.
        EventTriggerListener.Get(btn_share).SetScaleChange(false).onUp = (GameObject go) => {
            // 分享截图
            btn_back.Hide();
            btn_share.Hide();
            MacroMethod.CaptureScreenshot(1920, 1080, 0, 0);
            btn_share.Show();
            btn_back.Show();
            OpenUIWindow(WindowName.ShareWindow.ToString());
        };

    }
    /// <summary>
    /// A fresh request is sent each time the window is shown, so the card reflects the latest
    /// server data.
    /// </summary>
    private void OnEnable()
    {
        MidaFenGameNet.GetInstance().GetReportCardInfo(ResultListServer);
    }
    /// <summary>
    /// Fields are filled only when code is "200" and message is "success"; any other reply leaves
    /// the previous texts unchanged.
    /// </summary>
    public void ResultListServer(JsonData data)
    {
        string codeNum = data["code"].ToString();
        string message = data["message"].ToString();
        if (codeNum == "200" && message == "success")
        {
            JsonData reformList = data["reportCardInfo"];
            // The reportCardInfo node is serialized back to JSON and mapped onto ReportCardInfo by
            // LitJson.
            ReportCardInfo info = JsonMapper.ToObject<ReportCardInfo>(reformList.ToJson());
            // The user's name plus a fixed suffix goes to both name texts through CheckNameCount.
            string userName = Singleton<GameManager>.Instance.userInfo.name + "的成绩单";
            MacroMethod.CheckNameCount(NameText, userName);
            MacroMethod.CheckNameCount(names, userName);
            joinTime.text = info.joinTime;
            firstSong.text = info.firstSong;
            dayNum.text = info.dayNum;
            confirmNum.text = info.advanceCount.ToString();
            practiceNum.text = info.practiceCount.ToString();
            timeNum.text = info.studyTime.ToString();
            songNum.text = info.studySongCount.ToString();
            pkNum.text = info.pkCount.ToString();
            fullSongNum.text = info.fullMarkSong.ToString();
            invateNum.text = info.invateCount.ToString();
            integralNum.text = info.integral.ToString();
            // Ranks are numbers converted to text, while the percentages already arrive as
            // strings.
            world.text = info.countryRank.ToString();
            world_num.text = info.countryPercent;
            confirm.text = info.advanceRank.ToString();
            confirm_num.text = info.advancePercent;
            pk.text = info.pkRank.ToString();
            pk_num.text = info.pkPercent;
            // The QR sprite is generated from the share URL in the reply.
            qrCode.GetComponent<Image>().sprite = MacroMethod.CreatQrSprite(info.shareUrl);
        }
    }

}
