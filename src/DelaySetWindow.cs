/*
 * Edits a delay setting in milliseconds with a slider and shows it in seconds. The save and
 * default buttons store the value in voiceSetInfo.delayTime and write the whole voiceSetInfo as
 * JSON to voiceSetPath. OnEnable loads the stored value back into the slider each time the window
 * is shown.
 */
using UnityEngine;
using UnityEngine.UI;
public class DelaySetWindow : BaseUIWindow
{
    private GameObject btn_back;
    private GameObject btn_save;
    private GameObject btn_default;
    private Slider delayValue;
    private Text text_time;
    // Use this for initialization
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.uiWindowType = UIWindowType.Fixed;

        btn_back = transform.Find("btn_back").gameObject;
        btn_save = transform.Find("btn_save").gameObject;
        btn_default = transform.Find("btn_default").gameObject;
        delayValue = transform.Find("Slider").GetComponent<Slider>();
        text_time = transform.Find("time").GetComponent<Text>();
        EventTriggerListener.Get(btn_back).onClick = delegate { CloseUIWindow(); };
        EventTriggerListener.Get(btn_save).onClick = delegate
        {
            // The cast truncates any fractional slider value. For example, 1500.7 is stored as
            // 1500 and shown as "1.5".
            Singleton<GameManager>.Instance.voiceSetInfo.delayTime =(int)delayValue.value;
            text_time.text = (Singleton<GameManager>.Instance.voiceSetInfo.delayTime / 1000.0f).ToString();
            string content = LitJson.JsonMapper.ToJson(Singleton<GameManager>.Instance.voiceSetInfo);
            FileTool.EncryptCreateFile(Singleton<AliYunManager>.Instance.voiceSetPath, content);
        };
        EventTriggerListener.Get(btn_default).onClick = delegate
        {
            // Moving the slider to 0 also fires its listener, and the code then writes 0 to the
            // setting and saves it.
            delayValue.value = 0;
            Singleton<GameManager>.Instance.voiceSetInfo.delayTime = 0;
            text_time.text = (Singleton<GameManager>.Instance.voiceSetInfo.delayTime / 1000.0f).ToString();
            string content = LitJson.JsonMapper.ToJson(Singleton<GameManager>.Instance.voiceSetInfo);
            FileTool.EncryptCreateFile(Singleton<AliYunManager>.Instance.voiceSetPath, content);
        };

        // Shows only a preview; delayTime stays unchanged until save or default is pressed.
        delayValue.onValueChanged.AddListener(delegate(float param)
        {
            text_time.text = (param / 1000.0f).ToString();
        });

    }

    private void OnEnable()
    {
        // The stored value is loaded before the text is set, so the label matches even when the
        // slider value does not change and no listener fires.
        delayValue.value = Singleton<GameManager>.Instance.voiceSetInfo.delayTime;
        text_time.text = (Singleton<GameManager>.Instance.voiceSetInfo.delayTime / 1000.0f).ToString();
    }

}
