/*
 * Shows the teacher's classes as a paged, scrollable list of items fetched from the server.
 * OnEnable clears the grid, resets paging and requests page 1. Each successful reply goes through
 * ClassInfoServer, which builds one item per class and advances currentPage. Dragging the window
 * while the scrollbar sits at 0 asks for the next page until currentPage passes sumPage. An item's
 * check button opens ClassRoomRecordWindow and sends it that class's id and teach count.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System.Collections.Generic;

/* 我的班级班级记录详情面板 */
public class ClassRoomWindow : BaseUIWindow
{
    private Transform window;
    private Transform grid;
    private Transform bar;

    private GameObject btn_back;
    private GameObject noWindow;

    /// <summary>
    /// Next page to request; starts at 1 and rises by one for each non-empty reply.
    /// </summary>
    private int currentPage;
    /// <summary>
    /// Total page count from the latest non-empty reply. While it is 0 the drag check currentPage
    /// &lt;= sumPage (1 &lt;= 0) fails, so no further page is requested before the first data
    /// arrives.
    /// </summary>
    private int sumPage;

    // Use this for initialization
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;//窗体的显示类型：隐藏其他界面

        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");

        btn_back = transform.Find("Btn_Back").gameObject;
        noWindow = transform.Find("noWindow").gameObject;

        EventTriggerListener.Get(btn_back).onClick = delegate
        {
            OpenUIWindow(WindowName.WisdomClassWindow.ToString());
        };

        EventTriggerListener.Get(window.gameObject).my_DragEnd = delegate
        {
            // Requests the next page only when the bar is at 0 and pages remain. currentPage
            // advances only after a non-empty reply, so repeated drags before a reply ask for the
            // same page again; only a reply for the still-current page is used, so it is added once.
            if (bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                MidaFenGameNet.GetInstance().GetClassInfoList(requestPage, data => { if (requestPage == currentPage) ClassInfoServer(data); });
            }
        };
    }

    void OnEnable()
    {
        grid.gameObject.DestroyChild();
        currentPage = 1;
        sumPage = 0;
        bar.GetComponent<Scrollbar>().value = 1;

        // The page-1 reply is used only while currentPage is still 1, so a late duplicate arriving
        // after page 1 was added is dropped.
        MidaFenGameNet.GetInstance().GetClassInfoList(1, data => { if (currentPage == 1) ClassInfoServer(data); });

        //保存选择窗口返回管理的窗口
        GameManager.Instance.ChooseWindowName = WindowName.ClassRoomWindow;
    }


    /* 根据服务器返回链表，更新数据 */
    private void ClassInfoServer(JsonData data)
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

                for (int i = 0; i < listInfo.Count; i++)
                {
                    CreatPrefab(listInfo[i]);
                }

                // Example: with sumPage 3, pages 1 to 3 bring currentPage to 4; after that 4 <= 3
                // fails and drags stop requesting.
                currentPage++;
            }
            else if (currentPage == 1)
            {
                noWindow.Show();
            }
        }
    }

    private void CreatPrefab(TeaClassInfo tempInfo)
    {
        GameObject prefab = Resources.Load("PrefabData/classRoomItem") as GameObject;

        GameObject go = Instantiate(prefab, grid) as GameObject;
        go.name = tempInfo.classId.ToString();

        go.transform.Find("name").GetComponent<Text>().text = tempInfo.className;
        go.transform.Find("teacher").GetComponent<Text>().text = tempInfo.teacherName;
        go.transform.Find("count").GetComponent<Text>().text = tempInfo.teachCount.ToString();

        GameObject btn_check = go.transform.Find("check").gameObject;
        // The delegate captures this item's own data, so each check button reports its own class
        // id and count.
        int tempCount = tempInfo.teachCount;
        EventTriggerListener.Get(btn_check).onClick = delegate
        {
            OpenUIWindow(WindowName.ClassRoomRecordWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.ClassRoomRecordWindow, "InitData",tempInfo.classId.ToString(), tempCount);
        };
    }
}
