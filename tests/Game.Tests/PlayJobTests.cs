using System;
using System.Text.RegularExpressions;
using AudioSynthesis.Midi;
using UnityEngine;
using UnityMidi;

/// <summary>
/// Playing a song in Taste, Promotion or Drum mode (loading, hits, pause, game over and rank), speed, A/B loop
/// and perform, run from the start. Song 101 (小星星) is 90 BPM: kick at 0, 1333, 2667 ...,
/// snare at 667, 2000 ..., closed hi-hat every 333 ms; 48 notes in 10.7 s. The chart's clock starts on the frame
/// after the SpeedWindow shows, so "wait 1.48" there puts the next hit at about 1467 ms.
/// </summary>
public class PlayJobTests
{
    /// <summary>From the main window to song 101 picked in the library's style 48 list.</summary>
    const string Library = "click mode/pop\nwait 1\nclick grid/library\nwait 2\nclick Style/48\nwait 2\nclick grid/小星星\nwait 1\n";

    static string Run(string script, params string[] flags) =>
        PlayerTests.RunPlayer(script, s => s.GrantCoins("13900000002", 100), flags);

    static int Count(string shown, string name) => int.Parse(Regex.Match(shown, "\n *" + name + " \"(\\d+)\"").Groups[1].Value);

    [Fact]
    public void TasteJudgesKeyAndKitHitsAndGameOverShowsTheCountsAndTheSavedRank()
    {
        // Kick 1333 and closed hi-hat 1333 hit 133/150 ms late (perfect), snare 2000 hit 350 ms late from the kit
        // (good), kick 2667 hit 450 ms late (too late: no grade, the next kick is 880 ms ahead); 45 notes missed.
        string output = Run(LogIn("13900000002") + Library + string.Join("\n",
            "click BtnList/taste", "until SpeedWindow(Clone)", "wait 0.5", "show TasteStartPos",
            "wait 0.98", "key F", "key S", "wait 0.85", "midi 38 100", "wait 0.75", "key F", "show Game_Head",
            "until GameOverWindow(Clone) 20", "wait 2", "show GameOverWindow(Clone)", "quit"), "--devices", "TD-11");
        NoFault(output);
        // The fruits of the notes within 2 s are out on their pads' lanes: the snares 667 and 2000 (notes 3 and 9).
        Assert.Contains("\n  2\n    3\n    9\n  3\n", Shown(output, "TasteStartPos"));
        string head = Shown(output, "Game_Head");
        Assert.Contains("textTitle \"趣味模式\"", head);
        Assert.Contains("Perfect \"0004\"", head);
        Assert.Contains("Good \"0001\"", head);
        string over = Shown(output, "GameOverWindow(Clone)");
        Assert.Contains("MaxCombo \"2\"\n    Perfect \"4\"\n    Good \"1\"\n    Miss \"45\"", over);
        // 45 of 50 missed: the lowest result, one star.
        Assert.Contains("Star\n      0\n        star\n        ani\n      1\n        ani\n", over);
        // The rank is the server's, from the record saved with score 5 = 2 + 2 + 1.
        Assert.Contains("Self\n      Name \"Lv.1 小明\"\n      Rank \"1\"\n      Score \"5\"", over);
        Assert.Contains("scoreRank(Clone)\n          Name \"Lv.1 小明\"\n          Score \"5\"\n          Rank \"1\"", over);
        Assert.Contains("songName\n    Text \"小星星\"", over);
    }

    [Fact]
    public void PromotionPauseStopsTheSongAndContinueResumesAfterTheCountdown()
    {
        string output = Run(LogIn("13900000002") + Library + string.Join("\n",
            "click BtnList/promotion", "until SpeedWindow(Clone)", "wait 1.48", "key F", "wait 0.5",
            "click btn/Pause", "show PauseWindow(Clone)", "show Game_Head", "wait 2", "show Game_Head",
            "click 1/Continue", "wait 3", "show Game_Head",
            "until GameOverWindow(Clone) 20", "wait 2", "show GameOverWindow(Clone)/result", "quit"));
        NoFault(output);
        Assert.Equal("PauseWindow(Clone)\n  1\n    New\n    Continue\n    Exit\n", Shown(output, "PauseWindow(Clone)"));
        string paused = Shown(output, "Game_Head"), later = Shown(output, "Game_Head", 1), resumed = Shown(output, "Game_Head", 2);
        Assert.Contains("textTitle \"晋升模式\"", paused);
        Assert.Contains("Perfect \"0002\"", paused);
        Assert.Equal(Count(paused, "Miss"), Count(later, "Miss"));   // no note passes while paused
        Assert.True(Count(resumed, "Miss") > Count(later, "Miss"));
        Assert.Contains("\"message\":\"success\",\"ldCoin\":100,\"state\":1}", output);   // records/fee type 1 on continue
        Assert.Contains("Perfect \"2\"\n  Good \"0\"\n  Miss \"47\"", Shown(output, "GameOverWindow(Clone)/result"));
    }

