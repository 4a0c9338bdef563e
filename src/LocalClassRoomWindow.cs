/*
 * Shows the teacher's local classes as a paged list of toggles and acts on whichever one is
 * selected. Pages come from GetClassInfoList; ClassInfoServer appends each non-empty page to
 * classInfoList and the grid and turns on the first item of page 1. The toggle listener stores the
 * chosen class in tempTeaClassInfo. The start-class, assign-homework and check-student buttons act
 * on that class and do nothing while the grid is empty. A "ReFreesh" event reloads from page 1,
 * and on enable the list is rebuilt only when arriving from WisdomClassWindow or ClassMenuWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System.Collections.Generic;

/* 本地课堂面板 */
public class LocalClassRoomWindow : BaseUIWindow
{
    private Transform window;
    private Transform grid;
    private Transform bar;
    private GameObject left;

    private GameObject noWindow;
    private GameObject btn_back;
    private GameObject btn_beginClass;
    private GameObject btn_assign;
    private GameObject btn_checkStudent;
    private GameObject btn_addClass;

    /// <summary>
    /// Every class received since the last reset, in page order; cleared before each reload from
    /// page 1.
    /// </summary>
    private List<TeaClassInfo> classInfoList;

    /// <summary>
    /// Class whose toggle is currently on; set only by the toggle listener, so it holds null until
    /// the first item's toggle turns on.
    /// </summary>
    private TeaClassInfo tempTeaClassInfo;

    private int currentPage;
    private int sumPage;

    private string tempToken = string.Empty;//用于临时保存记录窗口返回的： string token

    // Use this for initialization
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;//窗体的显示类型：隐藏其他界面
        // The event name is "ReFreesh" as written; senders must use the same string to reach
        // ReFresh.
        MsgDispatcher.RegisterEvent(this, WindowName.LocalClassRoomWindow, "ReFreesh", ReFresh);

        currentPage = 1;
        sumPage = 0;
        classInfoList = new List<TeaClassInfo>();

        window = transform.Find("Window");
        grid = window.transform.Find("grid");
        left = transform.Find("left").gameObject;
        bar = transform.Find("Window/bar");

        btn_back = transform.Find("Btn_Back").gameObject;
        btn_beginClass = transform.Find("Btn/startClass").gameObject;
        btn_assign = transform.Find("Btn/assign").gameObject;
        btn_checkStudent = transform.Find("Btn/checkStudent").gameObject;
        btn_addClass = transform.Find("Btn/addClass").gameObject;
        noWindow = transform.Find("noWindow").gameObject;

        EventTriggerListener.Get(btn_back).onClick = delegate
        {
            InitData();
            OpenUIWindow(WindowName.WisdomClassWindow.ToString());
        };

        //开始上课
        EventTriggerListener.Get(btn_beginClass).onClick = delegate
        {
            // A non-empty grid is taken to mean a class is selected, since page 1 switches on its
            // first item.
            if (grid.childCount > 0)
            {
                // Stored globally before the request, which receives only the callback.
                GameManager.Instance.classId = tempTeaClassInfo.classId.ToString();
                MidaFenGameNet.GetInstance().BeginClassStudy(BeginClass);
            }
        };

        //布置作业
        EventTriggerListener.Get(btn_assign).onClick = delegate
        {
            if(grid.childCount>0)
            {
                OpenUIWindow(WindowName.EditHomeworkWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.EditHomeworkWindow, "InitData", tempTeaClassInfo, 2);
            }
        };

        //查看学生
        EventTriggerListener.Get(btn_checkStudent).onClick = delegate
        {
            if (grid.childCount > 0)
            {
                OpenUIWindow(WindowName.StudentWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.StudentWindow, "InitData", tempTeaClassInfo.classId);
            }
        };

        //新建班级
        EventTriggerListener.Get(btn_addClass).onClick = delegate
        {
            OpenUIWindow(WindowName.CreateClassWindow.ToString());
        };

