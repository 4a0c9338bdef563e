/*
 * Runs the end-of-game results screen. On enable it stops MIDI playback and plays closing music.
 * It grades the run into a level from 0 to 4 from score against note count, then plays star
 * animations one after another, each started when the previous one completes. For two seconds
 * Update shows random digits in the score fields, then writes the real totals from
 * MIDIGlobalSetting once. A separate NormalEndGame message fills the Rank panel with sorted class
 * scores, and disabling zeroes the digits, stops the stars, resets MIDIGlobalSetting and destroys
 * the rank rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class OneMoreEndWindow : BaseUIWindow
{


    GameObject back;
    GameObject rank;
    /// <summary>
    /// Length in seconds of the random-digit count-up in Update; cur_time_numberAnime is measured
    /// against it.
    /// </summary>
    private int all_time_numberAnime = 2;
    /// <summary>
    /// Each digit list holds images in the K, H, D, S order that Init adds them, and
    /// SetSpriteNumber writes one number across a whole list.
    /// </summary>
    private List<Image> MaxCombo = new List<Image>();//连击
    private List<Image> Number_Perfect = new List<Image>();
    private List<Image> Number_Miss = new List<Image>();
    private List<Image> Number_Totle = new List<Image>();
    private List<Image> Number_OverGet = new List<Image>();
    private List<Image> Combo100_SingleCount = new List<Image>();
    private List<Image> Combo100_TenCount = new List<Image>();
    private List<Image> Combo200_SingleCount = new List<Image>();
    private List<Image> Combo200_TenCount = new List<Image>();
    private List<Image> Combo300_SingleCount = new List<Image>();
    private List<Image> Combo300_TenCount = new List<Image>();
    private List<Image> Combo100 = new List<Image>();
    private List<Image> Combo200 = new List<Image>();
    private List<Image> Combo300 = new List<Image>();
    /// <summary>
    /// 临时combo用的
    /// </summary>
    private int temp100 = 0;
    /// <summary>
    /// These bound Random.Range in Update. While they are 0, Random.Range(0, 0) returns 0, so those
    /// fields show 0 during the count-up.
    /// </summary>
    private int temp200 = 0;
    private int temp300 = 0;
    private float cur_time_numberAnime;
    /// <summary>
    /// This is set once the real values are written, and from then on Update leaves the digits
    /// alone until the next enable.
    /// </summary>
    private bool isScoreAnimeOver;
    void Awake()
    {
        this.CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;

        Init();

        // The handler is registered once under this window's name, so NormalEndGame runs whenever
        // that message is dispatched, independent of OnEnable.
        MsgDispatcher.RegisterEvent(this, WindowName.OneMoreEndWindow, "NormalEndGame", NormalEndGame);
        
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        MIDIGlobalSetting.Midi_State = EMidiState.Stop;
        //强制停止结果界面野音预览播放
        UnityMidi.MidiPlayer.GetInstance().StopPlayMidi();
        if (Singleton<GameManager>.Instance.setVoice == SetVoice.open)
        {
            transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/GameOverBg");
            transform.GetComponent<AudioSource>().Play();
        }
        //关卡模式播放星星动画
        for (int i = 0; i < 5; i++)
        {
            // Binds each of the five star animations to its Star/i/Anim image before any of them
            // plays. OverStarAnime and Exit use the same i + 32 mapping, so star i always drives
            // the same animation.
            Image animImage = transform.Find("Star/" + i + "/Anim").GetComponent<Image>();
            BaseAnimation gameOver_star = AnimationManager.GetInstance(null).GetAnimationByName((AnimationName)(i+32));
            gameOver_star.InitImage(animImage);
        }
        // This must follow the binding loop because it immediately starts the first star
        // animation.
        JudgeFruitModeLevel();
        // Time.deltaTime is scaled by timeScale, so a value of 0 left by a paused game would stop
        // the count-up in Update from ever finishing.
        Time.timeScale = 1;
        // Resetting the timer and the flag lets the count-up run again on every enable.
        cur_time_numberAnime = 0;
        isScoreAnimeOver = false;
    }

    void Start()
    {
        EventTriggerListener.Get(back).SetScaleChange(false).onUp = delegate (GameObject go)
        {
            // The tip window reads tipStyle in its own OnEnable, so the style has to be set before
            // the window is opened.
            Singleton<GameManager>.Instance.tipStyle = TipStyle.exit;
            OpenUIWindow(WindowName.OneMoreTipWindow.ToString());
        };

    }

    void Update()
    {
        if (!isScoreAnimeOver)
        {
            cur_time_numberAnime += Time.deltaTime;
            // At 60 frames per second this branch redraws random digits for about 120 frames. The
            // int Random.Range excludes its maximum, so the values run from 0 to 9998 and fit four
            // digit images.
            if (cur_time_numberAnime < all_time_numberAnime)
            {
                MacroMethod.SetSpriteNumber(UnityEngine.Random.Range(0, 9999), Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);//总共
                MacroMethod.SetSpriteNumber(UnityEngine.Random.Range(0, 9999), Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(UnityEngine.Random.Range(0, 9999), MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(UnityEngine.Random.Range(0, temp100), Combo100, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(UnityEngine.Random.Range(0, temp200), Combo200, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(UnityEngine.Random.Range(0, temp300), Combo300, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(UnityEngine.Random.Range(0, 9999), Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(UnityEngine.Random.Range(0, 9999), Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
            }
            else
            {
                // The flag is set first, so the final values below are written in exactly one
                // frame.
                isScoreAnimeOver = true;
                Debug.Log(MIDIGlobalSetting.List_MidiData.Count);
                MacroMethod.SetSpriteNumber(MIDIGlobalSetting.List_MidiData.Count, Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);//总共
                MacroMethod.SetSpriteNumber(MIDIGlobalSetting.Game_GetScore, Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);//获得
                MacroMethod.SetSpriteNumber(MIDIGlobalSetting.Max_Combo, MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(MIDIGlobalSetting.GameOve_PerfectCount, Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(MIDIGlobalSetting.GameOve_MissCount, Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
            }
        }
    }

    //游戏结算界面UI赋值
    private void Init()
    {
        Image Number_Max_K = transform.Find("Score/MaxCombo/K").GetComponent<Image>();
        Image Number_Max_H = transform.Find("Score/MaxCombo/H").GetComponent<Image>();
        Image Number_Max_D = transform.Find("Score/MaxCombo/D").GetComponent<Image>();
        Image Number_Max_S = transform.Find("Score/MaxCombo/S").GetComponent<Image>();
        MaxCombo.Add(Number_Max_K);
        MaxCombo.Add(Number_Max_H);
        MaxCombo.Add(Number_Max_D);
        MaxCombo.Add(Number_Max_S);
        Image Number_Perfect_K = transform.Find("Score/Perfect/K").GetComponent<Image>();
        Image Number_Perfect_H = transform.Find("Score/Perfect/H").GetComponent<Image>();
        Image Number_Perfect_D = transform.Find("Score/Perfect/D").GetComponent<Image>();
        Image Number_Perfect_S = transform.Find("Score/Perfect/S").GetComponent<Image>();
        Number_Perfect.Add(Number_Perfect_K);
        Number_Perfect.Add(Number_Perfect_H);
        Number_Perfect.Add(Number_Perfect_D);
        Number_Perfect.Add(Number_Perfect_S);
        Image Number_Miss_K = transform.Find("Score/Miss/K").GetComponent<Image>();
        Image Number_Miss_H = transform.Find("Score/Miss/H").GetComponent<Image>();
        Image Number_Miss_D = transform.Find("Score/Miss/D").GetComponent<Image>();
        Image Number_Miss_S = transform.Find("Score/Miss/S").GetComponent<Image>();
        Number_Miss.Add(Number_Miss_K);
        Number_Miss.Add(Number_Miss_H);
        Number_Miss.Add(Number_Miss_D);
        Number_Miss.Add(Number_Miss_S);
        Image Number_Totle_K = transform.Find("Score/Totle/K").GetComponent<Image>();
        Image Number_Totle_H = transform.Find("Score/Totle/H").GetComponent<Image>();
        Image Number_Totle_D = transform.Find("Score/Totle/D").GetComponent<Image>();
        Image Number_Totle_S = transform.Find("Score/Totle/S").GetComponent<Image>();
        Number_Totle.Add(Number_Totle_K);
        Number_Totle.Add(Number_Totle_H);
        Number_Totle.Add(Number_Totle_D);
        Number_Totle.Add(Number_Totle_S);
        Image Number_Over_K = transform.Find("Score/Over/K").GetComponent<Image>();
        Image Number_Over_H = transform.Find("Score/Over/H").GetComponent<Image>();
        Image Number_Over_D = transform.Find("Score/Over/D").GetComponent<Image>();
        Image Number_Over_S = transform.Find("Score/Over/S").GetComponent<Image>();
        Number_OverGet.Add(Number_Over_K);
        Number_OverGet.Add(Number_Over_H);
        Number_OverGet.Add(Number_Over_D);
        Number_OverGet.Add(Number_Over_S);
         // Under ComboCount, group "1" has one digit image and group "2" has D and S images for
         // each of the 100, 200 and 300 counters. These fill the _SingleCount and _TenCount lists.
         Image Number_Combo100_S = transform.Find("Score/ComboCount/1/100/S").GetComponent<Image>();
        Combo100_SingleCount.Add(Number_Combo100_S);



        Image Number_Combo200_D = transform.Find("Score/ComboCount/2/100/D").GetComponent<Image>();
        Image Number_Combo200_S = transform.Find("Score/ComboCount/2/100/S").GetComponent<Image>();

        Combo100_TenCount.Add(Number_Combo200_D);
        Combo100_TenCount.Add(Number_Combo200_S);
        Image Number_Combo200_K = transform.Find("Score/ComboCount/1/200/S").GetComponent<Image>();
        Combo200_SingleCount.Add(Number_Combo200_K);
        Image Number_Combo300_D = transform.Find("Score/ComboCount/2/200/D").GetComponent<Image>();
        Image Number_Combo300_S = transform.Find("Score/ComboCount/2/200/S").GetComponent<Image>();

        Combo200_TenCount.Add(Number_Combo300_D);
        Combo200_TenCount.Add(Number_Combo300_S);
        Image Number_Combo400100_L = transform.Find("Score/ComboCount/1/300/S").GetComponent<Image>();
        Combo300_SingleCount.Add(Number_Combo400100_L);
        Image Number_Combo400100_D = transform.Find("Score/ComboCount/2/300/D").GetComponent<Image>();
        Image Number_Combo400100_S = transform.Find("Score/ComboCount/2/300/S").GetComponent<Image>();
        Combo300_TenCount.Add(Number_Combo400100_D);
        Combo300_TenCount.Add(Number_Combo400100_S);

        back = transform.Find("Back").gameObject;
        back = transform.Find("Back").gameObject;

        // Rank is the parent under which NormalEndGame creates its rows and Exit destroys them.
        rank = transform.Find("Rank").gameObject;
    }

    void JudgeFruitModeLevel()
    {
        // This is score per note, doubled. For example, 35 points over 100 notes gives 0.7, which
        // is level 1. 46 over 100 gives 0.92, level 3, and 48 over 100 gives 0.96, level 4.
        float temp = (float)MIDIGlobalSetting.Game_GetScore / (float)MIDIGlobalSetting.List_MidiData.Count * 2;
        // The bands are: up to 0.6 gives 0, up to 0.8 gives 1, up to 0.9 gives 2, below 0.95 gives
        // 3, and 0.95 or more gives 4. A negative ratio matches no band and leaves the previous
        // level in place.
        if (temp >= 0 && temp <= 0.6f)
        {
            MIDIGlobalSetting.FruitMode_Level = 0;
        }
        else if (temp > 0.6f && temp <= 0.8f)
        {
            MIDIGlobalSetting.FruitMode_Level = 1;
        }
        else if (temp > 0.8f && temp <= 0.9f)
        {
            MIDIGlobalSetting.FruitMode_Level = 2;
        }
        else if (temp > 0.9f && temp < 0.95f)
        {
            MIDIGlobalSetting.FruitMode_Level = 3;
        }
        else if (temp >= 0.95f)
        {
            MIDIGlobalSetting.FruitMode_Level = 4;
        }
        //根据您获得的总得分星星开始播放由多到少的动画
        OverStarAnime(0);
    }

    void OverStarAnime(int n)
    {
        // The callback registered at 8 fills in star n and plays its sound at half volume when
        // voice is on. The completion callback then decides whether to start the next star.
        AnimationManager.GetInstance(null).GetAnimationByName((AnimationName)(n + 32)).SetPlayingEvent(8, () =>
        {
            transform.Find("Star/" + n + "/Anim/Full").gameObject.Show();
            if (Singleton<GameManager>.Instance.setVoice == SetVoice.open)
            {
                transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/StarOver");
                transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().volume = 0.5f;
                transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().Play();
            }
        }).SetOnComplete(delegate ()
        {
            // The number of stars played is level + 1. At level 2, stars 0, 1 and 2 play, and the
            // chain stops once n equals the level. The top level of 4 plays all five stars.
            if (n < MIDIGlobalSetting.FruitMode_Level)
            {
                n++;
                OverStarAnime(n);
            }
        }).AnimationPlay();

    }

    public void NormalEndGame(object[] obj)
    {
        // temp refers to GameManager's own list, so the removal and sort below change it for every
        // other reader as well.
        List<StudentClassScore> temp = Singleton<GameManager>.Instance.studentClassScore;
        StudentClassScore teacher = null;
        // This is the rank image number, starting at 1 for the highest score.
        int grade_image = 1;
        if (temp.Count > 0)
        {
            for (int i = 0; i < temp.Count; i++)
            {
                // Entries with type 1 are taken out of the ranking and shown last with the teacher
                // sprite. teacher keeps the last matching entry the loop reaches.
                if (temp[i].type == 1)
                {
                    teacher = temp[i];
                    temp.Remove(temp[i]);
                }
            }
            //按照排行将数据降序排列
            temp.Sort(delegate (StudentClassScore x, StudentClassScore y)
            { return -(x.score.CompareTo(y.score)); });

            Debug.LogError("count===" + temp.Count);
            for (int i = 0; i < temp.Count; i++)
            {
                //生成的条目
                GameObject g = Resources.Load<GameObject>("PrefabData/oneMoreStudentData");
                GameObject rg = GameObject.Instantiate(g, rank.transform);
                // Each row object is named after its score.
                rg.name = temp[i].score.ToString();

                rg.transform.Find("name").GetComponent<Text>().text = temp[i].name;
                MacroMethod.CheckNameCount(rg.transform.Find("name").GetComponent<Text>(), temp[i].name);
                rg.transform.Find("score").GetComponent<Text>().text = temp[i].score.ToString();

                Image image = rg.transform.Find("rank").GetComponent<Image>();
                // Rank images load from Image/OneMore/ followed by the current grade number.
                image.sprite = Resources.Load<Sprite>("Image/OneMore/" + grade_image);
                //序号判断
                if (temp.Count > 1 && i < temp.Count - 1 && temp[i].score > temp[i + 1].score)
                {
                    // The grade rises only when the next score is strictly lower, so ties share an
                    // image. For example, scores 90, 90 and 80 get images 1, 1 and 2.
                    grade_image++;
                }

            }
            //将教师加入其中
            if (teacher != null)
            {
                GameObject g = Resources.Load<GameObject>("PrefabData/oneMoreStudentData");
                // The teacher row is created after every student row, so it appears last under
                // Rank. Its name skips the CheckNameCount call used for students.
                GameObject rg = GameObject.Instantiate(g, rank.transform);

                rg.transform.Find("name").GetComponent<Text>().text = teacher.name;
                rg.transform.Find("score").GetComponent<Text>().text = string.Empty + teacher.score;

                Image image = rg.transform.Find("rank").GetComponent<Image>();
                image.sprite = Resources.Load<Sprite>("Image/OneMore/teacher");
            }

        }
    }

    private void OnDisable()
    {
        Exit();
        UnityEngine.Debug.LogError("123!");
    }

    private void Exit()
    {
        // Resetting the digits to 0 means the next enable starts from a blank display before the
        // count-up overwrites it.
        MacroMethod.SetSpriteNumber(0, Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Combo100, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Combo200, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Combo300, Singleton<MusicGameManager>.Instance.GameOverNumber);
        for (int i = 0; i < 5; i++)
        {
            transform.Find("Star/" + i + "/Anim/Full").gameObject.Hide();
            AnimationManager.GetInstance(null).GetAnimationByName((AnimationName)(i + 32)).AnimationStop();
        }
        // This runs on disable, after OnEnable and Update have already read the MIDIGlobalSetting
        // totals they display.
        MIDIGlobalSetting.ReSet_MIDI();
        //清除排行数据
        if (rank.transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount stays constant while this
            // loop visits every child index.
            for (int i = 0; i < rank.transform.childCount; i++)
            {
                GameObject.Destroy(rank.transform.GetChild(i).gameObject);
            }
        }
    }
}
