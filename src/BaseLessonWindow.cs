/*
 * Shows an entry screen that opens BaseSkillWindow in one of three modes and records itself as the
 * window to return to. Each skill button opens BaseSkillWindow and sends its InitData event a mode
 * number: 1 for time, 2 for speed, 3 for dynamics. OnEnable stores this window as
 * GameManager.ChooseWindowName, the window ABWindow reopens when a session ends.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 类说明:进入艺教场的场景
/// </summary>
public class BaseLessonWindow : BaseUIWindow
{
    // 返回按钮
    private GameObject btn_back;

    // 时长
    private GameObject btn_time;

    // 速度
    private GameObject btn_apped;

    // 力度
    private GameObject btn_power;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        btn_back = transform.Find("Btn_Back").gameObject;

        btn_time = transform.Find("Btn/btnTime").gameObject;
        btn_apped = transform.Find("Btn/btnSpeed").gameObject;
        btn_power = transform.Find("Btn/btnDynamic").gameObject;

        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.MainWindow.ToString());
        };

        EventTriggerListener.Get(btn_time).onClick = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.BaseSkillWindow.ToString());
            // The mode number is the only difference between the three skill handlers.
            MsgDispatcher.SendEvent(this, WindowName.BaseSkillWindow, "InitData", 1);
        };

        EventTriggerListener.Get(btn_apped).onClick = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.BaseSkillWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.BaseSkillWindow, "InitData", 2);
        };

        EventTriggerListener.Get(btn_power).onClick = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.BaseSkillWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.BaseSkillWindow, "InitData", 3);
        };
    }

    private void OnEnable()
    {
        // This is set on every activation, so coming back here makes this window the return target
        // again.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.BaseLessonWindow;
    }

}
