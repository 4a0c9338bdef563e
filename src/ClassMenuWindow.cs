/*
 * Class menu that opens the song library, lesson, collection and classroom setup windows; the
 * three song routes first call SetCurrentSongInfo with their own argument pairs. Ending the class
 * goes through a confirm tip that clears GameManager.bool_class and returns to
 * LocalClassRoomWindow.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 此类以视图为依据分成三部分
/// 第一部分：生命周期函数
/// 第二部分：数据处理函数
/// 第三部分：按钮点击处理
/// </summary>
public class ClassMenuWindow : BaseUIWindow
{
    #region 窗口控件变量

    GameObject btn_back;
    GameObject btn_popMusic;
    GameObject btn_course;
    GameObject btn_myCollect;
    GameObject btn_reset;
    GameObject btn_endClass;

    GameObject btn_ok;
    GameObject btn_cancel;
    GameObject tips;
    #endregion

    #region 窗口业务变量

    #endregion

    #region 窗口的生命周期函数

    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Normal;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        btn_back = transform.Find("Btn_Back").gameObject;
        btn_popMusic = transform.Find("grid/song").gameObject;
        btn_course = transform.Find("grid/course").gameObject;
        btn_myCollect = transform.Find("grid/collect").gameObject;
        btn_reset = transform.Find("btn_reset").gameObject;
        btn_endClass = transform.Find("btn_endClass").gameObject;

        tips = transform.Find("tip").gameObject;
        btn_ok = transform.Find("tip/btn_ok").gameObject;
        btn_cancel = transform.Find("tip/btn_close").gameObject;

        EventTriggerListener.Get(btn_back).onClick = (GameObject go) =>
        {
            OpenUIWindow(WindowName.LocalClassRoomWindow.ToString());
        };

        EventTriggerListener.Get(btn_popMusic).onClick = (GameObject go) =>
        {
            // Only this route closes the menu before opening the next window.
            Singleton<GameManager>.Instance.SetCurrentSongInfo(1, 14);
            CloseUIWindow();
            OpenUIWindow(WindowName.SongLibraryWindow.ToString());
        };

        EventTriggerListener.Get(btn_course).onClick = (GameObject go) =>
        {
            Singleton<GameManager>.Instance.SetCurrentSongInfo(1, 102);
            OpenUIWindow(WindowName.LessonWindow.ToString());
        };

        EventTriggerListener.Get(btn_myCollect).onClick = (GameObject go) =>
        {
            Singleton<GameManager>.Instance.SetCurrentSongInfo(1, 0);
            OpenUIWindow(WindowName.MyCollectWindow.ToString());
        };

        EventTriggerListener.Get(btn_reset).onClick = (GameObject go) =>
        {
            OpenUIWindow(WindowName.SetClassRoomWindow.ToString());
        };

        EventTriggerListener.Get(btn_endClass).onClick = (GameObject go) =>
        {
            // Ending the class needs confirmation through the tip's own buttons.
            tips.Show();
        };

        EventTriggerListener.Get(btn_ok).onClick = (GameObject go) =>
        {
            // Confirming clears the class flag and leaves for LocalClassRoomWindow; cancelling
            // only hides the tip.
            Singleton<GameManager>.Instance.bool_class = false;
            tips.Hide();
            OpenUIWindow(WindowName.LocalClassRoomWindow.ToString());
        };

        EventTriggerListener.Get(btn_cancel).onClick = (GameObject go) =>
        {
            tips.Hide();
        };
    }

    private void OnEnable()
    {
        // Hides a tip left open when the window was last shown.
        tips.Hide();
        // Set on every show, not once in Awake, because other windows overwrite the same field;
        // ClassEndWindow's back button reads it to return here.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.ClassMenuWindow;
    }
    #endregion

    #region 窗口的数据处理函数

    #endregion

    #region 窗口的按钮点击事件
    #endregion
}
