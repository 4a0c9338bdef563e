/*
 * Runs a timed drum-practice screen in three modes (fixed duration, tempo ramp, hit strength),
 * which scrolls notation and scores hits against a MIDI file. Awake caches the UI children and
 * wires every control. OnEnable resets state and loads the first exercise, and InitData switches
 * the layout for the chosen mode. Pressing start asks the server to open a paid session; on
 * approval PlayMidiAll reloads the file, counts in, and PlayMidi begins playback. While playing,
 * FixedUpdate drives CursorMove to step the cursor, page the notation and, in ramp mode, raise
 * GameManager.runSpeed. EndBaseKill reports results, and SaveEndServer stops and resets. Most
 * controls are locked unless the shared GameManager.currentMidiState is Stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityMidi;

public class BaseSkillWindow : BaseUIWindow
{
    private Image image_head;
    private Image image_level;
    private Image image_title;
    private Image image_bg;
    //力度
    private Image image_one;
    private Image image_two;
    private Image image_three;
    private Image image_hitValue;

    private Text text_allHit;
    private Text text_score;
    private Text text_perfect;
    private Text text_good;
    private Text text_miss;
    private Text text_combo;
    private Text text_speed;
    private Text text_time;
    private Text text_level;
    private Text text_choose;
    private Text text_prepareTime;

    //加速
    private Text text_endSpeed;
    private Text text_beat;
    private Text text_beatSpeed;

    private Text text_currentSpeed;
    private Text text_timeTips;

    private GameObject btn_speedAdd;
    private GameObject btn_speedDown;
    private GameObject btn_timeAdd;
    private GameObject btn_timeDown;
    private GameObject btn_stop;
    private GameObject btn_start;
    private GameObject btn_pause;
    private GameObject btn_chooseItem;
    private GameObject btn_back;
    private GameObject btn_closeChoose;
    //加速按钮
    private GameObject btn_endSpeedAdd;
    private GameObject btn_endSpeedDown;
    private GameObject btn_beatAdd;
    private GameObject btn_beatDown;
    private GameObject btn_beatSpeedAdd;
    private GameObject btn_beatSpeedDown;

    private Toggle toggle_metronome;
    private Toggle toggle_drumSound;

    private Transform noteLeft;
    private Transform noteRight;
    private Transform moveCursor;
    private Transform chooseWindow;

    private Transform direct;

    private GameObject point;
    private GameObject pointBg;
    private GameObject toastTip;

    //加速界面
    private GameObject speedStart;
    private GameObject speedEnd;
    private GameObject Object_middle;
    private GameObject Object_text;
    private GameObject Object_time;
    private GameObject object_power;
    private GameObject object_btn;

    private Scrollbar bar;

    //力度按钮
    private GameObject btn_one;
    private GameObject btn_two;
    private GameObject btn_three;

    /// <summary>
    /// Count-in and metronome speed factor, set in PlayMidiAll to speedValue / 96; for example, 120
    /// BPM gives 1.25, so each count-in tick in ShowTimeDo lasts 0.8 real seconds.
    /// </summary>
    private float songSpeed = 1;
    /// <summary>
    /// Start tempo in BPM, kept between 50 and 300 by the buttons. LoadMidiInfo overwrites it with
    /// the first bar's speed each time a file is parsed.
    /// </summary>
    private int speedValue = 96;
    /// <summary>
    /// Target tempo for ramp mode. InitData sets it to 120 for ramp mode and 300 for the other
    /// modes, where it only feeds the time estimate.
    /// </summary>
    private int endspeedValue= 120;
    /// <summary>
    /// Session length in seconds, changed in 30-second steps between 60 and 1800. ShowBaseTime
    /// counts it down, and it is reset to 120 when a session ends.
    /// </summary>
    private int baseTime = 120;
    /// <summary>
    /// Values start at 1, so the integer passed to InitData in param[0] must be 1, 2 or 3 to match
    /// a mode.
    /// </summary>
    private enum ChooseMode//选择模式
    {
        ChooseTime = 1,
        ChooseSpeed,
        ChoosePower
    }
    private ChooseMode chooseMode = ChooseMode.ChooseTime;
    /// <summary>
    /// Chosen strength band, 1 to 3. CompareBaseHitTime accepts a velocity in [35 +
    /// (powerSelect-1)*31, 35 + powerSelect*31), so band 2 accepts 66 to 96.
    /// </summary>
    private int powerSelect = 1;

    private int hitCount;
    private int perfect;
    private int good;
    private int miss;
    private int score;
    private int combo;
    private int maxCombo;
    private int markChoose;
    /// <summary>
    /// Index into cursorInfoList of the next cursor step to apply. CurrentLineChange advances it,
    /// and ClearData resets it to 0.
    /// </summary>
    private int currentCursor;

    /// <summary>
    /// Hit windows measured against nextTime = note start minus player time, in the same unit as
    /// the cursor times, which CursorMove divides by 1000 to get seconds. Values in (0, 50) and
    /// (-300, 0] count as grade 1, values in (-400, -300] as grade 2, and anything else is ignored.
    /// </summary>
    private float float_hitEarlyTime = 50, float_perfectTime = -300, float_laterTime = -400;

    private bool isPlaying;
    //记录播放的行
    private int currentLine = 1;
    //进行测试选择的id
    private int[] baseId = new int[] { 4458, 4459, 4460, 4461, 4462, 4463, 4464, 4465, 4466, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101, 102, 470, 471, 472, 4467, 4468 };
    /// <summary>
    /// Session id returned by a successful start request. EndBaseKill only reports results while it
    /// is non-empty, and OnEnable clears it.
    /// </summary>
    private string recordId = "";//服务器上开始扣费返回的id
    
    /// <summary>
    /// Notation lines produced by HandleDrumSpectrum for the loaded file. The lines are 1-based in
    /// CreateNotePicture and currentLine, but 0-based in this list.
    /// </summary>
    private List<EveryLineInfo> midiInfoList;
    /// <summary>
    /// Timed cursor stops. Each entry carries a time, a position, its line number and that line's
    /// end x, and CursorMove consumes them in order.
    /// </summary>
    private List<CursorInfo> cursorInfoList;
    private List<BarMidiClass> barMidiInfoList;
    /// <summary>
    /// Every note object currently drawn. HitDrum scans it in creation order and takes the first
    /// one whose drum matches, and ClearData empties it before the notation is rebuilt.
    /// </summary>
    public List<BaseSkillGameObject> allBaseSkillGameObject;

    /// <summary>
    /// MIDI file base names indexed by exercise slot 0 to 34, parallel to baseId and the 35 grid
    /// buttons. The full path is the local MIDI folder plus the name plus ".ldmid".
    /// </summary>
    private List<String> fileName;

    private GameManager manager;

    /// <summary>
    /// Set once the session-length countdown must end; ShowBaseTime's loop exits when it becomes
    /// true. ClearData(1) clears it, and StopMidi sets it again.
    /// </summary>
    private bool isStop;
    private float tempTime;
    private float tempRunSpeed = 1f;
    /// <summary>
    /// BPM added at each ramp step in ramp mode, between 1 and 100. At start it is clamped so one
    /// step cannot exceed endspeedValue - speedValue.
    /// </summary>
    private int speedRecord = 1;//加速量
    /// <summary>
    /// Number of cursor steps between ramp increments, between 1 and 60. CurrentLineChange applies
    /// a step when (currentCursor + 1) is a multiple of it.
    /// </summary>
    private int beatRecord = 1;//变速节拍
    private int markMetronome = 0;//节拍
    private DateTime lastTime;
    /// <summary>
    /// BPM already added by the ramp. The current tempo is speedValue + allSpeedAdd, and it never
    /// exceeds endspeedValue - speedValue.
    /// </summary>
    private int allSpeedAdd = 0;//总共加了多少速度
    /// <summary>
    /// Handle of the running ShowBaseTime countdown, so that ClearData can stop it. It stays null
    /// in ramp mode, where no countdown is started.
    /// </summary>
    private Coroutine baseTimeCoroutine;
    /// <summary>
    /// Runs once, before the first OnEnable. It caches every child the window touches by its
    /// hierarchy path, so a renamed child makes Find return null and the GetComponent or
    /// .gameObject call throw.
    /// </summary>
    private void Awake()
    {
        // With HideOther as the show mode, opening this window hides the other windows.
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        // Lets other code choose the mode by sending "InitData" to this window with a ChooseMode
        // value in param[0].
        MsgDispatcher.RegisterEvent(this, WindowName.BaseSkillWindow, "InitData", InitData);

        allBaseSkillGameObject = new List<BaseSkillGameObject>();
        fileName = new List<string>();

        image_head = transform.Find("middle/head").GetComponent<Image>();
        image_level = transform.Find("text/levelFill").GetComponent<Image>();
        image_title = transform.Find("title").GetComponent<Image>();
        image_bg = transform.Find("BG").GetComponent<Image>();

        text_allHit = transform.Find("text/allHit").GetComponent<Text>();
        text_score = transform.Find("text/score").GetComponent<Text>();
        text_perfect = transform.Find("text/perfect").GetComponent<Text>();
        text_good = transform.Find("text/good").GetComponent<Text>();
        text_miss = transform.Find("text/miss").GetComponent<Text>();
        text_combo = transform.Find("text/combo").GetComponent<Text>();
        text_level = transform.Find("text/levelText").GetComponent<Text>();


        text_speed = transform.Find("speed/speedText").GetComponent<Text>();
        text_time = transform.Find("time/timeText").GetComponent<Text>();
        text_choose = transform.Find("chooseItem/Text").GetComponent<Text>();
        text_prepareTime = transform.Find("timeTip/Text").GetComponent<Text>();
        //加速界面
        text_endSpeed = transform.Find("speedEnd/speedText").GetComponent<Text>();
        text_beat = transform.Find("speedEnd/beatText").GetComponent<Text>();
        text_beatSpeed = transform.Find("speedEnd/beatspeedText").GetComponent<Text>();
        text_currentSpeed = transform.Find("speedEnd/currentSpeed").GetComponent<Text>();
        text_timeTips = transform.Find("speedEnd/timeTips").GetComponent<Text>();
        speedStart = transform.Find("speed").gameObject;
        speedEnd = transform.Find("speedEnd").gameObject;

        btn_endSpeedAdd = transform.Find("speedEnd/speedadd").gameObject;
        btn_endSpeedDown = transform.Find("speedEnd/speeddown").gameObject;
        btn_beatAdd = transform.Find("speedEnd/beatadd").gameObject;
        btn_beatDown = transform.Find("speedEnd/beatdown").gameObject;
        btn_beatSpeedAdd = transform.Find("speedEnd/beatspeedadd").gameObject;
        btn_beatSpeedDown = transform.Find("speedEnd/beatspeeddown").gameObject;

        btn_speedAdd = transform.Find("speed/speedadd").gameObject;
        btn_speedDown = transform.Find("speed/speeddown").gameObject;
        btn_timeAdd = transform.Find("time/timeadd").gameObject;
        btn_timeDown = transform.Find("time/timedown").gameObject;

        btn_start = transform.Find("middle/btn/start").gameObject;
        btn_pause = transform.Find("middle/btn/pause").gameObject;
        btn_stop = transform.Find("middle/btn/stop").gameObject;

        btn_chooseItem = transform.Find("chooseItem").gameObject;
        btn_back = transform.Find("back").gameObject;
        btn_closeChoose = transform.Find("chooseWindow/close").gameObject;

        bar = transform.Find("chooseWindow/chooseWindow/Scrollbar").GetComponent<Scrollbar>();

        toggle_drumSound = transform.Find("middle/btn/drum").GetComponent<Toggle>();
        toggle_metronome = transform.Find("middle/btn/metronome").GetComponent<Toggle>();

        noteLeft = transform.Find("drumline/noteLeft");
        noteRight = transform.Find("drumline/noteRight");
        moveCursor = transform.Find("drumline/mark");
        chooseWindow = transform.Find("chooseWindow");
        direct = transform.Find("drumline/direct");
        point = transform.Find("middle/point").gameObject;
        pointBg = transform.Find("middle/bg2").gameObject;
        toastTip = transform.Find("Toast").gameObject;
        
        Object_middle = transform.Find("middle").gameObject;
        Object_text = transform.Find("text").gameObject;
        Object_time = transform.Find("time").gameObject;
        object_power = transform.Find("power").gameObject;
        object_btn = transform.Find("middle/btn").gameObject;

        image_one= transform.Find("power/1").GetComponent<Image>();
        image_two = transform.Find("power/2").GetComponent<Image>();
        image_three = transform.Find("power/3").GetComponent<Image>();
        image_hitValue = transform.Find("power/hitValue").GetComponent<Image>();
        btn_one = transform.Find("power/btn1").gameObject;
        btn_two = transform.Find("power/btn2").gameObject;
        btn_three = transform.Find("power/btn3").gameObject;

        // Starts the metronome needle at +14 degrees, the same resting angle that ClearData and
        // SetPointRun state 1 use.
        point.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, 14);
        // Must run before InitButtonClick, because the grid-button loop reads fileName[i] at setup
        // time to build each file path.
        InitFileNameInfo();
        InitButtonClick();
    }

    /// <summary>
    /// Returns strength mode to band 1. It zeroes the meter, marks button 1 as the only one on, and
    /// hides the strength panel until InitData shows it again in strength mode.
    /// </summary>
    private void PowerInit()
    {
        image_hitValue.fillAmount = 0;
        image_one.enabled = true;
        image_two.enabled = false;
        image_three.enabled = false;
        btn_one.transform.Find("on").gameObject.Show();
        btn_two.transform.Find("on").gameObject.Hide();
        btn_three.transform.Find("on").gameObject.Hide();
        object_power.Hide();
        powerSelect = 1;
    }

    /// <summary>
    /// Runs on every show, after Awake. It resets tempo, ramp settings and scores, opens the
    /// platform's MIDI input, and loads exercise 0 so the notation is visible before the first
    /// start.
    /// </summary>
    private void OnEnable()
    {
        #region  初期化数据
        // runSpeed divides every cursor tween duration, so it must go back to 1 before any
        // playback.
        Singleton<GameManager>.Instance.runSpeed = 1;
        tempRunSpeed = 1;
        speedRecord = 1;
        beatRecord = 1;
        allSpeedAdd = 0;
        text_beatSpeed.text = "1";
        text_beat.text = "1";
        text_timeTips.text = "大约00'14''到达120BPM";
        text_currentSpeed.text = "96";
        AudioManager.GetInstance(null).StopBGM();
        MidiPlayer.GetInstance();
        manager = Singleton<GameManager>.Instance;
        MidiPlayer.GetInstance().OpenMertronome = 1;
        Singleton<GameLogicManager>.Instance.currentMode = LGameMode.None;

        //打开键盘收集
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // MIDI keyboard input is opened only on Windows and Android here, and OnDisable closes
            // it on the same platforms.
            GetWindowsDevice.OpenDevice();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance(null).GetDeviceCount();
            AndroidInterface.GetInstance(null).OpenMidiDevice();
        }
        // This default is passed to the first load but does not last, because LoadMidiInfo
        // replaces speedValue with the file's first bar speed once parsing completes.
        speedValue = 96;
        toggle_metronome.isOn = true;
        toggle_drumSound.isOn = true;
        bar.value = 1;
        btn_start.Show();
        btn_pause.Hide();
        direct.gameObject.HideChild();
        direct.GetChild(0).gameObject.Show();
        chooseWindow.gameObject.Hide();
        toastTip.Hide();
        text_prepareTime.gameObject.transform.parent.gameObject.Hide();
        // Chained assignment: every counter is set to 0 from right to left.
        hitCount = miss = perfect = good = score = combo = maxCombo = 0;
        text_level.text = "Lv." + Singleton<GameManager>.Instance.userInfo.level;
        text_choose.text = "四分单击手部";
        baseTime = 120;
        text_time.text = StringTime(baseTime);
        image_head.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
        image_level.fillAmount = Singleton<GameManager>.Instance.userInfo.process;
        markChoose = 0;
        // markChoose is 0 here, so the first entry of fileName is loaded, and the direct child 0
        // shown above matches it.
        string channelPath = Singleton<AliYunManager>.Instance.midiFilePathLocal + fileName[markChoose] + ".ldmid";
        LoadMidiInfo(channelPath, speedValue);
        recordId = "";
        point.Show();
        pointBg.Show();

        PowerInit();
        #endregion
    }

    /// <summary>
    /// Receives the mode from the message dispatcher and lays the window out for it. Each mode
    /// swaps the title and background sprites, moves panels to fixed offsets, and shows only its
    /// own controls.
    /// </summary>
    public void InitData(object[] param)
    {
        // This cast does not check the value; a number outside 1 to 3 matches no branch and leaves
        // the layout unchanged, apart from the button row being reset just below.
        chooseMode = (ChooseMode)param[0];
        object_btn.transform.localPosition = Vector3.zero;
        // Fixed-time mode keeps every panel at its default offset and sets a high end tempo, so
        // the start-below-end checks, which apply only in ramp mode, never get in the way.
        if (chooseMode == ChooseMode.ChooseTime)
        {
            image_title.sprite = Resources.Load<Sprite>("Image/Title/baseTime");
            image_bg.sprite = Resources.Load<Sprite>("Image/BG/bg1");
            speedStart.transform.localPosition = Vector3.zero;
            Object_text.transform.localPosition = Vector3.zero;
            Object_middle.transform.localPosition = Vector3.zero;
            Object_time.transform.localPosition = Vector3.zero;

            speedEnd.Hide();
            Object_time.Show();
			endspeedValue = 300;
        }
        else if (chooseMode == ChooseMode.ChooseSpeed)
        {
            image_title.sprite = Resources.Load<Sprite>("Image/Title/baseSpeed");
            image_bg.sprite = Resources.Load<Sprite>("Image/BG/bg2");
            // Ramp mode shows the end-tempo panel and hides the session timer, because the session
            // ends by stopping rather than on a countdown.
            speedStart.transform.localPosition = new Vector3(51, -135, 0);
            Object_text.transform.localPosition = new Vector3(62, 0, 0);
            Object_middle.transform.localPosition = new Vector3(62, 0, 0);

            speedEnd.Show();
			text_endSpeed.text = "120";
			endspeedValue = 120;
			Object_time.Hide();
        }
        else if (chooseMode == ChooseMode.ChoosePower)
        {
            image_title.sprite = Resources.Load<Sprite>("Image/Title/basePower");
            image_bg.sprite = Resources.Load<Sprite>("Image/BG/bg3");

            speedStart.transform.localPosition = new Vector3(-75, -87, 0);
            Object_text.transform.localPosition = new Vector3(62, 0, 0);
            Object_middle.transform.localPosition = new Vector3(62, 0, 0);
            object_btn.transform.localPosition = new Vector3(-133, 0, 0);
            Object_time.transform.localPosition = new Vector3(-75, -44, 0);

            speedEnd.Hide();
            point.Hide();
            pointBg.Hide();
            Object_time.Show();

            // Strength mode also hides the swinging needle; CurrentLineChange and PlayMidiAll skip
            // the needle animation in this mode as well.
            endspeedValue = 300;
            object_power.Show();
        }
    }


    /// <summary>
    /// 按钮点击事件的初始化
    /// </summary>
    private void InitButtonClick()
    {

        // Each stepper has an onDown handler for the first press and an onPress handler with the
        // same body for holds. Both only change values while the state is Stop; otherwise they
        // show a toast. Start tempo is kept within 50 to 300.
        EventTriggerListener.Get(btn_speedAdd).onDown = (go) =>
        {
            if (speedValue < 300 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                speedValue++;
                // In ramp mode the start tempo must stay below the end tempo: the increment is
                // undone and a toast is shown. For example, with an end of 120, stepping from 119
                // to 120 is reverted to 119.
                if (chooseMode == ChooseMode.ChooseSpeed && speedValue >= endspeedValue)
                {
                    ToastTip("开始速度需要小于最大速度！");
                    speedValue--;
                }
                text_speed.text = "" + speedValue;

                text_currentSpeed.text = "" + speedValue;

                // Every tempo or ramp change refreshes the estimated ramp duration text through
                // CaculateNeedTime.
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        // Same body as onDown, so holding the button keeps stepping by 1 BPM.
        EventTriggerListener.Get(btn_speedAdd).onPress = (go) =>
        {
            if (speedValue < 300 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                speedValue++;
                if (chooseMode == ChooseMode.ChooseSpeed && speedValue >= endspeedValue)
                {
                    ToastTip("开始速度需要小于最大速度！");
                    speedValue--;
                }
                text_speed.text = "" + speedValue;

                text_currentSpeed.text = "" + speedValue;

                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };

        EventTriggerListener.Get(btn_speedDown).onDown = (go) =>
        {
            // The lower bound is checked before decrementing, so the lowest reachable value is 50.
            if (speedValue > 50 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                speedValue--;

                text_speed.text = "" + speedValue;
                text_currentSpeed.text = "" + speedValue;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        EventTriggerListener.Get(btn_speedDown).onPress = (go) =>
        {
            if (speedValue > 50 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                speedValue--;

                text_speed.text = "" + speedValue;
                text_currentSpeed.text = "" + speedValue;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };


        //最大速度
        EventTriggerListener.Get(btn_endSpeedAdd).onDown = (go) =>
        {
            // The end tempo steps within 50 to 300. Raising it needs no ordering check, since it
            // only moves further above the start.
            if (endspeedValue < 300 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                endspeedValue++;
                text_endSpeed.text = "" + endspeedValue;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        EventTriggerListener.Get(btn_endSpeedAdd).onPress = (go) =>
        {
            if (endspeedValue < 300 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                endspeedValue++;
                text_endSpeed.text = "" + endspeedValue;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };

        EventTriggerListener.Get(btn_endSpeedDown).onDown = (go) =>
        {
            if (endspeedValue > 50 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                endspeedValue--;
                // Lowering the end tempo to or below the start is reverted in ramp mode. For
                // example, with a start of 100, stepping the end from 101 to 100 puts it back to
                // 101.
                if (chooseMode == ChooseMode.ChooseSpeed && speedValue >= endspeedValue)
                {
                    ToastTip("最大速度需要大于开始速度！");
                    endspeedValue++;
                }
                text_endSpeed.text = "" + endspeedValue;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        EventTriggerListener.Get(btn_endSpeedDown).onPress = (go) =>
        {
            if (endspeedValue > 50 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                endspeedValue--;
                if (chooseMode == ChooseMode.ChooseSpeed && speedValue >= endspeedValue)
                {
                    ToastTip("最大速度需要大于开始速度！");
                    endspeedValue++;
                }
                text_endSpeed.text = "" + endspeedValue;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        //加速节拍设置
        EventTriggerListener.Get(btn_beatAdd).onDown = (go) =>
        {
            // The beat interval between ramp increments is kept within 1 to 60.
            if (beatRecord < 60 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                beatRecord++;
                text_beat.text = "" + beatRecord;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        EventTriggerListener.Get(btn_beatAdd).onPress = (go) =>
        {
            if (beatRecord < 60 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                beatRecord++;
                text_beat.text = "" + beatRecord;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };

        // The floor of 1 matters, because CurrentLineChange takes (currentCursor + 1) %
        // beatRecord, so this value must never reach 0.
        EventTriggerListener.Get(btn_beatDown).onDown = (go) =>
        {
            if (beatRecord > 1 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                beatRecord--;
                text_beat.text = "" + beatRecord;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        EventTriggerListener.Get(btn_beatDown).onPress = (go) =>
        {
            if (beatRecord > 1 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                beatRecord--;
                text_beat.text = "" + beatRecord;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        //加速速度速度设置
        EventTriggerListener.Get(btn_beatSpeedAdd).onDown = (go) =>
        {
            // The BPM added per ramp step is kept within 1 to 100. It is never below 1, which
            // keeps the modulo and the loop step in CaculateNeedTime valid.
            if (speedRecord < 100 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                speedRecord++;
                text_beatSpeed.text = "" + speedRecord;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        EventTriggerListener.Get(btn_beatSpeedAdd).onPress = (go) =>
        {
            if (speedRecord < 100 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                speedRecord++;
                text_beatSpeed.text = "" + speedRecord;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };

        EventTriggerListener.Get(btn_beatSpeedDown).onDown = (go) =>
        {
            if (speedRecord > 1 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                speedRecord--;
                text_beatSpeed.text = "" + speedRecord;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };
        EventTriggerListener.Get(btn_beatSpeedDown).onPress = (go) =>
        {
            if (speedRecord > 1 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                speedRecord--;
                text_beatSpeed.text = "" + speedRecord;
                CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            }
            else if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
            {
                ToastTip("请先结束再进行操作！");
            }
        };

        // The session length moves in 30-second steps. Starting from 120, the upper check lets it
        // reach 1800 at most.
        EventTriggerListener.Get(btn_timeAdd).onDown = (go) =>
        {
            if (baseTime < 1800)
            {
                // Only ramp mode blocks length changes during playback. In the other modes a
                // change is written into baseTime, which the running ShowBaseTime countdown reads.
                if (chooseMode == ChooseMode.ChooseSpeed && Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
                {
                    ToastTip("请先结束再进行操作！");
                    return;
                }
                baseTime += 30;
                text_time.text = StringTime(baseTime);
            }
        };

        EventTriggerListener.Get(btn_timeDown).onDown = (go) =>
        {
            // The check is made before subtracting 30, so the shortest session is 60 seconds.
            if (baseTime > 60)
            {
                if (chooseMode == ChooseMode.ChooseSpeed && Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
                {
                    ToastTip("请先结束再进行操作！");
                    return;
                }
                baseTime -= 30;
                text_time.text = StringTime(baseTime);
            }
        };

        // From Stop, this asks the server to open a session for the chosen exercise; playback
        // starts only inside SaveStartServer. From Pause, it resumes through ContinueMidiAll.
        EventTriggerListener.Get(btn_start).onUp = (go) =>
        {
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                if (chooseMode == ChooseMode.ChooseSpeed)
                {
                    // Ramp mode refuses to start unless start < end. It then clamps the step so a
                    // single increment cannot overshoot; for example, a start of 110, an end of
                    // 120 and a step of 15 gives a step of 10.
                    if (speedValue >= endspeedValue)
                    {
                        ToastTip("开始速度需要小于最大速度！");
                        return;
                    }
                    if (speedRecord > (endspeedValue - speedValue))
                    {
                        speedRecord = endspeedValue - speedValue;
                    }
                }
                // Each mode sends its own code as the first argument, together with the chosen
                // exercise's baseId entry and the current start tempo.
                if (chooseMode == ChooseMode.ChooseTime)
                {
                    MidaFenGameNet.GetInstance(null).SaveBaseordStart(0, baseId[markChoose], speedValue, SaveStartServer);
                }
                else if (chooseMode == ChooseMode.ChooseSpeed)
                {
                    MidaFenGameNet.GetInstance(null).SaveBaseordStart(5, baseId[markChoose], speedValue, SaveStartServer);
                }
                else if (chooseMode == ChooseMode.ChoosePower)
                {
                    MidaFenGameNet.GetInstance(null).SaveBaseordStart(6, baseId[markChoose], speedValue, SaveStartServer);
                }
            }
            else if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Pause)
            {
                // The resume is handed to CommonInterface.OnCompleteFunc rather than run here;
                // only the FeelInfo request is issued directly.
                Action launchComplete = () =>
                {
                    ContinueMidiAll();
                };
                // OnCompleteFunc is a single shared slot, so whichever of start-from-pause or
                // pause set it last is the action held there.
                CommonInterface.OnCompleteFunc = launchComplete;
                MidaFenGameNet.GetInstance(null).FeelInfo(1, CommonInterface.GetInstance(null).StartFeeServer);
            }
        };

        // Pausing works the same way: the UI swap and PauseMidi are stored in OnCompleteFunc, and
        // FeelInfo is sent with code 2 and EndFeeServer.
        EventTriggerListener.Get(btn_pause).onUp = (go) =>
        {
            Action launchComplete = () =>
            {
                btn_start.Show();
                btn_pause.Hide();
                PauseMidi();
            };
            CommonInterface.OnCompleteFunc = launchComplete;
            MidaFenGameNet.GetInstance(null).FeelInfo(2, CommonInterface.GetInstance(null).EndFeeServer);
        };

        // Stop goes through EndBaseKill. Playback is torn down only after the server accepts the
        // result in SaveEndServer, so nothing happens here when no session id is held.
        EventTriggerListener.Get(btn_stop).onUp = (go) =>
        {
            EndBaseKill();
        };


        // The lesson window can only be opened while stopped.
        EventTriggerListener.Get(btn_back).onClick = (go) =>
        {
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                OpenUIWindow(WindowName.BaseLessonWindow.ToString());
            }
            else
            {
                ToastTip("请先结束再进行操作！");
            }
        };

        // The drum-sound toggle mutes or unmutes the drum channel immediately. PlayMidiAll and
        // ContinueMidiAll re-apply it after each count-in.
        toggle_drumSound.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn)
            {
                MidiPlayer.GetInstance().UnMuteDrum();
            }
            else
            {
                MidiPlayer.GetInstance().MuteDrum();
            }
        });

        // The metronome flag uses 1 for on and 2 for off. The same mapping is re-applied after
        // each count-in.
        toggle_metronome.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn)
            {
                MidiPlayer.GetInstance().OpenMertronome = 1;
            }
            else
            {
                MidiPlayer.GetInstance().OpenMertronome = 2;
            }
        });

        EventTriggerListener.Get(btn_chooseItem).onUp = (go) =>
        {

            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                chooseWindow.gameObject.Show();
                bar.value = 1;
            }
            else
            {
                ToastTip("请先结束再进行操作！");
            }
        };

        EventTriggerListener.Get(btn_closeChoose).onUp = (go) =>
        {
            chooseWindow.gameObject.Hide();
        };

        // Wires the 35 exercise buttons named "0" to "34" under the grid. The count must match
        // baseId and fileName, which both hold 35 entries.
        int number = 35;
        for (int i = 0; i < number; i++)
        {
            GameObject tempGO = base.transform.Find("chooseWindow/chooseWindow/grid/" + i).gameObject;
            // Copies the loop index, so each lambda captures its own slot number rather than the
            // shared loop variable.
            int tempInt = i;
            string chooseName = tempGO.transform.Find("Text").GetComponent<Text>().text;
            // The path is computed once here, at setup, so fileName must already be filled at this
            // point.
            string filePath = Singleton<AliYunManager>.Instance.midiFilePathLocal + fileName[tempInt] + ".ldmid";
            // Choosing an exercise records its slot, clears scores and notation, reloads that file
            // at the current tempo, and shows the matching direct child.
            RegisterButtonClick(tempGO, () =>
            {
                markChoose = tempInt;
                text_choose.text = chooseName;
                ClearData(1);
                LoadMidiInfo(filePath, speedValue);
                direct.gameObject.HideChild();
                direct.GetChild(tempInt).gameObject.Show();
                chooseWindow.gameObject.Hide();
            }, true);
        }
        // Strength band buttons: each selects a band and highlights only its own indicator, and
        // only while stopped.
        EventTriggerListener.Get(btn_one).onClick = (go) =>
        {
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                powerSelect = 1;
                image_one.enabled = true;
                image_two.enabled = false;
                image_three.enabled = false;
                btn_one.transform.Find("on").gameObject.Show();
                btn_two.transform.Find("on").gameObject.Hide();
                btn_three.transform.Find("on").gameObject.Hide();
            }
            else
            {
                ToastTip("请先结束再进行操作！");
            }
        };

        EventTriggerListener.Get(btn_two).onClick = (go) =>
        {
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                powerSelect = 2;
                image_one.enabled = false;
                image_two.enabled = true;
                image_three.enabled = false;
                btn_one.transform.Find("on").gameObject.Hide();
                btn_two.transform.Find("on").gameObject.Show();
                btn_three.transform.Find("on").gameObject.Hide();
            }
            else
            {
                ToastTip("请先结束再进行操作！");
            }
        };

        EventTriggerListener.Get(btn_three).onClick = (go) =>
        {
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
            {
                powerSelect = 3;
                image_one.enabled = false;
                image_two.enabled = false;
                image_three.enabled = true;
                btn_one.transform.Find("on").gameObject.Hide();
                btn_two.transform.Find("on").gameObject.Hide();
                btn_three.transform.Find("on").gameObject.Show();
            }
            else
            {
                ToastTip("请先结束再进行操作！");
            }
        };
    }

    /// <summary>
    /// Estimates how long the tempo ramp takes and writes it as MM'SS''. It sums one beat's length
    /// (60/BPM × times) at each tempo from begin to end in addSpeed steps. For example, with begin
    /// 100, end 110, times 2 and addSpeed 3, the remainder adds 60/110×2 ≈ 1.09, and the loop adds
    /// the values for 100, 103, 106 and 109 ≈ 4.60, for about 5.69 s, shown as "00'05''".
    /// </summary>
    private void CaculateNeedTime(int begin, int end, int times, int addSpeed)
    {
        string temp = string.Empty;
        float second = 0;
        // When the steps do not land exactly on the end tempo, time spent at the end tempo is
        // added once more, since the ramp is clamped to the end at its final step.
        if ((end - begin) % addSpeed != 0)
        {
            second = 60f / end * times;
        }
        // The loop includes end, so an exact fit also counts the end tempo. The label shows
        // endspeedValue rather than the end parameter; every caller passes that field as end.
        for (int i = begin; i < end + 1; i += addSpeed)
        {
            second += 60f / i * times;
        }
        // Minutes and seconds are both zero-padded to two digits from the truncated total.
        if ((int)second / 60 < 10)
        {
            temp = "0" + (int)second / 60 + "'";
        }
        else
        {
            temp = (int)second / 60 + "'";
        }
        if ((int)second % 60 < 10)
        {
            temp += "0" + (int)second % 60 + "''";
        }
        else
        {
            temp += (int)second % 60 + "''";
        }
        text_timeTips.text = "大约" + temp + "到达" + endspeedValue + "BPM";
    }

    /// <summary>
    /// Fills the slot-to-file table. Slots are grouped: 0–2, 3–5, 6–8, 9–14, 15–20, 21–26 and 33–34
    /// share a file each, while 27 to 32 each have their own.
    /// </summary>
    private void InitFileNameInfo()
    {
        // The loop runs 36 times, but no branch matches i = 35, so exactly 35 names are added, one
        // per grid slot.
        for (int i = 0; i < 36; i++)
        {
            if (i < 3)
            {
                fileName.Add("004");
            }
            else if (i < 6)
            {
                fileName.Add("008");
            }
            else if (i < 9)
            {
                fileName.Add("0016");
            }
            else if (i < 15)
            {
                fileName.Add("0086");
            }
            else if (i < 21)
            {
                fileName.Add("0068");
            }
            else if (i < 27)
            {
                fileName.Add("0101");
            }
            else if (i < 28)
            {
                fileName.Add("0481");
            }
            else if (i < 29)
            {
                fileName.Add("0482");
            }
            else if (i < 30)
            {
                fileName.Add("0861");
            }
            else if (i < 31)
            {
                fileName.Add("0862");
            }
            else if (i < 32)
            {
                fileName.Add("0863");
            }
            else if (i < 33)
            {
                fileName.Add("0864");
            }
            else if (i < 35)
            {
                fileName.Add("003");
            }
        }
    }

    /// <summary>
    /// 来回向两个角度转动
    /// </summary>
    /// <param name="fromInfo"></param>
    /// <param name="toInfo"></param>
    private void MyPingPongRotation(Vector3 fromInfo, Vector3 toInfo, float tempTime, int begin, int all)
    {
        // Rotates the needle to toInfo, then recurses with the ends swapped, making one swing per
        // call until begin reaches all. With begin 0 and all 8 there are eight swings; with begin
        // 0 and all 1 there is a single swing.
        if (begin < all)
        {
            begin++;
            point.transform.DORotate(toInfo, tempTime).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).OnComplete(() =>
            {
                MyPingPongRotation(toInfo, fromInfo, tempTime, begin, all);
            });
        }
    }
    /// <summary>
    /// 控制节拍360度转与回转
    /// </summary>
    /// <param name="param">转动时间</param>
    /// <param name="begin">开始节拍</param>
    /// <param name="all">节拍次数</param>
    private void SetPointRun(float param, int begin, int all, int state = 1)
    {

        // Kills any running swing before snapping, so a new step never has two rotations fighting
        // over the needle. State 1 swings from +14 to -14 degrees; any other state swings back.
        point.transform.DOKill(false);
        if (state == 1)
        {
            point.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, 14);
            MyPingPongRotation(new Vector3(0, 0, 14), new Vector3(0, 0, -14), param, begin, all);
        }
        else
        {
            point.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, -14);
            MyPingPongRotation(new Vector3(0, 0, -14), new Vector3(0, 0, 14), param, begin, all);
        }
    }

    /// <summary>
    /// Counts a miss and breaks the combo. The combo label shows maxCombo, so it is not refreshed
    /// here.
    /// </summary>
    public void MissHit()
    {
        miss++;
        combo = 0;
        text_miss.text = "" + miss;
    }

    /// <summary>
    /// The combo label shows the best run, so it is only updated when the current run exceeds it.
    /// </summary>
    public void PerfectHit()
    {
        perfect++;
        score++;
        combo++;
        if (combo > maxCombo)
        {
            maxCombo = combo;
            text_combo.text = "" + maxCombo;
        }
        text_perfect.text = "" + perfect;
        text_score.text = "" + score;
    }

    /// <summary>
    /// Same counting as PerfectHit, but adds to the good tally; both grades add one point to the
    /// score.
    /// </summary>
    public void GoodHit()
    {
        good++;
        score++;
        combo++;
        if (combo > maxCombo)
        {
            maxCombo = combo;
            text_combo.text = "" + maxCombo;
        }
        text_score.text = "" + score;
        text_good.text = "" + good;
    }

    /// <summary>
    /// Handles one incoming drum hit. Every hit adds to the total count, even one with no matching
    /// note. In strength mode the velocity is also shown on the meter.
    /// </summary>
    public void HitDrum(DrumNoteSignal drum, int power = 1)
    {
        hitCount++;
        text_allHit.text = "" + hitCount;
        // Only the first drawn note on that drum is graded, in creation order, which is notation
        // order line by line.
        for (int i = 0; i < allBaseSkillGameObject.Count; i++)
        {
            if (allBaseSkillGameObject[i].currentDrum == drum)
            {
                CompareBaseHitTime(allBaseSkillGameObject[i], power);
                break;
            }
        }
        if (chooseMode == ChooseMode.ChoosePower)
        {
            image_hitValue.DOKill(false);
            // A velocity of 0 to 127 is mapped onto at most 0.88 of the meter, which then drains
            // to zero in that many seconds. For example, a velocity of 127 fills 0.88 and empties
            // in 0.88 s, and 64 fills about 0.44.
            float temp = (float)power / 127f * 0.88f;
            image_hitValue.fillAmount = temp;
            image_hitValue.DOFillAmount(0, temp).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Grades a hit against one note by time and, in strength mode, by velocity. The result is
    /// passed to ChangeGameObject with code 1 or 2. A hit that is too early, too late, or outside
    /// the velocity band leaves the note unchanged.
    /// </summary>
    private void CompareBaseHitTime(BaseSkillGameObject midi, int power = 1)
    {
        float nextTime = (float)(midi.currentNoteInfo.startTime - MidiPlayer.GetInstance().CurrentTime);
        // Positive values mean the note is still ahead. A hit less than 50 ahead counts; one 50 or
        // more ahead is ignored.
        if (nextTime > 0)
        {//硬击打
            if (nextTime < float_hitEarlyTime)
            {
                if (chooseMode == ChooseMode.ChoosePower)
                {
                    int begin = (powerSelect - 1);
                    // Band check: with powerSelect 1 the accepted velocities are 35 to 65, with 2
                    // they are 66 to 96, and with 3 they are 97 to 127. A velocity below 35 never
                    // matches.
                    if (power >= 35 + begin * 31 && power < 35 + powerSelect * 31)
                    {
                        midi.ChangeGameObject(true, 1);
                    }
                }
                else
                {
                    midi.ChangeGameObject(true, 1);
                }
            }
        }
        else if (nextTime > float_perfectTime)
        {
            // This branch covers a note up to 300 past due, which still earns code 1.
            if (chooseMode == ChooseMode.ChoosePower)
            {
                int begin = (powerSelect - 1);
                if (power >= 35 + begin * 31 && power < 35 + powerSelect * 31)
                {
                    midi.ChangeGameObject(true, 1);
                }
            }
            else
            {
                midi.ChangeGameObject(true, 1);
            }
        }
        else if (nextTime > float_laterTime)
        {
            // This branch covers a note between 300 and 400 past due, which earns code 2; anything
            // later falls through and is ignored.
            if (chooseMode == ChooseMode.ChoosePower)
            {
                int begin = (powerSelect - 1);
                if (power >= 35 + begin * 31 && power < 35 + powerSelect * 31)
                {
                    midi.ChangeGameObject(true, 2);
                }
            }
            else
            {
                midi.ChangeGameObject(true, 2);
            }
        }
    }

    /// <summary>
    /// Stops a note from being found by HitDrum. Removing a note that is not in the list does
    /// nothing.
    /// </summary>
    public void RemoveBaseProObject(BaseSkillGameObject param)
    {
        if (allBaseSkillGameObject.Contains(param))
        {
            allBaseSkillGameObject.Remove(param);
        }
    }



    #region 生成图片，生成方法
    /// <summary>
    /// Rebuilds one panel with notation lines startIndex to endIndex, which are 1-based and
    /// inclusive. For each line it draws the line number, then per bar the bar line, and per beat
    /// the notes, rests, connecting lines and legato number.
    /// </summary>
    public void CreateNotePicture(int startIndex, int endIndex, Transform par)
    {
        if (startIndex > midiInfoList.Count)
        {
            if (par == noteRight)
            {
                par.gameObject.DestroyChild();
            }
            return;
        }
        // endIndex is clamped to the line count so the loop cannot index past the list.
        if (endIndex > midiInfoList.Count)
        {
            endIndex = midiInfoList.Count;
        }
        par.gameObject.DestroyChild();
        // Shifts to 0-based indices. For example, CreateNotePicture(2, 2, …) draws midiInfoList[1]
        // only.
        for (int i = startIndex - 1; i < endIndex; i++)
        {
            EveryLineInfo lineInfo = midiInfoList[i];
            //生成线的数字编号
            CreateNumber(lineInfo.currentNumber.ToString(), new Vector3(lineInfo.barPosX, lineInfo.posY + 90, 0), Vector3.one / 1.5f, par);
            for (int j = 0; j < lineInfo.infoList.Count; j++)
            {
                BarMidiClass barMidiClass = lineInfo.infoList[j];
                CreateBarLine(barMidiClass, lineInfo, par);
                for (int k = 0; k < barMidiClass.barInfoList.Count; k++)
                {
                    BatMIDIClass BatMIDIClass = barMidiClass.barInfoList[k];

                    CreateNote(BatMIDIClass.oneInfoList, par);
                    CreateNote(BatMIDIClass.twoInfoList, par);
                    CreateRestInfo(BatMIDIClass.oneRestInfoList, par);
                    CreateRestInfo(BatMIDIClass.twoRestInfoList, par);
                    CreateLine(BatMIDIClass.oneLineList, par);
                    CreateLine(BatMIDIClass.twoLineInfo, par);
                    CreateLedatoLine(BatMIDIClass, lineInfo, par);
                }
            }

        }
    }
    /// <summary>
    /// Spawns note images at half scale, colors them black, and attaches a BaseSkillGameObject to
    /// each, registering it in allBaseSkillGameObject so HitDrum can grade it.
    /// </summary>
    private void CreateNote(List<MidiNoteInfo> infoList, Transform par)
    {
        for (int i = 0; i < infoList.Count; i++)
        {
            GameObject basePic = CreateGameObject(infoList[i].prefabPath, infoList[i].realPos, Vector3.one / 2f, par);
            basePic.GetComponent<Image>().color = Color.black;
            // Prefabs that are not 18 units tall take their height from the note data and keep the
            // prefab's width.
            if (basePic.GetComponent<RectTransform>().sizeDelta.y != 18f)
            {
                Vector2 temp = new Vector2(basePic.GetComponent<RectTransform>().sizeDelta.x, infoList[i].sizeDelta.y);
                basePic.GetComponent<RectTransform>().sizeDelta = temp;
            }

            BaseSkillGameObject baseProGameObject = basePic.AddComponent<BaseSkillGameObject>();
            baseProGameObject.Init(basePic.transform, infoList[i]);
            allBaseSkillGameObject.Add(baseProGameObject);

        }
    }
    /// <summary>
    /// Rests are drawn only; they get no scoring component.
    /// </summary>
    private void CreateRestInfo(List<NoteRestInfo> infoList, Transform par)
    {
        for (int i = 0; i < infoList.Count; i++)
        {
            Vector3 scale = Vector3.one / 2;
            CreateGameObject(infoList[i].picturePath, infoList[i].realPos, scale, par);
        }
    }

    /// <summary>
    /// 创建分界线
    /// </summary>
    /// <param name="info"></param>
    /// <param name="lineInfo"></param>
    /// <param name="par"></param>
    private void CreateBarLine(BarMidiClass info, EveryLineInfo lineInfo, Transform par)
    {
        // A lineValue of -1 means the bar has no bar line. Otherwise x = barPosX + lineValue ×
        // currentValue + 20; for example, 100 + 4 × 30 + 20 = 240.
        if (info.lineValue != -1)
        {
            Vector3 pos = new Vector3();
            pos.x = lineInfo.barPosX + info.lineValue * lineInfo.currentValue + 20;
            pos.y = lineInfo.posY;
            pos.z = 0;
            string path = ResoursePath.Prefab_Drum + "other/barLine";
            Vector3 scale = Vector3.one / 2;
            CreateGameObject(path, pos, scale, par);
        }
    }
    /// <summary>
    /// 生成连接线
    /// </summary>
    /// <param name="info"></param>
    /// <param name="par"></param>
    private void CreateLine(List<ConnectLine> info, Transform par)
    {
        // The left and right connector prefabs keep full scale, while others are halved. Each is
        // stretched to its data length plus 2, and its height is grown by 3.
        if (info.Count > 0)
        {
            for (int i = 0; i < info.Count; i++)
            {
                object lineGameObject = Resources.Load(info[i].picturePath, typeof(GameObject));
                GameObject lineObj = GameObject.Instantiate((GameObject)lineGameObject);
                lineObj.transform.SetParent(par);
                lineObj.transform.localPosition = info[i].pos;
                if (info[i].picturePath != ResoursePath.Prefab_Drum + "other/left" && info[i].picturePath != ResoursePath.Prefab_Drum + "other/right")
                {
                    lineObj.transform.localScale = Vector3.one / 2;
                }
                else
                {
                    lineObj.transform.localScale = Vector3.one;
                }
                float tempFloat = lineObj.GetComponent<RectTransform>().sizeDelta.y + 3;
                lineObj.GetComponent<RectTransform>().sizeDelta = new Vector2(info[i].realLength + 2, tempFloat);
            }
        }
    }

    private void CreateLedatoLine(BatMIDIClass BatMIDIClass, EveryLineInfo lineInfo, Transform par)
    {
        if (BatMIDIClass.legatoList.Count > 0)
        {
            // Only the first legato entry of a beat is drawn. Its x offset depends on whether the
            // entry sits below the line (negative y) or above it.
            LegatoNumber num = BatMIDIClass.legatoList[0];
            Vector3 pos = new Vector3();
            if (num.relativePos.y < 0)
            {
                pos.x = BatMIDIClass.realPos.x + num.relativePos.x * lineInfo.currentValue + 20.238096f;
            }
            else
            {
                pos.x = BatMIDIClass.realPos.x + num.relativePos.x * lineInfo.currentValue + 28.333334f;
            }
            pos.y = lineInfo.posY + num.relativePos.y + 5;
            pos.z = 0;
            string path = ResoursePath.Prefab_Drum + "number/" + num.legatoNumber;
            CreateGameObject(path, pos, new Vector3(0.5f, 0.5f, 1f), par);
        }
    }

    /// <summary>
    /// 生成线序号
    /// </summary>
    /// <param name="number">内容</param>
    /// <param name="pos">位置</param>
    /// <param name="scale">比例</param>
    /// <param name="par">容器</param>
    private void CreateNumber(string number, Vector3 pos, Vector3 scale, Transform par)
    {
        // Line numbers come from a text prefab whose label is set to the given string.
        string path = ResoursePath.Prefab_Drum + "other/number";
        GameObject obj = CreateGameObject(path, pos, scale, par);
        Text text = obj.GetComponent<Text>();
        text.text = number;
    }

    /// <summary>
    /// Loads a prefab from Resources, instantiates it, parents it, and then sets its local scale
    /// and position, so the values given here win over anything kept by the reparent. A missing
    /// path makes the cast or the instantiate fail.
    /// </summary>
    private GameObject CreateGameObject(string path, Vector3 pos, Vector3 scale, Transform par)
    {
        object basePic = Resources.Load(path, typeof(GameObject));
        GameObject basemObj = GameObject.Instantiate((GameObject)basePic);

        // SetParent keeps world position by default, which is why local scale and position are
        // assigned after it.
        basemObj.transform.SetParent(par);
        basemObj.transform.localScale = scale;
        basemObj.transform.localPosition = pos;

        return basemObj;
    }

    #endregion

    /// <summary>
    /// 读取Midi文件信息
    /// </summary>
    /// <param name="fileName">Midi文件名</param>
    /// <param name="tempo">速度</param>
    /// <param name="action">读取完成回调方法</param>
    public void LoadMidiInfo(string fileName, int tempo, Action action = null)
    {
        // Parsing is asynchronous. Lists, default tempo and the first two panels are only set
        // inside this callback, and action runs last, so callers must put anything that needs the
        // loaded data in action.
        MidiPlayer.GetInstance().LoadMidiData(fileName, tempo, () =>
        {
            MidiPlayer.GetInstance().ValrerelMidiFile();
            //方法改为读取Midi文件方法之后的执行方法
            Singleton<HandleDrumSpectrum>.Instance.HanfleBaseMidiInfo();
            // The old lists are cleared in place before the new ones are assigned.
            if (midiInfoList != null)
            {
                midiInfoList.Clear();
                cursorInfoList.Clear();
                barMidiInfoList.Clear();
            }
            // The notation lines are laid out between the configured start and end x at the base
            // y.
            midiInfoList = Singleton<HandleDrumSpectrum>.Instance.ElicitAllLineNote(MidiNoteConfig.basePosY, MidiNoteConfig.basePosXS, MidiNoteConfig.basePosXE);
            cursorInfoList = Singleton<HandleDrumSpectrum>.Instance.cursorList;
            barMidiInfoList = Singleton<HandleDrumSpectrum>.Instance.barAllList;
            //设置默认速度
            text_speed.text = ((int)midiInfoList[0].infoList[0].speed).ToString();
            // The start tempo is replaced by the tempo of the first bar of the first line, so the
            // file must have at least one line with at least one bar.
            speedValue = (int)midiInfoList[0].infoList[0].speed;
            InitDrumData();
            action?.Invoke();
        });
    }

    /// <summary>
    /// Called every physics step while playing. It applies at most one cursor step per call, once
    /// player time reaches that step's time, so several due steps are caught up over successive
    /// steps.
    /// </summary>
    private void CursorMove()
    {
        // The count check stops reading past the last cursor once every step has been applied.
        if (currentCursor <= cursorInfoList.Count - 1 && MidiPlayer.GetInstance().CurrentTime >= cursorInfoList[currentCursor].time)
        {
            //根据当前Cursor改变当前行
            CurrentLineChange(cursorInfoList[currentCursor], 2);
        }
    }

    /// <summary>
    /// Applies one cursor step: it pages notation on line changes, snaps the cursor, and starts the
    /// tweens to the next step. It also performs the ramp increment and the needle swing.
    /// currentCursor always advances by one at the end.
    /// </summary>
    private void CurrentLineChange(CursorInfo objInfo, int number)
    {
        // Paging only happens when there are more than number lines, which is 2 here. Files of one
        // or two lines already fit in the two panels drawn at load.
        if (midiInfoList.Count > number)
        {
            //当行数变更之时
            if (currentCursor > 0)
            {
                // When the previous step was on another line, currentLine advances and
                // UpdateDrumPage refills the finished panel after 1.5 s. Invoke runs on scaled
                // time, so the delay freezes while paused.
                if (cursorInfoList[currentCursor - 1].currentLine != cursorInfoList[currentCursor].currentLine)
                {
                    currentLine++;
                    Invoke("UpdateDrumPage", 1.5f);
                }
            }
        }

        // The cursor is snapped to the exact stop position first, so any drift from the previous
        // tween is discarded.
        moveCursor.localPosition = cursorInfoList[currentCursor].pos;
        // The last step has no successor, so it only snaps; no tween, ramp or needle swing
        // follows.
        if (currentCursor < cursorInfoList.Count - 1)
        {
            // x is the step length in seconds; cursor times are divided by 1000. For example,
            // stops at 2000 and 2500 give a step of 0.5 s.
            double x = (cursorInfoList[currentCursor + 1].time - cursorInfoList[currentCursor].time) / 1000;
            float y = cursorInfoList[currentCursor + 1].pos.x;

            //下一个位置与当前位置对比
            if (cursorInfoList[currentCursor + 1].currentLine != cursorInfoList[currentCursor].currentLine)
            {
                // When the next step starts an odd line, the cursor slides to the current line's
                // end x instead of the next start. The duration is shortened by 0.05 s so the
                // slide ends before the snap.
                if (cursorInfoList[currentCursor + 1].currentLine % 2 == 1)
                {
                    y = cursorInfoList[currentCursor].xEndPosiion;
                    x -= 0.05f;
                }
            }
            // Killing both tweens before starting new ones keeps a late tween from the previous
            // step from pulling the cursor or its marker.
            DOTween.Kill(moveCursor, false);
            DOTween.Kill(moveCursor.Find("Image"), false);

            // The bouncing marker always restarts from y = 85 and rises 40 above it.
            moveCursor.Find("Image").localPosition = new Vector3(0, 85, 0);
            if (chooseMode == ChooseMode.ChooseSpeed)
            {
                // Ramp example: with a start of 96, an end of 120, a step of 5 and an interval of
                // 2, the steps at cursors 1, 3, 5… add 5 BPM each. runSpeed becomes (96 +
                // allSpeedAdd) / 96; after 101 it is about 1.05.
                if ((currentCursor + 1) % beatRecord == 0)
                {
                    if ((allSpeedAdd + speedRecord) < (endspeedValue - speedValue))
                    {
                        allSpeedAdd += speedRecord;
                        text_currentSpeed.text = "" + (allSpeedAdd + speedValue);
                        Singleton<GameManager>.Instance.runSpeed = (float)(allSpeedAdd + speedValue) / (float)speedValue;
                    }
                    else
                    {
                        // The last increment is clamped to the target: in the example, 20 + 5
                        // would pass 24, so allSpeedAdd is set to 24 for 120 BPM and a runSpeed of
                        // 1.25. After that nothing changes.
                        if (allSpeedAdd != (endspeedValue - speedValue))
                        {
                            allSpeedAdd = (endspeedValue - speedValue);
                            text_currentSpeed.text = "" + (allSpeedAdd + speedValue);
                            Singleton<GameManager>.Instance.runSpeed = (float)(allSpeedAdd + speedValue) / (float)speedValue;
                        }
                    }
                }
            }
            // The marker bounces up and back once per step. Each leg takes half the scaled step
            // minus 0.01 s; for a 0.5 s step at runSpeed 1 that is 0.24 s per leg.
            MyPingPongY(moveCursor.Find("Image").localPosition.y, moveCursor.Find("Image").localPosition.y + 40,
                 (float)x / Singleton<GameManager>.Instance.runSpeed / 2 - 0.01f, 0);
            // Dividing by runSpeed shortens the tween as the ramp raises tempo. For example, a 0.5
            // s step at runSpeed 1.25 takes 0.4 s.
            XMove(y, (float)x / Singleton<GameManager>.Instance.runSpeed);
            if (chooseMode != ChooseMode.ChoosePower)
            {
                // The swing direction alternates with cursor parity, so the needle goes from +14
                // to -14 on even steps and back on odd ones.
                if (currentCursor % 2 == 0)
                {
                    SetPointRun((float)x / Singleton<GameManager>.Instance.runSpeed, 0, 1, 1);
                }
                else
                {
                    SetPointRun((float)x / Singleton<GameManager>.Instance.runSpeed, 0, 1, 2);
                }
            }
        }

        currentCursor++;
    }

    /// <summary>
    /// Moves the marker to to, then back to from, and stops. moveCount starts at 0 and the
    /// recursion ends when it reaches 2.
    /// </summary>
    private void MyPingPongY(float from, float to, float moveTime, int moveCount)
    {
        if (moveCount < 2)
        {
            moveCount++;
            moveCursor.Find("Image").DOLocalMoveY(to, moveTime, false).SetEase(Ease.Linear).OnComplete(() =>
            {
                MyPingPongY(to, from, moveTime, moveCount);
            });
        }
    }
    /// <summary>
    /// Any running horizontal tween on the cursor is killed first, so each step's move starts
    /// cleanly.
    /// </summary>
    private void XMove(float to, float moveTime)
    {
        moveCursor.DOKill(false);
        moveCursor.DOLocalMoveX(to, moveTime).SetEase(Ease.Linear);
    }

    private void UpdateDrumPage()
    {
        if (currentLine % 2 == 1)
        {
            CreateNotePicture(currentLine + 1, currentLine + 1, noteRight);
        }
        else if (currentLine % 2 == 0)
        {
            CreateNotePicture(currentLine + 1, currentLine + 1, noteLeft);
        }
    }

    /// <summary>
    /// The first line always goes on the left panel and the second, when present, on the right.
    /// UpdateDrumPage relies on this odd-left, even-right layout.
    /// </summary>
    private void InitDrumData()
    {
        if (midiInfoList.Count < 2)
        {
            CreateNotePicture(1, 1, noteLeft);
        }
        else
        {
            CreateNotePicture(1, 1, noteLeft);
            CreateNotePicture(2, 2, noteRight);
        }
    }

    /// <summary>
    /// Resets playback and scoring to a stopped state: it empties both panels, stops MIDI and
    /// metronome, sets the state to Stop, restores time scale, and resets the cursor, needle and
    /// countdown. mark 1 also zeroes the score labels and clears isStop. Any other value leaves the
    /// last results on screen.
    /// </summary>
    public void ClearData(int mark = 1)
    {
        noteLeft.gameObject.DestroyChild();
        noteRight.gameObject.DestroyChild();

        MidiPlayer.GetInstance().StopPlayMidi();
        AudioManager.GetInstance(null).StopMetronome();

        Singleton<GameManager>.Instance.currentMidiState = MidiState.Stop;
        currentCursor = 0;
        currentLine = 1;
        markMetronome = 0;
        // Time scale is restored here because PauseMidi sets it to 0; without this, a stop after a
        // pause would leave scaled timers and physics steps frozen.
        Time.timeScale = 1f;

        hitCount = miss = perfect = good = score = combo = maxCombo = 0;
        // The counters are always zeroed just above; only the labels depend on mark, so with 2 the
        // old numbers stay visible until the next session.
        if (mark == 1)
        {
            isStop = false;//清除停止命令
            text_miss.text = "0";
            text_perfect.text = "0";
            text_good.text = "0";
            text_allHit.text = "0";
            text_score.text = "0";
            text_combo.text = "0";

        }
        text_prepareTime.text = "";
        allBaseSkillGameObject.Clear();

        moveCursor.transform.DOKill(false);
        moveCursor.localPosition = new Vector3(-790, 0, 0);

        point.transform.DOKill(false);
        point.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, 14);

        // Stopping the countdown coroutine prevents an old session's timer from ending a later
        // one.
        if (baseTimeCoroutine != null)
        {
            StopCoroutine(baseTimeCoroutine);
            baseTimeCoroutine = null;
        }
    }

    /// <summary>
    /// Starts a paid session after server approval: it clears state, reloads the chosen file, and
    /// then, inside the load callback, sets the metronome speed, swings the needle eight times, and
    /// runs a five-second count-in before PlayMidi.
    /// </summary>
    private void PlayMidiAll()
    {
        ClearData(1);
        btn_start.Hide();
        btn_pause.Show();
        string channelPath = Singleton<AliYunManager>.Instance.midiFilePathLocal + fileName[markChoose] + ".ldmid";
        Singleton<GameManager>.Instance.runSpeed = 1;
        tempRunSpeed = 1;
        allSpeedAdd = 0;
        LoadMidiInfo(channelPath, speedValue, () =>
        {
            // The count-in rate is derived after loading, because the load replaces speedValue
            // with the file's tempo.
            songSpeed = (float)speedValue / 96;
            AudioManager.GetInstance(null).ResetMetronome(songSpeed);
            if (toggle_metronome.isOn)
            {
                AudioManager.GetInstance(null).MetronomeUnMute();
            }
            else
            {
                AudioManager.GetInstance(null).MetronomeMute();
            }
            point.transform.DOKill(false);
            // One needle swing per beat, slightly shortened. For example, at 96 BPM each swing
            // takes 60/96 - 0.02 = 0.605 s.
            float time = 60 / (float)speedValue - 0.02f;
            if (chooseMode != ChooseMode.ChoosePower)
            {
                SetPointRun(time, 0, 8);
            }

            // The count-in metronome is stopped as playback begins. The toggles are then
            // re-applied so the player matches the current mute and metronome choices.
            StartCoroutine(ShowTimeDo(5, () =>
            {
                AudioManager.GetInstance(null).StopMetronome();
                PlayMidi();
                if (toggle_drumSound.isOn)
                {
                    MidiPlayer.GetInstance().UnMuteDrum();
                }
                else
                {
                    MidiPlayer.GetInstance().MuteDrum();
                }
                if (toggle_metronome.isOn)
                {
                    MidiPlayer.GetInstance().OpenMertronome = 1;
                }
                else
                {
                    MidiPlayer.GetInstance().OpenMertronome = 2;
                }
            }));
        });
    }

    /// <summary>
    /// Starts the player only from Stop. Ramp mode records the wall-clock start; the other modes
    /// start the session-length countdown.
    /// </summary>
    private void PlayMidi()
    {
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
        {
            if (chooseMode == ChooseMode.ChooseSpeed)
            {
                lastTime = DateTime.Now;
            }
            else
            {
                // The handle is kept so ClearData can stop this countdown on the next reset.
                baseTimeCoroutine = StartCoroutine(ShowBaseTime());
            }
            MidiPlayer.GetInstance().PlayMidi();
            //记录刚进入游戏
            Singleton<GameManager>.Instance.bool_baseskill = true;
            Singleton<GameManager>.Instance.currentMidiState = MidiState.Play;
        }

    }

    /// <summary>
    /// Pausing also sets time scale to 0, which halts FixedUpdate, the scaled countdown, the
    /// delayed paging and scaled tweens until ContinueMidi restores it.
    /// </summary>
    private void PauseMidi()
    {
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
        {
            MidiPlayer.GetInstance().PausePlayMidi();
            Time.timeScale = 0f;
            Singleton<GameManager>.Instance.currentMidiState = MidiState.Pause;
        }
    }

    /// <summary>
    /// Resumes after a paid-session resume: it swaps the buttons and runs the five-second count-in,
    /// then continues the player and re-applies the toggles. The count-in waits in real time, so it
    /// runs while time scale is still 0.
    /// </summary>
    private void ContinueMidiAll()
    {
        btn_start.Hide();
        btn_pause.Show();
        StartCoroutine(ShowTimeDo(5, () =>
        {
            ContinueMidi();
            if (toggle_drumSound.isOn)
            {
                MidiPlayer.GetInstance().UnMuteDrum();
            }
            else
            {
                MidiPlayer.GetInstance().MuteDrum();
            }
            if (toggle_metronome.isOn)
            {
                MidiPlayer.GetInstance().OpenMertronome = 1;
            }
            else
            {
                MidiPlayer.GetInstance().OpenMertronome = 2;
            }
        }));
    }

    /// <summary>
    /// Restores time scale before continuing the player, so cursor steps resume together with the
    /// audio. Called in any other state, it only logs an error.
    /// </summary>
    private void ContinueMidi()
    {
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Pause)
        {
            Time.timeScale = 1f;
            MidiPlayer.GetInstance().ContinuePlayMidi();
            Singleton<GameManager>.Instance.currentMidiState = MidiState.Play;
        }
        else
        {
            Debug.LogError("Now midi not Pause!");
        }
    }

    /// <summary>
    /// Does nothing when already stopped. Otherwise it clears with the given mark, resets the
    /// session length to 120 s and the tempo labels, reloads the chosen file so the notation is
    /// ready again, and puts the start button back.
    /// </summary>
    private void StopMidi(int mark = 1)
    {
        if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Stop)
        {
            ClearData(mark);
            // Set after ClearData, because ClearData(1) clears isStop; the countdown loop must
            // still see true and exit.
            isStop = true;
            baseTime = 120;
            CaculateNeedTime(speedValue, endspeedValue, beatRecord, speedRecord);
            text_currentSpeed.text = "" + speedValue;
            text_time.text = StringTime(baseTime);
            //恢复开始
            string channelPath = Singleton<AliYunManager>.Instance.midiFilePathLocal + fileName[markChoose] + ".ldmid";
            LoadMidiInfo(channelPath, speedValue);
            btn_start.Show();
            btn_pause.Hide();
            Singleton<GameManager>.Instance.runSpeed = 1;
        }
    }

    /// <summary>
    /// Formats seconds as MM:SS with zero padding. For example, 125 gives "02:05" and 600 gives
    /// "10:00".
    /// </summary>
    private string StringTime(int param)
    {
        string tempInfo = "00:00";
        int min = 0;
        int second = 0;

        min = param / 60;
        second = param % 60;
        if (min < 10)
        {
            tempInfo = "0" + min + ":";
        }
        else
        {
            tempInfo = "" + min + ":";
        }
        if (second < 10)
        {
            tempInfo += "0" + second;
        }
        else
        {
            tempInfo += second;
        }

        return tempInfo;
    }

    /// <summary>
    /// Counts the session length down once per scaled second. When it reaches 0 it restores the 120
    /// s default and calls EndBaseKill. The session then ends only if the server accepts the
    /// result.
    /// </summary>
    IEnumerator ShowBaseTime()
    {
        while (baseTime >= 0 && !isStop)
        {
            text_time.text = StringTime(baseTime);
            // baseTime is set to 120 before the yield, so when the end request's reply arrives
            // SaveEndServer reads 120 and keeps the results on screen via StopMidi(2).
            if (baseTime == 0)
            {
                isStop = true;
                baseTime = 120;
                text_time.text = StringTime(baseTime);
                EndBaseKill();
            }
            // Scaled time is used here, so a pause (time scale 0) also pauses the countdown.
            yield return new WaitForSeconds(1);
            baseTime--;
        }
        baseTime = 120;
        text_time.text = StringTime(baseTime);
    }

    /// <summary>
    /// Shows a countdown from time down to 0 and runs action when the label reaches 0. The panel is
    /// hidden at that point, and one more wait passes before the coroutine ends.
    /// </summary>
    IEnumerator ShowTimeDo(int time, Action action = null)
    {
        text_prepareTime.gameObject.transform.parent.gameObject.Show();
        while (time >= 0)
        {
            text_prepareTime.text = "" + time;

            if (time == 0)
            {
                text_prepareTime.gameObject.transform.parent.gameObject.Hide();
                text_prepareTime.text = "";
                action?.Invoke();
            }
            // Real time is used so the count-in also works while paused. The tick is 1/songSpeed
            // seconds, so faster tempos count in faster.
            yield return new WaitForSecondsRealtime(1 / songSpeed);
            time--;
        }
    }

    /// <summary>
    /// Shows a message for two real seconds, so it also works during a pause. An optional action
    /// runs after the toast is hidden.
    /// </summary>
    public void ToastTip(string info, Action action = null)
    {
        StartCoroutine(ShowTip(info, action));
    }

    IEnumerator ShowTip(string info, Action action = null)
    {
        toastTip.Show();
        toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        yield return new WaitForSecondsRealtime(2f);
        toastTip.Hide();
        toastTip.transform.Find("Text").GetComponent<Text>().text = "";
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Cursor steps are applied in FixedUpdate, which stops while time scale is 0, so paused
    /// sessions do not advance.
    /// </summary>
    private void FixedUpdate()
    {
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
        {
            //游戏暂停之后不走播放进度

            if (MidiPlayer.GetInstance().CurrentTime > 200)
            {
                // Cursor stepping only starts once player time exceeds 200.
                CursorMove();
            }
        }
    }

    /// <summary>
    /// On hide, everything is reset to Stop, background music returns, the session flag is cleared,
    /// and the MIDI input opened in OnEnable is closed on the same platforms.
    /// </summary>
    void OnDisable()
    {
        tempTime = 0f;
        // ClearData leaves the state at Stop, with the notation and the countdown cleared.
        ClearData(1);
        StopMidi(1);
        AudioManager.GetInstance(null).PlayBGM("Audio/common/BGM");
        Singleton<GameManager>.Instance.bool_baseskill = false;
        //关闭键盘收集
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance(null).StopSendMidi(false);
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            GetWindowsDevice.CloseMidiDevice();
        }
    }

    /// <summary>
    /// Sends the final tallies for the current session id. It does nothing when stopped or when no
    /// session was opened. Stopping happens later in SaveEndServer.
    /// </summary>
    public void EndBaseKill()
    {
        // The combo sent is the current run, not maxCombo.
        if (Singleton<GameManager>.Instance.currentMidiState!= MidiState.Stop && recordId != "")
        {
            MidaFenGameNet.GetInstance(null).SaveBaseRecordEnd(recordId, perfect, good, miss, combo, SaveEndServer);
        }
    }

    #region 网络请求 
    /// <summary>
    /// Handles the start reply. Only code "200" with message "success" is acted on; any other reply
    /// is ignored. The balance is stored, clamped at 0, and the session starts when the payment
    /// state and balance or VIP status allow it.
    /// </summary>
    private void SaveStartServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            int ldCoin = int.Parse(data["ldCoin"].ToString());
            int state = int.Parse(data["state"].ToString());
            // A negative balance from the server is stored as 0, so the state-1 check below treats
            // it as empty.
            if (ldCoin < 0)
            {
                ldCoin = 0;
            }
            manager.userInfo.ldCoin = ldCoin;
            //state为1是零钱支付，为2是VIP支付
            if ((state == 1 && ldCoin > 0) || state == 2 || manager.userInfo.vipState == 1)
            {
                // The session id is kept for EndBaseKill before playback starts. Without it, stop
                // and time-out cannot report or end the session.
                recordId = data["serviceInfo"].ToString();
                PlayMidiAll();
            }
            else
            {
                CommonInterface.GetInstance(null).DisplayTips(TipName.lessMoney);
            }
        }
    }

    /// <summary>
    /// Handles the end reply: it stores points and balance, recalculates the level, and stops
    /// playback. Replies other than "200"/"success" leave the session running.
    /// </summary>
    private void SaveEndServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            Singleton<GameManager>.Instance.userInfo.integral = int.Parse(data["integral"].ToString());
            Singleton<GameManager>.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());
            int ldCoin = int.Parse(data["ldCoin"].ToString());
            if (ldCoin < 0)
            {
                ldCoin = 0;
            }
            Singleton<GameManager>.Instance.userInfo.ldCoin = ldCoin;
            Singleton<GameManager>.Instance.CalculateLevel();
            // When baseTime reads 120, as it does after the timed countdown expires, results stay
            // on screen (mark 2). A manual stop mid-countdown clears them (mark 1).
            if (baseTime == 120)
            {
                StopMidi(2);
            }
            else
            {
                StopMidi(1);
            }
        }
    }
    #endregion
}
