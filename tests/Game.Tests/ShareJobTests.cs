using System;
using System.Text.RegularExpressions;

/// <summary>The shared song library, screenshot sharing to WeChat and the score-sheet export as PNG, run from the start.</summary>
public class ShareJobTests
{
    const string Teacher = "13900000001";
    const string Student = "13900000002";
    const string Agreement = "until Context\nclick Context/close\n";

    /// <summary>The share library, then the teacher's own category (song 106, 12 lines of score, not shared yet).</summary>
    const string OwnSongs = "click mode/pop\nwait 1\nclick grid/share\nwait 2\nclick toggle/toggleSelf\nwait 2\n";

    static string Run(string script, Action<MidaFenServer.GameServer> setup, params string[] flags)
    {
        string output = PlayerTests.RunPlayer(script + "\nquit", setup, flags);
        NoFault(output);
        return output;
    }

    [Fact]
    public void AnOwnSongSharedShowsInThePublicListAndSearchAndPlaysAsAShare()
    {
        string output = Run(LogIn(Teacher, untilMainWindow: true) + OwnSongs + string.Join("\n",
            "show PageSelf", "click 106/share", "click ShareTip/ok", "wait 2", "show PageSelf/WindowSelf",
            "click togglePublic", "click togglePublic", "wait 2", "show WindowPublic",
            // back to the own category: it comes from the cache, now marked shared
            "click toggleSelf", "click toggleSelf", "wait 1", "show PageSelf/WindowSelf",
            "click togglePublic", "click togglePublic", "wait 1", "click Btn_Serach", "wait 1", "click Num/W", "click Num/D", "click Num/X", "click Num/BACK", "click Search", "wait 2",
            "show ShareSearchWindow(Clone)/Window", "click grid/我的第一首鼓谱", "click BtnList/taste",
            "until GameOverWindow(Clone) 200", "wait 2", "show GameOverWindow(Clone)/songName",
            "click GameOverWindow(Clone)/back", "wait 1", "click ShareSearchWindow(Clone)/Btn_Back", "wait 1",
            "click ShareLibraryWindow(Clone)/Btn_Back", "wait 1", "click TrainSelectWindow(Clone)/Btn_Back", "wait 1",
            "click right/myresult", "wait 1", "click Btn_Record", "wait 2", "show StudyRecordWindow(Clone)/Window"),
            s => s.GrantCoins(Teacher, 100));
        Assert.Contains("      106 [off]\n        nameMask\n          name \"我的第一首鼓谱\"\n        share\n", Shown(output, "PageSelf", -1, lastLineEnd: false));
        Assert.DoesNotContain("share", Shown(output, "PageSelf/WindowSelf", -1, lastLineEnd: false));
        Assert.Contains("    106 [off]\n      nameMask\n        name \"我的第一首鼓谱\"\n      authorName \"王老师\"\n", Shown(output, "WindowPublic", -1, lastLineEnd: false));
        Assert.Contains("    我的第一首鼓谱 [off]\n      nameMask\n        name \"我的第一首鼓谱\"\n      author \"王老师\"\n",
            Shown(output, "ShareSearchWindow(Clone)/Window", -1, lastLineEnd: false));
        Assert.Contains("Text \"我的第一首鼓谱\"", Shown(output, "GameOverWindow(Clone)/songName", -1, lastLineEnd: false));
        // the play was saved as song 106 (the "G" stripped) with its whole score: 240 notes, 2 points each
        Assert.Contains("\"songName\":\"我的第一首鼓谱\"", output);
        Assert.Contains("\"totalScore\":480,\"recordId\":0,\"songId\":106,\"speed\":\"-1\",\"share\":1}", output);
        Assert.Contains("Songname \"我的第一首鼓谱\"", Shown(output, "StudyRecordWindow(Clone)/Window", -1, lastLineEnd: false));
    }

    /// <summary>
    /// A user with no own songs and nothing shared yet: both lists show their placeholder (pulling the empty own
    /// list past its end asks for nothing), a search that finds
    /// nothing shows its own, the same text again sends nothing; NULL clears the typed letters. The tutorial video
    /// plays and its back button returns to the library.
    /// </summary>
    [Fact]
    public void EmptyListsAndSearchShowTheirPlaceholdersAndTheTutorialVideoPlays()
    {
        string output = Run(LogIn(Student, untilMainWindow: true) + OwnSongs + string.Join("\n",
            "show PageSelf/WindowSelf", "drag PageSelf/WindowSelf", "click togglePublic", "click togglePublic", "wait 1", "show WindowPublic",
            "click Btn_Serach", "wait 1", "click Num/Q", "click Search", "wait 1", "click Search", "wait 1",
            "show ShareSearchWindow(Clone)", "click Num/NULL", "show ShareSearchWindow(Clone)/Text",
            "click ShareSearchWindow(Clone)/Btn_Back", "wait 1", "click Btn_video", "wait 2", "click BtnList/BtnPlay", "wait 3",
            "show UploadVideoWindow(Clone)/BtnList", "click BtnBack", "wait 1", "show Normal"), null);
        Assert.Equal("WindowSelf\n  noWindow\n  grid\n  bar", Shown(output, "PageSelf/WindowSelf", -1, lastLineEnd: false));
        Assert.Equal("WindowPublic\n  noWindow\n  grid\n  bar", Shown(output, "WindowPublic", -1, lastLineEnd: false));
        string again = output.Substring(output.LastIndexOf("> click Search\n", StringComparison.Ordinal));
        Assert.DoesNotContain("sumPage", again.Substring(0, again.IndexOf("> show", StringComparison.Ordinal)));
        Assert.Contains("  Window\n    grid\n    bar\n", Shown(output, "ShareSearchWindow(Clone)", -1, lastLineEnd: false));
        Assert.EndsWith("  Text\n    Text \"Q\"\n  noWindow", Shown(output, "ShareSearchWindow(Clone)", -1, lastLineEnd: false));
        Assert.Equal("Text\n  Text", Shown(output, "ShareSearchWindow(Clone)/Text", -1, lastLineEnd: false));
        Assert.Contains("  BtnPause\n  Time \"00:03/00:30\"\n", Shown(output, "UploadVideoWindow(Clone)/BtnList", -1, lastLineEnd: false));
        Assert.Contains("Normal\n  ShareLibraryWindow(Clone)\n", Shown(output, "Normal", -1, lastLineEnd: false));
    }