    [Fact]
    public void DrumOnAndroidTakesKitHitsPaysThePauseAndSavesTheRecordOnQuit()
    {
        string output = Run("until Context\nclick Context/close\n" + LogIn("13900000002") + Library + string.Join("\n",
            "click BtnList/drum", "until SpeedWindow(Clone)", "wait 1.48", "midi 36 100", "wait 0.85", "midi 38 100",
            "show Game_Head", "click btn/Pause", "show PauseWindow(Clone)", "click 1/Exit", "wait 2", "show Normal", "quit"),
            "--platform", "Android", "--devices", "TD-11");
        NoFault(output);
        string head = Shown(output, "Game_Head");
        Assert.Contains("textTitle \"鼓谱模式\"", head);
        Assert.Contains("Perfect \"0002\"", head);
        Assert.Contains("Good \"0001\"", head);
        // Pausing on a phone first stops the fee (records/fee type 2); quitting saves the score 3 and goes back.
        Assert.Contains("> click btn/Pause\nError: {\"code\":\"200\",\"message\":\"success\",\"ldCoin\":100}\n", output);
        Assert.Contains("PauseWindow(Clone)\n  1\n    New\n    Continue\n    Exit\n", output);
        Assert.Contains("\"integral\":3,\"totalIntegral\":3", output);
        Assert.StartsWith("Normal\n  SongLibraryWindow(Clone)\n", Shown(output, "Normal"));
    }

    [Fact]
    public void SlowerSpeedSlowsTheChartClockAndTheShownTempoAndAChangeRetimesTheNotesInFlight()
    {
        // At 0.7 the clock is about 1490 ms after 2.1 s: kick 1333 is perfect (at full speed it would be 2120, too late).
        // Then 1.0 for 0.5 s and 1.5: the hi-hat hit near 3415 ms is perfect on note 3333, as the notes shown at the
        // older speeds (2333, 2667 ...) are re-timed and missed on time rather than still falling and taking the hit.
        string output = Run(LogIn("13900000002") + Library + string.Join("\n",
            "click BtnList/taste", "until SpeedWindow(Clone)", "click 2/grid/0", "show Game_Head/speed",
            "wait 1.62", "key F", "show Game_Head", "click 2/grid/2", "show Game_Head/speed",
            "click 2/grid/4", "wait 0.45", "key S", "show Game_Head", "quit"));
        NoFault(output);
        Assert.Equal("speed\n  Text \"63\"\n", Shown(output, "Game_Head/speed"));
        Assert.Equal("speed\n  Text \"90\"\n", Shown(output, "Game_Head/speed", 1));
        Assert.Contains("Perfect \"0002\"", Shown(output, "Game_Head"));
        Assert.Contains("Perfect \"0004\"", Shown(output, "Game_Head", 1));
    }

    [Fact]
    public void ABLoopRepeatsTheChosenBarsAndSavesThePracticeOnExit()
    {
        // Bars 2-3 (2667-8000 ms, 24 notes) from the clock's start: kick 2667 is hit 150 ms late; the pass ends
        // 1 s after bar 3 and the next one starts from zero.
        string output = Run(LogIn("13900000002") + Library + string.Join("\n",
            "click BtnList/taste", "until SpeedWindow(Clone)", "wait 1", "click btn/ABDan", "show ABWindow(Clone)/select/maxCount",
            "click select/Number/5", "show ABWindow(Clone)/Toast", "click select/Input/Start", "click select/Number/2",
            "click select/Input/End", "click select/Number/3", "click select/btn_start", "show showPage",
            "wait 2.32", "key F", "wait 5.5", "show Game_Head", "wait 1", "show Game_Head", "show showPage",
            "click btn/ABDan", "click select/btn_end", "click ExitTip/ok", "wait 2", "show Normal", "quit"));
        NoFault(output);
        Assert.Equal("maxCount \"4\"\n", Shown(output, "ABWindow(Clone)/select/maxCount"));
        Assert.Equal("Toast\n  Text \"您输入的小节序号超出范围，请重新输入\"\n", Shown(output, "ABWindow(Clone)/Toast"));
        Assert.Equal("showPage\n  start \"2\"\n  end \"3\"\n  tip \"3\"\n", Shown(output, "showPage"));
        string pass = Shown(output, "Game_Head");
        Assert.Contains("Perfect \"0002\"\n  Good \"0000\"\n  Miss \"0023\"", pass);
        Assert.Contains("Perfect \"0000\"\n  Good \"0000\"\n  Miss \"0000\"", Shown(output, "Game_Head", 1));
        Assert.Equal("showPage\n  start \"2\"\n  end \"3\"\n  tip \"3\"\n", Shown(output, "showPage", 1));
        Assert.Contains("ABDan_Count====2", output);
        Assert.Contains("{\"code\":\"200\",\"message\":\"success\",\"integral\":2,\"totalIntegral\":2}", output);   // abDan/saveAB
        Assert.StartsWith("Normal\n  SongLibraryWindow(Clone)\n", Shown(output, "Normal"));
    }

