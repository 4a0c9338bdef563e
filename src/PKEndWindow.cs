/*
 * Shows the result screen of a one-on-one PK match, either right after a live match or when a
 * stored record is replayed. Another window sends the "InitData" event registered in Awake with a
 * source mark, the two players' rank entries and, for a record, a record object. InitData fills
 * the title texts and both player cards and restarts the score animation. Update then rolls random
 * digits into both score displays until the animation time has passed and lands on the real
 * scores. Disabling or resetting the window clears the texts, zeroes the digits and resets shared
 * game, rank and MIDI data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PKEndWindow : BaseUIWindow
{
    #region 组件对象
    GameObject share;                                                                          //分享
    GameObject OneVsOne;                                                                   //一对一列表
    /// <summary>
    /// 曲名
    /// </summary>
    Text text_songName;
    /// <summary>
    /// 模式类型
    /// </summary>
    Text text_mode;
    /// <summary>
    /// 曲目时长
    /// </summary>
    Text text_time;
    /// <summary>
    /// 返回
    /// </summary>
    GameObject back;
    #endregion

    #region 一对一数据
    /// <summary>
    /// Keyed by child index under OneVsOne, and filled once in Awake; each list holds the K, H, D
    /// and S digit images in that order. Update and InitPage use only key 0 (own card) and key 1
    /// (opponent card).
    /// </summary>
    private Dictionary<int, List<Image>> image_OneScore = new Dictionary<int, List<Image>>();       //玩家的积分
    #endregion

    /// <summary>
    /// 当前自己的积分
    /// </summary>
    private int selfScore;
    /// <summary>
    /// 当前对方的积分
    /// </summary>
    private int otherScore;
    /// <summary>
    /// 所有玩家所用时间
    /// </summary>
    private int int_allTime = 1;
    /// <summary>
    /// 当前时间
    /// </summary>
    private float int_currentTime = 0;
    /// <summary>
    /// 分数动画是否播放结束
    /// </summary>
    private bool bool_scoreAniOver = false;
    /// <summary>
    /// 1-PKWindow 2-PKRecordWindow
    /// </summary>
    private int mark = 0;
    /// <summary>
    /// The digit lists must be built here, because Update and InitPage index keys 0 and 1 from the
    /// first frame on.
    /// </summary>
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        share = transform.Find("share").gameObject;
        text_songName = transform.Find("Title/songName").GetComponent<Text>();
        text_mode = transform.Find("Title/mode").GetComponent<Text>();
        text_time = transform.Find("Title/time").GetComponent<Text>();
        back = transform.Find("back").gameObject;
        // Back returns to whichever window sent the results, as stored in mark; while mark is 0
        // the click does nothing.
        RegisterEventClick(back, (obj) =>
        {
            if (mark == 1)
                OpenUIWindow(WindowName.PKWindow.ToString());
            else if (mark == 2)
                OpenUIWindow(WindowName.PKRecordWindow.ToString());
        });
        // The sender pushes results through MsgDispatcher under this window's name instead of
        // holding a reference to it.
        MsgDispatcher.RegisterEvent(this, WindowName.PKEndWindow, "InitData", InitData);
        OneVsOne = transform.Find("OneVsOne").gameObject;
        InitNumberList(OneVsOne.transform);
        //分享
        EventTriggerListener.Get(share).SetScaleChange(false).onUp = (obj) =>
        {
            // Back and share are hidden only around the capture call so they are not visible while
            // it runs, then shown again before the share window opens.
            back.Hide();
            share.Hide();
            Singleton<GameManager>.Instance.CaptureScreenshot(1280, 720, 0, 0);
            share.Show();
            back.Show();
            OpenUIWindow(WindowName.ShareWindow.ToString());
        };
    }

    List<Transform> objList = new List<Transform>();

    /// <summary>
    /// param[0] is the mark (1 for a live match, 2 for a record), param[1] the List of PKRankInfo,
    /// and param[2] a PKRecordInfo, read only when the mark is 2.
    /// </summary>
    public void InitData(object[] param)
    {
        mark = 0;
        text_time.text = string.Empty;
        int_currentTime = 0;
        // Clearing the timer and the flag restarts the digit roll in Update for every new result.
        bool_scoreAniOver = false;
        mark = (int)param[0];
        if (mark == 1)
        {
            // A live result rolls digits for one second, stops MIDI playback and plays the
            // game-over clip from Resources.
            int_allTime = 1;
            Singleton<GameManager>.Instance.currentMidiState = MidiState.Stop;
            GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/common/GameOver");
            GetComponent<AudioSource>().Play();
            text_songName.text = Singleton<GameManager>.Instance.pkSongInfo.songName;
            // Modes 1 to 3 pick a label; any other value leaves text_mode as it was, which is
            // empty after InitPage.
            switch (Singleton<GameManager>.Instance.pkSongInfo.mode)
            {
                case 1:
                    text_mode.text = "趣味模式";
                    break;
                case 2:
                    text_mode.text = "晋升模式";
                    break;
                case 3:
                    text_mode.text = "鼓谱模式";
                    break;
            }
            ShowRankInfo((List<PKRankInfo>)param[1], 1);
        }
        else if (mark == 2)
        {
            // With zero animation time the first Update finds 0 + deltaTime not below 0 and shows
            // the final scores at once, so a record skips the roll.
            int_allTime = 0;
            ShowRankInfo((List<PKRankInfo>)param[1], 1);
            PKRecordInfo tempPKRecordInfo = (PKRecordInfo)param[2];
            text_songName.text = tempPKRecordInfo.songName;
            switch (tempPKRecordInfo.mode)
            {
                case 1:
                    text_mode.text = "趣味模式";
                    break;
                case 2:
                    text_mode.text = "晋升模式";
                    break;
                case 3:
                    text_mode.text = "鼓谱模式";
                    break;
            }
            // Only a record shows a time; for a live match the text stays empty from the reset
            // above.
            text_time.text = tempPKRecordInfo.time;
        }
        // The share button is hidden on the Windows player and in the Windows editor; on other
        // platforms it stays as the share handler left it.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)       //PC平台隐藏分享
            share.Hide();
    }
    /// <summary>
    /// 初始化一对一PK战数字
    /// </summary>
    private void InitNumberList(Transform par)
    {
        // One digit list per child, so the dictionary keys run 0 to childCount - 1; a second call
        // would throw on the duplicate keys.
        for (int i = 0; i < par.childCount; i++)
        {
            var tempChild = par.GetChild(i);
            List<Image> tempList = new List<Image>();
            Image k = tempChild.Find("Over/K").GetComponent<Image>();
            Image h = tempChild.Find("Over/H").GetComponent<Image>();
            Image d = tempChild.Find("Over/D").GetComponent<Image>();
            Image s = tempChild.Find("Over/S").GetComponent<Image>();
            tempList.Add(k);
            tempList.Add(h);
            tempList.Add(d);
            tempList.Add(s);
            image_OneScore.Add(i, tempList);
        }
    }
    /// <summary>
    /// 显示pk排名结果列表
    /// </summary>
    /// <param name="info"></param>
    /// <param name="type">排名类型(0-多人排名 1-一对一排名 2-录像排名)</param>
    private void ShowRankInfo(List<PKRankInfo> info, int type)
    {
        // Only type 2 is skipped here; both calls in this window pass 1. The list needs at least
        // two entries and OneVsOne at least two children.
        if (type != 2)
        {
            objList.Clear();
            for (int i = 0; i < OneVsOne.transform.childCount; i++)
            {
                var obj = OneVsOne.transform.GetChild(i);
                objList.Add(obj);
            }
            // The entry whose token matches the logged-in user goes to the first card and its
            // score to selfScore, so the local player keeps the same side whatever order the list
            // has. Example: if info[1] holds the user's token, info[1] fills card 0 and info[0]
            // fills card 1.
            if (info[0].token == Singleton<GameManager>.Instance.userInfo.token)
            {
                selfScore = info[0].score;
                otherScore = info[1].score;
                DisplayRankInfo(info[0], objList[0], type);
                DisplayRankInfo(info[1], objList[1], type);
            }
            else
            {
                selfScore = info[1].score;
                otherScore = info[0].score;
                DisplayRankInfo(info[1], objList[0], type);
                DisplayRankInfo(info[0], objList[1], type);
            }
        }
    }
    /// <summary>
    /// 设置排名列表信息
    /// </summary>
    /// <param name="rankInfo"></param>
    /// <param name="obj"></param>
    /// <param name="type">排名类型(0-多人排名 1-一对一排名 2-录像排名)</param>
    private void DisplayRankInfo(PKRankInfo rankInfo, Transform obj, int type)
    {
        if (type != 2)
        {
            // Rank 1 gets the win background and result sprites; any other rank gets the lose
            // ones.
            if (rankInfo.rank == 1)
            {
                obj.Find("bg").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/PK/vector");
                obj.Find("result").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/PK/result1");
            }
            else
            {
                obj.Find("bg").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/PK/lose");
                obj.Find("result").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/PK/result2");
            }
        }

        // The head sprite path is built from headNumber, so headNumber 3 loads "Image/Head/3".
        obj.Find("head").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Head/" + rankInfo.headNumber);
        obj.Find("name").GetComponent<Text>().text = rankInfo.name;
        obj.Find("level").GetComponent<Text>().text = "Lv." + rankInfo.level;
        obj.Find("Perfect").GetComponent<Text>().text = rankInfo.perfect.ToString();
        obj.Find("Good").GetComponent<Text>().text = rankInfo.good.ToString();
        obj.Find("Miss").GetComponent<Text>().text = rankInfo.miss.ToString();
        obj.Find("MaxCombo").GetComponent<Text>().text = rankInfo.combo.ToString();
    }

    private void Update()
    {
        if (!bool_scoreAniOver)
        {
            int_currentTime += Time.deltaTime;
            // While time remains, each frame shows a random integer from 0 to 9998 on both cards,
            // since the upper bound of the int Random.Range is exclusive.
            if (int_currentTime < int_allTime)
            {
                Singleton<GameManager>.Instance.SetImageNumber(UnityEngine.Random.Range(0, 9999), image_OneScore[0], Singleton<GameLogicManager>.Instance.GameOverNumberList);
                Singleton<GameManager>.Instance.SetImageNumber(UnityEngine.Random.Range(0, 9999), image_OneScore[1], Singleton<GameLogicManager>.Instance.GameOverNumberList);
            }
            else
            {
                // Setting the flag first means the final scores and the native sizes are applied
                // only once for each InitData.
                bool_scoreAniOver = true;
                Singleton<GameManager>.Instance.SetImageNumber(selfScore, image_OneScore[0], Singleton<GameLogicManager>.Instance.GameOverNumberList);
                Singleton<GameManager>.Instance.SetImageNumber(otherScore, image_OneScore[1], Singleton<GameLogicManager>.Instance.GameOverNumberList);
                // After the final digits are set, each image is resized to its sprite; the loop
                // uses the length of list 0 for both lists, which holds four images each.
                for (int i = 0; i < image_OneScore[0].Count; i++)
                {
                    image_OneScore[0][i].SetNativeSize();
                    image_OneScore[1][i].SetNativeSize();
                }
            }
        }
    }
    private void OnDisable()
    {
        // Leaving the screen switches back to the PK background music and then clears the page for
        // the next result.
        AudioManager.GetInstance().PlayBGM("Audio/common/PKBGM");
        InitPage();
    }
    public override void ResetWindow()
    {
        InitPage();
    }
    private void InitPage()
    {
        // Shared by OnDisable and ResetWindow; it also clears the game-over flag, the song rank
        // data and the MIDI data in the managers, not just this window.
        Singleton<GameManager>.Instance.bool_gameOver = false;
        text_songName.text = string.Empty;
        text_mode.text = string.Empty;
        text_time.text = string.Empty;
        Singleton<GameManager>.Instance.SetImageNumber(0, image_OneScore[0], Singleton<GameLogicManager>.Instance.GameOverNumberList);
        Singleton<GameManager>.Instance.SetImageNumber(0, image_OneScore[1], Singleton<GameLogicManager>.Instance.GameOverNumberList);
        CommonInterface.GetInstance().ClearSongRankData();
        Singleton<GameManager>.Instance.ReSetMIDIData();
    }
}
