/*
 * Drives the in-game header: player avatar, song name, progress bar, coin total and the perfect,
 * good and miss counters. Awake registers message handlers that unpack object arrays and update
 * those widgets. OnEnable fills in the avatar, name and tempo. Exit runs on disable or ResetWindow
 * and clears everything, so the next song starts at zero. The progress bar is refreshed only when
 * a hit result is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;

/// <summary>
/// 头顶窗体
/// </summary>
public class MissionHeadWindow : BaseUIWindow
{
    private Image head;
    private Image slider;
    private Text coinNum;
    private Text songName;

    private Text good;
    private Text perfect;
    private Text miss;

    private GameObject end;

    private Transform GoldCoin;
    /// <summary>
    /// Running coin total shown in coinNum; only Exit resets it.
    /// </summary>
    private int CurUIScore;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.Scene = EGameScene.Game;
        MsgDispatcher.RegisterEvent(this,WindowName.MissionHeadWindow,"ShowMiss",MissHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.MissionHeadWindow, "ShowPerfect", PerfectHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.MissionHeadWindow, "ShowGood", GoodHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.MissionHeadWindow, "ShowGold", GiveMeSomeGold);
        MsgDispatcher.RegisterEvent(this, WindowName.MissionHeadWindow, "SetCoinParent", SetParent);

        Init();
    }

    void MissHitAction(object[] obj)
    {
        ShowMiss();
    }
    void PerfectHitAction(object[] obj)
    {
        ShowPerfect();
    }

    void GoodHitAction(object[] obj)
    {
        ShowGood();
    }

    void SetParent(object[] obj)
    {
        SetCoinParent((GameObject)obj[0]);
    }

    void Init()
    {
        Transform Game_Head = transform.Find("Game_Head");
        head = Game_Head.Find("Head/headmask/Image").GetComponent<Image>();
        slider = Game_Head.Find("Slider").GetComponent<Image>();
        coinNum = Game_Head.Find("Coin/Text").GetComponent<Text>();
        songName = Game_Head.Find("NameMask/Mask/SongName").GetComponent<Text>();
        songName.gameObject.AddComponent<SongClickMove>();

        perfect = Game_Head.Find("Perfect").GetComponent<Text>();
        good = Game_Head.Find("Good").GetComponent<Text>();
        miss = Game_Head.Find("Miss").GetComponent<Text>();

        end = Game_Head.Find("End").gameObject;

        GoldCoin = transform.Find("GoldCoin").transform;

        RegisterEventClick(end,(go) =>
        {
            // Each click replaces the stored callback with one that pauses MIDI playback and opens
            // PauseWindow.
            GameInterface.openPauseWindow = () =>
            {
                GameInterface.GetInstance().PauseMidi();
                OpenUIWindow(WindowName.PauseWindow.ToString());
            };
            GameInterface.GetInstance().GetConfirmScores(MIDIGlobalSetting.List_MidiData.Count, 0, 0, 0, 0, 0);
        },true);
    }
    void OnEnable()
    {
        // An index past the sibling count places the header last, so it draws above its siblings.
        transform.SetSiblingIndex(99);
        Assign();
        // Tempo is cast to int, so 120.7 shows as 120.
        transform.Find("Game_Head/speed/Text").GetComponent<Text>().text = ((int)MidiPlayer.GetInstance().Tempo).ToString();
    }

    void ShowSlider()
    {
        // The float cast avoids integer division; for example, note 30 of 120 gives 0.25.
        slider.fillAmount = (float)MIDIGlobalSetting.Cur_MidiIndex / MIDIGlobalSetting.List_MidiData.Count;
    }
    //金币飞到父物体
    private void SetCoinParent(GameObject obj)
    {
        obj.transform.SetParent(GoldCoin);
    }
    //获得打击金币UI
    public void GiveMeSomeGold(object[] param)
    {
        // param[0] must be a boxed int; the display shows the running total, not the single award.
        int gold = (int)param[0];
        CurUIScore += gold;
        MacroMethod.SetTextNumber(CurUIScore, coinNum, 4);
    }

    public void ShowPerfect()
    {
        ShowSlider();
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_PerfectCount, perfect, 4);
    }

    public void ShowGood()
    {
        ShowSlider();
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_GoodCount, good, 4);
    }

    public void ShowMiss()
    {
        ShowSlider();
        MacroMethod.SetTextNumber(MIDIGlobalSetting.GameOve_MissCount, miss, 4);
    }

    void Assign()
    {
        //设置玩家头像
        head.sprite = GameManager.Instance.userInfo.headPic;
        songName.text = MacroPara.songName;
        // Names wider than 440 units are anchored at the top-left and SongClickMove.ToggleClick is
        // called. Shorter names are centred and ResetSongEle is called. For example, a 500-wide
        // name takes the first branch.
        if (songName.preferredWidth > 440f)
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
            songName.GetComponent<SongClickMove>().ToggleClick();
        }
        else
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            songName.GetComponent<SongClickMove>().ResetSongEle();
        }
    }

    void OnDisable()
    {
        Exit();
    }

    public override void ResetWindow()
    {
        Exit();
    }

    public void Exit()
    {
        head.sprite = null;
        // Destroy is deferred to frame end, so indexing children while looping still visits every
        // coin.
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
        // Clearing the score makes the next GiveMeSomeGold count from zero.
        CurUIScore = 0;
    }

}
