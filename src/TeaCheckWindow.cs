/*
 * Shows a paged list of the homework set for one class. InitData receives the class id, resets
 * paging and the row counter, and requests page 1. Ending a drag with the scrollbar at 0 requests
 * the next page while pages remain. InfoServer appends rows and advances currentPage. Each request
 * captures its page number, and a reply is dropped when currentPage has moved on since. Each row's
 * check button opens TeaStudentCheckWindow and sends it the homework id.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeaCheckWindow : BaseUIWindow
{

    private Transform window;
    private Transform grid;
    private Transform bar;
    private GameObject btn_back;
    private GameObject noWindow;
    /// <summary>
    /// Next page to request, starting at 1; sumPage is the server's page count and stays 0 until a
    /// non-empty reply, so no drag can load more before then.
    /// </summary>
    private int currentPage;
    private int sumPage;
    private string classId;
    /// <summary>
    /// Running row number shown in each row, continued across pages: two pages of 10 rows are
    /// numbered 1 to 20.
    /// </summary>
    private int index;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.TeaCheckWindow, "InitData", InitData);
        currentPage = 1;
        sumPage = 0;
        index = 1;
        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        btn_back = transform.Find("Btn_Back").gameObject;
        noWindow = transform.Find("noWindow").gameObject;
        EventTriggerListener.Get(btn_back).onClick = go =>
        {
            OpenUIWindow(WindowName.TeaHomeworkWindow.ToString());
        };
        EventTriggerListener.Get(window.gameObject).my_DragEnd = go =>
        {
            // With sumPage 3, loading page 3 makes currentPage 4, so later drags request nothing.
            if (bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                // If two drags fire before a reply, both ask for the same page. The first reply
                // advances currentPage, so the second no longer matches and is dropped, and that
                // page is not added twice.
                MidaFenGameNet.GetInstance(null).TeaGetHomeworkList(requestPage, classId, data => { if (requestPage == currentPage) InfoServer(data); });
            }
        };
    }
    void InitData(params object[] param)
    {
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        currentPage = 1;
        sumPage = 0;
        index = 1;
        bar.GetComponent<Scrollbar>().value = 1;
        classId = param[0].ToString();
        int requestPage = currentPage;
        MidaFenGameNet.GetInstance(null).TeaGetHomeworkList(requestPage, classId, data => { if (requestPage == currentPage) InfoServer(data); });
        // Records this window in GameManager, where StudentWindow looks up the target of its
        // refresh event.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.TeaCheckWindow;
    }
    private void InfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData info = data["serviceInfo"];
            if (info.Count > 0)
            {
                noWindow.Hide();
                List<TeaHomeworkList> list = JsonMapper.ToObject<List<TeaHomeworkList>>(info.ToJson());
                // Parsed from the same reply; int.Parse throws if the field is missing or not a
                // number.
                sumPage = int.Parse(data["sumPage"].ToString());
                for (int i = 0; i < list.Count; i++)
                {
                    CreatPrefab(list[i], grid);
                    index++;
                }
                currentPage++;
            }
            else
            {
                // An empty page shows the empty-state panel only when it is page 1. An empty later
                // page leaves the rows in place and does not advance currentPage.
                if (currentPage == 1)
                {
                    noWindow.Show();
                }
            }
        }
    }

    private void CreatPrefab(TeaHomeworkList tempInfo, Transform par)
    {
        GameObject go = Resources.Load("PrefabData/TeaCheckEle") as GameObject;
        GameObject temp = Instantiate(go, par);
        temp.name = tempInfo.homeworkId.ToString();
        temp.transform.Find("index").GetComponent<Text>().text = index.ToString();
        temp.transform.Find("name").GetComponent<Text>().text = tempInfo.teacherName;
        temp.transform.Find("time").GetComponent<Text>().text = tempInfo.completeTime;
        // State 1 reads "completed (done/total)", 2 reads "not completed (done/total)" and 3 reads
        // "expired"; any other value keeps the prefab's text.
        switch (tempInfo.state)
        {
            case 1:
                temp.transform.Find("state").GetComponent<Text>().text = "已完成(" + tempInfo.completedStudent + "/" + tempInfo.totalStudent + ")";
                break;
            case 2:
                temp.transform.Find("state").GetComponent<Text>().text = "未完成(" + tempInfo.completedStudent + "/" + tempInfo.totalStudent + ")";
                break;
            case 3:
                temp.transform.Find("state").GetComponent<Text>().text = "已过期";
                break;
        }
        GameObject btn_check = temp.transform.Find("check").gameObject;
        RegisterButtonClick(btn_check, () =>
        {
            // Opening first matters when the target window does not exist yet: it registers its
            // InitData handler in its own Awake.
            OpenUIWindow(WindowName.TeaStudentCheckWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.TeaStudentCheckWindow, "InitData", tempInfo.homeworkId);
        }, true);
    }
}
