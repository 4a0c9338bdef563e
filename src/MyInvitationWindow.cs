/*
 * Shows a reward summary and a paged list of detail records in two tabs. On enable, the window
 * resets its state, builds a QR sprite from the user's share URL and requests the summary. The
 * summary callback fills the text fields and re-toggles the first tab, which loads page 1 of its
 * details. Detail pages arrive through RequestDetail and are rendered into the grid and cached per
 * tab. Dragging the list to scrollbar value 0 fetches the next page. Switching tabs either
 * rebuilds the rows from the cache or requests page 1.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class MyInvitationWindow : BaseUIWindow
{
    Transform window;
    Transform grid;
    Transform bar;
    GameObject btn_back;
    GameObject btn_ruler;
    GameObject btn_withDraw;
    GameObject btn_invitation;
    GameObject noWindow;
    Toggle btn_One;
    Toggle btn_Two;
    GameObject head;
    Text text_userType;
    Text text_organization;
    Text text_userName;
    Text text_totalldcoin;
    Text text_todayldcoin;
    Text text_totalinvitation;
    Text text_todayinvitation;
    Text text_totalmoney;
    Text text_todaymoney;

    /// <summary>
    /// Paging state for each tab: the current page starts at 1 and the page count at 0, so a drag
    /// loads nothing until a first response sets sumPage.
    /// </summary>
    int currentPage1;
    int sumPage1;
    int currentPage2;
    int sumPage2;
    /// <summary>
    /// The active tab (1 or 2). It is sent with each detail request and keys the cache, and
    /// InfoDetailServe reads it when a response arrives, not when the request was sent.
    /// </summary>
    int type = 1;

    Image qrCode;
    /// <summary>
    /// Detail rows per tab, appended page by page so that a tab switch can rebuild the grid without
    /// a request; emptied by InitData.
    /// </summary>
    private Dictionary<int, List<AwardInfoDetail>> awardInfoDic;
    /// <summary>
    /// Summary from the last successful InfoServer response; it stays null until then, and the
    /// withdraw button does nothing while it is null.
    /// </summary>
    private AwardInfo tempInfo;
    /// <summary>
    /// Incremented by every detail request and by InitData; a callback whose captured id no longer
    /// matches is dropped.
    /// </summary>
    private int detailRequestId;

    private void RequestDetail(int page)
    {
        // Example: a tab-1 request takes id 3, then a tab switch sends id 4; the reply to 3
        // arrives, 3 != 4, so it is ignored instead of being added under the now-active type 2.
        int requestId = ++detailRequestId;
        MidaFenGameNet.GetInstance().GetInvitataionInfoDetail(page, type, (JsonData data) => {
            if (requestId != detailRequestId) return;
            InfoDetailServe(data);
        });
    }

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        currentPage1 = 1;
        sumPage1 = 0;
        currentPage2 = 1;
        sumPage2 = 0;
        awardInfoDic = new Dictionary<int, List<AwardInfoDetail>>();
        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        head = transform.Find("head").gameObject;
        noWindow = transform.Find("noWindow").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_ruler = transform.Find("Btn/btn_ruler").gameObject;
        btn_invitation = transform.Find("Btn/btn_invitation").gameObject;
        btn_withDraw = transform.Find("Btn/btn_money").gameObject;
        btn_One = transform.Find("Btn/btn_one").GetComponent<Toggle>();
        btn_Two = transform.Find("Btn/btn_two").GetComponent<Toggle>();

        qrCode= transform.Find("qrcode/qrcode").GetComponent<Image>();

        text_userType = transform.Find("TextList/userType").GetComponent<Text>();
        text_userName = transform.Find("TextList/userName").GetComponent<Text>();
        text_organization = transform.Find("TextList/organization").GetComponent<Text>();
        text_totalldcoin = transform.Find("TextList/totalldcoin").GetComponent<Text>();
        text_todayldcoin = transform.Find("TextList/todayldcoin").GetComponent<Text>();
        text_totalinvitation = transform.Find("TextList/totalinvitation").GetComponent<Text>();
        text_todayinvitation = transform.Find("TextList/todayinvitation").GetComponent<Text>();
        text_totalmoney = transform.Find("TextList/totalmoney").GetComponent<Text>();
        text_todaymoney = transform.Find("TextList/todaymoney").GetComponent<Text>();


        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.MainWindow.ToString());
        };
        EventTriggerListener.Get(window.gameObject).my_DragEnd = delegate (GameObject go) {
            // Fires at the end of a drag when the scrollbar is at value 0. Example: page 1 returns
            // sumPage 3, so currentPage1 becomes 2 and later drags load pages 2 and 3; after page
            // 3 currentPage1 is 4 > 3, so nothing more is requested.
            if (bar.GetComponent<Scrollbar>().value == 0)
            {
                if (type == 1)
                {
                    if (currentPage1 <= sumPage1)
                    {
                        RequestDetail(currentPage1);
                    }
                }
                else if (type == 2)
                {

                    if (currentPage2 <= sumPage2)
                    {
                        RequestDetail(currentPage2);
                    }
                }
            }
        };
        // On selection, type is set before the cache lookup so that both the lookup and the later
        // response use the new tab.
        btn_One.onValueChanged.AddListener((bool isOn) => {
            if (isOn == true)
            {
                type = 1;
                // Destroy is deferred to the end of the frame, so the children stay in place and
                // indexing by i reaches each of them.
                for (int i = 0; i < grid.childCount; i++)
                {
                    Destroy(grid.GetChild(i).gameObject);
                }
                // A cached tab is rebuilt locally; otherwise page 1 is requested, and the response
                // fills both the grid and the cache.
                if (awardInfoDic.ContainsKey(type))
                {
                    noWindow.Hide();
                    CreatPrefab(awardInfoDic[type]);
                }
                else
                {
                    RequestDetail(1);
                }
            }
        });
        btn_Two.onValueChanged.AddListener((bool isOn) => {
            if (isOn == true)
            {
                for (int i = 0; i < grid.childCount; i++)
                {
                    Destroy(grid.GetChild(i).gameObject);
                }
                // As in the first handler, type changes before the cache check and the request.
                type = 2;
                for (int i = 0; i < grid.childCount; i++)
                {
                    Destroy(grid.GetChild(i).gameObject);
                }
                if (awardInfoDic.ContainsKey(type))
                {
                    noWindow.Hide();
                    CreatPrefab(awardInfoDic[type]);
                }
                else
                {
                    RequestDetail(1);
                }
            }
        });
        EventTriggerListener.Get(btn_withDraw).onClick = delegate (GameObject go) {
            if (tempInfo == null) return;
            OpenUIWindow(WindowName.WithDrawWindow.ToString());
            // Sent after the window opens, passing the summary's total money to the withdraw
            // window's "InitData" handler.
            MsgDispatcher.SendEvent(this, WindowName.WithDrawWindow, "InitData", tempInfo.totalMoney);
        };
        EventTriggerListener.Get(btn_ruler).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.InvitationRulerWindow.ToString());
        };
        EventTriggerListener.Get(btn_invitation).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.InvitationShareWindow.ToString());
        };
    }

    private void OnEnable()
    {
        // The QR sprite is rebuilt on every enable from the current share URL.
        qrCode.sprite= GameManager.Instance.CreatQrSprite(GameManager.Instance.userInfo.shareUrl);
        // Clears old data before the summary request, so stale rows and texts never mix with the
        // new response.
        InitData();
        MidaFenGameNet.GetInstance().GetInvitataionInfo(InfoServer);
    }
    void InitData()
    {
        awardInfoDic.Clear();
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        currentPage1 = 1;
        sumPage1 = 0;
        currentPage2 = 1;
        sumPage2 = 0;
        // Invalidates any detail reply still pending from the previous time the window was shown.
        detailRequestId++;
        text_totalldcoin.text = string.Empty;
        text_todayldcoin.text = string.Empty;
        text_totalinvitation.text = string.Empty;
        text_todayinvitation.text = string.Empty;
        text_totalmoney.text = string.Empty;
        text_todaymoney.text = string.Empty;
        // The toggles themselves are not changed here; InfoServer later forces tab 1 on.
        type = 1;
    }
    void InfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Only code "200" together with message "success" is processed; any other response leaves
        // the fields blank.
        if (code == "200"&& message=="success")
        {
            JsonData data1 = data["serviceInfo"];
            if (data1.Count>0)
            {
               
                tempInfo = JsonMapper.ToObject<AwardInfo>(data1.ToJson());
                  head.GetComponent<Image>().sprite = GameManager.Instance.userInfo.headPic;
                text_organization.text = GameManager.Instance.userInfo.organization;
                text_userName.text = GameManager.Instance.userInfo.name;
                text_totalldcoin.text = tempInfo.totalLdCoin.ToString();
                text_todayldcoin.text = tempInfo.todayLdCoin.ToString();
                text_totalinvitation.text = tempInfo.totalUser.ToString();
                text_todayinvitation.text = tempInfo.todayUser.ToString();
                text_totalmoney.text = tempInfo.totalMoney.ToString();
                text_todaymoney.text = tempInfo.todayMoney.ToString();
                // accountType 1 shows the ordinary-user label; any other value shows the
                // merchant-user label.
                if (GameManager.Instance.userInfo.accountType==1)
                {
                    text_userType.text = "普通用户";
                }
                else
                {
                    text_userType.text = "商家用户";
                }
                // Turning the toggle off and then on makes onValueChanged fire with true even if
                // it was already on, so the tab-1 handler runs, finds the cache empty after
                // InitData, and requests page 1.
                btn_One.isOn = false;
                btn_One.isOn = true;
            }
        }
    }
    void InfoDetailServe(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData data1 = data["serviceInfo"];
            if (data1.Count>0)
            {
                // New rows are appended under the existing ones in the grid.
                noWindow.Hide();
                List<AwardInfoDetail> awardInfoDetails = JsonMapper.ToObject<List<AwardInfoDetail>>(data1.ToJson());

                CreatPrefab(awardInfoDetails);
                // The first page creates the cache entry and later pages extend it, in the same
                // order as the rows in the grid.
                if (awardInfoDic.ContainsKey(type))
                {
                    awardInfoDic[type].AddRange(awardInfoDetails);
                }
                else
                {
                    awardInfoDic.Add(type, awardInfoDetails);
                }
                if (type == 1)
                {
                    // The page count comes from each response, and the page counter advances only
                    // when a page has rows.
                    sumPage1 = int.Parse(data["sumPage"].ToString());
                    currentPage1++;
                }
                else if (type == 2)
                {
                    sumPage2 = int.Parse(data["sumPage"].ToString());
                    currentPage2++;
                }
                
            }
            else
            {
                // An empty response shows the no-record message only for page 1 of the active tab;
                // an empty later page leaves the list unchanged.
                if (currentPage1 == 1 && type == 1)
                {
                    noWindow.Show();
                    noWindow.GetComponent<Text>().text = "还没有邀请好友记录，快去邀请吧";
                }
                else if (currentPage2 == 1 && type == 2)
                {
                    noWindow.Show();
                    noWindow.GetComponent<Text>().text = "您的好友还没有邀请";
                }
            }
        }
    }

    /// <summary>
    /// Creates one row per item under grid; rows are named by their index within this call, so
    /// names restart at 0 for each page.
    /// </summary>
    void CreatPrefab(List<AwardInfoDetail> tempInfoList)
    {
        for (int i = 0; i < tempInfoList.Count; i++)
        {
            AwardInfoDetail tempInfo = tempInfoList[i];
            GameObject refer = Resources.Load("PrefabData/userInfoItem") as GameObject;
            GameObject obj = GameObject.Instantiate(refer, grid);
            obj.name = i.ToString();
            obj.transform.Find("name").GetComponent<Text>().text = tempInfo.name;
            // The account is passed through HideSomeString before display.
            obj.transform.Find("account").GetComponent<Text>().text = GameManager.Instance.HideSomeString(tempInfo.account);
            // Record types 1 to 3 set the state label; any other value keeps the prefab's default
            // text.
            switch (tempInfo.type)
            {
                case 1:
                    obj.transform.Find("state").GetComponent<Text>().text = "注册成功";
                    break;
                case 2:
                    obj.transform.Find("state").GetComponent<Text>().text = "充值缴费";
                    break;
                case 3:
                    obj.transform.Find("state").GetComponent<Text>().text = "VIP购买";
                    break;
            }
            obj.transform.Find("ldcoin").GetComponent<Text>().text = tempInfo.ldCoin.ToString();
            obj.transform.Find("money").GetComponent<Text>().text = tempInfo.money.ToString();
            obj.transform.Find("time").GetComponent<Text>().text = tempInfo.createTime;
        }
    }
}
