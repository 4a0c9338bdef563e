/*
 * Lists the player's prizes page by page. Each enable resets to page 1 and requests it, and a drag
 * that ends with the scrollbar at 0 requests the current page while it does not exceed the total
 * page count. Each successful reply adds one row per prize to the grid, marks the row claimed or
 * unclaimed, and moves the page counter on. An empty first page swaps the list for a no-prize
 * panel, and unclaimed rows open a tip panel that shows a QR code. Disabling the window destroys
 * the rows, so the next enable starts with an empty grid.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ConfirmPrizeWindow : BaseUIWindow
{
    private GameObject window;
    private GameObject grid;
    private GameObject btn_back;
    private GameObject tipBg;
    private GameObject tipShow;
    private GameObject scrollbar;
    private GameObject noPrize;
    private GameObject close;
    private Image qR;
    /// <summary>
    /// Next page to request. It starts at 1 and moves on only inside GetPrizeInfoServer, after a
    /// successful reply.
    /// </summary>
    private int page;
    /// <summary>
    /// Stays 0 until the first reply arrives, so before then the drag test page &lt;= sumPage (1
    /// &lt;= 0) fails and no drag request is made.
    /// </summary>
    private int sumPage;

    private GameObject prizeData;

    /// <summary>
    /// Encoded into the QR sprite that is shown when an unclaimed prize row is clicked.
    /// </summary>
    private string path = "http://app.download.example/shiftApp/download.html";

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        page = 1;
        window = transform.Find("Window").gameObject;
        grid = transform.Find("Window/grid").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        tipBg = transform.Find("Tip").gameObject;
        tipShow = transform.Find("TipWindow").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        noPrize = transform.Find("NoPrize").gameObject;
        qR = transform.Find("TipWindow/ma").GetComponent<Image>();
        close = transform.Find("TipWindow/close").gameObject;

        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition -= WindowManager.Instance.pos1080;
        }

    }

    private void OnEnable()
    {
        page = 1;
        tipBg.SetActive(false);
        tipShow.SetActive(false);

        // A first-page reply is dropped if a reply has already moved the page counter past 1, so
        // the first page is not added twice.
        MidaFenGameNet.GetInstance().GetPrizeInfo(page, data => { if (page == 1) GetPrizeInfoServer(data); });
    }

    void Start()
    {
        EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = (go) =>
             {
                 if (scrollbar.GetComponent<Scrollbar>().value == 0)
                 {
                     if (page <= sumPage)
                     {
                         // The page is captured per request. If two drags ask for page 2 before
                         // any reply, the first reply moves page to 3 and the second reply is then
                         // dropped.
                         int requestPage = page;
                         MidaFenGameNet.GetInstance().GetPrizeInfo(requestPage, data => { if (requestPage == page) GetPrizeInfoServer(data); });
                     }
                 }
             };
        EventTriggerListener.Get(close).onClick = (go) =>
          {
              tipBg.SetActive(false);
              tipShow.SetActive(false);
          };
        EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = (go) =>
          {
              // The scrollbar value is set back to 1 before leaving, so that the next open does
              // not start at 0.
              scrollbar.GetComponent<Scrollbar>().value = 1;
              OpenUIWindow(WindowName.ConfirmWindow.ToString());
          };


    }

    private void OnDisable()
    {
        // Destroy is deferred until the end of the frame, so childCount stays the same while this
        // loop walks the children.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
    }

    void GetPrizeInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message.Equals("success"))
        {
            JsonData prizeInfo = data["prizeInfo"];
            var list = JsonMapper.ToObject<System.Collections.Generic.List<ConfirmPrizeInfo>>(prizeInfo.ToJson());
            // sumPage must be a numeric string, because int.Parse throws on anything else.
            sumPage = int.Parse(data["sumPage"].ToString());
            if (list.Count > 0)
            {
                window.SetActive(true);
                noPrize.SetActive(false);
                for (int i = 0; i < list.Count; i++)
                {
                    prizeData = Resources.Load<GameObject>("Ele/ConfirmPrizeData");
                    GameObject newData = Instantiate(prizeData, grid.transform);
                    newData.name = list[i].prizeName;
                    newData.transform.Find("data").GetComponent<Text>().text = list[i].prizeName;
                    newData.transform.Find("time").GetComponent<Text>().text = list[i].prizeDate;
                    // This is a case-sensitive string compare, so only "true" counts as claimed;
                    // "True" or any other value gives an unclaimed row.
                    if (list[i].prizeState == "true")
                    {
                        newData.transform.Find("dui").gameObject.SetActive(false);
                        newData.transform.Find("get").gameObject.SetActive(true);
                    }
                    else
                    {
                        newData.transform.Find("dui").gameObject.SetActive(true);
                        newData.transform.Find("get").gameObject.SetActive(false);
                        // Only unclaimed rows get a click handler, which opens the tip panel with
                        // the QR code.
                        EventTriggerListener.Get(newData).SetScaleChange(false).onClick = (go) =>
                          {
                              tipBg.SetActive(true);
                              tipShow.SetActive(true);
                              qR.sprite = MacroMethod.CreatQrSprite(path);
                          };
                    }
                }
            }
            else
            {
                // An empty page after the first one keeps the rows already shown; only an empty
                // first page switches to the no-prize panel.
                if (page == 1)
                {
                    window.SetActive(false);
                    noPrize.SetActive(true);
                }
            }
            // The page counter moves on even when the page came back empty.
            page++;
        }
    }
}
