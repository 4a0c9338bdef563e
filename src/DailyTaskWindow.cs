/*
 * Drives a three-tab notice window: a daily sign-in calendar, a version-update page and a
 * content-notice page. Each toggle's listener shows its own page, hides the others and, when that
 * page's list is still empty, asks MidaFenGameNet for data. The reply callbacks fill the lists and
 * the Text fields. Other windows open a tab through the "InitData" event, and ResetWindow clears
 * the sign-in state. signDay stays -1 until the award info arrives, and the sign button does
 * nothing before then.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
public class DailyTaskWindow : BaseUIWindow
{
    private GameObject page_sign;
    private GameObject page_update;
    private GameObject page_content;
    private GameObject btn_back;
    private GameObject signIn;
    private GameObject toastTip;
    private GameObject btn_sign;
    private Toggle toggle_sign;
    private Toggle toggle_update;
    private Toggle toggle_content;
    /// <summary>
    /// Cached server lists; a tab only refetches while its list is empty, so the first visit loads
    /// and later visits reuse it.
    /// </summary>
    private List<VersionNewContent> awardList;
    private List<VersionNewContent> versionList;
    private List<VersionNewContent> contentList;
    private Text text_version;
    private Text text_versionUpdate;
    private Text text_time;
    private Text text_contentUpdate;
    private Transform signGrid;
    /// <summary>
    /// Count of days already signed as sent by the server; -1 means the award info has not loaded
    /// yet.
    /// </summary>
    private int signDay;

    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Fixed;
        // Lets other code call InitData through MsgDispatcher, passing the page index as the first
        // parameter.
        MsgDispatcher.RegisterEvent(this, WindowName.DailyTaskWindow, "InitData", InitData);
        awardList = new List<VersionNewContent>();
        versionList = new List<VersionNewContent>();
        contentList = new List<VersionNewContent>();
        signDay = -1;
        btn_back = transform.Find("Btn_Back").gameObject;

        page_sign = transform.Find("pageSign").gameObject;
        btn_sign = transform.Find("pageSign/sign").gameObject;
        signIn = transform.Find("pageSign/signIn").gameObject;
        toggle_sign = transform.Find("toggle/sign").GetComponent<Toggle>();

        page_update = transform.Find("pageUpdate").gameObject;
        toggle_update = transform.Find("toggle/update").GetComponent<Toggle>();
        text_version = transform.Find("pageUpdate/version").GetComponent<Text>();
        text_versionUpdate = transform.Find("pageUpdate/window/content").GetComponent<Text>();

        page_content = transform.Find("pageContent").gameObject;
        toggle_content = transform.Find("toggle/content").GetComponent<Toggle>();
        text_time = transform.Find("pageContent/time").GetComponent<Text>();
        text_contentUpdate = transform.Find("pageContent/window/content").GetComponent<Text>();

        toastTip = transform.Find("Toast").gameObject;
        signGrid = transform.Find("pageSign/window/grid");

        // The guard keeps a sign-in request from going out before SignAwardInfoServer has set
        // signDay and built the grid that SignInfoServer updates.
        EventTriggerListener.Get(btn_sign).onClick = delegate { if (signDay >= 0) MidaFenGameNet.GetInstance(null).UserSignInfo(SignInfoServer); };
        EventTriggerListener.Get(btn_back).onClick = delegate { CloseUIWindow(); };
        toggle_sign.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn)
            {
                // signState 1 is set by SignInfoServer after a successful sign-in, so the signed
                // marker stays visible when the tab is reopened.
                if (Singleton<GameManager>.Instance.userInfo.signState == 1)
                    signIn.Show();
                else
                    signIn.Hide();
                page_sign.Show();
                page_update.Hide();
                page_content.Hide();
                if (awardList.Count == 0)
                {
                    // Old grid items are destroyed before the refetch, so CreatSign never appends
                    // a second row of seven.
                    GameObjectExtension.DestroyChild(signGrid.gameObject);
                    MidaFenGameNet.GetInstance(null).GetSignAwardInfo(SignAwardInfoServer);
                }
            }
        });
        toggle_update.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn)
            {
                page_sign.Hide();
                page_update.Show();
                page_content.Hide();
                // Resets the scrollbar to value 1 every time the tab is shown, even when the
                // cached text is reused.
                transform.Find("pageUpdate/Scrollbar").GetComponent<Scrollbar>().value = 1;
                if (versionList.Count == 0)
                {
                    // The texts are blanked while the request is in flight so no stale content
                    // shows.
                    text_versionUpdate.text = string.Empty;
                    text_version.text = string.Empty;
                    MidaFenGameNet.GetInstance(null).GetAPKVersionInfo(GetApkVersion, ExpApkVersion);
                }
            }
        });
        toggle_content.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn)
            {
                page_sign.Hide();
                page_update.Hide();
                page_content.Show();
                transform.Find("pageContent/Scrollbar").GetComponent<Scrollbar>().value = 1;
                if (contentList.Count == 0)
                {
                    text_time.text = string.Empty;
                    text_contentUpdate.text = string.Empty;
                    MidaFenGameNet.GetInstance(null).GetContentInfo(GetContent);
                }
            }
        });
    }

    void InitData(object[] param)
    {
        page_sign.Hide();
        page_update.Hide();
        // 1 selects the sign-in tab, 2 the update tab and 3 the content tab; other values only
        // hide the two pages.
        int pageIndex = (int)param[0];
        if (pageIndex == 1)
        {
            // Clearing awardList makes the sign tab listener destroy the grid and request fresh
            // award info.
            awardList.Clear();
            // Setting false and then true makes onValueChanged fire with isOn true even if the
            // toggle was already on, so the tab's listener always runs.
            toggle_sign.isOn = false;
            toggle_sign.isOn = true;
        }
        else if (pageIndex == 2)
        {
            toggle_update.isOn = false;
            toggle_update.isOn = true;
        }
        else if (pageIndex == 3)
        {
            toggle_content.isOn = false;
            toggle_content.isOn = true;
        }
    }

    private void SignAwardInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Replies are applied only when both code "200" and message "success" match; any other
        // reply leaves the page unchanged.
        if (code == "200" && message == "success")
        {
            signDay = int.Parse(data["userSign"].ToString());
            //serviceInfo
            JsonData serviceInfo = data["serviceInfo"];
            awardList = JsonMapper.ToObject<List<VersionNewContent>>(serviceInfo.ToJson());
            CreatSign();
        }
    }

    void CreatSign()
    {
        // Rounds signDay down to a multiple of 7 so the grid shows the current week. For example,
        // signDay 9 gives sub 7 and days 8 to 14, while signDay 3 gives sub 0 and days 1 to 7.
        int sub = (signDay / 7) * 7;
        int day;
        for (int i = 0; i < 7; i++)
        {
            day = sub + (i + 1);
            // Each item is named after its day number so SignInfoServer can find it with
            // signGrid.Find.
            GameObject go = Resources.Load("PrefabData/signItem") as GameObject;
            GameObject go1 = Instantiate(go, signGrid);
            go1.name = day.ToString();
            go1.transform.Find("day").GetComponent<Text>().text = day.ToString();
            // Day 7 and every later day use awardList[6]. In the first week, days 1 to 6 use
            // entries 0 to 5. From the second week on, all seven items show entry 6.
            if (day >= 7)
                go1.transform.Find("info").GetComponent<Text>().text = awardList[6].content;
            else
                go1.transform.Find("info").GetComponent<Text>().text = awardList[i].content;

            // Days up to signDay are marked as signed. With signDay 3, days 1 to 3 show "on" and
            // days 4 to 7 stay hidden.
            if (day <= signDay)
                go1.transform.Find("on").gameObject.Show();
            else
                go1.transform.Find("on").gameObject.Hide();
        }
    }


    private void SignInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            string ldCoin = data["ldCoin"].ToString();
            string integral = data["integral"].ToString();
            string totalIntegral = data["totalIntegral"].ToString();
            // The server's balances replace the local user info before CalculateLevel runs.
            Singleton<GameManager>.Instance.userInfo.ldCoin = int.Parse(ldCoin);
            Singleton<GameManager>.Instance.userInfo.integral = int.Parse(integral);
            Singleton<GameManager>.Instance.userInfo.totalIntegral = int.Parse(totalIntegral);
            Singleton<GameManager>.Instance.CalculateLevel();

            // The new signDay names the grid item that was just signed. For example, 2 becomes 3,
            // and the code then looks up child "3/on" and "3/info".
            signDay++;
            Singleton<GameManager>.Instance.userInfo.signState = 1;

            signIn.Show();
            signGrid.Find((signDay.ToString()) + "/on").gameObject.Show();
            // Tells MainWindow to refresh its user info display with the updated balances.
            MsgDispatcher.SendEvent(this, WindowName.MainWindow, "ReFreshUserInfo", null);
            string info = signGrid.Find((signDay.ToString()) + "/info").GetComponent<Text>().text;
            // The toast with the day's award text is skipped on the Windows player.
            if (Application.platform != RuntimePlatform.WindowsPlayer)
                ToastTip(info);
        }
    }

    private void GetApkVersion(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            //版本
            string apkVersion = data["apkVersion"].ToString();
            //1-可用,0-停用
            string state = data["state"].ToString();
            //版本内容
            JsonData noticeContent = data["noticeContent"];
            versionList = JsonMapper.ToObject<List<VersionNewContent>>(noticeContent.ToJson());

            text_version.text = "V" + apkVersion;
            UpdateVersionContent(versionList, text_versionUpdate);

            //保存版本号
            Singleton<GameManager>.Instance.voiceSetInfo.version = Application.version;
            string content = JsonMapper.ToJson(Singleton<GameManager>.Instance.voiceSetInfo);
            FileTool.EncryptCreateFile(Singleton<AliYunManager>.Instance.voiceSetPath, content);
        }
    }

    private void GetContent(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            string contentTime = data["contentTime"].ToString();
            JsonData noticeContent = data["noticeContent"];
            contentList = JsonMapper.ToObject<List<VersionNewContent>>(noticeContent.ToJson());

            text_time.text = contentTime;
            UpdateVersionContent(contentList, text_contentUpdate);
            //保存时间戳
            Singleton<GameManager>.Instance.voiceSetInfo.updateTime = contentTime;
            string content = JsonMapper.ToJson(Singleton<GameManager>.Instance.voiceSetInfo);
            FileTool.EncryptCreateFile(Singleton<AliYunManager>.Instance.voiceSetPath, content);

        }
    }

    /// <summary>
    /// Joins the content strings with newlines and no trailing newline. An empty list yields an
    /// empty string.
    /// </summary>
    void UpdateVersionContent(List<VersionNewContent> info, Text content)
    {
        string str = string.Empty;
        for (int i = 0; i < info.Count; i++)
        {
            if (i != info.Count - 1)
                str += info[i].content + "\n";
            else
                str += info[i].content;
            // Spaces become non-breaking spaces so Text does not break lines at them. The replace
            // runs on the accumulated string each pass, which gives the same result as one pass at
            // the end.
            str = str.Replace(" ", "\u00A0");
        }
        content.text = str;
    }

    private void ExpApkVersion(JsonData data)
    {

    }

    public void ToastTip(string info, System.Action action = null)
    {
        StartCoroutine(ShowTip(info, action));
    }

    /// <summary>
    /// Shows the toast for 1.5 seconds, clears it, then runs the optional callback.
    /// </summary>
    IEnumerator ShowTip(string info, System.Action action = null)
    {
        toastTip.Show();
        toastTip.transform.Find("Text").GetComponent<Text>().text = info;

        yield return new WaitForSeconds(1.5f);
        toastTip.Hide();
        toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        action?.Invoke();

    }

    /// <summary>
    /// Only the sign-in state is reset, so the next sign tab visit reloads the awards. The version
    /// and content lists stay cached.
    /// </summary>
    public override void ResetWindow()
    {
        awardList.Clear();
        signDay = -1;
    }
}
