/*
 * Rule window with the HideOther show mode, whose only behaviour is a back button that opens the
 * level mode window.
 */
using UnityEngine;

public class LevelRuleWindow : BaseUIWindow {
    GameObject btn_back;

    void Awake() {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        btn_back = transform.Find("Btn_Back").gameObject;
        EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = go => {
            OpenUIWindow(WindowName.LevelModeWindow.ToString());
        };
    }
}
