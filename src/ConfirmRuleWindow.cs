/*
 * Shows the rule page and, on back, resets its scrollbar to 1 before opening the ConfirmWindow, so
 * the page starts from the same end when reopened; on 1080 ratio screens the back button is
 * shifted by pos1080.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmRuleWindow : BaseUIWindow
{
    private GameObject btn_back;
    private GameObject scrollbar;
    private GameObject window;
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        btn_back = transform.Find("Btn_Back").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = (GameObject go) =>
        {
            scrollbar.GetComponent<Scrollbar>().value = 1;
            OpenUIWindow(WindowName.ConfirmWindow.ToString());
        };
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
            btn_back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
    }

}
