/*
 * Class menu whose buttons each open another window; two record buttons both lead to
 * ClassRoomWindow. On enable, arriving from the main window shows the teacher set of buttons on
 * the Windows editor and player, and the student set on any other platform. Arriving from anywhere
 * else keeps whatever was last shown. The window then records itself as ChooseWindowName, which
 * other windows such as the video window use to return here.
 */
using UnityEngine;

public class WisdomClassWindow : BaseUIWindow
{
    /// <summary>
    /// 返回.
    /// </summary>
    GameObject btn_back;
    /// <summary>
    /// 查看家庭作业.
    /// </summary>
    GameObject btn_homework;
    /// <summary>
    /// 课堂记录.
    /// </summary>
    GameObject btn_stuClassRecord;
    /// <summary>
    /// 布置作业.
    /// </summary>
    GameObject btn_setHomework;
    /// <summary>
    /// 订正作业.
    /// </summary>
    GameObject btn_correct;
    /// <summary>
    /// 开始上课.
    /// </summary>
    GameObject btn_classRoom;
    /// <summary>
    /// 课堂记录.
    /// </summary>
    GameObject btn_teaClassRecord;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_homework = transform.Find("grid/homework").gameObject;
        btn_setHomework = transform.Find("grid/setHomework").gameObject;
        btn_correct = transform.Find("grid/correct").gameObject;
        btn_classRoom = transform.Find("grid/classRoom").gameObject;
        btn_teaClassRecord = transform.Find("grid/teaclassRecord").gameObject;
        btn_stuClassRecord = transform.Find("grid/stuclassRecord").gameObject;

        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.MainWindow.ToString());
        };
        EventTriggerListener.Get(btn_homework).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.HomeworkWindow.ToString());
        };
        // The student and teacher record buttons both open ClassRoomWindow; which one is visible
        // depends on the platform check in OnEnable.
        EventTriggerListener.Get(btn_stuClassRecord).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.ClassRoomWindow.ToString());
        };
        EventTriggerListener.Get(btn_setHomework).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.TeaHomeworkWindow.ToString());
        };
        EventTriggerListener.Get(btn_classRoom).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.LocalClassRoomWindow.ToString());
        };
        EventTriggerListener.Get(btn_teaClassRecord).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.ClassRoomWindow.ToString());
        };
        EventTriggerListener.Get(btn_correct).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.CorrectStudentWindow.ToString());
        };
    }

    void OnEnable()
    {
        // The button set is chosen only when arriving from the main window; returning from a child
        // window keeps the set already shown.
        if (Singleton<GameManager>.Instance.ChooseWindowName == WindowName.MainWindow)
        {
            // The Windows editor and player get the teacher buttons (set homework, correct,
            // teacher record, start class), and every other platform gets the student ones.
            if (Application.platform == RuntimePlatform.WindowsEditor
                || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                btn_homework.Hide();
                btn_stuClassRecord.Hide();
                btn_setHomework.Show();
                btn_correct.Show();
                btn_teaClassRecord.Show();
                btn_classRoom.Show();
            }
            else
            {
                btn_homework.Show();
                btn_stuClassRecord.Show();
                btn_setHomework.Hide();
                btn_correct.Hide();
                btn_teaClassRecord.Hide();
                btn_classRoom.Hide();
            }
        }

        // Set on every enable, so windows opened from here, such as the video window's back and
        // stop buttons, come back to this window.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.WisdomClassWindow;
    }
}
