/*
 * Runs the in-game screen of a nine-lane drum game. Awake caches child UI by path, wires the nine
 * drum buttons to MusicGameManager.HitDrumSignal and subscribes to dispatcher messages. OnEnable
 * chooses which controls to show for mission, classroom sync ("one more"), PK or normal play. It
 * then calls Assign, which fills the per-lane EndPos and Drum lists in MIDIGlobalSetting that the
 * hit methods index by lane. Hit methods update shared score counters, the combo display and
 * fading effects, and spawn coins. SongProgressBar schedules NerverGameOver when the last note is
 * reached, and Update drives the resume countdown through BeginTiming. OnDisable and ResetWindow
 * both end in Exit, which clears this window's state and the shared lane lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityMidi;
using UnityEngine.EventSystems;
using LitJson;

/// <summary>
/// 水果游戏窗口.
/// </summary>

public class FruitGameWindow : BaseUIWindow
{
    #region UI元素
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
    private GameObject synchronous;
    private GameObject nameMask;
    private GameObject lessoning;
    private GameObject exitTip;
    private GameObject tipExit;
    private GameObject pauseBg;
    private GameObject abDan;
    private Transform GoldCoin;
    private Transform end_pos;
    private Transform end_pos1;
    private Transform canvas;
    private GameObject btn_exitPk;
    private GameObject btn_exitMiss;
    private GameObject title;
    private GameObject ExitPK;
    private GameObject difficulty;
    /// <summary>
    /// Init adds these to List_ComboImage in the order K, H, D, S, and that is the order
    /// MacroMethod.SetSpriteNumber receives them in.
    /// </summary>
    private Image Combo_Kilobit;
    private Image Combo_Hundred;
    private Image Combo_Decade;
    private Image Combo_Single;
    #endregion

    //连击数字图片集合
    private List<Image> List_ComboImage = new List<Image>();
    //当前UI界面显示的分数
    private int CurUIScore;
    //连击数
    private int ComboNumber;
    //继续倒计时
    private bool isTiming;
    /// <summary>
    /// Seconds of unscaled time since the last countdown step; BeginTiming resets it to 0 on every
    /// step.
    /// </summary>
    private float totlaTime_timing;
    /// <summary>
    /// Interval in seconds between countdown steps; ContunieTiming sets it back to 1.
    /// </summary>
    private float runTime = 1f;
    /// <summary>
    /// Next countdown step, 0 to 2; BeginTiming shows ComboNumber[3 - gen_timing], so the steps
    /// show sprites 3, 2 and then 1.
    /// </summary>
    private int gen_timing;
    /// <summary>
    /// Set only by the Synchronous panel's exit button, so that confirming the exit tip also clears
    /// that panel.
    /// </summary>
    private bool isTipExit;
    private bool isABDanStart;
    private float totlaTime;
    private int num;


    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = EGameScene.Game;
        // Handlers are matched by these exact strings. "ContunieTiming" routes to ContinueGame and
        // "ShowPuaseBg" keeps that spelling, so senders must use them as written.
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "GiveMeSomeGold", GiveMeSomeGold);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "ContunieTiming", ContinueGame);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "CloseLoading", CloseLoad);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "StartGame", StartGame);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "ShowPuaseBg", ShowPuaseBg);
        Init();
        // Children Btn/0 to Btn/8 are the drum buttons. Each child's name is parsed as its
        // DrumSignal, so a renamed child throws in int.Parse on click or maps to a different drum.
        for (int i = 0; i < 9; i++)
        {
            // btn is declared inside the loop, so each click lambda captures its own button and
            // not the last one.
            GameObject btn = transform.Find("Btn/" + i).gameObject;
            btn.AddComponent<Button>().onClick.AddListener(() =>
            {
                // A button without an AudioSource would throw here before the hit is reported.
                btn.GetComponent<AudioSource>().Play();
                Singleton<MusicGameManager>.Instance.HitDrumSignal((DrumSignal)int.Parse(btn.name));
            });
        }
    }

    /// <summary>
    /// 继续游戏
    /// </summary>
    /// <param name="obj"></param>
    private void ContinueGame(object[] obj)
    {
        // Adapts the dispatcher's object[] signature to the countdown start.
        ContunieTiming();
    }

    /// <summary>
    /// 关闭
    /// </summary>
    /// <param name="obj"></param>
    private void CloseLoad(object[] obj)
    {
        // Adapts the dispatcher's object[] signature to CloseLoading.
        CloseLoading();
    }

    /// <summary>
    /// 初始化UI
    /// </summary>
    private void Init()
    {
        // Every lookup is by hierarchy path. A wrong path makes Find return null, and the chained
        // GetComponent then throws, so renaming a prefab child breaks Awake.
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
        // Added once here; Assign later calls ToggleClick or ResetSongEle on it depending on the
        // song name's width.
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
        // Found globally, outside this window. Its Background child is hidden in OnEnable and
        // shown again in Exit.
        canvas = GameObject.Find("GameStart/Canvas").transform;
        GoldCoin = transform.Find("GoldCoin").transform;
        title = transform.Find("Game_Head/title").gameObject;
        btn_exitPk = transform.Find("Game_Head/ExitPk").gameObject;
        ExitPK = transform.Find("ExitPK").gameObject;
        GameObject gm_confirm = transform.Find("ExitPK/confirm").gameObject;
        GameObject gm_close = transform.Find("ExitPK/close").gameObject;

        // Confirming the PK exit dialog ends the PK record with code 2; NerverGameOver uses code 1
        // when the song ends normally.
        EventTriggerListener.Get(gm_confirm).onUp = delegate (GameObject go)
        {
            GameInterface.GetInstance().EndSavePkRecord(2);
        };

        EventTriggerListener.Get(gm_close).onUp = delegate (GameObject go)
        {
            ExitPK.Hide();
        };


        //分数
        Combo_Kilobit = transform.Find("HitEffects/ComboNum/K").GetComponent<Image>();
        Combo_Hundred = transform.Find("HitEffects/ComboNum/H").GetComponent<Image>();
        Combo_Decade = transform.Find("HitEffects/ComboNum/D").GetComponent<Image>();
        Combo_Single = transform.Find("HitEffects/ComboNum/S").GetComponent<Image>();
        List_ComboImage.Add(Combo_Kilobit);
        List_ComboImage.Add(Combo_Hundred);
        List_ComboImage.Add(Combo_Decade);
        List_ComboImage.Add(Combo_Single);

        // A pause press during the resume countdown (isTiming) does nothing.
        RegisterEventClick(pause, (go) =>
        {
            if (isTiming)
            {
                return;
            }
            // Level 191 pauses MIDI and opens PauseWindow at once. Other levels only store that
            // action in GameInterface.openPauseWindow and request GetFeelInfo first, leaving
            // GetFeeEndServer to decide when it runs.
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
        }, true);
        RegisterEventClick(btn_exitPk, (go) => { ExitPK.Show(); }, true);
        // "sure" and "cancle" are registered by child name; they confirm or dismiss the exit tip.
        RegisterEventClick("sure", (go) => { ShowExitContent(); }, true);
        RegisterEventClick("cancle", (go) => { exitTip.Hide(); }, true);
        // isTipExit is set before the tip opens, so ShowExitContent knows to also hide the
        // Synchronous panel.
        EventTriggerListener.Get(tipExit).onUp = (go) =>
        {
            isTipExit = true;
            ShowExitTip();
        };
        // Opening the AB window clears isTiming, which stops any running countdown from resuming
        // MIDI, and pauses MIDI first.
        EventTriggerListener.Get(abDan).onClick = (go) =>
        {
            isTiming = false;
            GameInterface.GetInstance().PauseMidi();
            OpenUIWindow(WindowName.ABWindow.ToString());
        };
    }


    public void ShowPuaseBg(object[] obj)
    {
        // A null obj leaves a at 0. obj[0] must be a boxed int, or the cast throws
        // InvalidCastException.
        int a = 0;
        if (obj != null)
        {
            a = (int)obj[0];
        }
        // A value of 1 forces the background hidden. Otherwise GameManager.startOrPaus decides:
        // pause shows it and pauses MIDI, start hides it, and any other state leaves it unchanged.
        if (a == 1)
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
        // The tip shows the classroom song name, not MacroPara.songName used on the HUD.
        song.text = Singleton<GameManager>.Instance.classSongInfo.songName;
    }

    private void ShowExitContent()
    {
        // Leaves the classroom: clears the texts, closes this window and opens
        // JoinClassRoomWindow. It then reports the exit with EnterOrQuitClassRoom code 2 and
        // QuitClassRoom as the callback.
        if (isTipExit)
        {
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
        song.text = string.Empty;
        exitTip.Hide();
        CloseUIWindow();
        OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
        MidaFenGameNet.GetInstance().EnterOrQuitClassRoom(Singleton<GameManager>.Instance.classRoomInfo.classNumber, 2,
            GameInterface.GetInstance().QuitClassRoom);
    }

    private void OnEnable()
    {
        // Anim binds each drum image to its animation before the mode branches run.
        Anim();
        // Every optional control starts hidden, and each branch below shows only its own.
        ExitPK.Hide();
        pauseBg.Hide();
        pause.Hide();
        abDan.Hide();
        btn_exitPk.Hide();
        game_Head.Hide();
        title.Hide();
        canvas.Find("Background").gameObject.Hide();
        // The head bar is hidden in mission mode, where MissionHeadWindow is opened by
        // CloseLoading instead.
        if (!MacroPara.isMission)
        {
            game_Head.Show();
        }
        Assign();
        // isOneMore takes precedence over PK mode. The Synchronous panel stays up until StartGame
        // hides it, and no pause or AB button is shown.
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
            // The AB button needs bar lines and is never shown for homework.
            if (Singleton<GameManager>.Instance.isBarLine && !Singleton<GameManager>.Instance.isHomework)
            {
                abDan.Show();
            }
            pause.Show();
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
        // The tempo is truncated, not rounded; for example, 119.7 shows as "119".
        transform.Find("Game_Head/speed/Text").GetComponent<Text>().text = ((int)MidiPlayer.GetInstance().Tempo).ToString();
    }

    /// <summary>
    /// 游戏开始
    /// </summary>
    /// <param name="obj"></param>
    public void StartGame(object[] obj)
    {
        // Hides the sync panel and resumes MIDI through MidiContunieOrder.
        synchronous.Hide();
        GameInterface.GetInstance().MidiContunieOrder();
       
    }

    /// <summary>
    /// 关闭loading
    /// </summary>
    private void CloseLoading()
    {
        //关闭任务将头像显示
        if (MacroPara.isMission)
        {
            // In mission mode the score head lives in MissionHeadWindow, opened as loading ends.
            OpenUIWindow(WindowName.MissionHeadWindow.ToString());
        }
        loading.Hide();
    }



    /// <summary>
    /// 赋值
    /// </summary>
    private void Assign()
    {
        //头像
        head.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
        //歌名
        songName.text = MacroPara.songName;
        //a.长文本（+walk）
        if (songName.preferredWidth > (725f - 181f))
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
            songName.GetComponent<SongClickMove>().ToggleClick();
        }
        else//b.短文本
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            songName.GetComponent<SongClickMove>().ResetSongEle();
        }

        //设置下落的水果转圈动画
        for (int i = 0; i < 9; i++)
        {
            end_pos = transform.Find("EndPos/" + i);
            end_pos.transform.localRotation = new Quaternion(0, 0, 0, 0);
            // Spins each landing spot by -720 degrees on z over 6 s, which is 120 degrees per
            // second, looping forever. FastBeyond360 keeps the full two turns instead of taking
            // the shortest path.
            end_pos.DORotate(new Vector3(0, 0, -120 * 6), 6f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
			end_pos1 = transform.Find ("EndPos/" + i);
			// The lists grow only while fewer than 9 drums are held, so enabling again without
			// Exit does not duplicate entries. Index i in both lists is lane i, which the hit
			// methods read through sign.
			if (MIDIGlobalSetting.MidiObj_ClickDrum.Count < 9) {
				MIDIGlobalSetting.MidiObj_ClickDrum.Add(transform.Find ("Drum/" + i + "/fruit"));
				MIDIGlobalSetting.MidiObj_EndPos.Add(end_pos1);
			}

        }
        Debug.LogError(MIDIGlobalSetting.MidiObj_EndPos[4].position);
    }

    /// <summary>
    /// 动画
    /// </summary>
    private void Anim()
    {
        // Lane i's drum image is bound to the animation whose AnimationName value is i, for values
        // 0 to 8.
        for (int i = 0; i < 9; i++)
        {
            Image img = transform.Find("Drum/" + i).GetComponent<Image>();
            BaseAnimation ani = AnimationManager.GetInstance().GetAnimationByName((AnimationName)i);
            ani.InitImage(img);
        }
    }

    /// <summary>
    /// 完美连击叠加
    /// </summary>
    /// <param name="state"></param>
    private void PerfectComboCheck(int state)
    {
        // 1 means perfect and 2 means good. Any other value leaves the combo and the effect sprite
        // as they are but still refreshes the display and fade.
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
        // Max_Combo is global and survives misses; only Exit and ABDanReset clear ComboNumber.
        if (ComboNumber > MIDIGlobalSetting.Max_Combo)
        {
            MIDIGlobalSetting.Max_Combo = ComboNumber;
        }
        MacroMethod.SetSpriteNumber(ComboNumber, List_ComboImage, Singleton<MusicGameManager>.Instance.ComboNumber);
        ImageFadeEffect(hitEffect);
    }

    /// <summary>
    /// 根据传入的信号来播放动画
    /// </summary>
    /// <param name="signal"></param>
    public void HitDrumAnime(int signal)
    {
        // signal is cast directly to AnimationName, so lane numbers and animation values must
        // match.
        AnimationManager.GetInstance().GetAnimationByName((AnimationName)signal).AnimationPlay();
    }

    /// <summary>
    /// 丢失后连击清零
    /// </summary>
    private void MissComberCheck()
    {
        // Only the current combo is zeroed; Max_Combo keeps its peak for the final result.
        ComboNumber = 0;
        hitEffect.sprite = miss_Effect.sprite;
        ImageFadeEffect(hitEffect);
    }

    /// <summary>
    /// 完美击打
    /// </summary>
    /// <param name="sign"></param>
    public void PerfectHit(int sign)
    {
        // A perfect adds 2 to both Game_GetScore and GameOve_PerfectCount, while a good adds 1 to
        // each. With 10 notes the maximum NerverGameOver reports is 20, and 6 perfects plus 4
        // goods score 12 + 4 = 16.
        MIDIGlobalSetting.Game_GetScore += 2;
        MIDIGlobalSetting.GameOve_PerfectCount += 2;
        PerfectComboCheck(1);
        SongProgressBar();

        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_PerfectCount, perfect);
        // The coin starts at the lane's EndPos x. sign must be 0 to 8 and Assign must have filled
        // the list, or the index throws.
        CreateGoldCoinObj(MIDIGlobalSetting.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x, 2);

		// Mission mode mirrors each judgement to MissionHeadWindow.
		if (MacroPara.isMission) {
			MsgDispatcher.SendEvent (this, WindowName.MissionHeadWindow, "ShowPerfect", null);
		}
    }

    /// <summary>
    /// 普通击打
    /// </summary>
    /// <param name="sign"></param>
    public void GoodHit(int sign)
    {
        MIDIGlobalSetting.Game_GetScore ++;
        MIDIGlobalSetting.GameOve_GoodCount ++;
        PerfectComboCheck(2);
        SongProgressBar();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_GoodCount, good);
        CreateGoldCoinObj(MIDIGlobalSetting.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x, 1);

		if (MacroPara.isMission) {
			MsgDispatcher.SendEvent (this, WindowName.MissionHeadWindow, "ShowGood", null);
		}
    }

    /// <summary>
    /// 丢掉
    /// </summary>
    public void MissHit()
    {
        SongProgressBar();
        MissComberCheck();

        //清零动画播放
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            // DOKill stops any running fade first, so the digits drop to zero alpha at once
            // instead of a later tween restoring them.
            List_ComboImage[i].DOKill();
            List_ComboImage[i].color = new Color(1, 1, 1, 0);
        }
        // Shows GameOve_MissCount as it stands; this method does not change that counter.
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_MissCount, miss);
    }

    /// <summary>
    /// 淡入淡出
    /// </summary>
    /// <param name="effect"></param>
    private void ImageFadeEffect(Image effect)
    {
        //先让特效层的动画全部杀掉，防止最后一个动画不执行
        effect.DOKill();
        // Each call restarts from opaque white, so rapid hits restart the fade. Alpha then eases
        // to 0 over 0.5 s, and OnComplete pins it exactly at zero.
        effect.color = Color.white;
        effect.DOFade(0, 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
        {
            //final that color
            effect.color = new Color(1, 1, 1, 0);
        });
    }

    private void CreateGoldCoinObj(float gold_pos, int score)
    {
        // A new object is made for every hit. Outside mission mode it goes under GoldCoin, whose
        // children Exit destroys. In mission mode it is sent to MissionHeadWindow via
        // "SetCoinParent" to be parented there.
        GameObject coin = new GameObject("coin");
        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "SetCoinParent", coin);
        }
        else
        {
            coin.transform.SetParent(GoldCoin);
        }
        // Coins always start at y -260 in the parent's space, with only x varying by lane.
        Vector2 _vector = new Vector2(gold_pos, -260f);
        CoinEle _coin = coin.AddComponent<CoinEle>();
        _coin.Init(coin.transform, _vector, EGameMode.FruitMode, score);
    }

    /// <summary>
    /// 给我金币，改变金币数
    /// </summary>
    public void GiveMeSomeGold(object[] param)
    {
        //UI显示的分数应该和游戏得分一致
        int num = (int)param[0];
        // param[0] must be a boxed int. The running total is kept locally and reset to 0 by Exit.
        CurUIScore += num;
        MacroMethod.SetTextNumber(CurUIScore, coinNum);
    }

    /// <summary>
    /// 歌曲进度条
    /// </summary>
    private void SongProgressBar()
    {
        // Fill is the share of notes passed; 30 of 120 gives 0.25.
        slider.fillAmount = (float)MIDIGlobalSetting.Cur_MidiIndex / (float)MIDIGlobalSetting.List_MidiData.Count;
        // The exact equality fires the game-over timer once the index reaches the note count,
        // delayed by GameManager.OverTime. Only the normal hit and miss methods call this, not the
        // AB variants.
        if (MIDIGlobalSetting.Cur_MidiIndex == MIDIGlobalSetting.List_MidiData.Count)
        {
            GameInterface.GetInstance().DelayDo(() => { NerverGameOver(); }, Singleton<GameManager>.Instance.OverTime);
        }
    }

    /// <summary>
    /// AB断点的时候重置分数
    /// </summary>
    public void ABDanReset()
    {
        // Resets only the displayed counters and the combo; the global totals and Max_Combo are
        // not changed here.
        MacroMethod.SetTextNumber(0, perfect);
        MacroMethod.SetTextNumber(0, good);
        MacroMethod.SetTextNumber(0, miss);
        ComboNumber = 0;
    }

    /// <summary>
    /// AB断点完美击打
    /// </summary>
    /// <param name="sign"></param>
    public void ABDanPerfectHit(int sign)
    {
        // AB mode uses its own ABDan counters for display but still adds to Game_GetScore; no
        // progress or mission event follows.
        MIDIGlobalSetting.ABDan_Perfect += 2;
        MIDIGlobalSetting.Game_GetScore += 2;
        PerfectComboCheck(1);
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.ABDan_Perfect, perfect);
        CreateGoldCoinObj(MIDIGlobalSetting.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x, 2);
    }

    /// <summary>
    /// AB断点普通击打
    /// </summary>
    /// <param name="sign"></param>
    public void ABDanGoodHit(int sign)
    {
        // A good is worth 1 in both the AB counter and the game score.
        MIDIGlobalSetting.ABDan_Good ++;
        MIDIGlobalSetting.Game_GetScore ++;
        PerfectComboCheck(2);
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.ABDan_Good, good);
        CreateGoldCoinObj(MIDIGlobalSetting.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x, 1);
    }

    /// <summary>
    /// AB断点丢掉
    /// </summary>
    public void ABDanMissHit()
    {
        // Unlike MissHit, the AB miss increments its counter before displaying it.
        MIDIGlobalSetting.ABDan_Miss ++;
        MissComberCheck();

        //清零动画播放
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            List_ComboImage[i].DOKill();
            List_ComboImage[i].color = new Color(1, 1, 1, 0);
        }
        MacroMethod.SetTextNumber(MIDIGlobalSetting.ABDan_Miss, miss);
    }

    /// <summary>
    /// 即时更新正常模式的战绩
    /// </summary>
    private void NerverGameOver()
    {
        // Marks MIDI as finished before choosing a result path. The branches are checked in order:
        // mission, homework, PK, logged-in, then a local game-over window.
        MIDIGlobalSetting.isOver_Midi = true;
        if (!Singleton<GameManager>.Instance.isOneMore)
        {
            if (MacroPara.isMission)
            {
                // The maximum possible score is passed as note count × 2, the value of all-perfect
                // play.
                GameInterface.GetInstance().GetConfirmScores(MIDIGlobalSetting.List_MidiData.Count*2, MIDIGlobalSetting.Game_GetScore, MIDIGlobalSetting.GameOve_MissCount, MIDIGlobalSetting.Max_Combo, MIDIGlobalSetting.GameOve_PerfectCount, MIDIGlobalSetting.GameOve_GoodCount);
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
                // Showing the rank info is deferred through openPauseWindow, while
                // SaveStudyRecordEnd runs with SaveEndServer as its callback.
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
            if (Singleton<GameManager>.Instance.isAB)
            {
                // In AB mode the perfect count is added to a running class total, and that total,
                // not Game_GetScore, is uploaded.
                MIDIGlobalSetting.ABDan_TotleScore += MIDIGlobalSetting.ABDan_Perfect;
                UploadClassScore _one = new UploadClassScore
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,
                    name = Singleton<GameManager>.Instance.userInfo.name,
                    account = Singleton<GameManager>.Instance.userInfo.userAccount,
                    score = MIDIGlobalSetting.ABDan_TotleScore
                };
                (SocketUnity.GetInstance() as SocketUnity).SendMsg(SendMgsEnum.uploadClassScore, _one);
            }
            else
            {
                UploadClassScore _one = new UploadClassScore
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,
                    name = Singleton<GameManager>.Instance.userInfo.name,
                    account = Singleton<GameManager>.Instance.userInfo.userAccount,
                    score = MIDIGlobalSetting.Game_GetScore
                };
                (SocketUnity.GetInstance() as SocketUnity).SendMsg(SendMgsEnum.uploadClassScore, _one);
            }
        }
    }

    //尾部“就绪”文字
    private void WaitTextFadeOut()
    {
        // Fades to 50/255 (about 0.2) alpha over 1 s, then WaitTextFadeIn restores it. The two
        // call each other until Exit kills the tweens on wait.
        wait.DOFade(50f / 255f, 1.0f).SetEase(Ease.InExpo).OnComplete(WaitTextFadeIn);
    }

    private void WaitTextFadeIn()
    {
        wait.DOFade(1f, 1.0f).SetEase(Ease.Linear).OnComplete(WaitTextFadeOut);
    }

    private void BeginTiming()
    {
        // Each step shows a digit sprite at 1.5× its rect size and fades it out over 1 s. Trace:
        // gen 0 shows [3] and becomes 1, gen 1 shows [2] and becomes 2, and gen 2 shows [1],
        // resets to 0, clears both countdown flags and resumes MIDI.
        totlaTime_timing = 0;
        timing.DOKill();
        Sprite num = Singleton<MusicGameManager>.Instance.ComboNumber[3 - gen_timing];
        timing.color = Color.white;
        timing.sprite = num;
        timing.GetComponent<RectTransform>().sizeDelta = new Vector2(num.rect.width * 1.5f, num.rect.height * 1.5f);
        timing.DOFade(0, 1f);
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
        // The first step is shown immediately; Update advances the other two every runTime
        // seconds.
        runTime = 1;
        isTiming = true;
        BeginTiming();
    }

    /// <summary>
    /// 倒计时 通过间隔时间来调用BeginTiming方法
    /// </summary>
    private void Update()
    {
        //继续倒计时
        if (Singleton<GameManager>.Instance.isContinues)
        {
            // With isContinues set, step one is shown at once. The socket's continueTime is then
            // counted down before the remaining steps start their 1 s cadence.
            if (gen_timing == 0)
            {
                BeginTiming();
            }
            if ((SocketUnity.GetInstance() as SocketUnity).continueTime > 0)
            {
                (SocketUnity.GetInstance() as SocketUnity).continueTime -= Time.unscaledDeltaTime;
            }
            else
            {
                totlaTime_timing += Time.unscaledDeltaTime;
                if (totlaTime_timing >= runTime)
                {
                    totlaTime_timing = 0;
                    BeginTiming();
                }
            }
        }

        // Manual resume path. totlaTime_timing is reset inside BeginTiming, so steps come once per
        // runTime.
        if (isTiming)
        {
            totlaTime_timing += Time.unscaledDeltaTime;
            if (totlaTime_timing >= runTime)
            {
                BeginTiming();
            }
        }
    }

    private void OnDisable()
    {
        Exit();
        // Globals are reset and the menu music restarts only for an abandoned game. Normal
        // endings, classroom sync and homework keep their MIDI state.
        if (!MacroPara.isNormalOver&&!Singleton<GameManager>.Instance.isOneMore && !Singleton<GameManager>.Instance.isHomework)
        {
            MIDIGlobalSetting.ReSet_MIDI();
            if (MacroPara.isMission)
            {
                AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM");
            }
            else
            {
                if (Singleton<GameManager>.Instance.IsPKMode)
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

    /// <summary>
    /// 退出
    /// </summary>
    public void Exit()
    {
        //金币销毁
        if (GoldCoin.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so childCount stays stable while this
            // loop runs.
            for (int i = 0; i < GoldCoin.childCount; i++)
            {
                Destroy(GoldCoin.GetChild(i).gameObject);
            }
        }

        // Puts the window back in its initial state so the next OnEnable starts from zeroed texts,
        // score and countdown.
        canvas.Find("Background").gameObject.Show();
        head.sprite = null;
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
        totlaTime_timing = 0;
        gen_timing = 0;
        for (int i = 0; i < 9; i++)
        {
            //动画的方法，让动画停止播放
            AnimationManager.GetInstance().GetAnimationByName((AnimationName)i).AnimationStop();
            end_pos = transform.Find("EndPos/" + i);
            end_pos.DOKill();
        }
        // Emptying the shared lane lists lets Assign refill them on the next enable; until then
        // the hit methods cannot index them.
        MIDIGlobalSetting.MidiObj_ClickDrum.Clear();
        MIDIGlobalSetting.MidiObj_EndPos.Clear();
        MIDIGlobalSetting.MidiObj_StartPos.Clear();
        wait.DOKill();
        wait.color = new Color(1, 1, 1, 0);
        // The next session starts behind the loading panel until the "CloseLoading" message
        // arrives.
        loading.Show();
    }
    public override void ResetWindow()
    {
        // Resetting the window runs the same cleanup as disabling it, without the MIDI reset and
        // music.
        Exit();
    }
}
