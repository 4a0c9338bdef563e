/*
 * Result hub screen whose buttons open the report card, the study record list or the main window.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

public class MyResultWindow : BaseUIWindow
{

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        RegisterEventClick("Btn_Result", go =>
        {
            UIManager.GetInstance().ShowUIWindow(WindowName.ReportCardWindow.ToString());
        }, true);
        RegisterEventClick("Btn_Record",go =>
        {
            UIManager.GetInstance().ShowUIWindow(WindowName.StudyRecordWindow.ToString());
            // The record window is shown first, then told through InitData with argument 1 to load
            // its data.
            MsgDispatcher.SendEvent(this,WindowName.StudyRecordWindow,"InitData",1);
        }, true);
        RegisterEventClick("Btn_Back", go =>
        {
            UIManager.GetInstance().ShowUIWindow(WindowName.MainWindow.ToString());
        }, false);
    }

    void OnEnable()
    {
        // PauseWindow's exit paths open ChooseWindowName, so enabling this window makes it their
        // return target.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.MyResultWindow;
    }
}
