/*
 * Pop-up window that shows every tip, raised through the "OpenTip" event with a TipName as its
 * first parameter. A tip takes one of four forms. Score, level and coin tips use an info panel.
 * Account, device and bluetooth messages use a toast that closes itself. Session, network, balance
 * and timeout errors use a blocking dialog that ends any song in progress and pauses it. The last
 * form is a separate correct-tip panel. OnEnable hides every panel and resets the timer, so each
 * showing starts from a blank state. Update closes the window two seconds after it was enabled if
 * the active tip allows closing.
 */
using LitJson;using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TipsWindow : BaseUIWindow
{
    #region Member

    private GameObject object_bG;
    private GameObject object_shadow;
    private GameObject object_noBG;
    private GameObject btn_certain;
    private GameObject btn_sure;
    private GameObject object_correct;
    private GameObject btn_closeCorrect;

    Text text_toastBg;
    Text text_bGtip;
    Text text_title;
    Text text_content;
    Text text_coin;

    string string_recordClassNumber;
    string string_serverIpAdd;

    /// <summary>
    /// Maps a tip to its message text and is filled once in InitData. The toast and dialog branches
    /// index this map directly, so every TipName routed to them has an entry here; a new name added
    /// to those branches without an entry would throw KeyNotFoundException.
    /// </summary>
    Dictionary<TipName, string> tipDic;

    /// <summary>
    /// Last tip shown as a blocking dialog; only the dialog branch sets it, and the certain button
    /// reads it to decide between closing and quitting.
    /// </summary>
    TipName tempName = TipName.accountError;
    /// <summary>
    /// When true, Update closes the window as soon as the timer has reached two seconds.
    /// </summary>
    bool bool_close;
    /// <summary>
    /// Counts unscaled seconds from OnEnable; OpenTip does not reset it, so the two seconds are
    /// measured from when the window was shown.
    /// </summary>
    float float_closeTime;
    #endregion

    #region Built-in

    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        tipDic = new Dictionary<TipName, string>();
        InitData();

        object_bG = transform.Find("BG").gameObject;
        object_shadow = transform.Find("shader").gameObject;
        btn_certain = transform.Find("BG/certain").gameObject;
        text_bGtip = transform.Find("BG/tip").GetComponent<Text>();
        object_noBG = transform.Find("NoBG").gameObject;
        object_correct = transform.Find("CorrectTip").gameObject;
        btn_closeCorrect = transform.Find("CorrectTip/ok").gameObject;
        text_toastBg = transform.Find("ToastBG").GetComponent<Text>();

        btn_sure = object_noBG.transform.Find("sure").gameObject;
        text_coin = transform.Find("coin").GetComponent<Text>();
        text_title = transform.Find("NoBG/title").GetComponent<Text>();
        text_content = transform.Find("NoBG/content").GetComponent<Text>();

        MsgDispatcher.RegisterEvent(this, WindowName.TipsWindow, "OpenTip", OpenTip);

        // The certain button on the dialog sets bool_close first, so the window also closes on the
        // timer in branches that do not close it here. Lacking a login it always quits, and a
        // logged-in session quits unless the dialog was for low balance or a timeout.
        RegisterButtonClick(btn_certain, delegate
        {
            bool_close = true;
            if (Singleton<GameManager>.Instance.bool_login)
            {
                if (tempName == TipName.lessMoney || tempName == TipName.requestTimeout)
                {
                    CloseUIWindow();
                    // The record is saved only when no refresh is pending and the MIDI state is
                    // not the zero state; otherwise the window just closes.
                    if(!Singleton<GameManager>.Instance.bool_reFresh && Singleton<GameManager>.Instance.currentMidiState != 0)
                    {
                        if (Singleton<GameManager>.Instance.bool_class)
                        {
                            // The completion slot is set before the request is sent so that
                            // EndSaveServer can reopen the window stored in ChooseWindowName when
                            // the save finishes.
                            CommonInterface.OnCompleteFunc = delegate
                            {
                                OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                            };
                            MidaFenGameNet.GetInstance(null).ClassSaveRecordEnd(Singleton<GameManager>.Instance.classRankList, CommonInterface.GetInstance(null).EndSaveServer);
                        }
                        else
                        {
                            CommonInterface.OnCompleteFunc = delegate
                            {
                                OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                            };
                            MidaFenGameNet.GetInstance(null).SaveRecordEnd(CommonInterface.GetInstance(null).EndSaveServer);
                        }
                    }

                }
                else
                {
                    if (Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        // On the Windows standalone player the game process is ended by name
                        // instead of through Application.Quit.
                        Singleton<GameManager>.Instance.KillProcess("MidaFenDaRen");
                    }
                    else
                    {
                        Application.Quit();
                    }
                }
            }
            else
            {
                Application.Quit();
            }
        }, true);
        // Closing the info panel also closes the start window and opens the login window.
        RegisterButtonClick(btn_sure, delegate
        {
            CloseUIWindow();
            UIManager.GetInstance().CloseUIWindows(WindowName.StartWindow.ToString());
            OpenUIWindow(WindowName.LoginWindow.ToString());
        }, true);
        RegisterButtonClick(btn_closeCorrect, delegate
        {
            CloseUIWindow();
        }, true);
    }
    private void OnEnable()
    {
        // Undoes layout changes from earlier tips: the timeout and low-balance dialogs move this
        // button to -450. The shadow is not hidden here; OpenTip shows it for each tip.
        btn_certain.transform.localPosition = new Vector3(0, -216, 0);
        transform.Find("BG/bg").gameObject.Hide();
        transform.Find("BG/bg1").gameObject.Hide();
        object_noBG.gameObject.Hide();
        object_bG.gameObject.Hide();
        text_toastBg.gameObject.Hide();
        object_correct.Hide();
        float_closeTime = 0;
        text_coin.gameObject.Hide();
    }

    #endregion

    #region Custom event

    public void OpenTip(object[] param)
    {
        // Cleared first, then each branch sets whether its tip may close by timer.
        bool_close = false;
        TipName tempTipName = (TipName)param[0];
        object_shadow.Show();
        switch (tempTipName)
        {
            case TipName.integral:
            case TipName.level:
            case TipName.midafenCoin:
            case TipName.limitTip:
                bool_close = false;
                object_noBG.gameObject.Show();
                // This text stays only for limitTip; the other three cases in this group overwrite
                // both title and content.
                text_content.text = "拒绝获取权限后，软件很多功能均无法使用，软件进入后如果无法正常使用请您在手机设置-权限中找到该应用的权限并开启后使用";
                if (tempTipName == TipName.integral)
                {
                    text_title.text = "您的积分：";
                    text_content.text = "说明：积分是您在律动达人中练习各种模式下获得的积分。";
                    text_coin.gameObject.Show();
                    text_coin.text = Singleton<GameManager>.Instance.userInfo.integral.ToString();
                }
                else if (tempTipName == TipName.midafenCoin)
                {
                    text_title.text = "您的律动币：";
                    text_content.text = "说明：律动币是您在律动达人中通过商城充值的练习费金额，如需获得律动币请前往商城充值获取~（注：1律动币=1元）";
                    text_coin.gameObject.Show();
                    text_coin.text = Singleton<GameManager>.Instance.userInfo.ldCoin.ToString();

                }
                else if (tempTipName == TipName.level)
                {
                    text_title.text = "您的等级：";
                    text_content.text = "说明：通过练习歌曲获得积分进行升级，获得积分越多则升的级别越高，级别越高那么我们就可以解锁更高级的歌曲，赶快练习去吧~";
                    text_coin.gameObject.Show();
                    // The level is prefixed, so level 3 is shown as "Lv.3".
                    text_coin.text = "Lv." + Singleton<GameManager>.Instance.userInfo.level.ToString();

                }
                break;
            case TipName.acountDelete:
            case TipName.accountError:
            case TipName.deviceClose:
            case TipName.deviceNotAdd:
            case TipName.organizationError:
            case TipName.teacherAccount:
            case TipName.register:
            case TipName.formalStudent:
            case TipName.courseNotOpen:
            case TipName.soundTips:
            case TipName.bluetoothPlatform:
            case TipName.bluetoothMidi:
            case TipName.bluetoothConnect:
                // Toasts auto-close: with bool_close true, Update closes them two seconds after
                // the window was enabled.
                bool_close = true;
                text_toastBg.text = tipDic[tempTipName];
                text_toastBg.gameObject.Show();
                break;
            // This toast takes its text from param[1] rather than from tipDic, and shows no
            // shadow.
            case TipName.midiDeviceExp:
                object_shadow.Hide();
                bool_close = true;
                text_toastBg.text = (string)param[1];
                text_toastBg.gameObject.Show();
                break;
            case TipName.accountExp:
            case TipName.internetExp:
            case TipName.lessMoney:
            case TipName.otherLogin:
            case TipName.requestTimeout:
            case TipName.serverExp:
                // Server, network and other-login errors also clear the heartbeat flag in
                // GameManager.
                if (tempTipName == TipName.serverExp || tempTipName == TipName.internetExp || tempTipName == TipName.otherLogin)
                {
                    Singleton<GameManager>.Instance.bool_heart = false;
                }
                // Timeout and low-balance dialogs show an extra background and move the button
                // lower; OnEnable restores it to -216.
                if (tempTipName == TipName.requestTimeout)
                {
                    transform.Find("BG/bg").gameObject.Show();
                    btn_certain.transform.localPosition = new Vector3(0, -450, 0);
                }
                else if (tempTipName == TipName.lessMoney)
                {
                    transform.Find("BG/bg1").gameObject.Show();
                    btn_certain.transform.localPosition = new Vector3(0, -450, 0);
                }

                bool_close = false;
                tempName = tempTipName;
                text_bGtip.text = tipDic[tempTipName];


                // While a song is playing, the session is ended before the dialog shows. Level
                // mode saves with twice the MIDI entry count and zero results, so 50 entries gives
                // 100. Homework saves the current score, miss and max combo. Any other mode sends
                // FeelInfo with 2 after clearing OnCompleteFunc, so no window is opened when it
                // completes.
                if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
                {
                    if (Singleton<GameManager>.Instance.bool_levelMode)
                    {
                        CommonInterface.GetInstance(null).EndSaveLevelMode(Singleton<GameManager>.Instance.midiFileDataList.Count *2, 0, 0, 0, 0 ,0);
                    }
                    else if (Singleton<GameManager>.Instance.bool_homework)
                    {
                        CommonInterface.GetInstance(null).EndSaveHomework(Singleton<GameManager>.Instance.midiFileDataList.Count *2, Singleton<GameManager>.Instance.int_gameScore, Singleton<GameManager>.Instance.int_miss, Singleton<GameManager>.Instance.int_maxCombo);
                    }
                    else
                    {
                        CommonInterface.OnCompleteFunc = null;
                        MidaFenGameNet.GetInstance(null).FeelInfo(2, CommonInterface.GetInstance(null).EndFeeServer);
                    }
                }

                // The song is paused for every dialog tip, whether or not it was playing.
                CommonInterface.GetInstance(null).PauseGameSong();
                object_bG.gameObject.Show();
                break;
            case TipName.correctTip:
                bool_close = false;
                object_correct.Show();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Unscaled time keeps the countdown running even when Time.timeScale is 0, for example while
    /// the song is paused.
    /// </summary>
    private void Update()
    {
        float_closeTime += Time.unscaledDeltaTime;
        if (float_closeTime >= 2f && bool_close)
        {
            CloseUIWindow();
        }
    }
    private void OnDisable()
    {
        // Clears the value so the next info tip cannot show a stale number before it writes its
        // own.
        text_coin.text = string.Empty;
    }


    #endregion

    #region PrivateFunction
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each TipName appears once; this runs only from
    /// Awake.
    /// </summary>
    private void InitData()
    {
        tipDic.Add(TipName.acountDelete, "该账号已删除");
        tipDic.Add(TipName.deviceNotAdd, "设备未添加");
        tipDic.Add(TipName.accountError, "账号密码错误,请重新输入");
        tipDic.Add(TipName.register, "该账号未注册，请先注册");
        tipDic.Add(TipName.teacherAccount, "该软件为商家版，请使用商家账号登录");
        tipDic.Add(TipName.formalStudent, "该软件为家庭版，请使用学生账号登录");
        tipDic.Add(TipName.organizationError, "请登录自己所属机构的设备");
        tipDic.Add(TipName.deviceClose, "该设备已关闭，请联系总部人员开启");
        tipDic.Add(TipName.courseNotOpen, "该课程暂未开放");
        tipDic.Add(TipName.accountExp, "账户状态异常，请重新登录");
        tipDic.Add(TipName.internetExp, "网络异常请检查网络");
        tipDic.Add(TipName.otherLogin, "账号异地登录，请注意账号安全");
        tipDic.Add(TipName.serverExp, "01网络异常请检查网络");
        tipDic.Add(TipName.lessMoney, "账户余额不足，请前往商城进行充值购买律动币或者VIP套餐");
        tipDic.Add(TipName.requestTimeout, "数据请求超时");
        tipDic.Add(TipName.bluetoothPlatform, "当前蓝牙功能仅支持Android和ios系统");
        tipDic.Add(TipName.bluetoothMidi, "当前系统不支持蓝牙midi");
        tipDic.Add(TipName.bluetoothConnect, "蓝牙连接midi设备异常");
        tipDic.Add(TipName.soundTips, "请先在自定义音源器中录入信号");
    }
    #endregion


}
