/*
 * Runs the play screen of a nine-drum rhythm game and turns hit results into on-screen feedback.
 * Awake registers message handlers, caches child references through Init and wires nine drum
 * buttons to MusicGameManager.HitDrumSignal. The hit callbacks update shared counters in
 * MIDIGlobalSetting, the combo digits, hit effects, flying coins and the progress bar. When the
 * MIDI index reaches the note count, a delayed NerverGameOver reports the result in a way that
 * depends on the game mode. A three-step countdown driven by Update resumes MIDI after a pause or
 * a class sync, and OnDisable or ResetWindow clears the shared lists that OnEnable filled.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every reference field is filled by Init from fixed child paths, and Unity runs Awake before
/// OnEnable on the same object, so OnEnable can use them.
/// </summary>
public class AnimalGameWindow : BaseUIWindow {
    private Image head;
    private Image slider;
    private Image hitEffect;
    private Image perfect_Effect;
    private Image good_Effect;
    private Image miss_Effect;
    private Image timing;
    private Image wait;
    private Text coinNum;
    private Text songName;
    private Text perfect;
    private Text good;
    private Text miss;
    private Text nameSong;
    private Text song;
    private GameObject game_Head;
    private GameObject pause;
    private GameObject loading;
    private GameObject sliderStar;
    private GameObject exit;
    private GameObject synchronous;
    private GameObject nameMask;
    private GameObject exitTip;
    private GameObject tipExit;
    private GameObject pauseBg;
    private GameObject abDan; 
    private Transform GoldCoin;
    private Transform end;
    private Transform canvas;
    private Transform animal;
    private Transform midi_StarPos;
    private Transform end_pos;
    private GameObject btn_exitPk;
    private GameObject btn_exitMiss;
    private GameObject title;
    private GameObject ExitPK;
    /// <summary>
    /// Combo digit images. Init adds them to List_ComboImage from thousands down to units.
    /// </summary>
    private Image Combo_Kilobit;
    private Image Combo_Hundred;
    private Image Combo_Decade;
    private Image Combo_Single;

    private List<Image> List_ComboImage = new List<Image>();

    /// <summary>
    /// Seconds between countdown steps; ContunieTiming sets it back to 1.
    /// </summary>
    private float runTime = 1;
    private int CurUIScore;
    /// <summary>
    /// Count of consecutive perfect or good hits. A miss, ABDanReset and ResetSomething set it to
    /// zero.
    /// </summary>
    private int ComboNumber;
    /// <summary>
    /// True while the local resume countdown runs; the pause button does nothing meanwhile.
    /// </summary>
    private bool isTiming;
    /// <summary>
    /// Unscaled seconds gathered since the last countdown step.
    /// </summary>
    private float totlaTime_timing;
    /// <summary>
    /// Countdown step from 0 to 2. BeginTiming shows sprite ComboNumber[3 - gen_timing], so the
    /// steps show indices 3, 2 and 1.
    /// </summary>
    private int gen_timing;
    /// <summary>
    /// Set when exit is chosen from the Synchronous overlay, so that ShowExitContent also hides
    /// that overlay.
    /// </summary>
    private bool isTipExit;
    private float posX;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = EGameScene.Game;

        // The "ContunieTiming" event is routed to ContinueGame, which starts the countdown.
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "GiveMeSomeGold", GiveMeSomeGold);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "ContunieTiming", ContinueGame);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "CloseLoading", CloseLoad);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "StartGame", StartGame);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "ShowPuaseBg", ShowPuaseBg);

        Init();

        Button btn_down;

        // Btn children must be named "0" to "8", because each name is parsed into the DrumSignal
        // that is sent.
        for (int i = 0; i < 9; i++)
        {
            // btn is declared inside the loop body, so each click closure captures its own button
            // and not the last one.
            GameObject btn = transform.Find("Btn/" + i).gameObject;

            btn_down = btn.AddComponent<Button>() as Button;
            btn_down.onClick.AddListener(() =>
            {
                // The button's own AudioSource plays before the signal reaches the game manager.
                btn.GetComponent<AudioSource>().Play();
                Singleton<MusicGameManager>.Instance.HitDrumSignal((DrumSignal)int.Parse(btn.name));
            });
        }
    }

    private void ContinueGame(object[] obj)
    {
        ContunieTiming();
    }

    private void CloseLoad(object[] obj)
    {
        CloseLoading();
    }

    /// <summary>
    /// transform.Find returns null for a missing path, and the chained GetComponent then throws, so
    /// the prefab must contain every path listed here.
    /// </summary>
    private void Init()
    {
        head = transform.Find("Game_Head/Head/headmask/Image").GetComponent<Image>();
        slider = transform.Find("Game_Head/Slider").GetComponent<Image>();
        hitEffect = transform.Find("HitEffects").GetComponent<Image>();
        perfect_Effect = transform.Find("HitEffects/Perfect").GetComponent<Image>();
        good_Effect = transform.Find("HitEffects/Good").GetComponent<Image>();
        miss_Effect = transform.Find("HitEffects/Miss").GetComponent<Image>();
        timing = transform.Find("Timing").GetComponent<Image>();
        wait = transform.Find("Wait").GetComponent<Image>();
        coinNum = transform.Find("Game_Head/Coin/Text").GetComponent<Text>();
        songName = transform.Find("Game_Head/NameMask/Mask/SongName").GetComponent<Text>();
        // Assign later toggles or resets this component, depending on the width of the title.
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
        abDan = game_Head.transform.Find("ABDan").gameObject;
        // GameObject.Find only finds active objects, so GameStart/Canvas must be active when this
        // window wakes.
        canvas = GameObject.Find("GameStart/Canvas").transform;
        GoldCoin = transform.Find("GoldCoin").transform;
        title = transform.Find("Game_Head/title").gameObject;
        btn_exitPk = transform.Find("Game_Head/ExitPk").gameObject;
        ExitPK = transform.Find("ExitPK").gameObject;
        GameObject confirm = transform.Find("ExitPK/confirm").gameObject;
        GameObject close = transform.Find("ExitPK/close").gameObject;


        // The PK confirm button calls EndSavePkRecord(2). A PK game that ends on its own calls it
        // with 1.
        EventTriggerListener.Get(confirm).onUp = (GameObject go) =>
        {
            GameInterface.GetInstance().EndSavePkRecord(2);
        };
        EventTriggerListener.Get(close).onUp = (GameObject go) =>
        {
            ExitPK.Hide();
        };

        Combo_Kilobit = transform.Find("HitEffects/ComboNum/K").GetComponent<Image>();
        Combo_Hundred = transform.Find("HitEffects/ComboNum/H").GetComponent<Image>();
        Combo_Decade = transform.Find("HitEffects/ComboNum/D").GetComponent<Image>();
        Combo_Single = transform.Find("HitEffects/ComboNum/S").GetComponent<Image>();
        // Order matters: highest digit first, matching the thousands-to-units layout.
        List_ComboImage.Add(Combo_Kilobit);
        List_ComboImage.Add(Combo_Hundred);
        List_ComboImage.Add(Combo_Decade);
        List_ComboImage.Add(Combo_Single);

        RegisterEventClick(pause, (GameObject ob) =>
        {
            if (!isTiming)
            {
                // For levelId 191 the pause opens at once. For other levels the pause action is
                // stored in GameInterface.openPauseWindow, and a GetFeelInfo request is sent with
                // GetFeeEndServer as its callback.
                if (Singleton<GameManager>.Instance.currentSongInfo.levelId == 191)
                {
                    GameInterface.GetInstance().PauseMidi();
                    OpenUIWindow(WindowName.PauseWindow.ToString());
                }
                else
                {
                    GameInterface.openPauseWindow = () =>
                    {
                        GameInterface.GetInstance().PauseMidi();
                        OpenUIWindow(WindowName.PauseWindow.ToString());
                    };
                    MidaFenGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);

                }
            }
        });
        RegisterEventClick(btn_exitPk, (obj) => {
            ExitPK.Show();
        });

        // "sure" and "cancle" are the confirm and cancel buttons of the ExitTip dialog.
        RegisterEventClick("sure", (GameObject ob) =>
        {
            ShowExitContent();
        });
        RegisterEventClick("cancle", (GameObject ob) =>
        {
            exitTip.Hide();
        });

        // Exit pressed on the sync overlay marks isTipExit before showing the same dialog.
        EventTriggerListener.Get(tipExit).onUp = (GameObject go) =>
        {
            isTipExit = true;
            ShowExitTip();
        };
        // Entering AB practice stops any running countdown, pauses MIDI and opens ABWindow.
        EventTriggerListener.Get(abDan).onClick = (GameObject go) =>
        {
            isTiming = false;
            GameInterface.GetInstance().PauseMidi();
            OpenUIWindow(WindowName.ABWindow.ToString());
        };
    }
    /// <summary>
    /// A null argument counts as index 0. obj[0] must be a boxed int, or the cast throws. Index 1
    /// always hides the background; otherwise it follows GameManager.startOrPaus, and pausing also
    /// pauses MIDI.
    /// </summary>
    public void ShowPuaseBg(object[] obj)
    {
        int index = 0;
        if (obj != null)
        {
            index = (int)obj[0];
        }

        if (index == 1)
        {
            pauseBg.Hide();
        }
        else if (Singleton<GameManager>.Instance.startOrPaus == StartOrPause.pause)
        {
            pauseBg.Show();
            GameInterface.GetInstance().PauseMidi();
        }
        else if (Singleton<GameManager>.Instance.startOrPaus == StartOrPause.start)
        {
            pauseBg.Hide();
        }
    }

    private void ShowExitTip()
    {
        exitTip.Show();
        song.text = Singleton<GameManager>.Instance.classSongInfo.songName;
    }

    /// <summary>
    /// Leaves the classroom. It clears the song texts, closes this window, opens
    /// JoinClassRoomWindow and sends a quit request with code 2 and QuitClassRoom as its callback.
    /// </summary>
    private void ShowExitContent()
    {
        if (isTipExit)
        {
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
        song.text = string.Empty;
        exitTip.Hide();
        CloseUIWindow();
        OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
        MidaFenGameNet.GetInstance().EnterOrQuitClassRoom(Singleton<GameManager>.Instance.classRoomInfo.classNumber, 2, GameInterface.GetInstance().QuitClassRoom);
    }

    /// <summary>
    /// Everything optional is hidden first and then shown per mode, so nothing stays visible from
    /// the last session. Priority is isOneMore, then IsPKMode, then normal play.
    /// </summary>
    void OnEnable()
    {
        Anim();
        ExitPK.Hide();
        pauseBg.Hide();
        pause.Hide();
        abDan.Hide();
        btn_exitPk.Hide();
        game_Head.Hide();
        title.Hide();
        // ResetSomething shows this background again when the window is reset.
        canvas.Find("Background").gameObject.Hide();
        if (!MacroPara.isMission)
        {
            game_Head.Show();
        }
        // Assign also fills the MIDIGlobalSetting end-position and drum lists used by the hit
        // callbacks.
        Assign();
        if (Singleton<GameManager>.Instance.isOneMore)
        {
            synchronous.Show();
            nameSong.text = Singleton<GameManager>.Instance.classSongInfo.songName;
        }
        else if (Singleton<GameManager>.Instance.IsPKMode)
        {
            btn_exitPk.Show();
            title.Show();
        }
        else
        {
            // The AB button appears only in bar-line play that is not homework.
            if (Singleton<GameManager>.Instance.isBarLine && !Singleton<GameManager>.Instance.isHomework)
            {
                abDan.Show();
            }
            pause.Show();
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
        // The tempo is truncated for display, so 120.7 shows as "120".
        transform.Find("Game_Head/speed/Text").GetComponent<Text>().text = ((int)UnityMidi.MidiPlayer.GetInstance().Tempo).ToString();
    }
    /// <summary>
    /// Hides the sync overlay and tells MIDI to continue.
    /// </summary>
    public void StartGame(object[] obj)
    {
        synchronous.Hide();
        GameInterface.GetInstance().MidiContunieOrder();
    }

    private void CloseLoading()
    {
        // In mission mode the mission header opens before the loading cover is removed.
        if (MacroPara.isMission)
        {
            OpenUIWindow(WindowName.MissionHeadWindow.ToString());
        }
        loading.Hide();
    }
    private void Assign()
    {
        head.sprite = Singleton<GameManager>.Instance.userInfo.headPic;

        songName.text = MacroPara.songName;
       
        // A title wider than 380 units is anchored at its top-left and scrolled by SongClickMove.
        // A narrower one is centred. For example, a preferredWidth of 420 takes the first branch.
        if (songName.preferredWidth > 380)
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1f);
            songName.GetComponent<SongClickMove>().ToggleClick();
        }
        else
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            songName.GetComponent<SongClickMove>().ResetSongEle();
        }

        end = transform.Find("EndPos");
        // EndPos children must be named by index, because the name lookup and GetChild(i) must
        // refer to the same child. The list index then equals the sign passed to the hit
        // callbacks.
        for (int i = 0; i < end.childCount; i++)
        {
            end_pos = transform.Find("EndPos/" + i);
            end_pos.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            // Two full turns every 6 seconds, looping forever at a constant speed on the fixed
            // update.
            end_pos.DORotate(new Vector3(0, 0, -720), 6, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
            // Entries are appended here and cleared in ResetSomething, so each enable and reset
            // cycle holds one entry per child.
            MIDIGlobalSetting.MidiObj_EndPos.Add(end.GetChild(i));
        }
        animal = transform.Find("Drum");
        for (int i = 0; i < animal.childCount; i++)
        {
            MIDIGlobalSetting.MidiObj_ClickDrum.Add(animal.GetChild(i));
        }
    }

    /// <summary>
    /// Binds AnimationName i to the image Drum/i for i from 0 to 8, which HitDrumAnime relies on
    /// when it plays by signal.
    /// </summary>
    private void Anim()
    {
        for (int i = 0; i < 9; i++)
        {
            Image img = transform.Find("Drum/" + i).GetComponent<Image>();
            BaseAnimation baseAn = AnimationManager.GetInstance().GetAnimationByName((AnimationName)i);
            baseAn.InitImage(img);
        }
    }

    /// <summary>
    /// State 1 means perfect and 2 means good. Any other value leaves the combo and sprite
    /// unchanged but still refreshes the digits and the fade.
    /// </summary>
    void PerfectComboCheck(int state)
    {
        if (state == 1)
        {
            ComboNumber++;
            hitEffect.sprite = perfect_Effect.sprite;
        }
        else if (state == 2)
        {
            ComboNumber++;
            hitEffect.sprite = good_Effect.sprite;
        }
        // Max_Combo keeps the highest combo of the run and is reported at game over.
        if (ComboNumber > MIDIGlobalSetting.Max_Combo)
        {
            MIDIGlobalSetting.Max_Combo = ComboNumber;
        }
        MacroMethod.SetSpriteNumber(ComboNumber, List_ComboImage, Singleton<MusicGameManager>.Instance.ComboNumber);
        ImageFadeEffect(hitEffect);
    }
    void MissComberCheck()
    {
        ComboNumber = 0;
        hitEffect.sprite = miss_Effect.sprite;
        ImageFadeEffect(hitEffect);
        ComboEffects();
    }

    /// <summary>
    /// Both the score and GameOve_PerfectCount go up by 2, so three perfects show 6 in the perfect
    /// counter.
    /// </summary>
    public void PerfectHit(int sign)
    {
        MIDIGlobalSetting.Game_GetScore += 2;
        MIDIGlobalSetting.GameOve_PerfectCount += 2;
        PerfectComboCheck(1);
        SongProgressBar();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_PerfectCount, perfect, 4);
        // The coin starts at the x position of the end marker for this drum and carries a value of
        // 2.
        CreateGoldCoinObj(MIDIGlobalSetting.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x, 2);
        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowPerfect");
        }
    }
    /// <summary>
    /// A good hit is worth 1 point and a coin of value 1.
    /// </summary>
    public void GoodHit(int sign)
    {
        MIDIGlobalSetting.Game_GetScore++;
        MIDIGlobalSetting.GameOve_GoodCount++;
        PerfectComboCheck(2);
        SongProgressBar();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_GoodCount, good, 4);
        CreateGoldCoinObj(MIDIGlobalSetting.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x, 1);
        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowGood");
        }
    }

    /// <summary>
    /// The miss effect plays, and the combo digits vanish at once because their fade tweens are
    /// killed and their alpha is set to 0.
    /// </summary>
    public void MissHit()
    {
        SongProgressBar();
        MissComberCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            List_ComboImage[i].DOKill();
            List_ComboImage[i].color = new Color(1f, 1f, 1f, 0);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_MissCount, miss, 4);
    }

    void ComboEffects()
    {
        if (ComboNumber > 0)
        {

        }
    }

    /// <summary>
    /// signal is cast to AnimationName, the same index Anim used to bind the drum image.
    /// </summary>
    public void HitDrumAnime(int signal)
    {
        AnimationManager.GetInstance().GetAnimationByName((AnimationName)signal).AnimationPlay();
    }

    /// <summary>
    /// Killing first means a fast second hit starts the fade again from full white instead of
    /// stacking tweens. OnComplete forces alpha to 0 at the end.
    /// </summary>
    private void ImageFadeEffect(Image effect)
    {
        effect.DOKill();
        effect.color = Color.white;
        effect.DOFade(0, 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
            effect.color = new Color(1f, 1f, 1f, 0));
    }

    /// <summary>
    /// In mission mode the mission header is asked to parent the coin. Otherwise it goes under
    /// GoldCoin, which ResetSomething empties. The coin always starts at y = -105.
    /// </summary>
    private void CreateGoldCoinObj(float gold_pos, int score)
    {
        var go = new GameObject("coin");

        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "SetCoinParent", new object[] { go });
        }
        else
        {
            go.transform.SetParent(GoldCoin);
        }
        Vector2 pos = new Vector2(gold_pos, -105);

        CoinEle coin = go.AddComponent<CoinEle>();
        coin.Init(go.transform, pos, EGameMode.AnimalMode, score);
    }

    /// <summary>
    /// param[0] must be a boxed int. It is added to the running total CurUIScore that is shown.
    /// </summary>
    public void GiveMeSomeGold(object[] param)
    {
        int _count = (int)param[0];
        CurUIScore += _count;
        MacroMethod.SetTextNumber(CurUIScore, coinNum, 4);
    }

    /// <summary>
    /// Fill is the played share of notes, so 30 of 120 gives 0.25. Once the index equals the count,
    /// game over is scheduled after GameManager.OverTime. With no notes, 0f/0f gives NaN and game
    /// over is scheduled at once.
    /// </summary>
    private void SongProgressBar()
    {
        slider.fillAmount = (float)MIDIGlobalSetting.Cur_MidiIndex / (float)MIDIGlobalSetting.List_MidiData.Count;
        if (MIDIGlobalSetting.Cur_MidiIndex == MIDIGlobalSetting.List_MidiData.Count)
        {
            GameInterface.GetInstance().DelayDo(() =>
            {
                NerverGameOver();
            }, Singleton<GameManager>.Instance.OverTime);
        }
    }

    #region gameover


    /// <summary>
    /// Solo runs report by mode in this order: mission, homework, PK, logged-in, offline. The
    /// maximum score passed is the note count times 2, so 100 notes give 200.
    /// </summary>
    private void NerverGameOver()
    {
        MIDIGlobalSetting.isOver_Midi = true;

        if (!Singleton<GameManager>.Instance.isOneMore)
        {
            if (MacroPara.isMission)
            {
                Debug.LogError("zongfen=" + MIDIGlobalSetting.List_MidiData.Count);
                GameInterface.GetInstance().GetConfirmScores(MIDIGlobalSetting.List_MidiData.Count * 2, MIDIGlobalSetting.Game_GetScore, MIDIGlobalSetting.GameOve_MissCount, MIDIGlobalSetting.Max_Combo, MIDIGlobalSetting.GameOve_PerfectCount, MIDIGlobalSetting.GameOve_GoodCount);
            }
            else if (Singleton<GameManager>.Instance.isHomework)
            {
                GameInterface.GetInstance().GetHomewprkScores(MIDIGlobalSetting.List_MidiData.Count * 2, MIDIGlobalSetting.Game_GetScore, MIDIGlobalSetting.GameOve_MissCount, MIDIGlobalSetting.Max_Combo);
            }
            else if (Singleton<GameManager>.Instance.IsPKMode)
            {
                GameInterface.GetInstance().EndSavePkRecord(1);
            }
            else if (Singleton<GameManager>.Instance.isLogin)
            {
                // The rank request is stored in openPauseWindow, and SaveStudyRecordEnd is sent
                // with SaveEndServer as its callback.
                GameInterface.openPauseWindow = () =>
                {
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

            // In class mode the score goes over the socket. For AB play, ABDan_Perfect is added to
            // ABDan_TotleScore first; otherwise Game_GetScore is sent.
            if (Singleton<GameManager>.Instance.isAB)
            {

                MIDIGlobalSetting.ABDan_TotleScore = (MIDIGlobalSetting.ABDan_TotleScore + MIDIGlobalSetting.ABDan_Perfect);

                UploadClassScore m_uploadClassScore = new UploadClassScore
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,
                    name = Singleton<GameManager>.Instance.userInfo.name,
                    account = Singleton<GameManager>.Instance.userInfo.userAccount,
                    score = MIDIGlobalSetting.ABDan_TotleScore,

                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, m_uploadClassScore);
            }
            else
            {
                UploadClassScore m_uploadClassScore = new UploadClassScore
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,
                    name = Singleton<GameManager>.Instance.userInfo.name,
                    account = Singleton<GameManager>.Instance.userInfo.userAccount,
                    score = MIDIGlobalSetting.Game_GetScore,

                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, m_uploadClassScore);
            }

        }

    }
    #endregion
    #region abdan
    /// <summary>
    /// Zeroes only the displayed counters and the combo. The MIDIGlobalSetting counters keep their
    /// values.
    /// </summary>
    public void ABDanReset()
    {
        MacroMethod.SetTextNumber(0, perfect, 4);
        MacroMethod.SetTextNumber(0, good, 4);
        MacroMethod.SetTextNumber(0, miss, 4);
        ComboNumber = 0;

    }
    /// <summary>
    /// AB hits do not call SongProgressBar, so they never schedule game over.
    /// </summary>
    public void ABDanPerfectHit(int sign)
    {
        MIDIGlobalSetting.ABDan_Perfect += 2;
        MIDIGlobalSetting.Game_GetScore += 2;
        PerfectComboCheck(1);
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.ABDan_Perfect, perfect, 4);
        CreateGoldCoinObj(MIDIGlobalSetting.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x, 2);
    }
    public void ABDanGoodHit(int sign)
    {
        MIDIGlobalSetting.ABDan_Good++;
        MIDIGlobalSetting.Game_GetScore++;
        PerfectComboCheck(2);
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.ABDan_Good, good, 4);
        CreateGoldCoinObj(MIDIGlobalSetting.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x, 1);
    }

    public void ABDanMissHit()
    {
        MIDIGlobalSetting.ABDan_Miss++;
        MissComberCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            List_ComboImage[i].DOKill();
            List_ComboImage[i].color = new Color(1f, 1f, 1f, 0);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.ABDan_Miss, miss, 4);
    }
    #endregion

    /// <summary>
    /// Each call shows one countdown sprite at 1.5 times its size, fading out over 1 second.
    /// Starting from gen_timing 0, calls show index 3, then 2, then 1. The third call resets the
    /// state and continues MIDI.
    /// </summary>
    private void BeginTiming()
    {
        totlaTime_timing = 0;
        timing.DOKill();

        Sprite tmpImage = Singleton<MusicGameManager>.Instance.ComboNumber[3 - gen_timing];
        timing.color = Color.white;
        timing.sprite = tmpImage;
        timing.GetComponent<RectTransform>().sizeDelta = new Vector2(tmpImage.rect.width * 1.5f, tmpImage.rect.height * 1.5f);

        timing.DOFade(0, 1);
        if (gen_timing < 2)
        {

            gen_timing++;
        }
        else
        {
            gen_timing = 0;
            isTiming = false;
            Singleton<GameManager>.Instance.isContinues = false;
            GameInterface.GetInstance().MidiContunieOrder();
        }
    }

    public void ContunieTiming()
    {
        runTime = 1;
        isTiming = true;
        BeginTiming();
    }


    /// <summary>
    /// Unscaled time keeps the countdown running while Time.timeScale is 0. The isContinues path
    /// starts its first step at once, then waits for SocketUnity.continueTime to run out before it
    /// counts runTime between steps.
    /// </summary>
    void Update()
    {
        if (Singleton<GameManager>.Instance.isContinues)
        {
            if (gen_timing == 0)
            {
                BeginTiming();
            }

            if (SocketUnity.GetInstance().continueTime > 0)
            { SocketUnity.GetInstance().continueTime -= Time.unscaledDeltaTime; }
            else
            {

                totlaTime_timing += Time.unscaledDeltaTime;
                if (totlaTime_timing >= runTime)
                {
                    Debug.LogError("gen===" + gen_timing);
                    totlaTime_timing = 0;
                    BeginTiming();
                }

            }
        }
        // Local resume path started by ContunieTiming. BeginTiming clears isTiming after the last
        // step.
        if (isTiming)
        {
            totlaTime_timing += Time.unscaledDeltaTime;
            if (totlaTime_timing >= runTime)
            {

                BeginTiming();
            }
        }
    }


    /// <summary>
    /// Restores the default UI, stops the drum animations and EndPos rotations for indices 0 to 8,
    /// clears the shared object lists and shows the loading cover for the next enable.
    /// </summary>
    private void ResetSomething()
    {
        canvas.Find("Background").gameObject.Show();
        head.sprite = null;
        // Destroy takes effect at the end of the frame, so childCount stays the same during this
        // loop.
        for (int i = 0; i < GoldCoin.childCount; i++)
        {
            Destroy(GoldCoin.GetChild(i).gameObject);
        }
        coinNum.text = "0000";
        slider.fillAmount = 0;
        songName.text = string.Empty;
        perfect.text = "0000";
        good.text = "0000";
        miss.text = "0000";
        CurUIScore = 0;
        ComboNumber = 0;
        isTiming = false;
        isTipExit = false;
        totlaTime_timing = 0; ;
        gen_timing = 0;
        for (int i = 0; i < 9; i++)
        {
            AnimationManager.GetInstance().GetAnimationByName((AnimationName)i).AnimationStop();
            end_pos = transform.Find("EndPos/" + i);
            end_pos.DOKill();
        }
        MIDIGlobalSetting.MidiObj_ClickDrum.Clear();
        MIDIGlobalSetting.MidiObj_EndPos.Clear();
        MIDIGlobalSetting.MidiObj_StartPos.Clear();
        loading.Show();
        wait.DOKill();
        wait.color = new Color(1f, 1f, 1f, 0);
    }

    /// <summary>
    /// The reset always runs. MIDI globals are reset and the mode's background music restarts only
    /// if the game did not end normally and this is neither class sync nor homework.
    /// </summary>
    void OnDisable()
    {
        ResetSomething();

        if (!MacroPara.isNormalOver)
        {
            if (!Singleton<GameManager>.Instance.isOneMore)
            {
                if (!Singleton<GameManager>.Instance.isHomework)
                {
                    MIDIGlobalSetting.ReSet_MIDI();
                    if (MacroPara.isMission)
                    {
                        AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM");
                    }
                    else if (Singleton<GameManager>.Instance.IsPKMode)
                    {
                        AudioManager.GetInstance().PlayBGM("Audio/pkbgm");
                    }
                    else
                    {
                        AudioManager.GetInstance().PlayBGM("Audio/BGM-Long");
                    }
                }
            }
        }

    }

    /// <summary>
    /// Performs the same UI reset as OnDisable, without the music or MIDI reset.
    /// </summary>
    public override void ResetWindow()
    {
        ResetSomething();
    }
}
