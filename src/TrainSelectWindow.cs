/*
 * Menu window with three buttons that open the song library, grade and shared-library windows,
 * plus a back button to the main window. Each time it is enabled, it clears the share-song flag
 * and records itself as the current choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainSelectWindow : BaseUIWindow
{
    #region Member
    private GameObject btn_back;

    private GameObject btn_library;
    private GameObject btn_grade;
    private GameObject btn_share;
    #endregion

    #region Built-in

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        btn_back = transform.Find("Btn_Back").gameObject;
        btn_library = transform.Find("grid/library").gameObject;
        btn_grade = transform.Find("grid/grade").gameObject;
        btn_share = transform.Find("grid/share").gameObject;
        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go) {

            OpenUIWindow(WindowName.MainWindow.ToString());
        };

        EventTriggerListener.Get(btn_library).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.SongLibraryWindow.ToString());
        };
        EventTriggerListener.Get(btn_grade).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.GradeWindow.ToString());
        };
        EventTriggerListener.Get(btn_share).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.ShareLibraryWindow.ToString());
        };
    }
    private void OnEnable()
    {
        // Reset on every enable, whatever value the previous window left in it.
        Singleton<GameManager>.Instance.bool_shareSong = false;
        // Recorded so that other windows, such as TipsWindow after a save, can return here.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.TrainSelectWindow;
    }

    #endregion

    #region Custom event



    #endregion

    #region PrivateFunction

    #endregion
}
