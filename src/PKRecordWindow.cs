/*
 * Shows the player's PK history as a paged list. The first page is fetched on every opening, and
 * each later page is fetched when a drag ends at the bottom of the scroll bar. Each record becomes
 * a pkItem prefab row, and its detail button fetches ranking data and hands it, together with that
 * record, to PKEndWindow through an "InitData" event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class PKRecordWindow : BaseUIWindow
{
    private Transform window;
    private Transform grid;
    private Transform bar;
    private GameObject btn_back;   
    private GameObject noWindow;

    /// <summary>
    /// Next page to request; it starts at 1 and grows only after a page with entries has been
    /// added.
    /// </summary>
    private int currentPage;
    /// <summary>
    /// Page count from the server. While it is 0, before the first reply, drag paging does nothing.
    /// Example: with 3 pages, currentPage reaches 4 after page 3 and paging stops.
    /// </summary>
    private int sumPage;

    /// <summary>
    /// Record whose detail button was tapped last; RankInfoServer passes it on.
    /// </summary>
    private PKRecordInfo tempPKRecordInfo;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        currentPage = 1;
        sumPage = 0;
        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");

        btn_back = transform.Find("Btn_Back").gameObject;
        noWindow= transform.Find("noWindow").gameObject;
        EventTriggerListener.Get(btn_back).onClick = (go) =>
        {
            OpenUIWindow(WindowName.PKWindow.ToString());
        };
        EventTriggerListener.Get(window.gameObject).my_DragEnd = (go) =>
        {           
            // A Scrollbar value of 0 is the bottom. currentPage is advanced only after a page with
            // entries arrives, so a drag made before the reply comes back can request the same
            // page twice; only a reply for the still-current page is used, so it is added once.
            if (bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                MidaFenGameNet.GetInstance().GetPKRecordInfo(requestPage, data => { if (requestPage == currentPage) InfoServer(data); });
            }
        };       

    }
    void OnEnable()
    {
        // Rows from an earlier visit are destroyed before paging restarts at page 1, and the list
        // is scrolled back to the top (value 1).
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        currentPage = 1;
        sumPage = 0;
        bar.GetComponent<Scrollbar>().value = 1;
        // The reply is used only if paging is still at page 1 when it arrives.
        MidaFenGameNet.GetInstance().GetPKRecordInfo(1, data => { if (currentPage == 1) InfoServer(data); });
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.PKRecordWindow;
    }
    /// <summary>
    /// Adds one page of rows. sumPage is updated only when the page has entries, and the
    /// placeholder is shown only when the first page is empty.
    /// </summary>
    private void InfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            var info = data["serviceInfo"];
            if (info.Count > 0)
            {
                noWindow.Hide();
                var info1 = JsonMapper.ToObject<List<PKRecordInfo>>(info.ToJson());
                sumPage =int.Parse(data["sumPage"].ToString());
                for (int i = 0; i < info1.Count; i++)
                {                    
                    CreatPrefab(info1[i],grid);                 
                }
                currentPage++;
            }
            else
            {
                if (currentPage == 1)
                {
                    noWindow.Show();
                }
            }
        }
    }

    /// <summary>
    /// Builds one row. A type or mode outside 1 to 3 leaves the prefab's own text. The result image
    /// is loaded by the result value, and the name field shows the current user.
    /// </summary>
    void CreatPrefab(PKRecordInfo tempInfo,Transform par)
    {      
        var prefab = Resources.Load("PrefabData/pkItem") as GameObject;
        var item = Instantiate(prefab, par);
        item.name = tempInfo.pkRecordId.ToString();
        item.transform.Find("name").GetComponent<Text>().text = Singleton<GameManager>.Instance.userInfo.name;
        item.transform.Find("songName").GetComponent<Text>().text = tempInfo.songName;
        switch (tempInfo.type)
        {
            case 1:
                item.transform.Find("type").GetComponent<Text>().text = "1V1匹配";
                break;
            case 2:
                item.transform.Find("type").GetComponent<Text>().text = "多人匹配";
                break;
            case 3:
                item.transform.Find("type").GetComponent<Text>().text = "排位";
                break;
        }
        switch (tempInfo.mode)
        {
            case 1:
                item.transform.Find("mode").GetComponent<Text>().text = "趣味模式";
                break;
            case 2:
                item.transform.Find("mode").GetComponent<Text>().text = "晋升模式";
                break;
            case 3:
                item.transform.Find("mode").GetComponent<Text>().text = "鼓谱模式";
                break;
        }
        item.transform.Find("result").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/PK/" + tempInfo.result);
        item.transform.Find("time").GetComponent<Text>().text = tempInfo.time;
        GameObject btn_detail = item.transform.Find("detail").gameObject;
        // The record is kept for RankInfoServer when the detail button is tapped.
        RegisterButtonClick(btn_detail, () =>
        {
            MidaFenGameNet.GetInstance().GetPKRankInfo(tempInfo.pkRecordId.ToString(), RankInfoServer);
            tempPKRecordInfo = tempInfo;
        }, true);
    }
    /// <summary>
    /// Opens PKEndWindow and sends it the rank list and the stored record, but only for a success
    /// reply with at least one entry.
    /// </summary>
    private void RankInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            var info = data["serviceInfo"];

            if (info.Count > 0)
            {
                noWindow.Hide();
                var info1 = JsonMapper.ToObject<List<PKRankInfo>>(info.ToJson());
                OpenUIWindow(WindowName.PKEndWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.PKEndWindow, "InitData", SystemTool.GetObjectAry(2, info1, tempPKRecordInfo));
            }
        }
    }


}
