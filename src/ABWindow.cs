/*
 * Runs a bar-range practice panel. The player picks a start bar and an end bar on an on-screen
 * keypad, limited by the bar count in HandleDrumSpectrum.barAllList. The chosen range is written
 * to GameManager.int_ABStart and int_ABEnd before CommonInterface.ABSongThing is called. Other
 * code drives the window through three dispatcher events: InitData resets the selection page,
 * ShowABInfo hides it and runs a countdown, and ClearData ends the session and reports results
 * when logged in. The field text_objText is shared by the keypad and backspace handlers and
 * decides which number field receives input.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 类说明:AB段加速训练
/// </summary>
public class ABWindow : BaseUIWindow
{
    // 最大的个数
    private Text text_maxCount;

    // 开始小节数
    private Text text_startNumber;

    // 结束小节数
    private Text text_endNumber;

    // 输入文本
    private Text text_objText;

    // 数字键盘节点
    private GameObject number;

    // 重置所有数据按钮
    private GameObject btn_again;

    // 开始练习按钮
    private GameObject btn_start;

    // AB段
    private GameObject btn_startAB;

    // 结束练习按钮
    private GameObject btn_end;

    // 关闭按钮
    private GameObject btn_close;

    // 重输数据
    private GameObject btn_clear;

    // 开始小节数
    private GameObject btn_startNumber;

    // 结束小节数
    private GameObject btn_endNumber;

    // 确定
    private GameObject btn_ok;

    // 取消
    private GameObject btn_cancel;

    // 开始选择页面
    private GameObject object_select;

    // 输入标记
    private GameObject object_startOn;

    // 输入标记
    private GameObject object_endOn;

    // 退出提示
    private GameObject exitTip;

    // 提示
    private GameObject toastTip;

    // 倒计时节点
    private GameObject showPage;

    // 开始小节数
    private Text text_showStart;

    // 结束小节数
    private Text text_showEnd;

    // 倒计时
    private Text text_showTip;

    /// <summary>
    /// Sets the window type, show mode and scene, registers the three dispatcher handlers, then
    /// looks up each child by a fixed hierarchy path. Find returns null for a missing path, so
    /// reading gameObject or GetComponent on it throws; renaming prefab children requires matching
    /// these strings.
    /// </summary>
    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Fixed;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.Scene = LGameScene.Game;
        MsgDispatcher.RegisterEvent(this, WindowName.ABWindow.ToString(), "InitData", InitData);
        MsgDispatcher.RegisterEvent(this, WindowName.ABWindow.ToString(), "ClearData", ClearData);
        MsgDispatcher.RegisterEvent(this, WindowName.ABWindow.ToString(), "ShowABInfo", ShowABInfo);

        object_select = transform.Find("select").gameObject;

        text_maxCount = transform.Find("select/maxCount").GetComponent<Text>();
        text_startNumber = transform.Find("select/Input/Start/start").GetComponent<Text>();
        text_endNumber = transform.Find("select/Input/End/end").GetComponent<Text>();

        number = transform.Find("select/Number").gameObject;
        btn_startNumber = transform.Find("select/Input/Start").gameObject;
        btn_endNumber = transform.Find("select/Input/End").gameObject;

        object_startOn = transform.Find("select/Input/Start/on").gameObject;
        object_endOn = transform.Find("select/Input/End/on").gameObject;

        btn_again = transform.Find("select/btn_again").gameObject;
        btn_clear = transform.Find("select/btn_clear").gameObject;

        btn_start = transform.Find("select/btn_start").gameObject;
        btn_startAB = transform.Find("select/btn_startAB").gameObject;
        btn_end = transform.Find("select/btn_end").gameObject;
        btn_close = transform.Find("select/btn_close").gameObject;

        toastTip = transform.Find("Toast").gameObject;

        exitTip = transform.Find("ExitTip").gameObject;
        btn_ok = transform.Find("ExitTip/ok").gameObject;
        btn_cancel = transform.Find("ExitTip/cancel").gameObject;

        showPage = transform.Find("showPage").gameObject;
        text_showStart = transform.Find("showPage/start").GetComponent<Text>();
        text_showEnd = transform.Find("showPage/end").GetComponent<Text>();
        text_showTip = transform.Find("showPage/tip").GetComponent<Text>();
        // ButtonInit reads number and the button fields while registering handlers, so it must
        // follow the lookups above.
        ButtonInit();
    }

    /// <summary>
    /// 按钮点击事件
    /// </summary>
    private void ButtonInit()
    {
        for (int i = 0; i < number.transform.childCount; i++)
        {
            GameObject temp = number.transform.GetChild(i).gameObject;
            // Each keypad child's name is parsed as its digit, so every child of Number must be
            // named with an integer.
            int tempInt = int.Parse(temp.name);
            EventTriggerListener.Get(temp).onClick = delegate (GameObject go)
            {
                int barNumber = 0;
                // The candidate value is the active field's text with the tapped digit appended.
                if (text_objText.text.Length > 0)
                {
                    barNumber = int.Parse(text_objText.text + tempInt);
                }
                else
                {
                    barNumber = tempInt;
                }
                // The digit is kept only when the candidate lies in 1..barAllList.Count. With 12
                // bars and "1" shown, tapping 2 gives 12 and is appended; tapping 3 gives 13,
                // which shows the out-of-range toast and leaves "1". A leading 0 parses to 0 and
                // is rejected, so a field typed here never starts with zero.
                if (barNumber > Singleton<HandleDrumSpectrum>.Instance.barAllList.Count || barNumber == 0)
                {
                    ToastTip("您输入的小节序号超出范围，请重新输入");
                }
                else
                {
                    if (barNumber != 0)
                    {
                        text_objText.text += tempInt;
                    }
                }
            };
        }

        // Only empties both fields; the active field and its marker stay as they were.
        EventTriggerListener.Get(btn_again).onClick = delegate (GameObject go)
        {
            text_startNumber.text = string.Empty;
            text_endNumber.text = string.Empty;
        };

        // Checks run in order: empty start, empty end, then start greater than end. Equal values
        // pass, so a single-bar range such as 5..5 is accepted. Only a valid pair reaches
        // GameManager and ABSongThing.
        EventTriggerListener.Get(btn_start).onUp = delegate (GameObject go)
        {
            if (text_startNumber.text == string.Empty)
            {
                ToastTip("请输入开始练习小节序号");
            }
            else if (text_endNumber.text == string.Empty)
            {
                ToastTip("请输入结束练习小节序号");
            }
            else if (int.Parse(text_startNumber.text) > int.Parse(text_endNumber.text))
            {
                ToastTip("开始练习小节序号大于结束练习小节序号请重新输入");
            }
            else
            {
                Singleton<GameManager>.Instance.int_ABStart = int.Parse(text_startNumber.text);
                Singleton<GameManager>.Instance.int_ABEnd = int.Parse(text_endNumber.text);
                CommonInterface.GetInstance().ABSongThing();
            }

        };

        // Skips the keypad and selects the whole piece, for example 1..24 when barAllList holds 24
        // bars. It writes the same values to the fields and to GameManager before starting.
        EventTriggerListener.Get(btn_startAB).onUp = delegate (GameObject go)
        {
            text_startNumber.text = "1";
            text_endNumber.text = Singleton<HandleDrumSpectrum>.Instance.barAllList.Count.ToString();

            Singleton<GameManager>.Instance.int_ABStart = int.Parse(text_startNumber.text);
            Singleton<GameManager>.Instance.int_ABEnd = int.Parse(text_endNumber.text);
            CommonInterface.GetInstance().ABSongThing();

        };

        // Ending takes two steps: this only shows ExitTip, and ClearData runs only from its ok
        // button.
        EventTriggerListener.Get(btn_end).onClick = delegate (GameObject go)
        {
            toastTip.Hide();
            exitTip.Show();
        };

        // A paused song is resumed through ContunieTimeStart before the window closes.
        EventTriggerListener.Get(btn_close).onClick = delegate (GameObject go)
        {
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Pause)
            {
                CommonInterface.GetInstance().ContunieTimeStart();
            }
            CloseUIWindow();
        };

        // Backspace removes the last character of the active field; an empty field is left
        // unchanged.
        EventTriggerListener.Get(btn_clear).onClick = delegate (GameObject go)
        {
            if (text_objText.text.Length >= 1)
            {
                string temp = text_objText.text;
                temp = temp.Remove(temp.Length - 1);
                text_objText.text = temp;
            }

        };

        // Retargets text_objText so later keypad and backspace taps edit this field; the on
        // markers show which field is active.
        EventTriggerListener.Get(btn_startNumber).SetScaleChange().onClick = delegate (GameObject go)
        {
            text_objText = text_startNumber;
            object_startOn.Show();
            object_endOn.Hide();
        };

        EventTriggerListener.Get(btn_endNumber).SetScaleChange().onClick = delegate (GameObject go)
        {
            text_objText = text_endNumber;
            object_startOn.Hide();
            object_endOn.Show();
        };

        EventTriggerListener.Get(btn_ok).onClick = delegate (GameObject go)
        {
            ClearData(null);
        };

        EventTriggerListener.Get(btn_cancel).onClick = delegate (GameObject go)
        {
            exitTip.Hide();
        };
    }

    /// <summary>
    /// Prepares the selection page for a new range: it shows the maximum bar count, hides both tips
    /// and clears both fields. It also sets the start field as the keypad target, which must happen
    /// before any keypad or backspace handler fires because they write through text_objText.
    /// </summary>
    public void InitData(object[] param)
    {
        transform.Find("shadow").gameObject.Show();
        text_maxCount.text = Singleton<HandleDrumSpectrum>.Instance.barAllList.Count.ToString();
        text_objText = text_startNumber;
        // Moves the window to sibling index 50 so it is drawn above siblings with lower indices.
        transform.SetSiblingIndex(50);

        toastTip.Hide();
        exitTip.Hide();
        object_select.Show();
        object_startOn.Show();
        object_endOn.Hide();

        Singleton<GameManager>.Instance.int_lastTime = 0;

        text_startNumber.text = string.Empty;
        text_endNumber.text = string.Empty;
    }

    private void Start()
    {
    }

    /// <summary>
    /// Ends the session. When logged in, class mode builds one ClassABInfo per classRankList entry
    /// and sends the list through ClassABRecordEnd. Each entry gets the shared int_countAB and that
    /// entry's score as both score and abScore. Other logged-in sessions use EndSaveAB. Both
    /// requests pass their response to ABServer. When not logged in, the window returns to
    /// ChooseWindowName at once.
    /// </summary>
    public void ClearData(object[] obj)
    {
        if (Singleton<GameManager>.Instance.bool_login)
        {
            if (Singleton<GameManager>.Instance.bool_class)
            {
                List<ClassABInfo> list = new List<ClassABInfo>();
                for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count; i++)
                {
                    ClassABInfo info = new ClassABInfo();
                    info.abCount = Singleton<GameManager>.Instance.int_countAB;
                    info.token = Singleton<GameManager>.Instance.classRankList[i].token;
                    info.name = Singleton<GameManager>.Instance.classRankList[i].name;
                    info.headNumber = Singleton<GameManager>.Instance.classRankList[i].headNumber;
                    info.score = Singleton<GameManager>.Instance.classRankList[i].score;
                    info.abScore = Singleton<GameManager>.Instance.classRankList[i].score;
                    list.Add(info);
                }
                MidaFenGameNet.GetInstance().ClassABRecordEnd(list, ABServer);
            }
            else
            {
                MidaFenGameNet.GetInstance().EndSaveAB(ABServer);
            }
        }
        else
        {
            UIManager.GetInstance().CloseAllWindow();
            UIManager.GetInstance().ShowUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
        }

        // These resets run on every path, right after the request is sent and not after its
        // response arrives.
        Singleton<GameManager>.Instance.bool_ab = false;
        Singleton<GameManager>.Instance.int_lastTime = 0;
        text_startNumber.text = string.Empty;
        text_endNumber.text = string.Empty;
    }

    /// <summary>
    /// Acts only when code is "200" and message is "success". It then copies integral and
    /// totalIntegral into userInfo and replaces all windows with ChooseWindowName. Any other
    /// response leaves the current windows open.
    /// </summary>
    private void ABServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            Singleton<GameManager>.Instance.userInfo.integral = int.Parse(data["integral"].ToString());
            Singleton<GameManager>.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());

            UIManager.GetInstance().CloseAllWindow();
            UIManager.GetInstance().ShowUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
        }
    }

    /// <summary>
    /// Switches from the selection page to the countdown page showing the chosen range. The delay
    /// per step is 1 divided by runSpeed, so a larger runSpeed shortens the countdown.
    /// </summary>
    public void ShowABInfo(object[] param)
    {
        showPage.Show();
        transform.Find("shadow").gameObject.Show();
        object_select.Hide();
        text_showStart.text = Singleton<GameManager>.Instance.int_ABStart.ToString();
        text_showEnd.text = Singleton<GameManager>.Instance.int_ABEnd.ToString();
        float time = 1 / Singleton<GameManager>.Instance.runSpeed;
        StartCoroutine(ShowTime(time));
    }

    /// <summary>
    /// Counts down by recursion. Each call shows index, waits tempTime, decrements, and then either
    /// starts a new call or hides the page at zero. With the default of 3, the tip reads 3, 2, 1
    /// over three waits before the shadow and page hide.
    /// </summary>
    private IEnumerator ShowTime(float tempTime = 1, int index = 3)
    {
        text_showTip.text = string.Empty + index;
        // WaitForSeconds is scaled by Time.timeScale, unlike the toast's realtime wait.
        yield return new WaitForSeconds(tempTime);
        index--;

        if (index <= 0)
        {
            transform.Find("shadow").gameObject.Hide();
            showPage.Hide();
            StopCoroutine("ShowTime");
        }
        else
        {
            StartCoroutine(ShowTime(tempTime, index));
        }

    }

    /// <summary>
    /// 显示提示方法
    /// </summary>
    /// <param name="info"></param>
    /// <param name="action"></param>
    public void ToastTip(string info, System.Action action = null)
    {
        // Each call starts its own coroutine; action, if given, runs after the toast is hidden.
        StartCoroutine(ShowTip(info, action));
    }

    private IEnumerator ShowTip(string info, System.Action action = null)
    {
        toastTip.Show();
        toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        // The realtime wait keeps the toast on screen for 2.5 seconds whatever Time.timeScale is.
        yield return new WaitForSecondsRealtime(2.5f);
        toastTip.Hide();
        toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;

        if (action != null)
        {
            action();
        }
    }

}