        EventTriggerListener.Get(window.gameObject).my_DragEnd = delegate
        {
            // Same paging rule as ClassRoomWindow but triggered at bar value 1: nothing is
            // requested until a first reply sets sumPage, and a reply is used only if currentPage
            // has not moved since the request.
            if (bar.GetComponent<Scrollbar>().value == 1 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                MidaFenGameNet.GetInstance().GetClassInfoList(requestPage, data => { if (requestPage == currentPage) ClassInfoServer(data); });
            }
        };
    }

    void OnEnable()
    {
        GameManager.Instance.teaSongInfoList.Clear();
        GameManager.Instance.IsAssignHomework = false;
        GameManager.Instance.bool_reFresh =true;

        // Any other previous window leaves the current list, scroll position and selection as they
        // were.
        switch (GameManager.Instance.ChooseWindowName)
        {   //点击智慧课堂和班级管理时
            case WindowName.WisdomClassWindow:
            case WindowName.ClassMenuWindow:
                noWindow.Show();
                InitData();
                classInfoList.Clear();
                if (classInfoList.Count>0)
                {
                    noWindow.Hide();
                    for (int i = 0; i < classInfoList.Count; i++)
                    {
                        CreatPrefab(classInfoList[i]);
                    }
                    grid.GetChild(0).GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    currentPage=1;
                    sumPage=0;
                    // The reply is used only while currentPage is still 1, so replies arriving
                    // after page 1 was added are ignored.
                    MidaFenGameNet.GetInstance().GetClassInfoList(1, data => { if (currentPage == 1) ClassInfoServer(data); });
                }
                bar.GetComponent<Scrollbar>().value = 0;
                break;
            default:
                break;
        }
        //保存选择窗口返回管理的窗口
        GameManager.Instance.ChooseWindowName =WindowName.LocalClassRoomWindow;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Handler for the "ReFreesh" event: clears items and stored classes, resets paging and
    /// requests page 1; the parameters are ignored.
    /// </summary>
    public void ReFresh(object[] param)
    {
        InitData();
        classInfoList.Clear();
        currentPage = 1;
        sumPage = 0;
        MidaFenGameNet.GetInstance().GetClassInfoList(1, data => { if (currentPage == 1) ClassInfoServer(data); });
    }

    private void InitData()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while the loop
        // walks every index.
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        bar.GetComponent<Scrollbar>().value = 0;
    }

    private void BeginClass(JsonData data)
    {
        
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            // After the start request succeeds, the selection token is reset to the user's own
            // token before SetClassRoomWindow opens.
            GameManager.Instance.selectToken = GameManager.Instance.userInfo.token;
            OpenUIWindow(WindowName.SetClassRoomWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.SetClassRoomWindow, "InitData", tempTeaClassInfo.classId);
        }
    }

    /* 根据服务器返回链表，更新数据 */
    public void ClassInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData serviceInfo = data["serviceInfo"];

            if (serviceInfo.Count > 0)
            {
                noWindow.Hide();

                List<TeaClassInfo> listInfo = JsonMapper.ToObject<List<TeaClassInfo>>(serviceInfo.ToJson());
                sumPage = int.Parse(data["sumPage"].ToString());

                // Each page is appended, so classInfoList grows alongside the grid instead of
                // being replaced.
                classInfoList.AddRange(listInfo); 

                for (int i = 0; i < listInfo.Count; i++)
                {
                    CreatPrefab(listInfo[i]);
                }

                if (currentPage == 1)
                {
                    // Turning this toggle on fires the listener set in CreatPrefab, which fills
                    // tempTeaClassInfo.
                    grid.GetChild(0).GetComponent<Toggle>().isOn = true;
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

    private void CreatPrefab(TeaClassInfo tempInfo)
    {
        GameObject prefab = Resources.Load("PrefabData/classRoomInfoEle") as GameObject;

        GameObject go = Instantiate(prefab, grid) as GameObject;
        go.name =tempInfo.classId.ToString();

        go.transform.Find("className").GetComponent<Text>().text = tempInfo.className;
        go.transform.Find("teacherName").GetComponent<Text>().text = tempInfo.teacherName;
        go.transform.Find("teacherCount").GetComponent<Text>().text = tempInfo.teachCount.ToString();
        go.transform.Find("studentCount").GetComponent<Text>().text = tempInfo.studentCount.ToString();

        // Sharing the grid's ToggleGroup keeps at most one item on, so tempTeaClassInfo matches
        // the last item switched on.
        go.GetComponent<Toggle>().group = grid.GetComponent<ToggleGroup>();
        go.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
        {
            // Only the toggle turning on updates the selection; the one turning off is ignored.
            if (isOn)
            {
                tempTeaClassInfo = tempInfo;
            }
        });

    }
}