    [Fact]
    public void GameOverSharesItsScreenshotToWeChat()
    {
        string output = Run(Agreement + LogIn(Student, untilMainWindow: true) + string.Join("\n",
            "click mode/pop", "wait 1", "click grid/library", "wait 2", "click Style/48", "wait 2", "click grid/小星星", "wait 1",
            "click BtnList/taste", "until GameOverWindow(Clone) 30", "wait 2", "show GameOverWindow(Clone)/level",
            "click level/share", "wait 1", "show PopUp", "click btn_friend", "wait 1", "show PopUp"),
            s => s.GrantCoins(Student, 100), "--platform", "Android");
        Assert.Contains("  share\n", Shown(output, "GameOverWindow(Clone)/level", -1, lastLineEnd: false));
        Assert.Contains("  ShareWindow(Clone)\n    shadow\n    btn_friend\n    btn_online\n", output);
        // the 1280x720 capture, handed to the plug-in; the share window then closes
        Assert.Matches("\n> click btn_friend\nWeChat share to scene 0: image of [1-9][0-9]* bytes, 160x90\n", output);
        Assert.Equal("PopUp", Shown(output, "PopUp", -1, lastLineEnd: false));
    }

    /// <summary>The report card's share: hidden on Windows; on Android the card's capture goes to the timeline.</summary>
    [Fact]
    public void ReportCardShareIsHiddenOnWindowsAndSharesTheCardOnAndroid()
    {
        const string Card = "click right/myresult\nwait 1\nclick Btn_Result\nwait 2\nshow ReportCardWindow(Clone)\n";
        string windows = Run(LogIn(Student, untilMainWindow: true) + Card, null);
        Assert.DoesNotContain("\n  share", Shown(windows, "ReportCardWindow(Clone)", -1, lastLineEnd: false));
        string android = Run(Agreement + LogIn(Student, untilMainWindow: true) + Card + "click ReportCardWindow(Clone)/share\nwait 1\nclick btn_online\nwait 1",
            null, "--platform", "Android");
        Assert.EndsWith("\n  share", Shown(android, "ReportCardWindow(Clone)", -1, lastLineEnd: false));
        Assert.Matches("\n> click btn_online\nWeChat share to scene 1: image of [1-9][0-9]* bytes, 160x90\n", android);
    }

    [Fact]
    public void TheScoreSheetIsWrittenAsOnePngAPageOfTwelveRows()
    {
        // Its own data folder, so that the pages (<data>/../LDAssetFile/DownloadFile/<song>/<n>.png) outlast the run.
        string dir = Path.Combine(Path.GetTempPath(), "share-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir + "/Data");
        try
        {
            string output = Run(LogIn(Teacher, untilMainWindow: true) + OwnSongs + string.Join("\n",
                "click PageSelf/WindowSelf/grid/106", "click BtnList/drum", "until SpeedWindow(Clone)", "click Game_Head/preview", "wait 1",
                "show PreviewWindow/window", "click PreviewWindow/BtnList/downloadDrum", "wait 0.1", "show DrumGameWindow(Clone)/page",
                "wait 3", "show DrumGameWindow(Clone)/DownloadTip", "click PreviewWindow/BtnList/openFile", "wait 1"),
                s => { s.GrantCoins(Teacher, 100); File.WriteAllText(dir + "/Data/ip.txt", "http://127.0.0.1:" + s.Port + "/"); },
                "--data", dir + "/Data");
            // 12 score lines and the header row: pages of 12 rows and 1 row
            Assert.Equal(12, Regex.Matches(Shown(output, "PreviewWindow/window", -1, lastLineEnd: false), "\n      par\n").Count);
            Assert.EndsWith("\n  page \"- 2 -\"", Shown(output, "DrumGameWindow(Clone)/page", -1, lastLineEnd: false));
            Assert.Equal("DownloadTip\n  close", Shown(output, "DrumGameWindow(Clone)/DownloadTip", -1, lastLineEnd: false));
            string[] pages = Directory.GetFiles(dir + "/LDAssetFile/DownloadFile/我的第一首鼓谱").Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "1.png", "2.png" }, pages);
            // The open-folder button shows them through explorer.exe (the stand-in prints it).
            Assert.Contains("\nexplorer.exe: would open " + dir + "/LDAssetFile/DownloadFile/\n", output);
            byte[] png = File.ReadAllBytes(dir + "/LDAssetFile/DownloadFile/我的第一首鼓谱/2.png");
            Assert.Equal("\x89PNG", string.Concat(png.Take(4).Select(b => (char)b)));
            // IHDR: the page size DrumGameWindow asks for, 1487x2105
            Assert.Equal(new byte[] { 0, 0, 5, 0xCF, 0, 0, 8, 0x39 }, png.Skip(16).Take(8).ToArray());
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
