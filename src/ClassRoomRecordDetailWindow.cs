/*
 * Lists the practice entries of one classroom record from the server, page by page. InitData,
 * reached with a record id through the dispatcher event registered in Awake, resets paging and
 * asks for page 1. Dragging to the bottom of the list asks for the next page, and ClassInfoServer
 * appends rows and advances currentPage. Rows with state 1 open ClassEndWindow in server mode for
 * their record.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 此类以视图为依据分成三部分
/// 第一部分：生命周期函数
/// 第二部分：数据处理函数
/// 第三部分：按钮点击处理
/// </summary>
public class ClassRoomRecordDetailWindow : BaseUIWindow
{
    #region 窗口控件变量

    Transform window;
    Transform grid;
    Transform bar;
    GameObject btn_back;
    GameObject noWindow;
    #endregion

    #region 窗口业务变量
    //当前页数
    int currentPage;
    //总页数
    int sumPage;
    //课堂记录id
    string recordId;
    #endregion

    #region 窗口的生命周期函数

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.ClassRoomRecordDetailWindow, "InitData", InitData);

        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        btn_back = transform.Find("Btn_Back").gameObject;
        noWindow = transform.Find("noWindow").gameObject;

        EventTriggerListener.Get(btn_back).onClick = (GameObject go) =>
        {
            OpenUIWindow(WindowName.ClassRoomRecordWindow.ToString());
        };

        // Loads more only at the bottom (scrollbar 0) and while pages remain; before page 1
        // arrives sumPage is 0, so drags send nothing.
        EventTriggerListener.Get(window.gameObject).my_DragEnd = (GameObject go) =>
        {
            if (bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                // A reply is applied only if currentPage has not moved since the request: if two
                // drags both ask for page 2, the first reply appends and sets currentPage to 3,
                // and the second is dropped, so no page is added twice.
                MidaFenGameNet.GetInstance().ClassRoomRecordDetail(requestPage, recordId, data => { if (requestPage == currentPage) ClassInfoServer(data); });
            }
        };
    }

    /// <summary>
    /// Expects param[0] to be the record id string; earlier rows are removed and the scroll returns
    /// to the top.
    /// </summary>
    public void InitData(object[] param)
    {
        GameObjectExtension.DestroyChild(grid.gameObject);
        currentPage = 1;
        sumPage = 0;
        bar.GetComponent<Scrollbar>().value = 1;
        recordId = (string)param[0];
        // The page-1 reply is ignored once currentPage has moved past 1.
        MidaFenGameNet.GetInstance().ClassRoomRecordDetail(1, recordId, data => { if (currentPage == 1) ClassInfoServer(data); });
    }

    private void OnEnable()
    {
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.ClassRoomRecordDetailWindow;
    }
    #endregion

    #region 窗口的数据处理函数
    void ClassInfoServer(LitJson.JsonData data)
    {
        string tempCode = data["code"].ToString();
        string tempMessage = data["message"].ToString();

        if (tempCode == "200" && tempMessage == "success")
        {
            LitJson.JsonData tempJson = data["serviceInfo"];
            if (tempJson.Count > 0)
            {
                noWindow.Hide();
                List<ClassRecordInfoDetail> tempData = LitJson.JsonMapper.ToObject<List<ClassRecordInfoDetail>>(tempJson.ToJson());
                // Each successful reply refreshes sumPage, which bounds further drag loads.
                sumPage = int.Parse(data["sumPage"].ToString());
                for (int i = 0; i < tempData.Count; i++)
                {
                    CreatPrefab(tempData[i]);
                }
                currentPage++;
            }
            else
            {
                // An empty first page shows the placeholder; an empty later page changes nothing,
                // so currentPage stays and the same page can be asked for again.
                if (currentPage == 1)
                {
                    noWindow.Show();
                }
            }
        }
    }

    void CreatPrefab(ClassRecordInfoDetail tempInfo)
    {
        GameObject tempData = Resources.Load("PrefabData/classRoomRecordDetailItem") as GameObject;
        GameObject tempPrefab = Instantiate(tempData, grid);
        tempPrefab.name = tempInfo.recordId.ToString();
        // The shown number is the server index plus one, so index 0 is shown as 1.
        tempPrefab.transform.Find("index").GetComponent<Text>().text = (tempInfo.index+1).ToString();
        tempPrefab.transform.Find("songName").GetComponent<Text>().text = tempInfo.songName;
        // Modes 1 to 3 get labels; other values leave the prefab's own text.
        switch (tempInfo.studyMode)
        {
            case 1:
                tempPrefab.transform.Find("studyMode").GetComponent<Text>().text = "趣味模式";
                break;
            case 2:
                tempPrefab.transform.Find("studyMode").GetComponent<Text>().text = "晋升模式";
                break;
            case 3:
                tempPrefab.transform.Find("studyMode").GetComponent<Text>().text = "鼓谱模式";
                break;
        }
        tempPrefab.transform.Find("time").GetComponent<Text>().text = tempInfo.practiceTime;
        string recordTemp = tempInfo.recordId.ToString();
        GameObject check = tempPrefab.transform.Find("check").gameObject;
        // Only state 1 gets a handler, which opens ClassEndWindow with 2 and this record id; other
        // states are greyed and get no handler.
        if (tempInfo.state == 1)
        {
            EventTriggerListener.Get(check).onClick = (GameObject go) =>
            {
                OpenUIWindow(WindowName.ClassEndWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.ClassEndWindow, "InitData", SystemTool.GetObjectAry(2, recordTemp));
            };
        }
        else
        {
            check.GetComponent<Image>().color = Color.gray;
        }
    }
    #endregion

    #region 窗口的按钮点击事件
    #endregion
}
