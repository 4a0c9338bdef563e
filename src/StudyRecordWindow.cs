/*
 * Shows a paged list of study records. InitData, sent through MsgDispatcher, resets to page 1,
 * picks a token and requests the first page. Dragging the list to its bottom asks for the next
 * page, until an empty page sets bool_endPage. RecordServer adds one prefab row per record and
 * advances int_page after every success response, so int_page is the next page to request. Each
 * row's correction button opens ErrorCorrectionWindow for records with a recordId, or shows a tip
 * otherwise.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class StudyRecordWindow : BaseUIWindow {

    /// <summary>
    /// Whose records are listed: the signed-in user's token for type 1, otherwise a token passed in
    /// by the caller.
    /// </summary>
    private string currentToken = string.Empty;
    private int int_page = 0;
    /// <summary>
    /// Set when a page comes back empty; it blocks further drag requests until InitData clears it.
    /// </summary>
    private bool bool_endPage = false;
    private GameObject scrollbar, window, btn_back, record_data, grid , norecord;
    
    void Awake() {

        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        //初始化UI
        //初始化数据
        MsgDispatcher.RegisterEvent(this, WindowName.StudyRecordWindow, "InitData", InitData);
        int_page = 1;
        scrollbar = transform.Find("Scrollbar").gameObject;
        window = transform.Find("Window").gameObject;
        grid = window.transform.GetChild (0).gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        norecord = transform.Find("NoRecord").gameObject;


        // Resets the scrollbar to the top and destroys all rows. InitData does not clear the grid
        // itself, so rows are only removed here, before returning to the window named by
        // ChooseWindowName.
        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go) {
            scrollbar.GetComponent<Scrollbar>().value = 1f;
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                GameObject.Destroy(grid.transform.GetChild(i).gameObject);
            }
            //返回之前界面
            UIManager.GetInstance().ShowUIWindow(GameManager.Instance.ChooseWindowName.ToString());
        };

        EventTriggerListener.Get(window.gameObject).my_DragEnd = delegate (GameObject go) {
            // A value of 0 means the list was dragged to its end. The page is copied into
            // requestPage, so a response arriving after InitData has changed int_page is dropped;
            // for example, a page 3 reply after a reset to page 1.
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && !bool_endPage)
            {
                int requestPage = int_page;
                MidaFenGameNet.GetInstance(null).GetUserStudyInfo(requestPage, currentToken, data => { if (requestPage == int_page) RecordServer(data); });
            }
        };
    }

    public void InitData(object[] param)
    {
        int_page = 1;
        bool_endPage = false;
       
        // param[0] selects the token source; param[1] is read only when the type is not 1.
        int type = (int)param[0];
        if (type == 1)
        {
            currentToken = GameManager.Instance.userInfo.token;
        }
        else {
            currentToken = (string)param[1];
        }
       
        int requestPage = int_page;
        MidaFenGameNet.GetInstance(null).GetUserStudyInfo(requestPage, currentToken, data => { if (requestPage == int_page) RecordServer(data); });
    }

    public void RecordServer(JsonData data)
    {

        string code = (data["code"] as JsonData).ToString();
        string state = (data["message"] as JsonData).ToString();

        // Failed responses leave int_page unchanged, so the next drag to the bottom asks for the
        // same page again.
        if (code == "200" && state == "success")
        {
            JsonData test = data["serviceInfo"];
            List<StudyRecordInfo> info = JsonMapper.ToObject<List<StudyRecordInfo>>(test.ToJson());
            if (info.Count > 0)
            {
                window.SetActive(true);
                norecord.SetActive(false);
                for (int i = 0; i < info.Count; i++)
                {
                    record_data = (GameObject)Resources.Load("PrefabData/StudyRecordData");
                    GameObject game_data = GameObject.Instantiate(record_data, grid.transform);
                    game_data.name = info[i].songName;
                    //曲谱名字
                    game_data.transform.Find("Songname").GetComponent<Text>().text = info[i].songName;
                    //学习时间
                    game_data.transform.Find("Studytime").GetComponent<Text>().text = info[i].studyTime;
                    //时长
                    game_data.transform.Find("Timelength").GetComponent<Text>().text = info[i].timeLength;
                    //学习模式类别(枚举 0：时值练习 1：趣味模式 2：晋升模式 3：鼓谱模式 4：视频课堂 5：提速练习 6：力度练习 7：师资培训)
                    int mode = info[i].learnType;
                    //学习分数
                    game_data.transform.Find("Score").GetComponent<Text>().text = info[i].score + "/" + info[i].totalScore;
                    GameManager.Instance.SetTextName(game_data.transform.Find("Songname").GetComponent<Text>(), info[i].songName);

                    //设置学习模式
                    switch (mode)
                    {
                        case 0: game_data.transform.Find("Studymode").GetComponent<Text>().text = "时值练习"; break;
                        case 1: game_data.transform.Find("Studymode").GetComponent<Text>().text = "趣味模式"; break;
                        case 2: game_data.transform.Find("Studymode").GetComponent<Text>().text = "晋升模式"; break;
                        case 3: game_data.transform.Find("Studymode").GetComponent<Text>().text = "鼓谱模式"; break;
                        case 4: game_data.transform.Find("Studymode").GetComponent<Text>().text = "视频课堂"; break;
                        case 5: game_data.transform.Find("Studymode").GetComponent<Text>().text = "提速练习"; break;
                        case 6: game_data.transform.Find("Studymode").GetComponent<Text>().text = "力度练习"; break;
                        case 7: game_data.transform.Find("Studymode").GetComponent<Text>().text = "师资培训"; break;
                        default: break;
                    }
                    GameObject info_item = game_data.transform.Find("correct").gameObject;
                    // A recordId of 0 means there is nothing to correct: the button gets the
                    // ButtonColor tint and only shows a tip.
                    if (info[i].recordId == 0) {
                        info_item.GetComponent<Image>().color = MacroPara.ButtonColor;
                        EventTriggerListener.Get(info_item).onUp = delegate (GameObject go) {
                            CommonInterface.GetInstance(null).DisplayTips(TipName.correctTip);
                        };
                    }
                    else {
                        info_item.GetComponent<Image>().color = Color.white;
                        // These values are copied into locals so each row's handler keeps its own
                        // record, not whatever the loop variable points at when the button is
                        // pressed.
                        int tempRecordId = info[i].recordId;
                        string tempSongId = info[i].songId.ToString();
                        // Shared songs get a "G" prefix; for example, songId 15 with share 1
                        // becomes "G15".
                        if (info[i].share == 1) {
                            tempSongId = "G" + tempSongId;
                        }
                        int tempSpeed = int.Parse(info[i].speed);
                        EventTriggerListener.Get(info_item).onUp = delegate (GameObject go) {
                             OpenUIWindow(WindowName.ErrorCorrectionWindow.ToString());
                             MsgDispatcher.SendEvent(this, WindowName.ErrorCorrectionWindow, "InitData", SystemTool.GetObjectAry(1, tempRecordId,tempSongId,tempSpeed));
                        };
                    }
                }
            }
            else {
                // Only an empty first page switches to the NoRecord view; later empty pages keep
                // the rows already shown and just mark the end.
                if (int_page == 1)
                {
                    window.SetActive(false);
                    norecord.SetActive(true);
                }
                bool_endPage = true;
            }
            // The page number also advances after an empty page, but bool_endPage stops any
            // further drag requests.
            int_page += 1;
        }
    }
}
