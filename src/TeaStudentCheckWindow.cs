/*
 * For one homework, lists each student's progress. InitData receives the homework id as a boxed
 * int, clears the grid, resets paging and requests page 1. It also records this window in
 * GameManager.ChooseWindowName. Only page 1 is requested here, and the window has no drag handler.
 * Each row shows the student's name, songs completed, completion and set times, and a state. Its
 * check button opens TeaHomeworkDetailWindow with the homework id and the student's token.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeaStudentCheckWindow : BaseUIWindow
{
    private Transform window;
    private Transform grid;
    private Transform bar;
    private GameObject btn_back;
    private GameObject noWindow;
    private int currentPage;
    private int sumPage;
    private int homeworkId;
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.TeaStudentCheckWindow, "InitData", InitData);
        currentPage = 1;
        sumPage = 0;
        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        btn_back = transform.Find("Btn_Back").gameObject;
        noWindow = transform.Find("noWindow").gameObject;
        EventTriggerListener.Get(btn_back).onClick = go =>
        {
            // Returning does not resend InitData, so TeaCheckWindow keeps its loaded pages.
            OpenUIWindow(WindowName.TeaCheckWindow.ToString());
        };
    }
    public void InitData(params object[] param)
    {
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        currentPage = 1;
        sumPage = 0;
        bar.GetComponent<Scrollbar>().value = 1;
        // Unboxing cast: TeaCheckWindow sends tempInfo.homeworkId, and a boxed value of a type
        // other than int throws.
        homeworkId = (int)param[0];
        Debug.LogError(homeworkId);
        // The reply goes straight to InfoServer, with no captured-page check.
        MidaFenGameNet.GetInstance(null).TeaCheckHomework(1, homeworkId, InfoServer);
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.TeaStudentCheckWindow;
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
                List<TeaCompletedInfo> list = JsonMapper.ToObject<List<TeaCompletedInfo>>(info.ToJson());
                for (int i = 0; i < list.Count; i++)
                {
                    CreatPrefab(list[i], grid);
                }
                currentPage++;
            }
            else
            {
                // Only an empty first page shows the empty-state panel.
                if (currentPage == 1)
                {
                    noWindow.Show();
                }
            }
        }
    }

    private void CreatPrefab(TeaCompletedInfo tempInfo, Transform par)
    {
        GameObject go = Resources.Load("PrefabData/TeaStudentCheckEle") as GameObject;
        GameObject temp = Instantiate(go, par);
        temp.name = tempInfo.homeworkId.ToString();
        temp.transform.Find("name").GetComponent<Text>().text = tempInfo.studentName;
        temp.transform.Find("count").GetComponent<Text>().text = tempInfo.songComplete.ToString();
        temp.transform.Find("completeTime").GetComponent<Text>().text = tempInfo.completedTime;
        temp.transform.Find("setTime").GetComponent<Text>().text = tempInfo.setTime;
        // The state reads "not completed" when the completed count differs from the total, and
        // "completed" when they are equal: 2 of 3 songs is not completed, 3 of 3 is completed.
        if (tempInfo.songComplete != tempInfo.songTatal)
        {
            temp.transform.Find("state").GetComponent<Text>().text = "未完成";
        }
        else
        {
            temp.transform.Find("state").GetComponent<Text>().text = "已完成";
        }
        GameObject btn_check = temp.transform.Find("check").gameObject;
        RegisterButtonClick(btn_check, () =>
        {
            OpenUIWindow(WindowName.TeaHomeworkDetailWindow.ToString());
            // The homework id goes first and the student token second, the order
            // TeaHomeworkDetailWindow.InitData reads them in.
            MsgDispatcher.SendEvent(this, WindowName.TeaHomeworkDetailWindow, "InitData", SystemTool.GetObjectAry(tempInfo.homeworkId, tempInfo.studentToken));
        }, true);
    }


}
