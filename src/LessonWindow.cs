/*
 * Lists courses and videos as buttons whose ids and lock states come from a server reply requested
 * on every enable. InfoServer renames each button to its course id and shows or hides its "lock"
 * child, and the click handlers read both at click time. An unlocked course sets the current song
 * info and opens LDCourseWindow, while an unlocked video opens VideoClassWindow and sends it the
 * id through "InitData".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

public class LessonWindow : BaseUIWindow
{

    private GameManager gameManager;
    private GameObject btn_back;
    private GameObject object_toastTip;

    private Transform coursePar;
    private Transform videoPar;

    // Use this for initialization
    void Awake()
    {
        gameManager = GameManager.Instance;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        btn_back = transform.Find("Btn_Back").gameObject;
        coursePar = transform.Find("Btn/course");
        videoPar = transform.Find("Btn/video");
        object_toastTip = transform.Find("Toast").gameObject;

        // Homework mode asks SelectSongWindow to show its exit prompt instead of navigating;
        // otherwise class mode returns to ClassMenuWindow and normal mode to MainWindow.
        RegisterEventClick("Btn_Back", (go) =>
        {
            if (gameManager.IsAssignHomework)
            {
                MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "ExitTip", null);
            }
            else if (GameManager.Instance.bool_class)
            {
                OpenUIWindow(WindowName.ClassMenuWindow.ToString());
            }
            else
            {
                OpenUIWindow(WindowName.MainWindow.ToString());
            }
        },false);

        for (int i = 0; i < coursePar.childCount; i++)
        {
            // Declared inside the loop so each handler captures its own button.
            GameObject temp = coursePar.GetChild(i).gameObject;
            RegisterEventClick(temp, (go) =>
            {
                // Clicks on a locked course are ignored.
                if (temp.transform.Find("lock").gameObject.activeSelf)
                {
                }
                else
                {
                    // The name must be numeric, which holds once InfoServer has renamed the button
                    // to its course id.
                    int id = int.Parse(temp.name);
                    gameManager.SetCurrentSongInfo(2, id);
                    OpenUIWindow(WindowName.LDCourseWindow.ToString());
                }
            },false);

        }

        for (int i = 0; i < videoPar.childCount; i++)
        {
            GameObject temp = videoPar.GetChild(i).gameObject;
            RegisterEventClick(temp, (go) =>
            {
                if (temp.transform.Find("lock").gameObject.activeSelf)
                {
                    // Locked videos show the toast on every platform except the Windows player.
                    if (Application.platform != RuntimePlatform.WindowsPlayer)
                    {
                        ShowToast();
                    }
                }
                else
                {
                    int name = int.Parse(temp.name);
                    OpenUIWindow(WindowName.VideoClassWindow.ToString());
                    MsgDispatcher.SendEvent(this, WindowName.VideoClassWindow, "InitData", new object[] { name });
                }
            },false);

        }

    }
    void OnEnable()
    {
        // Marks this window as the source, so LDCourseWindow reinitializes its data on its next
        // enable.
        MidaFenGameNet.GetInstance().CourseStateInfo(InfoServer);
        GameManager.Instance.ChooseWindowName = WindowName.LessonWindow;
    }
    void ShowToast()
    {
        object_toastTip.Show();
        // The toast hides itself after 2.5 through DelayDoRealTime.
        CommonInterface.GetInstance().DelayDoRealTime(() => {
            object_toastTip.Hide();
        }, 2.5f);
    }

    void InfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string mes = data["message"].ToString();
        // Both fields must match; any other reply leaves buttons with their previous names and
        // locks.
        if (code == "200" && mes == "success")
        {
            JsonData videoInfo = data["videoInfo"];
            JsonData courseInfo = data["courseInfo"];
            List<CourseInfo> course = JsonMapper.ToObject<List<CourseInfo>>(courseInfo.ToJson());
            List<CourseInfo> video = JsonMapper.ToObject<List<CourseInfo>>(videoInfo.ToJson());
            // Buttons are matched to reply entries by index, so the reply needs at least as many
            // entries as buttons; extra entries are ignored, and courseState 1 is treated as
            // unlocked.
            for (int i = 0; i < coursePar.childCount; i++)
            {
                GameObject temp = coursePar.GetChild(i).gameObject;
                temp.name = course[i].courseId.ToString();
                if (course[i].courseState == 1)
                {
                    temp.transform.Find("lock").gameObject.Hide();
                }
                else
                {
                    temp.transform.Find("lock").gameObject.Show();
                }
            }
            for (int i = 0; i < videoPar.childCount; i++)
            {
                GameObject temp = videoPar.GetChild(i).gameObject;
                temp.name = video[i].courseId.ToString();
                if (video[i].courseState == 1)
                {
                    temp.transform.Find("lock").gameObject.Hide();
                }
                else
                {
                    temp.transform.Find("lock").gameObject.Show();
                }
            }
        }

    }
}
