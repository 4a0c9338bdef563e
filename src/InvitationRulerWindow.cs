/*
 * Sets up a fixed window shown in normal mode, with three buttons wired in Awake. One closes the
 * window, one opens the invitation share window, and one opens an external web page in the system
 * browser.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvitationRulerWindow : BaseUIWindow
{

    private GameObject btn_close;
    private GameObject btn_share;
    private GameObject btn_join;
    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Fixed;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        // Each child name must match the prefab exactly: Find returns null for a missing child,
        // and reading gameObject from it then throws.
        btn_close = transform.Find("Btn_Back").gameObject;
        btn_share = transform.Find("btn_share").gameObject;
        btn_join = transform.Find("btn_join").gameObject;
        EventTriggerListener.Get(btn_close).onClick = go =>
        {
            CloseUIWindow();
        };
        EventTriggerListener.Get(btn_share).onClick = go =>
        {
            OpenUIWindow(WindowName.InvitationShareWindow.ToString());
        };
        EventTriggerListener.Get(btn_join).onClick = go =>
        {
            Application.OpenURL("http://www.baidu.com");
        };
    }
}
