/*
 * Shows the teacher's classes and leads to the per-class actions. The list is rebuilt only when
 * the window is entered from WisdomClassWindow, or when a "ReFreesh" event arrives. Each row is a
 * toggle in the grid's ToggleGroup. Turning a row on stores its class in tempTeaClassInfo, and the
 * check-homework, assign and check-student buttons pass that class to their windows. Ending a drag
 * with the scrollbar at 1 loads the next page, and each loaded class is also kept in
 * classInfoList.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeaHomeworkWindow : BaseUIWindow
{

    private Transform window;
    private Transform grid;
    private Transform bar;
    private GameObject left;
    private GameObject noWindow;
    private GameObject btn_back;
    private GameObject btn_checkHomework;
    private GameObject btn_assign;
    private GameObject btn_checkStudent;
    private GameObject btn_addClass;
    /// <summary>
    /// Every class loaded so far, across pages; ReFresh and the WisdomClassWindow branch of
    /// OnEnable clear it.
    /// </summary>
    private List<TeaClassInfo> classInfoList;
    /// <summary>
    /// Class of the row last turned on; set through the toggle listener in CreatPrefab, including
    /// when the first row is selected after page 1 loads.
    /// </summary>
    private TeaClassInfo tempTeaClassInfo;
    private int currentPage;
    private int sumPage;
    private string tempToken = string.Empty;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.TeaHomeworkWindow, "ReFreesh", ReFresh);
        currentPage = 1;
        sumPage = 0;
        classInfoList = new List<TeaClassInfo>();
        window = transform.Find("Window");
        grid = window.transform.Find("grid");
        left = transform.Find("left").gameObject;
        bar = transform.Find("Window/bar");
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_checkHomework = transform.Find("Btn/checkHomework").gameObject;
        btn_assign = transform.Find("Btn/assign").gameObject;
        btn_checkStudent = transform.Find("Btn/checkStudent").gameObject;
        btn_addClass = transform.Find("Btn/addClass").gameObject;
        noWindow = transform.Find("noWindow").gameObject;
        EventTriggerListener.Get(btn_back).onClick = go =>
        {
            // Destroys the rows and resets the scrollbar before leaving, so coming back from
            // WisdomClassWindow starts from an empty grid.
            InitData();
            OpenUIWindow(WindowName.WisdomClassWindow.ToString());
        };
        EventTriggerListener.Get(btn_checkHomework).onClick = go =>
        {
            // These buttons act only while rows exist; the class sent is the one held in
            // tempTeaClassInfo.
            if (grid.childCount > 0)
            {
                OpenUIWindow(WindowName.TeaCheckWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.TeaCheckWindow, "InitData", tempTeaClassInfo.classId);
            }
        };
        EventTriggerListener.Get(btn_assign).onClick = go =>
        {
            if (grid.childCount > 0)
            {
                OpenUIWindow(WindowName.EditHomeworkWindow.ToString());
                // GetObjectAry packs the selected class followed by 1 as the two InitData
                // parameters.
                MsgDispatcher.SendEvent(this, WindowName.EditHomeworkWindow, "InitData", SystemTool.GetObjectAry(tempTeaClassInfo, 1));
            }
        };
        EventTriggerListener.Get(btn_checkStudent).onClick = go =>
        {
            if (grid.childCount > 0)
            {
                OpenUIWindow(WindowName.StudentWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.StudentWindow, "InitData", tempTeaClassInfo.classId);
            }
        };
        EventTriggerListener.Get(btn_addClass).onClick = go =>
        {
            OpenUIWindow(WindowName.CreateClassWindow.ToString());
        };
        EventTriggerListener.Get(window.gameObject).my_DragEnd = go =>
        {
            // This list treats scrollbar value 1 as its end, the opposite of the other lists here,
            // and InitData resets it to 0.
            if (bar.GetComponent<Scrollbar>().value == 1 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                MidaFenGameNet.GetInstance(null).GetClassInfoList(requestPage, data => { if (requestPage == currentPage) ClassInfoServer(data); }, 2);
            }
        };
    }
    private void OnEnable()
    {
        // Each time the window is shown, it clears GameManager's shared song list and assign flag
        // and sets the refresh flag.
        Singleton<GameManager>.Instance.teaSongInfoList.Clear();
        Singleton<GameManager>.Instance.IsAssignHomework = false;
        //刷新标志位
        Singleton<GameManager>.Instance.bool_reFresh = true;
        // The list is rebuilt only when arriving from WisdomClassWindow. Returning from a child
        // window keeps the rows and selection, because child windows such as TeaCheckWindow record
        // themselves in ChooseWindowName.
        if (Singleton<GameManager>.Instance.ChooseWindowName == WindowName.WisdomClassWindow)
        {
            noWindow.Show();
            classInfoList.Clear();
            InitData();
            if (classInfoList.Count > 0)
            {
                noWindow.Hide();
                for (int i = 0; i < classInfoList.Count; i++)
                {
                    CreatPrefab(classInfoList[i]);
                }
                // Turning the first toggle on fires its listener, which sets tempTeaClassInfo.
                grid.GetChild(0).GetComponent<Toggle>().isOn = true;
            }
            else
            {
                currentPage = 1;
                sumPage = 0;
                // For a page-1 request, checking currentPage against 1 does the job of a captured
                // page: a reply that arrives after page 1 has loaded is dropped.
                MidaFenGameNet.GetInstance(null).GetClassInfoList(1, data => { if (currentPage == 1) ClassInfoServer(data); }, 2);
            }
            bar.GetComponent<Scrollbar>().value = 0;
        }
        // Recording itself stops later returns from rebuilding and lets StudentWindow's "ReFreesh"
        // event, sent to ChooseWindowName, reach this window.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.TeaHomeworkWindow;
    }
    private void Update()
    {

    }
    /// <summary>
    /// The rows are destroyed and paging is reset before the request, so the reply passes its
    /// currentPage == 1 check and fills an empty list.
    /// </summary>
    public void ReFresh(params object[] param)
    {
        InitData();
        classInfoList.Clear();
        currentPage = 1;
        sumPage = 0;
        MidaFenGameNet.GetInstance(null).GetClassInfoList(1, data => { if (currentPage == 1) ClassInfoServer(data); }, 2);
    }
    void InitData()
    {
        // Destroy is deferred, so childCount stays fixed and the loop reaches every row.
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        bar.GetComponent<Scrollbar>().value = 0;
    }
    public void ClassInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData info = data["serviceInfo"];
            // An empty reply leaves the empty-state panel as it was; OnEnable has already shown
            // it.
            if (info.Count > 0)
            {
                noWindow.Hide();
                List<TeaClassInfo> list = JsonMapper.ToObject<List<TeaClassInfo>>(info.ToJson());
                sumPage = int.Parse(data["sumPage"].ToString());
                // The list keeps every page in load order, alongside the rows drawn below.
                classInfoList.AddRange(list);
                for (int i = 0; i < list.Count; i++)
                {
                    CreatPrefab(list[i]);
                }
                // Only the first page selects its first row; later pages keep the teacher's
                // current choice.
                if (currentPage == 1)
                {
                    grid.GetChild(0).GetComponent<Toggle>().isOn = true;
                }
                currentPage++;
            }
        }
    }

    private void CreatPrefab(TeaClassInfo tempInfo)
    {
        GameObject go = Resources.Load("PrefabData/classInfoEle") as GameObject;
        GameObject temp = Instantiate(go, grid);
        temp.name = tempInfo.classId.ToString();
        temp.transform.Find("className").GetComponent<Text>().text = tempInfo.className;
        temp.transform.Find("teacherName").GetComponent<Text>().text = tempInfo.teacherName;
        temp.transform.Find("homeworkCount").GetComponent<Text>().text = tempInfo.homeworkCount.ToString();
        temp.transform.Find("studentCount").GetComponent<Text>().text = tempInfo.studentCount.ToString();
        // All rows share the grid's ToggleGroup, so one class is selected at a time.
        temp.GetComponent<Toggle>().group = grid.GetComponent<ToggleGroup>();
        temp.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
        {
            // Only the switch to on updates the selection; turning a row off leaves
            // tempTeaClassInfo unchanged.
            if (isOn == true)
            {
                tempTeaClassInfo = tempInfo;
            }
        });
    }
}