    [Fact]
    public void PerformShowsTheKitFromTheMainWindowAndScoresPadTapsInTheGame()
    {
        string output = Run(LogIn("13900000002") + string.Join("\n",
            "click Title/Perform", "midi 38 100", "midi 36 90", "wait 0.2", "show PerformWindow(Clone)", "click btn_close",
            Library, "click BtnList/taste", "until SpeedWindow(Clone)", "click btn/Perform", "wait 0.98",
            "click PerformWindow(Clone)/Btn/3", "show PerformWindow(Clone)/allText", "click btn_close", "show PopUp", "quit"),
            "--devices", "TD-11");
        NoFault(output);
        string main = Shown(output, "PerformWindow(Clone)");
        Assert.Contains("  name \"Lv.1 小明\"\n", main);
        Assert.DoesNotContain("allText", main);   // mode 2: the kit's hits only light the pads
        // Mode 1: the kick pad tapped 250 ms after kick 1333 is a perfect in the song.
        string counts = Shown(output, "PerformWindow(Clone)/allText");
        Assert.Contains("  perfect \"0002\"\n  good \"0000\"\n", counts);
        Assert.Contains("  songName \"小星星\"\n", counts);
        Assert.DoesNotContain("PerformWindow", Shown(output, "PopUp"));
    }
}

/// <summary>The judging of a hit against the chart's clock, in-process through GameLogicManager.</summary>
[Collection("Devices")]
public class PlayJudgingTests
{
    [Fact]
    public void AHitIsPerfectFromFiftyMsEarlyToThreeHundredLateGoodToFourHundredLateAndOtherwiseNotJudged()
    {
        GameManager gm = GameManager.Instance;
        BaseUIWindowTests.StartCanvas();
        GameLogicManager.Instance.currentMode = LGameMode.TasteMode;
        for (int i = 0; i < 9; i++)
        {
            gm.gameFruit.Add(new GameObject("fruit" + i).transform);
            gm.gameEndPos.Add(new GameObject("end" + i).transform);
        }
        // A class's selected student: the scores of a hit go to its ranking entry (score, perfect in points, good).
        ClassRankInfo me = new ClassRankInfo { token = "me" };
        gm.bool_class = true;
        gm.selectToken = "me";
        gm.classRankDic["me"] = me;
        try
        {
            var judged = new List<(int, int, int)>();
            foreach (int early in new[] { 60, 40, 0, -290, -310, -390, -410 })
            {
                GameObject lane = new GameObject("lane"), note = new GameObject("note");
                note.transform.SetParent(lane.transform, false);
                FruitGameObject fruit = note.AddComponent<FruitGameObject>();
                fruit.Init(note.transform, new MidiFileData(10000, 36, MidiEventTypeEnum.NoteOn, 90, 100), LGameMode.TasteMode);
                gm.showTasteGameObject.Clear();
                gm.showTasteGameObject.Add(fruit);
                MidiPlayer.GetInstance().CurrentTime = 10000 - early;
                me.Init();
                GameLogicManager.Instance.HitDrumNoteSignal(DrumNoteSignal.KICK);
                judged.Add((me.score, me.perfect, me.good));
            }
            Assert.Equal(new[] { (0, 0, 0), (2, 2, 0), (2, 2, 0), (2, 2, 0), (1, 0, 1), (1, 0, 1), (0, 0, 0) }, judged);
        }
        finally
        {
            gm.bool_class = false;
            gm.selectToken = string.Empty;
            gm.classRankDic.Remove("me");
            gm.showTasteGameObject.Clear();
            gm.gameFruit.Clear();
            gm.gameEndPos.Clear();
            GameLogicManager.Instance.currentMode = LGameMode.None;
            MidiPlayer.GetInstance().CurrentTime = 0;
        }
    }
}
