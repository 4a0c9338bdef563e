/*
 * Runs the HUD of the drum-pad game screen. Awake registers message handlers by string key and
 * caches UI references. Each OnEnable shows the header parts for the current mode and rebuilds the
 * drum image list. Hit callbacks update combo, counters and the progress bar; when the note index
 * reaches the end of the MIDI list, a delayed call routes the result by mode. A three-step
 * countdown driven from Update resumes MIDI playback, and Exit clears the window's own state on
 * disable and on ResetWindow, while most scores live in the shared MIDIGlobalSetting and
 * GameManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using LitJson;
public class ProGameWindow : BaseUIWindow
{
    private Image head;
    private Image slider, timing, wait;
    private Text coinNum, songName;
    private Text perfect, good, miss, nameSong , song;
    private GameObject game_Head, pause, loading, synchronous,nameMask, exitTip,tipExit,pauseBg,abDan;
    private Transform canvas,drumPic;
    private GameObject btn_exitPk, btn_exitMiss, title, ExitPK;

    /// <summary>
    /// Seconds between countdown steps in Update; reset to 1 whenever a manual countdown starts.
    /// </summary>
    private float runTime = 1f;
    /// <summary>
    /// ComboNumber is the current streak and is zeroed by every miss and by Exit; gen_timing is the
    /// countdown step, cycling 0, 1, 2 and back to 0.
    /// </summary>
    private int CurUIScore, ComboNumber, gen_timing;
    /// <summary>
    /// isTiming is true only while a manual countdown runs. isTipExit records that exit was
    /// requested from the synchronous overlay, so ShowExitContent also clears that overlay.
    /// </summary>
    private bool isTiming, isTipExit;
    private float totlaTime_timing;
    /// <summary>
    /// One Image per drumPic child, indexed by drum signal; Assign rebuilds it on every enable.
    /// </summary>
    private List<Image> drumLight;
    public ProGameWindow()
    {

    }

    /// <summary>
    /// Unity calls Awake before the first OnEnable, so drumLight must exist here: OnEnable's Assign
    /// fills it.
    /// </summary>
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = EGameScene.Game;

        // The "ContunieTiming" key routes to ContinueGame, which starts the manual countdown
        // rather than resuming playback directly.
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "ContunieTiming", ContinueGame);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "Exit", ExitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "CloseLoading", CloseLoad);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "StartGame", StartGame);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "ShowPuaseBg", ShowPuaseBg);
        drumLight = new List<Image>();
        Init();
    }
    private void ContinueGame(object[] obj)
    {
        ContunieTiming();
    }
    private void ExitAction(object[] obj)
    {
        Exit(); 
    }
    private void CloseLoad(object[] obj)
    {
        CloseLoading();
    }
    /// <summary>
    /// References are looked up by hierarchy path once. A renamed child makes Find return null, and
    /// the following GetComponent call then throws.
    /// </summary>
    private void Init()
    {
        head = transform.Find("Game_Head/Head/headmask/Image").GetComponent<Image>();
        slider = transform.Find("Game_Head/Slider").GetComponent<Image>();
        timing = transform.Find("Timing").GetComponent<Image>();
        wait = transform.Find("Wait").GetComponent<Image>();
        coinNum = transform.Find("Game_Head/Coin/Text").GetComponent<Text>();
        songName = transform.Find("Game_Head/NameMask/Mask/SongName").GetComponent<Text>();
        // SongClickMove is added once here so that Assign can call ToggleClick or ResetSongEle on
        // it each time the window is enabled.
        songName.gameObject.AddComponent<SongClickMove>();
        perfect = transform.Find("Game_Head/Perfect").GetComponent<Text>();
        good = transform.Find("Game_Head/Good").GetComponent<Text>();
        miss = transform.Find("Game_Head/Miss").GetComponent<Text>();
        game_Head = transform.Find("Game_Head").gameObject;
        pause = transform.Find("Game_Head/Pause").gameObject;
        loading = transform.Find("Loading").gameObject;
        synchronous = transform.Find("Synchronous").gameObject;
        nameMask = transform.Find("Game_Head/NameMask").gameObject;
        nameSong = synchronous.transform.Find("songName").GetComponent<Text>();
        song = transform.Find("ExitTip/songName").GetComponent<Text>();
        exitTip = transform.Find("ExitTip").gameObject;
        tipExit = transform.Find("Synchronous/exit").gameObject;
        pauseBg = transform.Find("PauseBg").gameObject;
        abDan= game_Head.transform.Find("ABDan").gameObject;
        drumPic = transform.Find("drumPic");
        // This canvas lies outside this window. OnEnable hides its Background child and Exit shows
        // it again.
        canvas = GameObject.Find("GameStart/Canvas").transform;
        title = transform.Find("Game_Head/title").gameObject;
        btn_exitPk = transform.Find("Game_Head/ExitPk").gameObject;
        ExitPK= transform.Find("ExitPK").gameObject;
        GameObject sure = transform.Find("ExitPK/confirm").gameObject;
        GameObject cancle = transform.Find("ExitPK/close").gameObject;
        // Confirming the PK exit dialog ends the PK record with argument 2, while a PK game that
        // reaches its last note passes 1.
        EventTriggerListener.Get(sure).onUp = (GameObject go) => {
            GameInterface.GetInstance().EndSavePkRecord(2);
        };
        EventTriggerListener.Get(cancle).onUp= (GameObject go) => {
            ExitPK.Hide();
        };

        // Pause is ignored while a countdown runs. For level id 191 the pause window opens at
        // once. Otherwise the open action is stored in GameInterface.openPauseWindow and a
        // GetFeelInfo request is sent with GetFeeEndServer as callback, instead of opening
        // directly.
        RegisterEventClick(pause, (GameObject go) => {
            if (isTiming==false)
            {
                if (Singleton<GameManager>.Instance.currentSongInfo.levelId == 191)
                {
                    GameInterface.GetInstance().PauseMidi();
                    OpenUIWindow(WindowName.PauseWindow.ToString());
                }
                else
                {
                    GameInterface.openPauseWindow = () => {
                        GameInterface.GetInstance().PauseMidi();
                        OpenUIWindow(WindowName.PauseWindow.ToString());
                    };
                    MidaFenGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);
                }
            }
        }, true);
        RegisterEventClick(btn_exitPk,(GameObject go) => {
            ExitPK.Show();
        } , true); //PK退出
        RegisterEventClick("sure",(GameObject go) => {
            ShowExitContent();
        },true);
        RegisterEventClick("cancle",(GameObject go) => {
            exitTip.Hide();
        },true);
        // Exit from the synchronous overlay sets isTipExit first, so that confirming later also
        // hides the overlay and clears its song name.
        EventTriggerListener.Get(tipExit).onUp= (GameObject go) => {
            isTipExit = true;
            ShowExitTip();
        };
        // Clearing isTiming stops Update from stepping a running countdown before MIDI is paused
        // and the AB window opens.
        EventTriggerListener.Get(abDan).onClick = delegate (GameObject go) {
            isTiming = false;
            GameInterface.GetInstance().PauseMidi();
            OpenUIWindow(WindowName.ABWindow.ToString());
        };
  
        // The nine pads are children named "Btn/0" to "Btn/8". Each child's name is parsed back
        // into a DrumSignal, so names must stay integers that match the enum. btn is declared
        // inside the loop, so each listener keeps its own button.
        for (int i = 0; i < 9; i++)
        {
            GameObject btn = transform.Find("Btn/" + i).gameObject;
            btn.AddComponent<Button>().onClick.AddListener(() =>
            {
                btn.GetComponent<AudioSource>().Play();
                Singleton<MusicGameManager>.Instance.HitDrumSignal((DrumSignal)int.Parse(btn.name));
            });
        }
    }
    /// <summary>
    /// A null obj counts as tip 0. obj[0] must be a boxed int, or the cast throws. Tip 1 always
    /// hides the background; any other value follows GameManager.startOrPaus, and the pause state
    /// also pauses MIDI.
    /// </summary>
    public void ShowPuaseBg(object[] obj)
    {
        int tip = 0;
        if (obj!=null)
        {
            tip = (int)obj[0];
        }
        if (tip == 1)
        {
            pauseBg.Hide();
        }
        else
        {
            if (Singleton<GameManager>.Instance.startOrPaus == StartOrPause.pause)
            {
                pauseBg.Show();
                GameInterface.GetInstance().PauseMidi();
            }
            else if (Singleton<GameManager>.Instance.startOrPaus == StartOrPause.start)
            {
                pauseBg.Hide();
            }

        }

    }
    private void ShowExitTip()
    {
        exitTip.Show();
        song.text = Singleton<GameManager>.Instance.classSongInfo.songName;
    }
    /// <summary>
    /// Clears the exit texts, closes this window, opens the class-room join window, then sends the
    /// quit request for the current class number with argument 2.
    /// </summary>
    private void ShowExitContent()
    {
        if(isTipExit)
        {
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
        song.text = string.Empty;
        exitTip.Hide();
        CloseUIWindow();
        OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
        //退出房间
        MidaFenGameNet.GetInstance().EnterOrQuitClassRoom(Singleton<GameManager>.Instance.classRoomInfo.classNumber, 2,GameInterface.GetInstance().QuitClassRoom);
    }
    /// <summary>
    /// Every optional header element is hidden first, and then only the ones the mode needs are
    /// shown, so nothing left over from the previous session stays visible.
    /// </summary>
    private void OnEnable()
    {
        ExitPK.Hide();
        pauseBg.Hide();
        pause.Hide();
        abDan.Hide();
        btn_exitPk.Hide();
        game_Head.Hide();
        title.Hide();

        canvas.Find("Background").gameObject.Hide();
        // Mission mode keeps the whole game header hidden; CloseLoading opens MissionHeadWindow in
        // its place.
        if (MacroPara.isMission == false)
        {
            game_Head.Show();
        }
        Assign();

        // Precedence: the synchronous class overlay wins over PK, and PK wins over the normal
        // controls. The AB button appears only with isBarLine set and outside homework.
        if (Singleton<GameManager>.Instance.isOneMore == true )
        {
            synchronous.Show();
            nameSong.text = Singleton<GameManager>.Instance.classSongInfo.songName;
        }
        else
        {
            if (Singleton<GameManager>.Instance.IsPKMode)
            {
                btn_exitPk.Show();
                title.Show();
            }
            else
            {
                if (Singleton<GameManager>.Instance.isBarLine == true && Singleton<GameManager>.Instance.isHomework==false)
                {
                    abDan.Show();
                }
                pause.Show();
                synchronous.Hide();
                nameSong.text = string.Empty;
            }
        }

    }
    /// <summary>
    /// Hides the synchronous overlay and asks GameInterface to continue MIDI playback.
    /// </summary>
    public void StartGame(object[] obj)
    {
        synchronous.Hide();
        GameInterface.GetInstance().MidiContunieOrder();
    }
    private void CloseLoading()
    {
        if (MacroPara.isMission)
        {
            
            OpenUIWindow(WindowName.MissionHeadWindow.ToString());
        }
        loading.Hide();
    }
    /// <summary>
    /// Titles wider than 360 pixels are pinned top-left and SongClickMove toggles its click
    /// behaviour; shorter ones are centred and reset. For example, a preferredWidth of 420 takes
    /// the first branch.
    /// </summary>
    private void Assign()
    {
        head.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
        songName.text = MacroPara.songName;
        if (songName.preferredWidth > 360)
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0, 1f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1f);
            songName.GetComponent<SongClickMove>().ToggleClick();
        }
        else
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            songName.GetComponent<SongClickMove>().ResetSongEle();
        }
        // Drum children are fetched by name "0" up to childCount-1, so both lists end up in signal
        // order. A child not named by its index makes Find return null.
        MIDIGlobalSetting.MidiObj_ClickDrum.Clear();
        drumLight.Clear();
        for (int i = 0; i < drumPic.childCount; i++)
        {
            Transform child = drumPic.Find(i.ToString());
            MIDIGlobalSetting.MidiObj_ClickDrum.Add(child);
            drumLight.Add(child.GetComponent<Image>());
        }

    }
    /// <summary>
    /// The previous tween on the same pad is killed so that rapid hits restart the flash. The image
    /// fades from transparent to opaque over 0.2 s on the fixed update, then snaps back to
    /// transparent. signal must be below drumLight.Count.
    /// </summary>
    public void HitDrumAnimePic(int signal)
    {
        int tempSignal = signal;
        DOTween.Kill(drumLight[tempSignal]);
        drumLight[tempSignal].color = new Color(1f, 1f, 1f, 0f);
        drumLight[tempSignal].DOFade(1f, 0.2f).SetUpdate(UpdateType.Fixed).OnComplete(() =>
        {

            drumLight[tempSignal].color = new Color(1f, 1f, 1f, 0f);
        });
    }
    /// <summary>
    /// Binds the nine images "ani/0" to "ani/8" to the animation whose AnimationName equals the
    /// index, so HitDrumAnime can play them by signal.
    /// </summary>
    void Anim()
    {
        for (int i = 0; i < 9; i++)
        {
            Image image_ = transform.Find("ani/" + i).GetComponent<Image>();
            BaseAnimation animation = AnimationManager.GetInstance().GetAnimationByName((AnimationName)i);
            animation.InitImage(image_);
        }
    }
    public void HitDrumAnime(int signal)
    {
        AnimationManager.GetInstance().GetAnimationByName((AnimationName)signal).AnimationPlay();
    }
    /// <summary>
    /// The hit counters and score come from MIDIGlobalSetting; this method only raises the combo,
    /// keeps Max_Combo as the highest streak, advances the bar and redraws the texts.
    /// </summary>
    public void PerfectHit()
    {
        ComboNumber += 1;
        if (ComboNumber > MIDIGlobalSetting.Max_Combo)
        {
            MIDIGlobalSetting.Max_Combo = ComboNumber;
        }
        SongProgressBar();
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_PerfectCount, perfect, 4);
        MacroMethod.SetTextNumber(MIDIGlobalSetting.Game_GetScore, coinNum, 4);
        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowPerfect");
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowGold");
        }
    }
    public void GoodHit()
    {
        ComboNumber += 1;
        if (ComboNumber > MIDIGlobalSetting.Max_Combo)
        {
            MIDIGlobalSetting.Max_Combo = ComboNumber;
        }
        SongProgressBar();
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_GoodCount, good, 4);
        MacroMethod.SetTextNumber(MIDIGlobalSetting.Game_GetScore, coinNum, 4);
        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowGood");
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowGold");
        }
    }
    /// <summary>
    /// The progress bar is updated before the combo resets, so a miss on the final note still
    /// schedules the game end.
    /// </summary>
    public void MissHit()
    {
        SongProgressBar();
        ComboNumber = 0;
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_MissCount, miss, 4);
    }
    /// <summary>
    /// Fill is the played-note fraction: index 30 of 120 notes gives 0.25. When the index equals
    /// the count, the end routine runs after GameManager.OverTime through DelayDo.
    /// </summary>
    private void SongProgressBar()
    {
        slider.fillAmount = ((float)MIDIGlobalSetting.Cur_MidiIndex) / (float)MIDIGlobalSetting.List_MidiData.Count;
        if (MIDIGlobalSetting.Cur_MidiIndex == MIDIGlobalSetting.List_MidiData.Count)
        {
            GameInterface.GetInstance().DelayDo(() =>
            {
                NerverGameOver();
            }, Singleton<GameManager>.Instance.OverTime);

        }
    }
    /// <summary>
    /// The branch order matters: mission is checked before homework, homework before PK, PK before
    /// the logged-in study record, and the plain game-over window comes last. The maximum score
    /// passed is twice the note count, so 120 notes give 240.
    /// </summary>
    private void NerverGameOver()
    {
        MIDIGlobalSetting.isOver_Midi = true;
        if (Singleton<GameManager>.Instance.isOneMore == false)
        {
            if (MacroPara.isMission)
            {
                GameInterface.GetInstance().GetConfirmScores(MIDIGlobalSetting.List_MidiData.Count * 2, MIDIGlobalSetting.Game_GetScore,
                                MIDIGlobalSetting.GameOve_MissCount, MIDIGlobalSetting.Max_Combo, MIDIGlobalSetting.GameOve_PerfectCount, MIDIGlobalSetting.GameOve_GoodCount);
            }
            else if(Singleton<GameManager>.Instance.isHomework)
            {
                GameInterface.GetInstance().GetHomewprkScores(MIDIGlobalSetting.List_MidiData.Count * 2, MIDIGlobalSetting.Game_GetScore, MIDIGlobalSetting.GameOve_MissCount,
                    MIDIGlobalSetting.Max_Combo);
            }
            else if(Singleton<GameManager>.Instance.IsPKMode)
            {
                GameInterface.GetInstance().EndSavePkRecord(1);
            }
            else if(Singleton<GameManager>.Instance.isLogin)
            {   // 统计学习记录
                // For a logged-in player the stored openPauseWindow action is replaced with a rank
                // request before the study record is saved with SaveEndServer as callback.
                GameInterface.openPauseWindow = () => {
                    GameInterface.GetInstance().GetServerRankInfo();
                };
                MidaFenGameNet.GetInstance().SaveStudyRecordEnd(GameInterface.GetInstance().SaveEndServer);
            }
            else
            {
                GameInterface.GetInstance().OpenGameOverWindow();
            }
        }
        else
        {
            // In class sync mode the score goes over the socket instead. AB mode first adds
            // ABDan_Perfect into ABDan_TotleScore and uploads that running total; otherwise
            // Game_GetScore is sent.
            if (Singleton<GameManager>.Instance.isAB == true)
            {
                MIDIGlobalSetting.ABDan_TotleScore = MIDIGlobalSetting.ABDan_TotleScore + MIDIGlobalSetting.ABDan_Perfect;
                UploadClassScore temp = new UploadClassScore()
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,
                    name = Singleton<GameManager>.Instance.userInfo.name,
                    account = Singleton<GameManager>.Instance.userInfo.userAccount,
                    score = MIDIGlobalSetting.ABDan_TotleScore
                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, temp);
            }
            else
            {
                UploadClassScore temp = new UploadClassScore()
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,
                    name = Singleton<GameManager>.Instance.userInfo.name,
                    account = Singleton<GameManager>.Instance.userInfo.userAccount,
                    score = MIDIGlobalSetting.Game_GetScore
                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, temp);
            }
        }
       
    }
    /// <summary>
    /// Only the three displays and the combo are reset; the ABDan tallies in MIDIGlobalSetting keep
    /// their values.
    /// </summary>
    public void ABDanReset()
    {
        MacroMethod.SetTextNumber(0, perfect, 4);
        MacroMethod.SetTextNumber(0 , good, 4);
        MacroMethod.SetTextNumber(0, miss, 4);
        ComboNumber = 0;
    }
    /// <summary>
    /// A perfect adds 2 to both the AB perfect tally and the score, so the perfect label shows
    /// points: three perfects display 6. A good adds 1 to each, and a miss only counts and breaks
    /// the combo.
    /// </summary>
    public void ABDanPerfectHit()
    {
        MIDIGlobalSetting.ABDan_Perfect += 2;
        MIDIGlobalSetting.Game_GetScore += 2;
        MacroMethod.SetTextNumber(MIDIGlobalSetting.ABDan_Perfect, perfect, 4);
    }
    public void ABDanGoodHit()
    {
        MIDIGlobalSetting.ABDan_Good += 1;
        MIDIGlobalSetting.Game_GetScore += 1;
        MacroMethod.SetTextNumber(MIDIGlobalSetting.ABDan_Good, good, 4);
    }
    public void ABDanMissHit()
    {
        MIDIGlobalSetting.ABDan_Miss += 1;
        ComboNumber = 0;
        MacroMethod.SetTextNumber(MIDIGlobalSetting.ABDan_Miss, miss, 4);
    }
    /// <summary>
    /// These two form an endless ping-pong: alpha goes down to 50/255 in one second, then back to 1
    /// in one second, until Exit kills the tween.
    /// </summary>
    private void WaitTextFadeOut()
    {
        wait.DOFade(50 / 255f, 1f).SetEase(Ease.InExpo).OnComplete(WaitTextFadeIn);
    }
    private void WaitTextFadeIn()
    {
        wait.DOFade(1f, 1f).SetEase(Ease.Linear).OnComplete(WaitTextFadeOut);
    }
    /// <summary>
    /// Steps 0, 1 and 2 show ComboNumber sprites at indices 3, 2 and 1, enlarged 1.5 times and
    /// fading out over one second. The third call resets the step, clears both countdown flags and
    /// resumes MIDI, so three calls make one full countdown.
    /// </summary>
    private void BeginTiming()
    {
        totlaTime_timing = 0f;
        timing.DOKill();
        Sprite Image = Singleton<MusicGameManager>.Instance.ComboNumber[3 - gen_timing];
        timing.color = Color.white;
        timing.sprite = Image;
        // The sprite's own pixel rect sets the size, so a 100 by 80 sprite is shown at 150 by 120.
        timing.GetComponent<RectTransform>().sizeDelta = new Vector2(Image.rect.width*1.5f, Image.rect.height*1.5f);
        timing.DOFade(0 / 255f, 1f);
        if (gen_timing < 2)
        {
            gen_timing += 1;
        }
        else
        {
            gen_timing = 0;
            isTiming = false;
            Singleton<GameManager>.Instance.isContinues = false;
            GameInterface.GetInstance().MidiContunieOrder();
        }
    }
    /// <summary>
    /// Starts the manual countdown and shows its first step at once; Update takes the later steps
    /// every runTime seconds.
    /// </summary>
    public void ContunieTiming()
    {
        
        runTime = 1f;
        isTiming = true;
        BeginTiming();
    }

    /// <summary>
    /// Both paths use unscaled time and share one accumulator. The server-driven path calls
    /// BeginTiming at once when gen_timing is 0, which also moves it to 1. It then counts
    /// SocketUnity.continueTime down to zero before taking further steps each runTime.
    /// </summary>
    private void Update()
    {
        if (Singleton<GameManager>.Instance.isContinues)
        {
            if (gen_timing == 0)
            {
                BeginTiming();
            }
            if (SocketUnity.GetInstance().continueTime > 0f)
            {
                SocketUnity.GetInstance().continueTime -= Time.unscaledDeltaTime;
            }

            else
            {
                totlaTime_timing += Time.unscaledDeltaTime;
                if (totlaTime_timing >= runTime)
                {
                    totlaTime_timing = 0f;
                    BeginTiming();
                }
            }
        }
        if (isTiming == true)
        {
            totlaTime_timing += Time.unscaledDeltaTime;
            if (totlaTime_timing >= runTime)
            {
                BeginTiming();
            }
        }


    }
    /// <summary>
    /// Exit always runs. MIDI data is reset and the mode's background music restarts only when the
    /// game did not end normally and is neither class sync nor homework.
    /// </summary>
    private void OnDisable()
    {
        Exit();
        if (MacroPara.isNormalOver == false && Singleton<GameManager>.Instance.isOneMore == false && Singleton<GameManager>.Instance.isHomework==false)
        {
            MIDIGlobalSetting.ReSet_MIDI();
            if (MacroPara.isMission == true)
            {
                AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM");
            }
            else if(Singleton<GameManager>.Instance.IsPKMode)
            {
                AudioManager.GetInstance().PlayBGM("Audio/pkbgm");
            }
            else
            {
                AudioManager.GetInstance().PlayBGM("Audio/BGM-Long");
            }
        }
    }
    public override void ResetWindow()
    {
        Exit();
    }
    /// <summary>
    /// Restores every counter text to "0000", zeroes the combo and countdown state, clears the
    /// shared drum list that Assign refills, stops the wait blink and shows the loading screen, so
    /// the next enable starts from loading.
    /// </summary>
    public void Exit()
    {
        canvas.Find("Background").gameObject.Show();
        head.sprite = null;
        coinNum.text = "0000";
        slider.fillAmount = 0f;
        songName.text = string.Empty;
        perfect.text = "0000";
        good.text = "0000";
        miss.text = "0000";
        CurUIScore = 0;
        ComboNumber = 0;

        isTiming = false;
        isTipExit = false;
        totlaTime_timing = 0f;
        gen_timing = 0;
        
        MIDIGlobalSetting.MidiObj_ClickDrum.Clear();
        wait.DOKill();
        wait.color = new Color(1f, 1f, 1f, 0f);
        loading.Show();
    }
}
