/*
 * Lists the class sessions of one class from the server, page by page, with the same paging as
 * ClassRoomRecordDetailWindow: InitData resets to page 1, a drag at the list bottom asks for
 * currentPage, and ClassInfoServer appends rows and advances the page. Each row's check button
 * opens ClassRoomRecordDetailWindow for that session's record id.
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
public class ClassRoomRecordWindow : BaseUIWindow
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
    //班级id
    string classId;
    //课次总数
    int totalCount;
    #endregion

    #region 窗口的生命周期函数

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.ClassRoomRecordWindow, "InitData", InitData);

        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        btn_back = transform.Find("Btn_Back").gameObject;
        noWindow = transform.Find("noWindow").gameObject;

        EventTriggerListener.Get(btn_back).onClick = (GameObject go) =>
        {
            OpenUIWindow(WindowName.ClassRoomWindow.ToString());
        };
        // Loads only at scrollbar 0 and while currentPage <= sumPage; sumPage stays 0 until the
        // first reply sets it.
        EventTriggerListener.Get(window.gameObject).my_DragEnd = (GameObject go) =>
        {
            if (bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                // Replies for a page already passed are dropped, so duplicate drags append each
                // page once.
                MidaFenGameNet.GetInstance().ClassRoomRecord(requestPage, classId, data => { if (requestPage == currentPage) ClassInfoServer(data); });
            }
        };
    }

    /// <summary>
    /// Private, but reached through the dispatcher registration in Awake; param[0] must be the
    /// class id string and param[1] a boxed int session total, or the casts throw.
    /// </summary>
    private void InitData(object[] param)
    {
        GameObjectExtension.DestroyChild(grid.gameObject);
        currentPage = 1;
        sumPage = 0;
        bar.GetComponent<Scrollbar>().value = 1;
        classId = (string)param[0];
        totalCount = (int)param[1];
        MidaFenGameNet.GetInstance().ClassRoomRecord(1, classId, data => { if (currentPage == 1) ClassInfoServer(data); });
    }

    private void OnEnable()
    {
        // Stores ClassRoomWindow rather than this window, so ClassEndWindow's back button goes to
        // the classroom window.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.ClassRoomWindow;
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
                List<ClassRecordInfo> tempData = LitJson.JsonMapper.ToObject<List<ClassRecordInfo>>(tempJson.ToJson());
                sumPage = int.Parse(data["sumPage"].ToString());
                for (int i = 0; i < tempData.Count; i++)
                {
                    CreatPrefab(tempData[i]);
                }
                currentPage++;
            }
            else
            {
                // Only an empty first page shows the placeholder.
                if (currentPage == 1)
                {
                    noWindow.Show();
                }
            }
        }
    }

    void CreatPrefab(ClassRecordInfo tempInfo)
    {
        GameObject tempData = Resources.Load("PrefabData/classRoomRecordItem") as GameObject;
        GameObject tempPrefab = Instantiate(tempData, grid);
        tempPrefab.name = tempInfo.recordId.ToString();
        // Session numbers count down from the total: with totalCount 10, index 0 is labelled as
        // session 10 and index 9 as session 1.
        tempPrefab.transform.Find("index").GetComponent<Text>().text = "第" + (totalCount - tempInfo.index) + "次课";
        tempPrefab.transform.Find("name").GetComponent<Text>().text = tempInfo.teacher;
        tempPrefab.transform.Find("time").GetComponent<Text>().text = tempInfo.classTime;
        tempPrefab.transform.Find("count").GetComponent<Text>().text = tempInfo.practiceCount.ToString();
        GameObject check = tempPrefab.transform.Find("check").gameObject;
        string recordTemp = tempInfo.recordId.ToString();
        // RegisterButtonClick comes from BaseUIWindow; the handler opens the detail window and
        // sends it the record id as the only parameter, matching that window's InitData.
        RegisterButtonClick(check, () =>
        {
            OpenUIWindow(WindowName.ClassRoomRecordDetailWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.ClassRoomRecordDetailWindow, "InitData", new object[] { recordTemp });
        }, true);
    }
    #endregion

    #region 窗口的按钮点击事件
    #endregion
}
