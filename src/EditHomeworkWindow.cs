/*
 * Edits and sends a homework assignment for one class. The class and the caller kind arrive
 * through the InitData event. The song list lives in GameManager.teaSongInfoList, shared through
 * the singleton, and OnEnable and the ReFreshData event rebuild grid from it, numbering from 1.
 * Assigning sends the class id, the message, the due time and the list as JSON; on success the
 * list is cleared and the window returns to TeaHomeworkWindow or LocalClassRoomWindow according to
 * windowMark.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class EditHomeworkWindow : BaseUIWindow
{
    /// <summary>
    /// 1:从老师作业界面点击来的 2：从本地窗口点击来的
    /// </summary>
    int windowMark = 1;

    private Transform window;

    private Transform grid;

    private Transform bar;

    private GameObject btn_back;

    private GameObject timePage;

    private GameObject btn_library;

    private GameObject btn_course;

    private GameObject btn_assignHomework;

    private GameObject btn_cancel;

    private GameObject object_toastTip;

    private GameObject exitTip;

    private GameObject btn_closeTip;

    private GameObject btn_cancelTip;

    private Text dayTime;

    private Text hourTime;

    private Text className;

    private InputField homeworkWord;

    /// <summary>
    /// Class received through the InitData event; its classId goes into the assignment, so InitData
    /// must have been sent before assigning.
    /// </summary>
    private TeaClassInfo tempTeaClassInfo;

    private void Awake()
    {
        // Registers the two events other windows send to this one, then looks up the children and
        // wires the buttons.
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        MsgDispatcher.RegisterEvent(this, WindowName.EditHomeworkWindow, "InitData", InitData);
        MsgDispatcher.RegisterEvent(this, WindowName.EditHomeworkWindow, "ReFreshData", ReFreshData);
        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        timePage = transform.Find("Time").gameObject;
        object_toastTip = transform.Find("Toast").gameObject;
        className = transform.Find("className").GetComponent<Text>();
        dayTime = transform.Find("Time/Data/data").GetComponent<Text>();
        hourTime = transform.Find("Time/Hour/hour").GetComponent<Text>();
        homeworkWord = transform.Find("teacherWord").GetComponent<MyInputFiled>();
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_library = transform.Find("Btn/library").gameObject;
        btn_course = transform.Find("Btn/course").gameObject;
        btn_assignHomework = transform.Find("Btn/assignHomework").gameObject;
        btn_cancel = transform.Find("Btn/cancel").gameObject;
        exitTip = transform.Find("Tip").gameObject;
        btn_closeTip = transform.Find("Tip/confirm").gameObject;
        btn_cancelTip = transform.Find("Tip/cancel").gameObject;

        timePage.AddComponent<SetTimeData>();

        EventTriggerListener.Get(btn_back).onClick = (go) =>
        {
            // A nonempty grid means songs are pending, so the exit tip asks first; otherwise it
            // returns to TeaHomeworkWindow when windowMark is 1 and to LocalClassRoomWindow for
            // any other value.
            if (grid.childCount > 0)
            {
                exitTip.Show();
            }
            else
            {
                if (windowMark == 1)
                {
                    OpenUIWindow(WindowName.TeaHomeworkWindow.ToString());
                }
                else
                {
                    OpenUIWindow(WindowName.LocalClassRoomWindow.ToString());
                }
            }
        };

        EventTriggerListener.Get(btn_library).onClick = (go) =>
        {
            // Both song buttons set the same song info and the IsAssignHomework flag, then open a
            // song source window with SelectSongWindow on top.
            Singleton<GameManager>.Instance.SetCurrentSongInfo(1, 14);
            Singleton<GameManager>.Instance.IsAssignHomework = true;
            OpenUIWindow(WindowName.SongLibraryWindow.ToString());
            OpenUIWindow(WindowName.SelectSongWindow.ToString());
        };
        EventTriggerListener.Get(btn_course).onClick = (go) =>
        {
            Singleton<GameManager>.Instance.SetCurrentSongInfo(1, 14);
            Singleton<GameManager>.Instance.IsAssignHomework = true;
            OpenUIWindow(WindowName.LessonWindow.ToString());
            OpenUIWindow(WindowName.SelectSongWindow.ToString());
        };
        EventTriggerListener.Get(btn_assignHomework).onClick = (go) =>
        {
            if (grid.childCount > 0)
            {
                // At least one song must be listed and both time texts must be longer than 2
                // characters; either failure gives the same toast.
                if (dayTime.text.Length > 2 && hourTime.text.Length > 2)
                {
                    TeaAssignHomework assignInfo = new TeaAssignHomework();
                    assignInfo.classId = tempTeaClassInfo.classId.ToString();
                    assignInfo.sendword = homeworkWord.text;
                    // dayTime is parsed with the current culture and rewritten as yyyy.MM.dd, then
                    // joined to the hour text with a space; text DateTime.Parse cannot read throws
                    // here.
                    System.DateTime date = System.DateTime.Parse(dayTime.text);
                    assignInfo.completedTime = date.ToString("yyyy.MM.dd") + " " + hourTime.text;
                    // The whole shared list is sent as one JSON string.
                    assignInfo.homeworkSongInfo = JsonMapper.ToJson(Singleton<GameManager>.Instance.teaSongInfoList);
                    MidaFenGameNet.GetInstance().AssignHomework(assignInfo, InfoServer);

                }
                else
                {
                    ToastTipFunction("请完整填写作业信息");
                }
            }
            else
            {
                ToastTipFunction("请完整填写作业信息");
            }
        };

        EventTriggerListener.Get(btn_cancel).onClick = (go) =>
        {
            // Cancel and the tip's confirm both drop the pending songs and go to
            // TeaHomeworkWindow, whatever windowMark holds.
            Singleton<GameManager>.Instance.teaSongInfoList.Clear();
            OpenUIWindow(WindowName.TeaHomeworkWindow.ToString());
        };
        EventTriggerListener.Get(btn_closeTip).onClick = (go) =>
        {
            Singleton<GameManager>.Instance.teaSongInfoList.Clear();
            OpenUIWindow(WindowName.TeaHomeworkWindow.ToString());
        };
        EventTriggerListener.Get(btn_cancelTip).onClick = (go) =>
        {
            exitTip.Hide();
        };
    }

    void OnEnable()
    {
        // Destroy is deferred, so indexing up to childCount clears every old item.
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }

        // Only arrivals from TeaHomeworkWindow or LocalClassRoomWindow reset the scroll, the due
        // time and the default message; coming back from other windows keeps what was entered.
        switch (Singleton<GameManager>.Instance.ChooseWindowName)
        {
            case WindowName.TeaHomeworkWindow:
            case WindowName.LocalClassRoomWindow:
                bar.GetComponent<Scrollbar>().value = 1;
                timePage.GetComponent<SetTimeData>().InitTime();
                homeworkWord.text = "请同学们按照老师要求和规定的时间完成家庭作业！";
                break;
            default:
                break;
        }

        for (int i = 0; i < Singleton<GameManager>.Instance.teaSongInfoList.Count; i++)
        {
            TeahomeworkSongInfo tempInfo = Singleton<GameManager>.Instance.teaSongInfoList[i];
            CreatPrefab(tempInfo, grid, i + 1);
        }

        exitTip.Hide();

        // With its own name stored, the next OnEnable skips the reset unless one of the two
        // windows above has set ChooseWindowName again.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.EditHomeworkWindow;
    }

    private void InitData(object[] param)
    {
        // Expects a TeaClassInfo in param[0] and a boxed int in param[1]; other types throw at the
        // casts.
        tempTeaClassInfo = (TeaClassInfo)param[0];
        windowMark = (int)param[1];
        className.text = tempTeaClassInfo.className;
    }

    public void ToastTipFunction(string info, System.Action action = null)
    {
        StartCoroutine(ShowToastTip(info, action));
    }

    private IEnumerator ShowToastTip(string info, System.Action action = null)
    {
        object_toastTip.Show();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        yield return new WaitForSeconds(2.5f);
        object_toastTip.Hide();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        if (action != null)
        {
            action();
        }
    }

    private void ReFreshData(object[] param)
    {
        // Rebuilds grid from the shared list, so the numbers follow list order after edits or
        // deletions.
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }

        for (int i = 0; i < Singleton<GameManager>.Instance.teaSongInfoList.Count; i++)
        {
            TeahomeworkSongInfo tempInfo = Singleton<GameManager>.Instance.teaSongInfoList[i];
            CreatPrefab(tempInfo, grid, i + 1);
        }
    }

    private void InfoServer(JsonData data)
    {
        // On success the list is cleared at once, and the window switch waits for the 2.5-second
        // toast; other replies get no reaction.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            Singleton<GameManager>.Instance.teaSongInfoList.Clear();
            ToastTipFunction("作业发送成功", () =>
            {
                CloseUIWindow();
                if (windowMark == 1)
                {
                    OpenUIWindow(WindowName.TeaHomeworkWindow.ToString());
                    MsgDispatcher.SendEvent(this, WindowName.TeaHomeworkWindow, "ReFreesh");
                }
                else
                {
                    OpenUIWindow(WindowName.LocalClassRoomWindow.ToString());
                }
            });
        }
    }


    /// <summary>
    /// Fills one song item. conditions 1, 2 and 3 label conditionNumber as a minimum combo, a
    /// maximum miss count and a minimum accuracy percent, and studyMode 1 to 3 picks the mode
    /// label; other values keep the template's text.
    /// </summary>
    private void CreatPrefab(TeahomeworkSongInfo tempInfo, Transform par, int index)
    {
        GameObject objResources = Resources.Load("PrefabData/homeworkSongEle") as GameObject;//先从文件加载
        GameObject prefab = GameObject.Instantiate<GameObject>(objResources, par);
        prefab.name = tempInfo.songId.ToString();
        prefab.transform.Find("index").GetComponent<Text>().text = index.ToString();
        prefab.transform.Find("songName").GetComponent<Text>().text = tempInfo.songName;

        switch (tempInfo.conditions)
        {
            case 1:
                prefab.transform.Find("word").GetComponent<Text>().text = "连击数不少于" + tempInfo.conditionNumber;
                break;
            case 2:
                prefab.transform.Find("word").GetComponent<Text>().text = "Miss数不超过" + tempInfo.conditionNumber;
                break;
            case 3:
                prefab.transform.Find("word").GetComponent<Text>().text = "正确率不低于" + tempInfo.conditionNumber + "%";
                break;
        }
        prefab.transform.Find("speed").GetComponent<Text>().text = tempInfo.speed.ToString();
        switch (tempInfo.studyMode)
        {
            case 1:
                prefab.transform.Find("studyType").GetComponent<Text>().text = "趣味模式";
                break;
            case 2:
                prefab.transform.Find("studyType").GetComponent<Text>().text = "晋升模式";
                break;
            case 3:
                prefab.transform.Find("studyType").GetComponent<Text>().text = "鼓谱模式";
                break;
        }

        GameObject btn_edit = prefab.transform.Find("edit").gameObject;
        RegisterButtonClick(btn_edit, () =>
        {
            // EditSongWindow is opened first, then handed this entry.
            OpenUIWindow(WindowName.EditSongWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.EditSongWindow, "InitData", tempInfo);
        }, true);

        GameObject btn_delete = prefab.transform.Find("delete").gameObject;
        RegisterButtonClick(btn_delete, () =>
        {
            // Removes only the first entry with this songId; ReFreshData then rebuilds and
            // renumbers, and the break stops the loop over the list it just changed.
            for (int i = 0; i < Singleton<GameManager>.Instance.teaSongInfoList.Count; i++)
            {
                TeahomeworkSongInfo tempInfo2 = Singleton<GameManager>.Instance.teaSongInfoList[i];
                if (tempInfo2.songId == tempInfo.songId)
                {
                    Singleton<GameManager>.Instance.teaSongInfoList.Remove(tempInfo2);
                    break;
                }
            }
            ReFreshData(null);
        }, true);
    }
}
