/*
 * Runs the one-on-one PK screen: the player picks a song and a mode, sends a paid start request,
 * watches a short matching animation and a five-second countdown, and then the song is loaded.
 * Awake finds the child objects and wires the buttons, and OnEnable either resets the page or
 * shows a song already chosen, depending on GameManager.ChooseWindowName. The server reply in
 * InfoServer starts TimeRunUp, whose callback BeginPK starts TimeRunDown, whose callback loads the
 * song. Both coroutines share tempTime and isRun, so setting either one also steers whichever loop
 * is running.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
public class PKNormalWindow : BaseUIWindow
{
    private Text text_tip;
    private Text text_time;

    private Text text_songName;
    private Text text_Mode;
    private Text text_userName;
    private Text text_otherName;
    private Text text_enterTime;

    private GameObject btn_closeSong;
    private GameObject btn_back;
    private GameObject btn_Mode;
    private GameObject btn_songLibrary;
    private GameObject btn_collect;
    private GameObject btn_startPK;
    private GameObject btn_cancelPK;

    private GameObject title;
    private GameObject modePage;
    private GameObject Tip;    
    private GameObject songNamePage;   
    private GameObject match;

    private GameObject shadow;
    private GameObject object_toastTip;

    private Image image_userHead;
    private Image image_otherHead;

    /// <summary>
    /// Opponent parsed from the start reply; BeginPK reads its name, level and head number.
    /// </summary>
    private UserInfo tempOtherUser;
    /// <summary>
    /// Shared clock for both coroutines: TimeRunUp counts it up from 0 in 0.1 steps, and
    /// TimeRunDown counts it down from 5 in whole steps.
    /// </summary>
    private float tempTime = 60f;
    /// <summary>
    /// Both timing loops run only while this is true, so clearing it stops whichever coroutine is
    /// running before its callback fires.
    /// </summary>
    private bool isRun;
    /// <summary>
    /// Set while the paid start request is waiting for its reply.
    /// </summary>
    private bool isRequesting;

    /// <summary>
    /// Matching label that TimeRunUp cycles through by length: 3, 5, 7, 9 and back to 3.
    /// </summary>
    private string strAni="匹配中";
    /// <summary>
    /// Counts 0.1-second ticks; the label changes every second tick, that is every 0.2 seconds.
    /// </summary>
    private int intAni = 0;
    private int headIndex = 1;
    void Awake()
    {
        // Opening this window hides the other windows.
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        text_tip = transform.Find("Tip/tip").GetComponent<Text>();
       
        text_time = transform.Find("Tip/time").GetComponent<Text>();
        text_songName = transform.Find("songName/songName").GetComponent<Text>();
        text_Mode = transform.Find("Mode/name").GetComponent<Text>();
        text_userName = transform.Find("Text/userName").GetComponent<Text>();
        text_otherName = transform.Find("Text/otherName").GetComponent<Text>();
        text_enterTime = transform.Find("match/time").GetComponent<Text>();

        btn_closeSong = transform.Find("songName/close").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_Mode = transform.Find("Mode").gameObject;       
        btn_songLibrary= transform.Find("Btn/songLibrary").gameObject;
        btn_collect = transform.Find("Btn/collect").gameObject;
        btn_startPK = transform.Find("Btn/startPk").gameObject;
        btn_cancelPK = transform.Find("Btn/cancelPk").gameObject;
        title = transform.Find("title").gameObject;
        modePage= transform.Find("modeBtn").gameObject;
        Tip= transform.Find("Tip").gameObject;     
        songNamePage = transform.Find("songName").gameObject;       
        match = transform.Find("match").gameObject;
        shadow = transform.Find("shadow").gameObject;

        object_toastTip= transform.Find("Toast").gameObject;


        image_userHead= transform.Find("userHead/head").GetComponent<Image>();
        image_otherHead= transform.Find("otherHead/head").GetComponent<Image>();


        EventTriggerListener.Get(btn_back).onClick = (go) =>
        {
            OpenUIWindow(WindowName.PKWindow.ToString());
        };


        // Clears the chosen song and resets pkSongInfo, then shows the library and collection
        // buttons again so another song can be picked.
        EventTriggerListener.Get(btn_closeSong).onClick = (go) =>
        {
            songNamePage.Hide();
            text_songName.text = string.Empty;
            Singleton<GameManager>.Instance.pkSongInfo.Init();
            btn_songLibrary.Show();
            btn_collect.Show();
        };

        EventTriggerListener.Get(btn_Mode).onClick = (go) =>
        {
            modePage.Show();
        };

        // bool_reFresh is set before the song windows open; the selection window is opened after
        // the library window.
        EventTriggerListener.Get(btn_songLibrary).onClick = (go) =>
        {
            Singleton<GameManager>.Instance.bool_reFresh = true;
            OpenUIWindow(WindowName.SongLibraryWindow.ToString());
            OpenUIWindow(WindowName.SelectSongWindow.ToString());
        };

        EventTriggerListener.Get(btn_collect).onClick = (go) =>
        {
            Singleton<GameManager>.Instance.bool_reFresh = true;
            OpenUIWindow(WindowName.MyCollectWindow.ToString());
            OpenUIWindow(WindowName.SelectSongWindow.ToString());
        };

        // A songId of 0 means no song is chosen, so only a toast is shown. bool_barline follows
        // professModeState: true only for state 1.
        EventTriggerListener.Get(btn_startPK).onClick = (go) =>
        {           
            if (Singleton<GameManager>.Instance.pkSongInfo.songId != 0)
            {
                if (Singleton<GameManager>.Instance.pkSongInfo.professModeState == 1)
                {
                    Singleton<GameManager>.Instance.bool_barline = true;
                }
                else
                {
                    Singleton<GameManager>.Instance.bool_barline = false;
                }
                // Repeated taps while a reply is pending are ignored; InfoServer clears the flag,
                // and so does OnEnable.
                if (isRequesting) { return; }
                isRequesting = true;
                MidaFenGameNet.GetInstance().StartSavePkRecord(InfoServer);
            }
            else
            {
                ToastTipFunction("请选择歌曲");
            }
        };

        // Clearing isRun ends the TimeRunUp loop without running its callback, so the match does
        // not start from there. After the 2.5-second toast, BeginPK starts the countdown anyway.
        EventTriggerListener.Get(btn_cancelPK).onClick = (go) =>
        {
            isRun = false;
            btn_cancelPK.Hide();
            ToastTipFunction("无法取消，已在对局中",()=>
            {
                BeginPK();
            });
            
        };

        // Mode buttons are the children of modePage named "0" to "3". Child "0" only closes the
        // page, and children 1 to 3 store their index as pkSongInfo.mode and copy their label into
        // text_Mode.
        for (int i = 0; i < 4; i++)
        {
            GameObject btn = modePage.transform.Find(i.ToString()).gameObject;
            // Copy taken in each pass so that every closure keeps its own index and not the final
            // value of i.
            int tempInt = i;
            EventTriggerListener.Get(btn).onClick = (go) =>
            {
                if (tempInt == 0) { modePage.Hide(); }
                else
                {
                    Singleton<GameManager>.Instance.pkSongInfo.mode = tempInt;
                    text_Mode.text = go.transform.GetComponentInChildren<Text>().text;
                    modePage.Hide();
                }

            };
        }
    }
    void OnEnable()
    {
        
        // The mode flag is set on every opening, whichever path follows.
        Singleton<GameManager>.Instance.IsPKMode = true;
        // PKWindow records its own name when it opens, so coming from it resets the page. Any
        // other value, together with a chosen song (songId not 0), shows that song instead.
        if (Singleton<GameManager>.Instance.ChooseWindowName == WindowName.PKWindow)
        {           
            InitPage();
        }
        else if(Singleton<GameManager>.Instance.pkSongInfo.songId != 0)
        {
            text_songName.text = Singleton<GameManager>.Instance.pkSongInfo.songName;
            songNamePage.Show();
            btn_songLibrary.Hide();
            btn_collect.Hide();
            // professModeState 2 allows only mode 1: the mode page background shrinks to 100 high,
            // options 2 and 3 are hidden and mode is forced to 1. State 1 restores the 298-high
            // background and both options.
            if (Singleton<GameManager>.Instance.pkSongInfo.professModeState == 2)
            {
                text_Mode.text = "趣味模式";
                modePage.transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(322, 100);
                modePage.transform.Find("2").gameObject.Hide();
                modePage.transform.Find("3").gameObject.Hide();
                Singleton<GameManager>.Instance.pkSongInfo.mode = 1;
            }
            else if (Singleton<GameManager>.Instance.pkSongInfo.professModeState == 1)
            {
                modePage.transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(322, 298);
                modePage.transform.Find("2").gameObject.Show();
                modePage.transform.Find("3").gameObject.Show();
            }
        }

        // Records this window, so that reopening after song selection takes the chosen-song branch
        // above, not InitPage.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.PKNormalWindow;
        // Any timer or request left from an earlier visit is dropped.
        isRun = false;
        isRequesting = false;
    }
    /// <summary>
    /// Returns the page to its starting state: no song, mode 1, no opponent, and all four mode
    /// options available.
    /// </summary>
    void InitPage()
    {
        shadow.Hide();
        match.Hide();
        songNamePage.Hide();
        Tip.Hide();
        text_Mode.text = "趣味模式";
        btn_songLibrary.Show();
        btn_collect.Show();
        modePage.Hide();
        btn_cancelPK.Hide();
        text_otherName.text = string.Empty;
        image_otherHead.sprite = null;
        Singleton<GameManager>.Instance.pkSongInfo.mode = 1;
        text_userName.text = "Lv." + Singleton<GameManager>.Instance.userInfo.level.ToString() + " " + Singleton<GameManager>.Instance.userInfo.name;
        image_userHead.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
        modePage.transform.Find("2").gameObject.Show();
        modePage.transform.Find("3").gameObject.Show();
    }
    /// <summary>
    /// Shows the opponent and starts the five-second countdown, after which the song is loaded in
    /// the chosen mode. It is called from TimeRunUp's callback or after the cancel toast.
    /// </summary>
    void BeginPK()
    {
        AudioManager.GetInstance().StopBGM();
        isRun = true;
        text_otherName.text = "Lv." + tempOtherUser.level.ToString() + " " + tempOtherUser.name;
        // The head sprite is loaded from Resources by the opponent's head number.
        image_otherHead.sprite = Resources.Load<Sprite>("Image/Head/" + tempOtherUser.headNumber);       
        match.Show();
        shadow.Hide();
        btn_cancelPK.Hide();
        Tip.Hide();
        isRun = true;
        // Setting tempTime to 5 starts the countdown and also ends a TimeRunUp loop still running,
        // because 5 is never below its 3 to 5 target.
        tempTime = 5;
        StartCoroutine(TimeRunDown(0, text_enterTime, () =>
         {
             // Song name, id and the chosen mode, cast to LGameMode, are passed to the loader
             // together with -1.
             CommonInterface.GetInstance().LoadSongFile(Singleton<GameManager>.Instance.pkSongInfo.songName, Singleton<GameManager>.Instance.pkSongInfo.songId.ToString(), -1, (LGameMode)Singleton<GameManager>.Instance.pkSongInfo.mode);
         }));
    }
    /// <summary>
    /// Handles the paid start reply. Nothing happens unless code is "200" and message is "success".
    /// </summary>
    private void InfoServer(JsonData data)
    {
        // Cleared before any parsing, so a reply of any kind allows the next start tap.
        isRequesting = false;
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            var info = data["resultInfo"];
            int state = int.Parse(info["state"].ToString());
            // State 2 shows the not-enough-money tip and stores the coin balance sent back by the
            // server.
            if (state == 2)
            {
                CommonInterface.GetInstance().DisplayTips(TipName.lessMoney);
                Singleton<GameManager>.Instance.userInfo.ldCoin = int.Parse(info["ldCoin"].ToString());
            }
            else
            {              
                // Record id stored for later use by other code.
                Singleton<GameManager>.Instance.pkSongInfo.studyRecordId = info["studyRecordId"].ToString();

                var info1 = int.Parse(info["pkState"].ToString());
                // Only pkState 1 starts matching. The opponent is read from top-level serviceInfo,
                // not from resultInfo.
                if (info1 == 1)
                {
                    var info2 = data["serviceInfo"];

                    tempOtherUser = JsonMapper.ToObject<UserInfo>(info2.ToJson());
                    Tip.Show();
                    btn_cancelPK.Show();
                    shadow.Show();
                    // Matching counts up from 0. Random.Range with ints excludes the upper bound,
                    // so the target is 3, 4 or 5 seconds.
                    tempTime = 0;
                    float objTime = UnityEngine.Random.Range(3, 6);                    
                    isRun = true;
                    StartCoroutine(TimeRunUp((int)objTime, text_time, () =>
                    {
                        BeginPK();
                    }));
                }
            }
        }
    }
    #region 动画
    /// <summary>
    /// Shows a message for 2.5 seconds and then runs the optional callback.
    /// </summary>
    public void ToastTipFunction(string info, Action action = null)
    {
        StartCoroutine(ShowToastTip(info, action));
    }

    IEnumerator ShowToastTip(string info, Action action = null)
    {
        object_toastTip.Show();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        yield return new WaitForSeconds(2.5f);
        object_toastTip.Hide();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        // The callback runs only after the toast is hidden and its text cleared.
        if (action != null) { action(); }
    }


    /// <summary>
    /// Counts tempTime up by 0.1 every 0.1 seconds, showing a random head (1 to 14) and the
    /// animated label on each tick. When the whole-second value reaches objTime, it clears the time
    /// text and runs the callback, which then ends the loop.
    /// </summary>
    IEnumerator TimeRunUp(int objTime, Text timeText, Action action = null)
    {
        while (tempTime < objTime && isRun)
        {
            text_tip.text = strAni;
            // Only one digit is shown after "00:0", which is enough for targets of 3 to 5.
            timeText.text = "00:0"+((int)tempTime).ToString();
            headIndex = UnityEngine.Random.Range(1, 15);
            image_otherHead.sprite = Resources.Load<Sprite>("Image/Head/" + headIndex);
            yield return new WaitForSeconds(0.1f);
            intAni ++;
            tempTime +=0.1f;
            if (intAni ==2)
            {
                intAni = 0;
                switch (strAni.Length)
                {
                    case 3:
                        strAni = "《匹配中》";
                        break;
                    case 5:
                        strAni = "《《匹配中》》";
                        break;
                    case 7:
                        strAni = "《《《匹配中》》》";
                        break;
                    case 9:
                        strAni = "匹配中";
                        break;

                }
            }
            // The cast truncates: with objTime 3, a value of 2.999 is still 2 and waits one more
            // tick, while 3.05 fires. isRun is checked again because the wait may have ended while
            // cancel was set.
            if (isRun && (int)tempTime == objTime)
            {
                timeText.text = string.Empty;
                if (action != null)
                {
                    action();
                }
            }
        }
    }

    /// <summary>
    /// 时间减少    
    /// </summary>
    /// <param name="objTime">目标时间</param>
    /// <param name="timeText">时间文本</param>
    /// <param name="action">结束回调</param>
    IEnumerator TimeRunDown(int objTime, Text timeText, Action action = null)
    {
        // The countdown shows each whole value, for example 5, 4, 3, 2, 1. Each step scales the
        // text from 0.6 to 1 over 0.5 seconds, waits one second, then decrements.
        while (tempTime > objTime && isRun)
        {
            timeText.text = tempTime.ToString();
            timeText.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            timeText.transform.DOScale(new Vector3(1, 1, 1), 0.5f).SetUpdate(UpdateType.Fixed);
            yield return new WaitForSeconds(1f);
            tempTime--;
            // When tempTime reaches the target, the text is cleared and the callback runs. The
            // loop condition then fails, so this happens once.
            if ((int)tempTime == objTime)
            {
                timeText.text = string.Empty;
                if (action != null)
                {
                    action();
                }
            }
        }
    }
    #endregion
}
