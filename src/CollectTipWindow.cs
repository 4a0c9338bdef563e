/*
 * Shows a pop-up image picked by GameManager.Instance.collectTip from Resources under
 * Image/Collect. The window closes itself after 1.5 seconds of unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectTipWindow : BaseUIWindow
{
    float float_time;

    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.uiFormLucencyType = UIWindowLucenyType.Pentrate;
    }
    private void OnEnable()
    {
        // The timer is reset on each enable, so a reopened window again stays up for the full 1.5
        // seconds.
        float_time = 0;
        transform.localPosition = Vector3.zero;
        transform.Find("tip").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Collect/" + GameManager.Instance.collectTip.ToString());
        transform.Find("tip").GetComponent<Image>().SetNativeSize();
    }
    private void Update()
    {
        float_time += Time.unscaledDeltaTime;//获取未受缩放影响的时间 
        if (float_time > 1.5f)
        {
            CloseUIWindow();
        }
    }
}
