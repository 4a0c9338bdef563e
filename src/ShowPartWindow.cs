/*
 * Menu screen whose back button opens MainWindow while the other two open LevelModeWindow or
 * PKWindow. Handlers are attached once in Awake, and each enable records this window in
 * GameManager.ChooseWindowName, the value other windows read to find where the user came from.
 */
using LitJson;
using UnityEngine;

public class ShowPartWindow : BaseUIWindow {

    /// <summary>
    /// 返回按钮部分
    /// </summary>
    private GameObject btn_back;
    /// <summary>
    /// 基础练习
    /// </summary>
    private GameObject btn_levelMode;
    /// <summary>
    /// pk模式
    /// </summary>
    private GameObject btn_pk;

    // Use this for initialization
    void Awake() {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        btn_back = this.transform.Find("Btn_Back").gameObject;
        btn_levelMode = this.transform.Find("grid/levelMode").gameObject;
        btn_pk = this.transform.Find("grid/pk").gameObject;

        EventTriggerListener.Get(btn_back).onClick = (GameObject go) => {
            OpenUIWindow(WindowName.MainWindow.ToString());
        };
        EventTriggerListener.Get(btn_levelMode).onClick = (GameObject go) => {
            OpenUIWindow(WindowName.LevelModeWindow.ToString());
        };
        EventTriggerListener.Get(btn_pk).onClick = (GameObject go) => {
            OpenUIWindow(WindowName.PKWindow.ToString());
        };
	}

    private void OnEnable() {
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.ShowPartWindow;
    }
}
