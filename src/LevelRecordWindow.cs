/*
 * Shows level-mode play records as a paged, scrollable list. OnEnable resets page to 1, clears old
 * rows and requests page 1; a drag that ends with the scrollbar at 0 requests the page held in
 * page. InfoServer handles both replies: it builds one prefab row per record and then advances
 * page, so page and sumPage are state shared by the drag handler and the replies.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelRecordWindow : BaseUIWindow {
    GameObject scrollbar;
    GameObject window;
    GameObject btn_back;
    GameObject grid;
    GameObject norecord;
    int page;
    int sumPage;

    void Awake() {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        scrollbar = transform.Find("Scrollbar").gameObject;
        window = transform.Find("Window").gameObject;
        grid = window.transform.GetChild(0).gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        norecord = transform.Find("NoRecord").gameObject;
        EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = go => {
            UIManager.GetInstance().ShowUIWindow(WindowName.LevelModeWindow.ToString());
        };
        EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = go => {
            // Value 0 is the scrollbar's far end, so more rows are fetched only when the user
            // drags to the end of the list.
            if (scrollbar.GetComponent<Scrollbar>().value == 0) {
                if (page <= sumPage) {
                    int requestPage = page;
                    // The page is captured so that a reply is used only if page has not moved
                    // since the request; for example, if the window is reopened and page resets to
                    // 1, a late reply for page 3 is dropped.
                    MidaFenGameNet.GetInstance(null).LevelModeRecord(requestPage, data => { if (requestPage == page) InfoServer(data); });
                }
            }
        };
    }
    void OnEnable() {
        page = 1;
        // Rows from the last showing are destroyed so that reopening starts from an empty list.
        grid.gameObject.DestroyChild();
        scrollbar.GetComponent<Scrollbar>().value = 1;
        MidaFenGameNet.GetInstance(null).LevelModeRecord(1, data => { if (page == 1) InfoServer(data); });
    }

    public void InfoServer(JsonData data) {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if(code=="200"&& message == "success") {
            JsonData serviceInfo = data["serviceInfo"];
            sumPage = int.Parse(data["sumPage"].ToString());
            List<LevelModeRecordInfo> info = JsonMapper.ToObject<List<LevelModeRecordInfo>>(serviceInfo.ToJson());
            if (info.Count > 0) {
                window.SetActive(true);
                norecord.SetActive(false);
                for (int i = 0; i < info.Count; i++) {
                    GameObject cell = Resources.Load("PrefabData/LevelRecordData") as GameObject;
                    GameObject obj = Instantiate(cell, this.grid.transform);
                    obj.name = info[i].name;
                    obj.transform.Find("num").GetComponent<Text>().text = info[i].num.ToString();
                    obj.transform.Find("songName").GetComponent<Text>().text = info[i].name;
                    obj.transform.Find("time").GetComponent<Text>().text = info[i].date;
                    obj.transform.Find("score").GetComponent<Text>().text = info[i].score.ToString();
                    obj.transform.Find("miss").GetComponent<Text>().text = info[i].miss.ToString();
                    obj.transform.Find("combo").GetComponent<Text>().text = info[i].perfect.ToString();
                    Singleton<GameManager>.Instance.SetTextName(obj.transform.Find("songName").GetComponent<Text>(), info[i].name);
                    bool isPass; //关卡是否通过
                    // bool.Parse accepts only true or false, ignoring case, and throws on anything
                    // else.
                    isPass = bool.Parse(info[i].isPass);
                    if (isPass) {
                        obj.transform.Find("reult").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/1");
                    } else {
                        obj.transform.Find("reult").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/2");
                    }
                }
            } else {
                // An empty later page leaves the existing rows in place; only an empty first page
                // switches to the no-record view.
                if (page == 1) {
                    window.SetActive(false);
                    norecord.SetActive(true);
                }
            }
            // Advanced after every successful reply, even an empty one, so the next drag asks for
            // the following page; a failed reply leaves page unchanged, so the same page is asked
            // for again.
            page++;
        }
    }
}
