/*
 * Runs the in-game screen of a drum rhythm game. Awake caches child UI elements, registers message
 * handlers and wires the drum, pause, exit, AB and perform buttons. OnEnable sets the buttons and
 * title for level, PK or normal mode, and appends end positions and drum transforms to GameManager
 * lists. The public PerfectHit, GoodHit and MissHit update combo, counters, score, progress and
 * coins in GameManager. ShowGameOver runs once progress reaches the note count. After a pause,
 * ContinueGame starts a countdown that Update steps. OnDisable and ResetWindow clear the UI and
 * the GameManager lists.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityMidi;
using UnityEngine.EventSystems;

public class PromotionGameWindow:BaseUIWindow
{
    Image image_head;
    Image image_slider;
    Image image_hitEffect;
    Image image_perfect;
    Image image_good;
    Image image_miss;
    Image image_time;
    Text text_coin;
    Text text_songName;
    Text text_perfect;
    Text text_good;
    Text text_miss;
    Text text_title;
    GameObject object_gameHead;
    GameObject btn_pause;
    GameObject object_loadPage;
    GameObject btn_abDan;
    GameObject btn_exitPk;
    GameObject ExitPK;
    GameObject btn_perform;
    Transform tra_GoldCoin;
    Transform object_end;//结束位置父物体
    Transform tra_canvas;
    Transform tra_drum;
    Transform tra_endPos;
    Toggle toggle_beat;//节拍器按钮
    int int_score;//分数
    int int_combo;//COMBO
    int int_count;//倒数计数
    bool bool_time;//倒计时
    /// <summary>
    /// Unscaled seconds since the last countdown step; Update compares it with runTime.
    /// </summary>
    float float_allTime;//间隔时间
    /// <summary>
    /// Seconds between countdown steps; ContinueGame sets it back to 1 before each countdown.
    /// </summary>
    float runTime = 1;//间隔时间
    /// <summary>
    /// Last runSpeed shown in the speed text, kept so Update only rewrites the text when
    /// GameManager.runSpeed changes.
    /// </summary>
    float tempRunSpeed = 1;//记录当前速度
    /// <summary>
    /// Combo digit images, filled in Awake in the order K, H, D, S and passed to SetImageNumber to
    /// render int_combo.
    /// </summary>
    List<Image> numberImageList = new List<Image>();

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = LGameScene.Game;
        // Handlers are keyed by this window's name: "GiveMeSomeGold" adds to the coin total,
        // "ContunieTiming" starts the resume countdown and "CloseLoading" hides the loading page.
        MsgDispatcher.RegisterEvent(this, WindowName.PromotionGameWindow, "GiveMeSomeGold", CreatGoldGameObject);
        MsgDispatcher.RegisterEvent(this, WindowName.PromotionGameWindow, "ContunieTiming", ContinueGame);
        MsgDispatcher.RegisterEvent(this, WindowName.PromotionGameWindow, "CloseLoading", CloseLoad);

        // Every Find path must match the prefab hierarchy; a missing child makes Find return null
        // and the GetComponent call throw.
        image_head = transform.Find("Game_Head/Head/headmask/Image").GetComponent<Image>();
        image_slider = transform.Find("Game_Head/Slider").GetComponent<Image>();
        image_hitEffect = transform.Find("HitEffects").GetComponent<Image>();
        image_perfect = transform.Find("HitEffects/Perfect").GetComponent<Image>();
        image_good = transform.Find("HitEffects/Good").GetComponent<Image>();
        image_miss = transform.Find("HitEffects/Miss").GetComponent<Image>();
        image_time = transform.Find("Timing").GetComponent<Image>();
        text_coin = transform.Find("Game_Head/Coin/Text").GetComponent<Text>();
        text_songName = transform.Find("Game_Head/NameMask/Mask/SongName").GetComponent<Text>();
        // The SongNameMove added here is fetched again in PageInit to scroll or reset the title.
        text_songName.gameObject.AddComponent<SongNameMove>();
        text_perfect = transform.Find("Game_Head/Perfect").GetComponent<Text>();
        text_good = transform.Find("Game_Head/Good").GetComponent<Text>();
        text_miss = transform.Find("Game_Head/Miss").GetComponent<Text>();
        object_gameHead = transform.Find("Game_Head").gameObject;
        btn_pause = transform.Find("Game_Head/btn/Pause").gameObject;
        object_loadPage = transform.Find("Loading").gameObject;
        btn_abDan = object_gameHead.transform.Find("btn/ABDan").gameObject;
        btn_perform = object_gameHead.transform.Find("btn/Perform").gameObject;
        // GameObject.Find searches the whole scene, so GameStart/Canvas must be active when Awake
        // runs; its Background is hidden on enable and shown again in ResetSomething.
        tra_canvas = GameObject.Find("GameStart/Canvas").transform;


        tra_GoldCoin = transform.Find("GoldCoin").transform;
        text_title = transform.Find("Game_Head/textTitle").GetComponent<Text>();//显示标题
        btn_exitPk = transform.Find("Game_Head/btn/Exit").gameObject;
        ExitPK = transform.Find("ExitPK").gameObject;
        GameObject btn_resetExitPK = transform.Find("ExitPK/confirm").gameObject;
        GameObject btn_cancelExitPK = transform.Find("ExitPK/close").gameObject;
        toggle_beat = transform.Find("Game_Head/btn/beat").GetComponent<Toggle>();

        EventTriggerListener.Get(btn_perform).onClick = (obj) =>
        {
            OpenUIWindow(WindowName.PerformWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.PerformWindow.ToString(), "InitData", 1);
        };
        // Toggle listeners fire only when isOn actually changes, which OnEnable relies on to push
        // the saved metronome setting.
        toggle_beat.onValueChanged.AddListener(delegate (bool isOn) {
            if (isOn)
                AudioManager.GetInstance().MetronomeUnMute();
            else
                AudioManager.GetInstance().MetronomeMute();
        });

        // Confirming the PK exit dialog saves the PK record with 2, whereas the normal finish in
        // ShowGameOver passes 1.
        EventTriggerListener.Get(btn_resetExitPK).onUp = (obj) =>
        {
            CommonInterface.GetInstance().EndSavePkRecord(2);
        };
        EventTriggerListener.Get(btn_cancelExitPK).onUp = (obj) =>
        {
            ExitPK.Hide();
        };

        Image ThreeImg = transform.Find("HitEffects/ComboNum/K").GetComponent<Image>();
        Image TwoImg = transform.Find("HitEffects/ComboNum/H").GetComponent<Image>();
        Image OneImg = transform.Find("HitEffects/ComboNum/D").GetComponent<Image>();
        Image SImg = transform.Find("HitEffects/ComboNum/S").GetComponent<Image>();
        numberImageList.Add(ThreeImg);
        numberImageList.Add(TwoImg);
        numberImageList.Add(OneImg);
        numberImageList.Add(SImg);
        // Pause is ignored while the resume countdown runs. Level 191, the Windows player and
        // class mode pause at once. Otherwise the pause is stored in
        // CommonInterface.OnCompleteFunc and FeelInfo is called with EndFeeServer as its callback.
        RegisterEventClick(btn_pause, (GameObject go) =>
        {
            if (!bool_time)
                if (GameManager.Instance.currentSongInfo.levelId == 191 || Application.platform == RuntimePlatform.WindowsPlayer || GameManager.Instance.bool_class)
                {
                    CommonInterface.GetInstance().PauseGameSong();
                    OpenUIWindow(WindowName.PauseWindow.ToString());
                }
                else
                {
                    CommonInterface.OnCompleteFunc = () =>
                    {
                        CommonInterface.GetInstance().PauseGameSong();
                        OpenUIWindow(WindowName.PauseWindow.ToString());
                    };
                    MidaFenGameNet.GetInstance().FeelInfo(2, CommonInterface.GetInstance().EndFeeServer);
                }
        },true);

        // In level mode the run is saved with zero results, and the pause window is queued in
        // OnCompleteFunc. In PK mode only the confirm dialog opens. Other modes do nothing here,
        // and OnEnable hides this button for them anyway.
        RegisterEventClick(btn_exitPk, (GameObject go) =>
        {
            if (GameManager.Instance.bool_levelMode)
            {
                CommonInterface.OnCompleteFunc = () =>
                {
                    CommonInterface.GetInstance().PauseGameSong();
                    OpenUIWindow(WindowName.PauseWindow.ToString());
                };
                // Count*2 is the highest reachable score, since a perfect hit adds 2 to
                // int_gameScore for each note.
                CommonInterface.GetInstance().EndSaveLevelMode(GameManager.Instance.midiFileDataList.Count*2, 0, 0, 0, 0, 0);
            }
            else if (GameManager.Instance.IsPKMode)
            {
                ExitPK.Show();
            }
        },true);
        // Stops any running resume countdown before pausing, so Update will not resume the song
        // behind the AB window.
        EventTriggerListener.Get(btn_abDan).onClick = (GameObject go) =>
        {
            bool_time = false;
            CommonInterface.GetInstance().PauseGameSong();
            OpenUIWindow(WindowName.ABWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.ABWindow.ToString(), "InitData", 1);
        };
        // The nine drum buttons are named "0" to "8", and the name is parsed into the
        // DrumNoteSignal sent to GameLogicManager. Because btn is declared inside the loop, each
        // listener captures its own button.
        for (int i = 0; i < 9; i++)
        {//鼓按钮的点击事件
            GameObject btn = transform.Find("Btn/" + i).gameObject;
            btn.AddComponent<Button>().onClick.AddListener(() =>
            {
                btn.GetComponent<AudioSource>().Play();
                GameLogicManager.Instance.HitDrumNoteSignal((DrumNoteSignal)int.Parse(btn.name));
            });
        }
    }
    /// <summary>
    /// 继续游戏,开始下落
    /// </summary>
    /// <param name="obj"></param>
    void ContinueGame(object[] obj)
    {
        // StartGame is called at once so the first countdown digit shows immediately; Update then
        // calls it again after each runTime seconds.
        runTime = 1;
        bool_time = true;
        StartGame();
    }

    void CloseLoad(object[] obj)
    {
        object_loadPage.Hide();
    }

    void OnEnable()
    {
        // Binds the drum and effect images to their animations before any hit can play them.
        AnimationInit();//增加动画初始化
        toggle_beat.isOn = false;
        toggle_beat.gameObject.Hide();
        ExitPK.Hide();
        btn_pause.Hide();
        btn_abDan.Hide();
        btn_exitPk.Hide();
        btn_perform.Hide();
        image_slider.fillAmount = 0;
        // Hides the "Timing" child of the countdown image so no countdown shows until
        // ContinueGame.
        image_time.transform.Find("Timing").gameObject.Hide();//倒计时
        text_title.text = "晋升模式";
        tra_canvas.Find("Background").gameObject.Hide();
        // PageInit appends to GameManager.gameEndPos and gameFruit without clearing them, and
        // ResetSomething clears them. Each enable therefore needs a disable or ResetWindow in
        // between to keep one entry per position.
        PageInit();
        // Modes are checked in the order level, PK, normal; only normal mode shows pause, and
        // level and PK show the exit button instead.
        if (GameManager.Instance.bool_levelMode)
        {
            btn_exitPk.Show();
            text_title.text = "闯关模式";
        }
        else if (GameManager.Instance.IsPKMode)
        {
            btn_exitPk.Show();
            text_title.text = "对战模式";
        }
        else
        {
            if (GameManager.Instance.bool_barline && !GameManager.Instance.bool_homework)
            {
                toggle_beat.gameObject.Show();
                if (GameManager.Instance.voiceSetInfo.beatSet == 1)
                {
                    toggle_beat.GetComponent<Toggle>().isOn = false;
                    toggle_beat.GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    toggle_beat.GetComponent<Toggle>().isOn = true;
                    toggle_beat.GetComponent<Toggle>().isOn = false;
                }
                btn_abDan.Show();
            }
            if (!GameManager.Instance.bool_homework)
            {
                btn_perform.Show();
            }
            btn_pause.Show();
        }
        // Shows the MIDI tempo truncated to an int; Update later multiplies it by runSpeed when
        // the speed changes.
        transform.Find("Game_Head/speed/Text").GetComponent<Text>().text = ((int)MidiPlayer.GetInstance().Tempo).ToString();
    }
    /// <summary>
    /// 页面初始化
    /// </summary>
    void PageInit()
    {
        image_head.sprite = GameManager.Instance.userInfo.headPic;
        text_songName.text = GameManager.Instance.string_songName;
        // Titles wider than 440 are anchored at the left edge and scrolled by SongNameMove;
        // shorter ones are centred and reset.
        if (text_songName.preferredWidth > 440)
        {
            text_songName.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
            text_songName.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
            text_songName.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
            text_songName.GetComponent<SongNameMove>().SongItemClick();
        }
        else
        {
            text_songName.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            text_songName.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            text_songName.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            text_songName.GetComponent<SongNameMove>().ResetSongItem();
        }
        object_end = transform.Find("EndPos"); //按钮
        // Each end position is spun -720 degrees every 6 s forever, with linear ease in fixed
        // update. The rotation targets the child named i while the list gets GetChild(i), and the
        // two match when children are named 0, 1, 2 in order. gameEndPos[sign] in the hit handlers
        // depends on that order.
        for (int i = 0; i < object_end.childCount; i++)
        {
            tra_endPos = transform.Find("EndPos/" + i);
            tra_endPos.transform.localRotation = new Quaternion(0, 0, 0, 0);
            tra_endPos.DORotate(new Vector3(0, 0, -720), 6f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
            GameManager.Instance.gameEndPos.Add(object_end.GetChild(i));
        }
        // Drum children are appended to gameFruit in child order.
        tra_drum = transform.Find("Drum");
        for (int i = 0; i < tra_drum.childCount; i++)
        {
            GameManager.Instance.gameFruit.Add(tra_drum.GetChild(i));
        }
    }

    /// <summary>
    /// 鼓动画初始化
    /// </summary>
    private void AnimationInit()
    {
        // AnimationName 0 to 8 drive the Drum images and 14 to 22 the Effect images. PerfectHit
        // and GoodHit play sign + 14 and HitDrumAnime plays signal directly, so index i always
        // refers to drum i.
        for (int i = 0; i < 9; i++)
        {
            Image img = transform.Find("Drum/" + i).GetComponent<Image>();
            BaseAnimation anim = AnimationManager.GetInstance().GetAnimationByName(((AnimationName)i));
            anim.InitImage(img);
        }
        for (int i = 0; i < 9; i++)
        {
            Image img = transform.Find("Effect/" + i).GetComponent<Image>();
            BaseAnimation anim = AnimationManager.GetInstance().GetAnimationByName(((AnimationName)i + 14));
            anim.InitImage(img);
        }
    }

    /// <summary>
    /// 击打图片结果
    /// </summary>
    /// <param name="state"></param>
    private void HitImageResult(int state)
    {
        // State 1 is perfect and 2 is good; any other state leaves combo and sprite unchanged but
        // still refreshes the max combo and the digits.
        if (state == 1)
        {
            int_combo++;
            image_hitEffect.sprite = image_perfect.sprite;
        }
        else if (state == 2)
        {
            //连击数
            int_combo++;
            image_hitEffect.sprite = image_good.sprite;
        }
        if (int_combo > GameManager.Instance.int_maxCombo)
        {
            GameManager.Instance.int_maxCombo = int_combo;
        }

        // Redraws the combo digits from int_combo using the sprites in
        // GameLogicManager.ComboNumberList.
        GameManager.Instance.SetImageNumber(int_combo, numberImageList, GameLogicManager.Instance.ComboNumberList);

        //打击效果
        ShowEffectImage(image_hitEffect);
    }

    /// <summary>
    /// PerfectHit
    /// </summary>
    /// <param name="sign"></param>
    public void PerfectHit(int sign)
    {
        // A perfect adds 2 to the game score, and its counter also rises by 2 per hit.
        GameManager.Instance.int_gameScore += 2;
        AnimationManager.GetInstance().GetAnimationByName((AnimationName)(sign + 14)).AnimationPlay();
        //播放打击动画-不应该在这写
        HitImageResult(1);
        //把连击数图片透明
        for (int i = 0; i < numberImageList.Count; i++)
        {
            ShowEffectImage(numberImageList[i]);
        }
        // In AB practice the hit goes to the AB counters and the progress bar is not touched;
        // otherwise the progress check runs, which is how the game can end.
        if (GameManager.Instance.bool_ab)
        {
            GameManager.Instance.int_perfectAB += 2;
            GameManager.Instance.SetTextNumber(GameManager.Instance.int_perfectAB, text_perfect);
        }
        else
        {
            GameManager.Instance.int_perfect += 2;
            //显示进度条
            ShowSongProgress();
		            GameManager.Instance.SetTextNumber(GameManager.Instance.int_perfect, text_perfect);
        }
        // A coin worth 2 starts at the x position of the end marker for this drum.
        CreateCoinGameObject((GameManager.Instance.gameEndPos[sign]).
            GetComponent<RectTransform>().anchoredPosition.x, 2);
        }

        /// <summary>
        /// Goods the hit.
        /// </summary>
        /// <param name="sign">Sign.</param>
        public void GoodHit(int sign)
        {
            AnimationManager.GetInstance().GetAnimationByName((AnimationName)(sign + 14)).AnimationPlay();
            //播放打击动画-不应该在这写
            GameManager.Instance.int_gameScore++;
            HitImageResult(2);
            //把连击数图片透明
            for (int i = 0; i < numberImageList.Count; i++)
            {
                ShowEffectImage(numberImageList[i]);
            }
            if (GameManager.Instance.bool_ab)
            {
                GameManager.Instance.int_goodAB++;
                GameManager.Instance.SetTextNumber(GameManager.Instance.int_goodAB, text_good);
            }
            else
            {
                GameManager.Instance.int_good++;
                //显示进度条
                ShowSongProgress();
                GameManager.Instance.SetTextNumber(GameManager.Instance.int_good, text_good);
            }
            // A good hit spawns a coin worth 1; a miss spawns none.
            CreateCoinGameObject((GameManager.Instance.gameEndPos[sign]).
                GetComponent<RectTransform>().anchoredPosition.x, 1);
        }

        public void MissHit()
        {
            // A miss breaks the combo; the digits' fade tweens are killed and they are made
            // transparent at once, not faded.
            int_combo = 0;
            image_hitEffect.sprite = image_miss.sprite;
            ShowEffectImage(image_hitEffect);
            for (int i = 0; i < numberImageList.Count; i++)
            {
                numberImageList[i].DOKill();
                numberImageList[i].color = new Color(1, 1, 1, 0);
            }
            if (GameManager.Instance.bool_ab)
            {
                GameManager.Instance.int_missAB++;
                GameManager.Instance.SetTextNumber(GameManager.Instance.int_missAB, text_miss);
            }
            else
            {
                GameManager.Instance.int_miss++;
                //显示进度条
                ShowSongProgress();
                GameManager.Instance.SetTextNumber(GameManager.Instance.int_miss, text_miss);
            }
        }

        /// <summary>
        /// The hit drum anime.
        /// </summary>
        /// <param name="signal">Signal.</param>
        public void HitDrumAnime(int signal)
        {//燃烧的效果
            AnimationManager.GetInstance().GetAnimationByName((AnimationName)signal).AnimationPlay();
        }

        /// <summary>
        /// 显示特效图片
        /// </summary>
        /// <param name="param">Parameter.</param>
        private void ShowEffectImage(Image param)
        {
            // Killing the running fade lets rapid hits restart from full opacity. The image then
            // fades over 0.5 s, and OnComplete sets alpha 0 explicitly.
            param.DOKill();
            param.color = Color.white;
            param.DOFade(0, 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
            {
                param.color = new Color(1, 1, 1, 0);
            });
        }

        /// <summary>
        /// 创建金币游戏物体
        /// </summary>
        /// <param name="gold_pos"></param>
        /// <param name="score"></param>
        private void CreateCoinGameObject(float gold_pos, int score)
        {
            // Each coin is a new empty object under tra_GoldCoin starting at y -105; CoinEle
            // drives it from there, and ResetSomething destroys the leftovers.
            GameObject coinObjectRes = new GameObject("coin");
            coinObjectRes.transform.SetParent(tra_GoldCoin);
            Vector2 starPos = new Vector2(gold_pos, -105);
            CoinEle goldComponent = coinObjectRes.AddComponent<CoinEle>();
            goldComponent.Init(coinObjectRes.transform, starPos, LGameMode.PromotionMode, score);
        }
        public void CreatGoldGameObject(object[] param)
        {
            // param[0] must be a boxed int or the cast throws. int_score is the running coin total
            // shown in text_coin.
            int param2 = (int)param[0];
            int_score += param2;
            GameManager.Instance.SetTextNumber(int_score, text_coin);
        }

        /// <summary>
        /// 显示进度条
        /// </summary>
        private void ShowSongProgress()
        {
            // Fill is the share of notes played, for example 30 of 120 gives 0.25; gameProgress is
            // read here, not advanced.
            image_slider.fillAmount = (float)GameManager.Instance.gameProgress / GameManager.Instance.midiFileDataList.Count;

            // The game ends only when progress exactly equals the note count, and ShowGameOver
            // runs after float_resultTime seconds of real time.
            if (GameManager.Instance.gameProgress == GameManager.Instance.midiFileDataList.Count)
            {
                CommonInterface.GetInstance().DelayDoRealTime(() =>
                {
                    ShowGameOver();
                }, GameManager.Instance.float_resultTime);
            }
        }

        /// <summary>
        /// 显示游戏结束窗口
        /// </summary>
        private void ShowGameOver()
        {
            // The result is saved by the first matching mode: level, homework, PK, then logged-in
            // class or song rank. With none of these, the local game-over window opens.
            if (GameManager.Instance.bool_levelMode)
            {
                // Level results pass the maximum score (notes * 2), then score, misses, max combo,
                // perfects and goods.
                CommonInterface.GetInstance().EndSaveLevelMode(GameManager.Instance.midiFileDataList.Count*2,
                    GameManager.Instance.int_gameScore,
                    GameManager.Instance.int_miss,
                    GameManager.Instance.int_maxCombo,
                    GameManager.Instance.int_perfect,
                    GameManager.Instance.int_good);
            }
            else if (GameManager.Instance.bool_homework)
            {
                CommonInterface.GetInstance().EndSaveHomework(GameManager.Instance.midiFileDataList.Count*2,
                    GameManager.Instance.int_gameScore,
                    GameManager.Instance.int_miss,
                    GameManager.Instance.int_maxCombo);
            }
            else if (GameManager.Instance.IsPKMode)
            {
                CommonInterface.GetInstance().EndSavePkRecord(1);
            }
            else if (GameManager.Instance.bool_login)
            {
                if (GameManager.Instance.bool_class)
                {
                    // In class mode the ClassEndWindow opening is queued in OnCompleteFunc before
                    // the save request is sent with EndSaveServer as callback.
                    CommonInterface.OnCompleteFunc = () =>
                    {
                        OpenUIWindow(WindowName.ClassEndWindow.ToString());
                        MsgDispatcher.SendEvent(this, WindowName.ClassEndWindow, "InitData", 1);
                    };
                    MidaFenGameNet.GetInstance().ClassSaveRecordEnd(GameManager.Instance.classRankList, CommonInterface.GetInstance().EndSaveServer);
                }
                else
                {
                    CommonInterface.OnCompleteFunc = () =>
                    {
                        CommonInterface.GetInstance().SongRankInfo();
                    };
                    MidaFenGameNet.GetInstance().SaveRecordEnd(CommonInterface.GetInstance().EndSaveServer);
                }
            }
            else
            {
                CommonInterface.GetInstance().ShowGameOverWindow(WindowName.GameOverWindow.ToString());
            }
        }

        /// <summary>
        /// Only the on-screen counters and the local combo are zeroed; the GameManager counters
        /// keep their values.
        /// </summary>
        public void ABDanReset()
        {
            GameManager.Instance.SetTextNumber(0, text_perfect);
            GameManager.Instance.SetTextNumber(0, text_good);
            GameManager.Instance.SetTextNumber(0, text_miss);
            int_combo = 0;
        }

        //暂停后的倒计时
        private void StartGame()
        {
            // Each call shows one countdown digit, ComboNumberList[3 - int_count], at 1.5 times
            // its sprite size, fading over 1 s. Trace: the calls at 0 s, 1 s and 2 s show indexes
            // 3, 2 and 1. The third call also resets int_count, stops the countdown and resumes
            // the song.
            float_allTime = 0;
            image_time.DOKill();
            image_time.transform.Find("Timing").gameObject.Show();
            Sprite sp = GameLogicManager.Instance.ComboNumberList[3 - int_count];
            image_time.color = Color.white;
            image_time.sprite = sp;
            image_time.GetComponent<RectTransform>().sizeDelta = new Vector2(sp.rect.width * 1.5f, sp.rect.height * 1.5f);
            image_time.DOFade(0, 1);
            if (int_count < 2)
            {
                int_count++;
            }
            else
            {
                int_count = 0;
                bool_time = false;
                image_time.transform.Find("Timing").gameObject.Hide();
                GameManager.Instance.isContinues = false;
                CommonInterface.GetInstance().ContunieGameSong();//继续播放游戏
            }
        }

        void Update()
        {
            //暂停后的倒计时
            if (bool_time)
            {
                // Unscaled time keeps the countdown advancing regardless of Time.timeScale.
                float_allTime += Time.unscaledDeltaTime;
                if (float_allTime >= runTime)
                {
                    StartGame();
                }
            }
            // The text shows tempo times speed truncated, for example 120 * 1.5 = 180. Since
            // tempRunSpeed starts at 1, a speed of 1 leaves the OnEnable text in place.
            if (tempRunSpeed != GameManager.Instance.runSpeed)
            {
                tempRunSpeed = GameManager.Instance.runSpeed;
                transform.Find("Game_Head/speed/Text").GetComponent<Text>().text = "" + (int)(MidiPlayer.GetInstance().Tempo * tempRunSpeed);
            }
        }

        void ResetSomething()
{
            tra_canvas.Find("Background").gameObject.Show();
            //初始化部分数据
            image_head.sprite = null;
            // Destroy takes effect at the end of the frame, so childCount stays stable during this
            // loop.
            for (int i = 0; i < tra_GoldCoin.childCount; i++)
            {
                Destroy(tra_GoldCoin.GetChild(i).gameObject);
            }
            text_coin.text = "0000";
            image_slider.fillAmount = 0;
            text_songName.text = string.Empty;
            text_perfect.text = "0000";
            text_good.text = "0000";
            text_miss.text = "0000";
            int_score = 0;
            int_combo = 0;
            bool_time = false;
            float_allTime = 0;
            int_count = 0;

            // Stops the drum and effect animations for all nine drums and kills the endless EndPos
            // rotation tweens started in PageInit.
            for (int i = 0; i < 9; i++)
            {//滚动的关闭
                AnimationManager.GetInstance().GetAnimationByName((AnimationName)i).AnimationStop();
                AnimationManager.GetInstance().GetAnimationByName((AnimationName)(i + 14)).AnimationStop();
                tra_endPos = transform.Find("EndPos/" + i);
                tra_endPos.DOKill(false);
            }
            // Clears the lists filled in PageInit so the next OnEnable adds fresh entries.
            GameManager.Instance.gameFruit.Clear();
            GameManager.Instance.gameEndPos.Clear();
            // The loading page is shown again, so the next session stays covered until
            // "CloseLoading" arrives.
            object_loadPage.Show();
        }

        void OnDisable()
        {
            ResetSomething();
            // When the game ends early outside homework, the MIDI data is reset and the menu music
            // for the current mode is started.
            if (!GameManager.Instance.bool_gameOver && !GameManager.Instance.bool_homework)
            {
                GameManager.Instance.ReSetMIDIData();//重设
                if (GameManager.Instance.bool_levelMode)
                    AudioManager.GetInstance().PlayBGM("Audio/LevelMode/BGM");
                else if (GameManager.Instance.IsPKMode)
                    AudioManager.GetInstance().PlayBGM("Audio/common/PKBGM");
                else
                    AudioManager.GetInstance().PlayBGM("Audio/common/BGM");
            }
        }
        /// <summary>
        /// Resets the same UI and list state as OnDisable, but leaves the MIDI data and background
        /// music alone.
        /// </summary>
        public override void ResetWindow()
        {
            ResetSomething();
        }
    }
