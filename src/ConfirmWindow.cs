/*
 * Shows the player's level-mode summary and a paged ranking list that loads more rows as the user
 * drags to the end. OnEnable resets the scroll and page, makes sure the mission music is playing
 * and requests the player's info. GetCustomInfoServer fills the summary and then requests rank
 * page 1. GetCustomRankServer appends one row per entry to the grid and advances page, and the
 * drag-end handler asks for the next page while page is within sumPage. OnDisable destroys the
 * rows and clears the lists so each visit starts empty.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LevelModeWindow : BaseUIWindow
{
    private GameObject scrollbar;
    private GameObject grid;
    private GameObject window;
    private GameObject human;
    private GameObject datas;

    private Text my_names;
    private Text my_rank;
    private Text my_mark;
    private Text my_num;
    private Image my_head;
    private Image myInfo_head;
    private Image dan;

    /// <summary>
    /// page is the next rank page to request, starting at 1; sumPage is the total from the last
    /// rank reply.
    /// </summary>
    private int page;
    private int sumPage;
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // Reads labels from two branches: MyInfos holds the rank row, and MyInfo holds the name,
        // head and win, lose and total counts.
        my_names = transform.Find("MyInfos/name").GetComponent<Text>();
        my_rank = transform.Find("MyInfos/Data/rank").GetComponent<Text>();
        my_num = transform.Find("MyInfos/Data/number").GetComponent<Text>();
        my_mark = transform.Find("MyInfos/Data/score").GetComponent<Text>();
        my_head = transform.Find("MyInfos/Head").GetComponent<Image>();
        dan = transform.Find("MyInfo/Dan").GetComponent<Image>();
        datas = transform.Find("MyInfos/Data").gameObject;
        human = transform.Find("MyInfo/Human").gameObject;

        grid = transform.Find("Window/grid").gameObject;
        window = transform.Find("Window").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;

        myInfo_head = transform.Find("MyInfo/headMask/head").GetComponent<Image>();
        userName = transform.Find("MyInfo/name").GetComponent<Text>();
        successCount = transform.Find("MyInfo/success").GetComponent<Text>();
        loseCount = transform.Find("MyInfo/lose").GetComponent<Text>();
        totalCount = transform.Find("MyInfo/total").GetComponent<Text>();

        page = 1;
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
            transform.Find("Btn_back").localPosition -= Singleton<WindowManager>.Instance.pos1080;
    }
    private List<LevelModeRankInfo> rankInfoList = new List<LevelModeRankInfo>();
    private List<LevelModeRoleInfo> objInfoList = new List<LevelModeRoleInfo>();
    private List<GameObject> rankObj = new List<GameObject>();
    private LevelModeRoleInfo roleInfo = new LevelModeRoleInfo();

    private Text successCount;
    private Text loseCount;
    private Text totalCount;
    private Text userName;

    void Start()
    {
        EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = (GameObject go) =>
        {
            // Loads only when a drag ends with the scrollbar at 0, the opposite end from the 1 set
            // in OnEnable, and page is still within sumPage; e.g. with sumPage 3, pages 2 and 3
            // load on later drags, then page 4 stops further requests.
            if (scrollbar.GetComponent<Scrollbar>().value == 0&&page <= sumPage)
            {
                MidaFenGameNet.GetInstance(null).LevelModeRank(page, GetCustomRankServer);
            }
        };
        RegisterEventClick("rule", delegate (GameObject go) { OpenUIWindow(WindowName.LevelRuleWindow.ToString()); }, true);
        RegisterEventClick("record", delegate (GameObject go) { OpenUIWindow(WindowName.LevelRecordWindow.ToString()); }, true);
        RegisterEventClick("Btn_begin", delegate (GameObject go) { OpenUIWindow(WindowName.LevelConditionWindow.ToString()); }, true);
        // Leaving clears bool_levelMode, sets isReset, switches back to the long BGM and opens the
        // main window.
        RegisterEventClick("Btn_back", delegate (GameObject go) 
        {
            Singleton<GameManager>.Instance.bool_levelMode = false;
            Singleton<GameManager>.Instance.isReset = true;
            AudioManager.GetInstance(null).PlayBGM("Audio/BGM-Long");
            OpenUIWindow(WindowName.MainWindow.ToString());
        }, false);
    }
    private void OnEnable()
    {
        // bool_levelMode stays true while this window is shown and is cleared only by the back button.
        Singleton<GameManager>.Instance.bool_levelMode = true;
        my_head.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
        myInfo_head.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
        scrollbar.GetComponent<Scrollbar>().value = 1;
        page = 1;
        // Resources.Load returns the same loaded asset, so comparing it with the current clip
        // avoids restarting the mission music when it is already playing.
        if(AudioManager.GetInstance(null).audio_BGM.clip!= Resources.Load<AudioClip>("Audio/Mission/MissionBGM"))
        {
            AudioManager.GetInstance(null).PlayBGM("Audio/Mission/MissionBGM");
        }
        // Rank loading starts only from this reply's callback, so no rows appear if the info
        // request fails.
        MidaFenGameNet.GetInstance(null).LevelModeInfo(GetCustomInfoServer);
    }

    private void OnDisable()
    {
        rankInfoList.Clear();
        objInfoList.Clear();
        rankObj.Clear();
        // Destroy takes effect at the end of the frame, so looping up to childCount reaches every
        // row.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
    }

    //自定义认证信息
    private void GetCustomInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            objInfoList.Clear();
            JsonData temp1 = data["customInfo"];
            int isRanking = int.Parse(data["isRanking"].ToString());
            LevelModeSelfInfo info = JsonMapper.ToObject<LevelModeSelfInfo>(temp1.ToJson());
            // isRanking 1 shows the player's rank, score and num; any other value shows 0 for all
            // three while still showing the data panel.
            if (isRanking == 1)
            {
                datas.SetActive(true);
                my_rank.text = info.rank.ToString();
                my_mark.text = info.score.ToString();
                string roleName = info.token;
                my_num.text = info.num.ToString();
            }
            else
            {
                datas.SetActive(true);
                my_rank.text = "0";
                my_mark.text = "0";
                string roleName = info.token;
                my_num.text = "0";
            }
            // Both name labels read e.g. Lv.5 followed by the user name, taking the level from the
            // local userInfo rather than the reply.
            my_names.text = "Lv." + Singleton<GameManager>.Instance.userInfo.level + " " + info.userName;
            userName.text = "Lv." + Singleton<GameManager>.Instance.userInfo.level + " " + info.userName;
            successCount.text = info.success.ToString();
            loseCount.text = info.lose.ToString();
            totalCount.text = info.total.ToString();
            objInfoList.Add(roleInfo);
            List<GameObject> proleObj = new List<GameObject>();
            proleObj.Add(human);
            // Always requests page 1; page was reset to 1 in OnEnable, so once this reply
            // increments it the next drag asks for page 2.
            MidaFenGameNet.GetInstance(null).LevelModeRank(1, GetCustomRankServer);
        }
    }
    //自定义排行榜
    private void GetCustomRankServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // The lists are cleared per reply and so hold only the latest page, while the grid
            // keeps the rows of every page loaded since OnEnable.
            rankInfoList.Clear();
            rankObj.Clear();


            JsonData temp1 = data["customInfo"];
            sumPage = int.Parse(data["sumPage"].ToString());
            List<LevelModeRankInfo> customRankMsg = JsonMapper.ToObject<List<LevelModeRankInfo>>(temp1.ToJson());
            if (customRankMsg.Count > 0)
            {
                for (int i = 0; i < customRankMsg.Count; i++)
                {

                    LevelModeRankInfo info = new LevelModeRankInfo();
                    info = customRankMsg[i];
                    rankInfoList.Add(info);

                    GameObject prefab = Resources.Load<GameObject>("Ele/ConfirmData");
                    GameObject obj = Instantiate(prefab, grid.transform);
                    rankObj.Add(obj);

                    obj.transform.Find("name").GetComponent<Text>().text = "Lv."+customRankMsg[i].level  + " "+customRankMsg[i].userName;
                    obj.transform.Find("score").GetComponent<Text>().text = customRankMsg[i].score.ToString();
                    obj.transform.Find("number").GetComponent<Text>().text = customRankMsg[i].num.ToString();
                    // The head sprite is loaded by headNumber, e.g. 3 loads Image/Head/3.
                    obj.transform.Find("head").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Head/" + customRankMsg[i].headNumber);
                    // Rows show the rank as text and hide rankImage.
                    obj.transform.Find("rank").gameObject.SetActive(true);
                    obj.transform.Find("rankImage").gameObject.SetActive(false);
                    obj.transform.Find("rank").GetComponent<Text>().text = customRankMsg[i].rank.ToString();

                }
            }
            // page advances after every successful reply, even one with no entries.
            page++;
        }
    }
}
