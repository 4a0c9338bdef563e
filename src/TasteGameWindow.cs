/*
 * Runs the screen of a nine-drum rhythm game. Awake finds the UI nodes, wires the pause, exit, AB,
 * perform, metronome and drum-pad buttons, and subscribes to the gold, resume and close-loading
 * messages. OnEnable picks the buttons and title shown for level, PK or other play, and PageInit
 * fills the header and starts the nine spinning end points, registering them with the drum fruit
 * nodes in GameManager's shared lists. The public PerfectHit, GoodHit and MissHit record each
 * judged note: they update GameManager's counters, the combo digits, the coins and the progress
 * bar, and they schedule ShowGameOver once progress reaches the note count. ContunieGame starts a
 * countdown that Update ticks before the song resumes, and OnDisable or ResetWindow call ExitInit
 * to clear everything.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;

public class TasteGameWindow : BaseUIWindow
{
    private Image image_head;
    private Image image_slider;
    private Image image_hitEffect;
    private Image image_perfect;
    private Image image_good;
    private Image image_miss;
    private Image image_time;
    private Text text_coin;
    private Text text_songName;
    private Text text_perfect;
    private Text text_good;
    private Text text_miss;
    private Text text_title;
    private GameObject object_gameHead;
    private GameObject object_pause;
    private GameObject object_loadPage;
    private GameObject btn_abDan;
    private GameObject btn_perform;
    /// <summary>
    /// Parent of the coin objects made by CreateCoinGameObject; ExitInit destroys its children.
    /// </summary>
    private Transform tra_goldCoin;
    /// <summary>
    /// Scratch reference that PageInit and ExitInit reuse for each EndPos child in turn, so after
    /// their loops it holds the last one.
    /// </summary>
    private Transform tra_endPos;
    private Transform tra_endPos1;
    /// <summary>
    /// Canvas outside this window, found by scene path; its Background is hidden while this window
    /// is enabled and shown again in ExitInit.
    /// </summary>
    private Transform tra_canvas;
    private GameObject btn_exitPk;
    /// <summary>
    /// Confirmation panel for leaving a PK match: confirm ends the PK record with code 2, and close
    /// only hides the panel.
    /// </summary>
    private GameObject ExitPK;
    /// <summary>
    /// 动画计时时间
    /// </summary>
    private float runTime = 1;
    private Toggle toggle_beat;
    /// <summary>
    /// 分数
    /// </summary>
    private int int_score = 0;
    /// <summary>
    /// 连击
    /// </summary>
    private int int_combo = 0;
    /// <summary>
    /// 点击次数
    /// </summary>
    private int int_count = 0;
    /// <summary>
    /// 为了监测图片大小进行调整设置
    /// </summary>
    private List<Image> numberImageList = new List<Image>();
    /// <summary>
    /// 读秒
    /// </summary>
    private bool bool_time;
    /// <summary>
    /// 检测是否更改了速度，如果更换了，则显示的位置进行刷新
    /// </summary>
    private float tempRunSpeed = 1;
    /// <summary>
    /// 为了检测是否移动计时器
    /// </summary>
    private float float_allTime = 0;
    /// <summary>
    /// Every lookup uses a fixed hierarchy path, so a renamed node makes Find return null and the
    /// chained GetComponent throw. The three message names must match what senders use, and
    /// "ContunieTiming" is routed to the resume countdown.
    /// </summary>
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = LGameScene.Game;
        MsgDispatcher.RegisterEvent(this, WindowName.TasteGameWindow, "GiveMeSomeGold", CreateGold);
        MsgDispatcher.RegisterEvent(this, WindowName.TasteGameWindow, "ContunieTiming", ContinueGame);
        MsgDispatcher.RegisterEvent(this, WindowName.TasteGameWindow, "CloseLoading", CloseLoad);

        image_head = transform.Find("Game_Head/Head/headmask/Image").GetComponent<Image>();
        image_slider = transform.Find("Game_Head/Slider").GetComponent<Image>();
        image_hitEffect = transform.Find("HitEffects").GetComponent<Image>();
        image_perfect = transform.Find("HitEffects/Perfect").GetComponent<Image>();
        image_good = transform.Find("HitEffects/Good").GetComponent<Image>();
        image_miss = transform.Find("HitEffects/Miss").GetComponent<Image>();
        image_time = transform.Find("Timing").GetComponent<Image>();
        text_coin = transform.Find("Game_Head/Coin/Text").GetComponent<Text>();
        text_songName = transform.Find("Game_Head/NameMask/Mask/SongName").GetComponent<Text>();
        // SongNameMove is attached once here so that PageInit can use it on every enable.
        text_songName.gameObject.AddComponent<SongNameMove>();
        text_perfect = transform.Find("Game_Head/Perfect").GetComponent<Text>();
        text_good = transform.Find("Game_Head/Good").GetComponent<Text>();
        text_miss = transform.Find("Game_Head/Miss").GetComponent<Text>();
        object_gameHead = transform.Find("Game_Head").gameObject;
        object_pause = transform.Find("Game_Head/btn/Pause").gameObject;
        object_loadPage = transform.Find("Loading").gameObject;
        btn_abDan = object_gameHead.transform.Find("btn/ABDan").gameObject;
        btn_perform = object_gameHead.transform.Find("btn/Perform").gameObject;
        tra_canvas = GameObject.Find("GameStart/Canvas").transform;
        tra_goldCoin = transform.Find("GoldCoin").transform;
        text_title = transform.Find("Game_Head/textTitle").GetComponent<Text>();
        btn_exitPk = transform.Find("Game_Head/btn/Exit").gameObject;
        ExitPK = transform.Find("ExitPK").gameObject;
        GameObject confirm = transform.Find("ExitPK/confirm").gameObject;
        GameObject close = transform.Find("ExitPK/close").gameObject;
        toggle_beat = transform.Find("Game_Head/btn/beat").GetComponent<Toggle>();
        EventTriggerListener.Get(btn_perform).onClick = go =>
        {
            OpenUIWindow(WindowName.PerformWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.PerformWindow.ToString(), "InitData", 1);
        };
        // The metronome is muted or unmuted only through this listener, so OnEnable controls it by
        // changing isOn.
        toggle_beat.onValueChanged.AddListener(delegate (bool isOn) {
            if (isOn)
            {
                AudioManager.GetInstance().MetronomeUnMute();
            }
            else
            {
                AudioManager.GetInstance().MetronomeMute();
            }
        });
        EventTriggerListener.Get(confirm).onUp = go =>
        {
            CommonInterface.GetInstance().EndSavePkRecord(2);
        };
        EventTriggerListener.Get(close).onUp = go =>
        {
            ExitPK.Hide();
        };

        Image im_k = transform.Find("HitEffects/ComboNum/K").GetComponent<Image>();
        Image im_h = transform.Find("HitEffects/ComboNum/H").GetComponent<Image>();
        Image im_d = transform.Find("HitEffects/ComboNum/D").GetComponent<Image>();
        Image im_s = transform.Find("HitEffects/ComboNum/S").GetComponent<Image>();
        numberImageList.Add(im_k);
        numberImageList.Add(im_h);
        numberImageList.Add(im_d);
        numberImageList.Add(im_s);

        // Pause is ignored while the resume countdown runs (bool_time), so the two cannot overlap.
        // For level 191, the Windows player or class play, the song pauses at once. Otherwise the
        // pause is stored in CommonInterface.OnCompleteFunc instead of being run here, and a
        // FeelInfo request with code 2 is sent with EndFeeServer as its callback.
        RegisterEventClick(object_pause, go => {
            if (!bool_time)
            {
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
            }
        }, true);

        // In level mode the level is saved with a full score of count * 2 (the total if every note
        // were perfect, since a perfect adds 2) and all results at zero, with the pause queued in
        // OnCompleteFunc. In PK mode the confirmation panel opens, and in any other mode the click
        // does nothing.
        RegisterEventClick(btn_exitPk, go => {
            if (GameManager.Instance.bool_levelMode)
            {
                CommonInterface.OnCompleteFunc = () =>
                {
                    CommonInterface.GetInstance().PauseGameSong();
                    OpenUIWindow(WindowName.PauseWindow.ToString());
                };
                CommonInterface.GetInstance().EndSaveLevelMode(GameManager.Instance.midiFileDataList.Count * 2, 0, 0, 0,0,0);
            }
            else if (GameManager.Instance.IsPKMode)
            {
                ExitPK.Show();
            }
        }, true);
        // Clearing bool_time halts a running countdown before the song is paused and the AB window
        // opens.
        EventTriggerListener.Get(btn_abDan).onClick = go =>
        {
            bool_time = false;
            CommonInterface.GetInstance().PauseGameSong();
            OpenUIWindow(WindowName.ABWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.ABWindow.ToString(), "InitData", 1);
        };

        // Each pad's name, 0 to 8, is parsed into its DrumNoteSignal, so the child names must be
        // those digits. Because btn is declared inside the loop, each listener keeps its own pad;
        // for example, tapping Btn/4 plays that pad's AudioSource and sends signal 4.
        for (int i = 0; i < 9; i++)
        {
            GameObject btn = transform.Find("Btn/" + i).gameObject;
            btn.AddComponent<Button>().onClick.AddListener(delegate () {
                btn.GetComponent<AudioSource>().Play();
                GameLogicManager.Instance.HitDrumNoteSignal((DrumNoteSignal)int.Parse(btn.name));
            });
        }
    }
    /// <summary>
    /// 响应继续计时事件
    /// </summary>
    /// <param name="obj"></param>
    private void ContinueGame(object[] obj)
    {
        ContunieGame();
    }

    private void CloseLoad(object[] obj)
    {
        // The loading page is hidden only on the "CloseLoading" message, and ExitInit shows it
        // again.
        object_loadPage.Hide();
    }
    private void OnEnable()
    {
        AnimationInit();
        // The toggle is reset while hidden; if it was on, this fires the listener and mutes the
        // metronome.
        toggle_beat.isOn = false;
        toggle_beat.gameObject.Hide();
        ExitPK.Hide();

        object_pause.Hide();
        btn_abDan.Hide();
        btn_exitPk.Hide();
        btn_perform.Hide();
        image_slider.fillAmount = 0;
        image_time.transform.Find("Timing").gameObject.Hide();
        text_title.text = "趣味模式";
        tra_canvas.Find("Background").gameObject.Hide();
        PageInit();
        // Level and PK play show only the exit button. Other play shows pause, adds perform unless
        // it is homework, and adds AB and the metronome when bar lines are on and it is not
        // homework.
        if (GameManager.Instance.bool_levelMode)
        {
            btn_exitPk.Show();
            text_title.text = "闯关模式";
        }
        else if (GameManager.Instance.IsPKMode)
        {//pk对战
            btn_exitPk.Show();
            text_title.text = "对战模式";
        }
        else
        {
            if (GameManager.Instance.bool_barline && !GameManager.Instance.bool_homework)
            {
                btn_abDan.Show();
                toggle_beat.gameObject.Show();
                // Unity's Toggle raises onValueChanged only when the value changes, so it is first
                // set to the opposite value, which makes the listener apply beatSet. Example: with
                // beatSet 1, the first assignment of false changes nothing after the earlier
                // reset, and the switch to true makes one unmute call.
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
            }
            if (!GameManager.Instance.bool_homework)
            {
                btn_perform.Show();
            }
            object_pause.Show();
        }
        // Shows the tempo truncated to an int; Update rewrites it as tempo times runSpeed whenever
        // runSpeed differs from tempRunSpeed.
        transform.Find("Game_Head/speed/Text").GetComponent<Text>().text = ((int)MidiPlayer.GetInstance().Tempo).ToString();
    }
    private void PageInit()
    {
        image_head.sprite = GameManager.Instance.userInfo.headPic;
        text_songName.text = GameManager.Instance.string_songName;
        // Names wider than 440 units are anchored at their left edge and passed to
        // SongNameMove.SongItemClick, while shorter ones are centred and reset with ResetSongItem.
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

        for (int i = 0; i < 9; i++)
        {
            tra_endPos = transform.Find("EndPos/" + i);
            tra_endPos.transform.localRotation = new Quaternion(0, 0, 0, 0);
            // Each end point turns -720 degrees every 6 seconds (120 degrees per second), looping
            // without end, linearly and on the fixed update; FastBeyond360 keeps the full turns.
            // ExitInit kills these tweens.
            tra_endPos.DORotate(new Vector3(0, 0, -720), 6, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
            //遍历并获取需要的节点
            tra_endPos1 = transform.Find("EndPos/" + i);
            // Entries are appended only while gameFruit holds fewer than nine, so repeated runs do
            // not grow the lists. When both lists start empty, index i in each belongs to drum i,
            // which PerfectHit and GoodHit rely on when they read gameEndPos[sign].
            if (GameManager.Instance.gameFruit.Count < 9)
            {
                GameManager.Instance.gameFruit.Add(transform.Find("Drum/" + i + "/fruit"));
                GameManager.Instance.gameEndPos.Add(tra_endPos1);
            }
        }
    }
    /// <summary>
    /// 对所有需要播放动画的游戏物体进行初始化
    /// </summary>
    private void AnimationInit()
    {
        // Animations 0 to 8 drive the drum images and 14 to 22 drive the hit effect images;
        // PerfectHit, GoodHit and ExitInit use the same offset of 14.
        for (int i = 0; i < 9; i++)
        {
            Image im = transform.Find("Drum/" + i).GetComponent<Image>();
            BaseAnimation drumAnimation = AnimationManager.GetInstance().GetAnimationByName((AnimationName)i);
            drumAnimation.InitImage(im);
        }
        for (int i = 0; i < 9; i++)
        {
            Image im = transform.Find("Effect/" + i).GetComponent<Image>();
            BaseAnimation perfectAnimation = AnimationManager.GetInstance().GetAnimationByName((AnimationName)(i + 14));
            perfectAnimation.InitImage(im);
        }
    }
    /// <summary>
    /// 判断完最终结果后，对文字图片以及连击的相关内容赋值
    /// </summary>
    /// <param name="state">1 perfect 2 good</param>
    private void HitImageResult(int state)
    {
        // Only states 1 and 2 advance the combo and change the sprite; any other value still
        // refreshes the max combo, the digits and the fade with unchanged values.
        if (state == 1)
        {
            int_combo++;
            image_hitEffect.sprite = image_perfect.sprite;
        }
        else if (state == 2)
        {
            int_combo++;
            image_hitEffect.sprite = image_good.sprite;
        }
        // The best combo is kept in GameManager, so it survives int_combo being zeroed by MissHit,
        // ABDanReset and ExitInit.
        if (int_combo > GameManager.Instance.int_maxCombo)
        {
            GameManager.Instance.int_maxCombo = int_combo;
        }
        GameManager.Instance.SetImageNumber(int_combo, numberImageList, GameLogicManager.Instance.ComboNumberList);
        ShowImageEffect(image_hitEffect);
    }
    /// <summary>
    /// 播放对应鼓的动画
    /// </summary>
    public void HitDrumAnimation(int signal)
    {
        AnimationManager.GetInstance().GetAnimationByName((AnimationName)signal).AnimationPlay();
    }

    /// <summary>
    /// 得分相关的操作
    /// </summary>
    public void PerfectHit(int sign)
    {
        // A perfect adds 2 to the game score and a good adds 1, which is why the full score passed
        // elsewhere is the note count times 2.
        GameManager.Instance.int_gameScore += 2;
        AnimationManager.GetInstance().GetAnimationByName((AnimationName)(sign + 14)).AnimationPlay();
        HitImageResult(1);
        // HitImageResult already fades image_hitEffect; this loop also fades the four combo digit
        // images.
        for (int i = 0; i < numberImageList.Count; i++)
        {
            ShowImageEffect(numberImageList[i]);
        }
        // In AB practice the counts go to the separate AB counters and the progress bar does not
        // move, so only normal play can end the song. Perfect counters rise by 2 per hit, while
        // good and miss counters rise by 1.
        if (GameManager.Instance.bool_ab)
        {
            GameManager.Instance.int_perfectAB+=2;
            GameManager.Instance.SetTextNumber(GameManager.Instance.int_perfectAB,text_perfect,4);
        }
        else
        {
            GameManager.Instance.int_perfect += 2;
            ShowSongProgress();
            GameManager.Instance.SetTextNumber(GameManager.Instance.int_perfect, text_perfect, 4);
        }
        // The coin starts below the hit drum's end point, at that point's anchored x and a y of
        // -260, and carries 2 as its score.
        CreateCoinGameObject(GameManager.Instance.gameEndPos[sign].GetComponent<RectTransform>().anchoredPosition.x,2);
    }
    /// <summary>
    /// Follows the same flow as PerfectHit but uses 1 instead of 2 for the score, the counter and
    /// the coin.
    /// </summary>
    public void GoodHit(int sign)
    {
        AnimationManager.GetInstance().GetAnimationByName((AnimationName)(sign + 14)).AnimationPlay();
        GameManager.Instance.int_gameScore+=1;
        HitImageResult(2);
        for (int i = 0; i < numberImageList.Count; i++)
        {
            ShowImageEffect(numberImageList[i]);
        }
        if (GameManager.Instance.bool_ab)
        {
            GameManager.Instance.int_goodAB+=1;
            GameManager.Instance.SetTextNumber(GameManager.Instance.int_goodAB, text_good, 4);
        }
        else
        {
            GameManager.Instance.int_good += 1;
            ShowSongProgress();
            GameManager.Instance.SetTextNumber(GameManager.Instance.int_good, text_good, 4);
        }
        CreateCoinGameObject(GameManager.Instance.gameEndPos[sign].GetComponent<RectTransform>().anchoredPosition.x, 1);
    }
    /// <summary>
    /// A miss breaks the combo, shows the miss sprite, and kills and hides the combo digits at
    /// once; it gives no score and no coin.
    /// </summary>
    public void MissHit()
    {
        int_combo = 0;
        image_hitEffect.sprite = image_miss.sprite;
        ShowImageEffect(image_hitEffect);
        for (int i = 0; i < numberImageList.Count; i++)
        {
            numberImageList[i].DOKill();
            numberImageList[i].color = new Color(1, 1, 1, 0);
        }
        if (GameManager.Instance.bool_ab)
        {
            GameManager.Instance.int_missAB+=1;
            GameManager.Instance.SetTextNumber(GameManager.Instance.int_missAB, text_miss, 4);
        }
        else
        {
            GameManager.Instance.int_miss += 1;
            ShowSongProgress();
            GameManager.Instance.SetTextNumber(GameManager.Instance.int_miss, text_miss, 4);
        }
    }
    #region 显示
    /// <summary>
    /// 显示贴图的相关动画
    /// </summary>
    /// <param name="param"></param>
    private void ShowImageEffect(Image param)
    {
        // Killing earlier tweens first lets rapid hits restart the fade from full white. The image
        // then fades over 0.5 s with InExpo, and alpha is set to 0 again when the fade completes.
        param.DOKill();
        param.color = Color.white;

        param.DOFade(0, 0.5f).SetEase(Ease.InExpo).OnComplete(delegate () {
            param.color = new Color(1, 1, 1, 0);
        });
    }
    #endregion
    #region 功能方法
    /// <summary>
    /// 创建金币物体
    /// </summary>
    private void CreateCoinGameObject(float param,int score)
    {
        GameObject gotemp = new GameObject("coin");
        gotemp.transform.SetParent(tra_goldCoin);
        Vector2 vectemp = new Vector2(param, -260);

        CoinEle ce = gotemp.AddComponent<CoinEle>();
        ce.Init(gotemp.transform, vectemp, LGameMode.TasteMode,score);
    }
    /// <summary>
    /// 响应消息，加金币
    /// </summary>
    /// <param name="param"></param>
    public void CreateGold(object[] param)
    {
        // param[0] must be a boxed int, because this cast unboxes it. The running total int_score
        // is reset only in ExitInit.
        int numtemp = (int)param[0];
        int_score += numtemp;
        GameManager.Instance.SetTextNumber(int_score, text_coin, 4);
    }
    /// <summary>
    /// 显示进度条
    /// </summary>
    private void ShowSongProgress()
    {
        // Example: 30 of 120 notes gives 0.25. ShowGameOver is scheduled after float_resultTime
        // real-time seconds only when progress equals the count exactly.
        image_slider.fillAmount = (float)GameManager.Instance.gameProgress / (float)GameManager.Instance.midiFileDataList.Count;
        if (GameManager.Instance.gameProgress == GameManager.Instance.midiFileDataList.Count)
        {
            //迭代进度已经完成
            CommonInterface.GetInstance().DelayDoRealTime(() =>
            {
                ShowGameOver();
            }, GameManager.Instance.float_resultTime);
        }
    }
    /// <summary>
    /// ab单练的时候，重置perfect good miss的值
    /// </summary>
    public void ABDanReset()
    {
        // Only the visible texts and the combo are zeroed; the AB and normal counters in
        // GameManager are left untouched.
        GameManager.Instance.SetTextNumber(0, text_perfect , 4);
        GameManager.Instance.SetTextNumber(0, text_good, 4);
        GameManager.Instance.SetTextNumber(0, text_miss, 4);
        int_combo = 0;
    }
    #endregion

    #region 结束弹框
    /// <summary>
    /// 游戏结束弹出结果面板
    /// </summary>
    private void ShowGameOver()
    {
        // The first matching mode wins, in this order: level, homework, PK, logged-in (class or
        // song rank), then the local game over window. Level and homework saves pass count * 2 as
        // the full score, together with score, misses and max combo.
        if (GameManager.Instance.bool_levelMode)
        {
            CommonInterface.GetInstance().EndSaveLevelMode(GameManager.Instance.midiFileDataList.Count * 2, GameManager.Instance.int_gameScore, GameManager.Instance.int_miss,
            GameManager.Instance.int_maxCombo, GameManager.Instance.int_perfect, GameManager.Instance.int_good);
        }
        else if (GameManager.Instance.bool_homework)
        {
            CommonInterface.GetInstance().EndSaveHomework(GameManager.Instance.midiFileDataList.Count * 2, GameManager.Instance.int_gameScore, GameManager.Instance.int_miss,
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
                // For logged-in play, the next step is stored in OnCompleteFunc before the save
                // request is sent with EndSaveServer as its callback.
                CommonInterface.OnCompleteFunc = () => {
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
    #endregion
    #region 继续游戏

    /// <summary>
    /// 游戏开始倒数计时
    /// </summary>
    private void StartGame()
    {
        // Each call shows one sprite, ComboNumberList[3 - int_count], at 1.5 times its size and
        // fades it over 1 second. Trace: ContunieGame shows index 3 and sets int_count to 1, then
        // Update shows 2 and then 1. On the third call int_count returns to 0, the timer stops and
        // the song resumes, about two seconds after ContunieGame.
        float_allTime = 0;
        image_time.DOKill();
        Sprite im = GameLogicManager.Instance.ComboNumberList[3 - int_count];
        image_time.transform.Find("Timing").gameObject.Show();
        image_time.color = Color.white;
        image_time.sprite = im;
        image_time.GetComponent<RectTransform>().sizeDelta = new Vector2(im.rect.width * 1.5f, im.rect.height * 1.5f);
        image_time.DOFade(0, 1);
        if (int_count < 2)
        {
            int_count++;
        }
        else
        {
            int_count = 0;
            image_time.transform.Find("Timing").gameObject.Hide();
            bool_time = false;
            GameManager.Instance.isContinues = false;
            CommonInterface.GetInstance().ContunieGameSong();
        }
    }
    /// <summary>
    /// 继续游戏
    /// </summary>
    public void ContunieGame()
    {
        // runTime is reset to 1 second per step, and bool_time is set before the first step so
        // that Update keeps ticking the countdown.
        runTime = 1;
        bool_time = true;
        StartGame();
    }
    /// <summary>
    /// 在这里计时，完毕以后恢复播放
    /// </summary>
    private void Update()
    {
        if (bool_time)
        {
            // Unscaled delta time lets the countdown advance even when Time.timeScale is 0.
            float_allTime += Time.unscaledDeltaTime;
            if (float_allTime >= runTime)
            {
                StartGame();
            }
        }
        // The speed text is recomputed only when runSpeed changes; for example, a tempo of 120 at
        // runSpeed 0.5 shows 60.
        if (tempRunSpeed != GameManager.Instance.runSpeed)
        {
            tempRunSpeed = GameManager.Instance.runSpeed;
            transform.Find("Game_Head/speed/Text").GetComponent<Text>().text = string.Empty + ((int)(MidiPlayer.GetInstance().Tempo * tempRunSpeed)).ToString();
        }
    }
    #endregion
    #region 初始化
    private void OnDisable()
    {
        // ExitInit runs first. If the game neither ended nor was homework, the MIDI data is then
        // reset and the level, PK or common background music starts.
        ExitInit();
        if (!GameManager.Instance.bool_gameOver && !GameManager.Instance.bool_homework)
        {
            GameManager.Instance.ReSetMIDIData();
            if (GameManager.Instance.bool_levelMode)
            {
                AudioManager.GetInstance().PlayBGM("Audio/LevelMode/BGM");
            }
            else if (GameManager.Instance.IsPKMode)
            {
                AudioManager.GetInstance().PlayBGM("Audio/common/PKBGM");
            }
            else
            {
                AudioManager.GetInstance().PlayBGM("Audio/common/BGM");
            }
        }
    }
    /// <summary>
    /// 初始化方法
    /// </summary>
    public void ExitInit()
    {
        // Removes the coins, resets the header texts, the local score, the combo and the countdown
        // state, and stops the 18 animations and the nine end-point spins. It also empties
        // gameFruit and gameEndPos so that PageInit can refill them, and shows the loading page
        // until a "CloseLoading" message arrives. GameManager's hit counters are not reset here.
        tra_goldCoin.gameObject.DestroyChild();
        tra_canvas.Find("Background").gameObject.Show();
        image_head.sprite = null;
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
        for (int i = 0; i < 9; i++)
        {
            AnimationManager.GetInstance().GetAnimationByName((AnimationName)i).AnimationStop();
            AnimationManager.GetInstance().GetAnimationByName((AnimationName)(i + 14)).AnimationStop();
            tra_endPos = transform.Find("EndPos/" + i);
            tra_endPos.DOKill();
        }
        GameManager.Instance.gameFruit.Clear();
        GameManager.Instance.gameEndPos.Clear();
        object_loadPage.Show();
    }
    public override void ResetWindow()
    {
        // Performs the same cleanup as disabling the window.
        ExitInit();
    }
    #endregion
}
