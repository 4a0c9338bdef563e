using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Favourites, study records and report card, daily sign-in and notes, and error correction, run from the
/// start; the in-process tests share the start canvas (UIManager, CommonInterface).
/// </summary>
[Collection("UI")]
public class RecordJobTests
{
    const string Student = "13900000002", Teacher = "13900000001";

    /// <summary>Logs in on Windows; the first log-in opens the version notes, which are closed first.</summary>
    static string Run(string account, Action<GameServer> setup, params string[] lines)
    {
        // The main window must be up before the daily window's back button is clicked; setup runs
        // against the server before the Player process starts, and no flags are passed, so this
        // always takes the Windows paths.
        string output = PlayerTests.RunPlayer(LogIn(account, untilMainWindow: true) + "wait 1\nclick DailyTaskWindow(Clone)/Btn_Back\n" + string.Join("\n", lines) + "\nquit", setup);
        // Every scripted test through this helper fails on any exception or "!! " line, even one
        // with no asserts of its own.
        NoFault(output);
        return output;
    }

    /// <summary>What was printed from the last time the command ran, to the end (the shared After stops at the next command).</summary>
    static string After(string output, string command)
    {
        // This shadows the shared After for calls inside this class; because it runs to the end of
        // the output, callers cut at the next "> click" when they need just one show's lines.
        int at = output.LastIndexOf("> " + command + "\n", StringComparison.Ordinal);
        Assert.True(at >= 0, command);
        return output.Substring(at);
    }

    /// <summary>A play saved as the game saves one: the start, then the end with the scores and the hit notes.</summary>
    static void Played(GameServer server, string account, int songId, int studyType, int score, int totalScore, string correct)
    {
        // Each call logs in afresh, so a setup may call Played several times without sharing a
        // token.
        string token = Token(server, account);
        // The first save, with state 0, starts a record; the id in its serviceInfo ties the second
        // save, with state 1, to that record.
        string id = Post(server, "records/saveRecord", "token", token, "songId", songId.ToString(), "studyType", studyType.ToString(),
            "songSpeed", "80", "upLevelId", "48", "state", "0")["serviceInfo"].ToString();
        // perfectCount mirrors the score and missCount is half the gap; for example score 10 and
        // total 18 give missCount (18 - 10) / 2 = 4, and 20 of 20 gives 0.
        Post(server, "records/saveRecord", "token", token, "studyRecordId", id, "songScore", score.ToString(), "perfectCount", score.ToString(),
            "goodCount", "0", "missCount", ((totalScore - score) / 2).ToString(), "comboCount", "2", "totleScore", totalScore.ToString(),
            "correct", correct, "state", "1");
    }

    /// <summary>
    /// Two hit notes, a kick (36) and a closed hi-hat (42), both at time 0, as the correct field of
    /// a saved play.
    /// </summary>
    const string KickAndHiHatHit = "[{\"noteId\":36,\"time\":0.0},{\"noteId\":42,\"time\":0.0}]";

    [Fact]
    public void HeartAddsASongThatMyCollectListsMovesToANewFolderAndPlaysFromThere()
    {
        // Coins are granted so the taste play at the end can start; the script hearts the song,
        // adds a folder, moves the song into it, renames it, then plays it from the folder.
        string output = Run(Student, s => s.GrantCoins(Student, 100),
            "click mode/pop", "click grid/library", "wait 1", "click Style/48", "wait 1", "click 小星星/collect", "wait 0.2", "show PopUp", "wait 2",
            "click SongLibraryWindow(Clone)/Btn_Back", "click TrainSelectWindow(Clone)/Btn_Back", "click right/collect", "wait 1",
            "show MyCollectWindow(Clone)",
            "click Btn/AddMenu", "type popWindow/Add/InputField 练习曲", "click confirm", "wait 1",
            "click 小星星/move", "show popWindow", "click confirm", "wait 1", "show MyCollectWindow(Clone)/SongWindow",
            "click CollectWindow/grid/1002", "wait 1", "click RenameMenu", "type popWindow/Rename/InputField 周末练习", "click confirm", "wait 1",
            "click 小星星", "show MyCollectWindow(Clone)/CollectWindow", "click BtnList/taste", "wait 3", "show Normal",
            "until GameOverWindow(Clone) 20", "wait 2", "click GameOverWindow(Clone)/back", "wait 1", "show MyCollectWindow(Clone)/CollectWindow");
        // The heart click alone opens the tip pop-up.
        Assert.Contains("PopUp\n  CollectTipWindow(Clone)\n    tip\n", After(output, "show PopUp"));
        string mine = After(output, "show MyCollectWindow(Clone)");
        // At first the song sits in the default folder, which is the only folder and is ticked.
        Assert.Contains("    grid\n      小星星 [off]\n        nameMask\n          name \"小星星\"\n", mine);
        Assert.Contains("  CollectWindow\n    grid\n      1001 [on]\n        name \"默认分类\"\n", mine);
        Assert.DoesNotContain("两只老虎", mine);
        // The move offers the other folders only.
        Assert.Contains("  Move\n    CollectWindow\n      grid\n        1002 [on]\n          name \"练习曲\"\n", After(output, "show popWindow"));
        // After the move the default folder's song list no longer holds the song; the split keeps
        // only the lines before the next click.
        Assert.DoesNotContain("小星星", After(output, "show MyCollectWindow(Clone)/SongWindow").Split("> click")[0]);
        // The renamed folder holds the moved song, which plays from there.
        Assert.Contains("    1002 [on]\n      name \"周末练习\"\n", Shown(output, "MyCollectWindow(Clone)/CollectWindow"));
        // The play opened from the folder shows the taste game window for the same song.
        string game = After(output, "show Normal");
        Assert.Contains("TasteGameWindow(Clone)", game);
        Assert.Contains("SongName \"小星星\"", game);
        // Back from the game over, the rebuilt folder list ticks its first folder.
        Assert.Equal("CollectWindow\n  grid\n    1001 [on]\n      name \"默认分类\"\n    1002 [off]\n      name \"周末练习\"\n",
            Shown(output, "MyCollectWindow(Clone)/CollectWindow", 1));
    }

    [Fact]
    public void MyCollectLoadsItsNextPageWhenPulledPastTheEnd()
    {
        // 14 favourites in the default folder: pages of 10 and 4; the next page is still the folder's after a song was picked.
        string output = Run(Student, s =>
            {
                // Fourteen songs are hearted into folder type 0: 101, 102, 107 and 108 to 118.
                string token = Token(s, Student);
                foreach (int song in new[] { 101, 102, 107 }.Concat(Enumerable.Range(108, 11)))
                    Post(s, "collect/getCollectInfo", "token", token, "songId", song.ToString(), "type", "0");
            },
            "click right/collect", "wait 1", "show MyCollectWindow(Clone)/SongWindow/grid", "click grid/小星星",
            "drag MyCollectWindow(Clone)/SongWindow", "show MyCollectWindow(Clone)/SongWindow/grid");
        // Each piece after an echo holds everything printed from that show on, so the toggle rows
        // counted are 10 after the first page and 14 after the pull.
        string[] grids = output.Split("> show MyCollectWindow(Clone)/SongWindow/grid\n");
        Assert.Equal(new[] { 10, 14 }, grids.Skip(1).Select(g => g.Split('\n').Count(l => l.EndsWith(" [off]") || l.EndsWith(" [on]"))));
    }

    /// <summary>A student with no favourites: the default folder's empty list pulled past its end asks for nothing.</summary>
    [Fact]
    public void AnEmptyFolderPulledPastItsEndAsksForNothing()
    {
        // No setup, so the student has no favourites; the only check is Run's NoFault, which fails
        // if the drag asks for a page and the reply breaks the window.
        Run(Student, null, "click right/collect", "wait 1", "drag MyCollectWindow(Clone)/SongWindow");
    }

    [Fact]
    public void FolderNamesMustBeNewAndNonEmptyTwentyIsTheLimitAndTheDefaultStays()
    {
        // Renaming the default folder, adding with an empty name and adding with the default
        // folder's own name are each tried before any folder exists.
        List<string> lines = new List<string> { "click right/collect", "wait 1", "click RenameMenu", "show MyCollectWindow(Clone)",
            "click Btn/AddMenu", "click confirm", "show popWindow/Tip", "wait 2",
            "click Btn/AddMenu", "type popWindow/Add/InputField 默认分类", "click confirm", "show popWindow/Tip", "wait 2", "click cancel" };
        // Nineteen adds plus the default folder reach the limit of 20.
        for (int i = 1; i <= 19; i++) lines.AddRange(new[] { "click Btn/AddMenu", "type popWindow/Add/InputField F" + i, "click confirm" });
        // A twentieth add is tried at the limit, then the first added folder (1002) is deleted and
        // the seeded heart is removed from the default folder.
        lines.AddRange(new[] { "wait 1", "click Btn/AddMenu", "show CollectCount", "show Normal",
            "click CollectWindow/grid/1002", "wait 1", "click DeleteMenu", "click confirm", "wait 1", "show CollectWindow/grid/1001",
            "show CollectCount", "click 小星星/collect", "wait 1", "show MyCollectWindow(Clone)/SongWindow", "show MyCollectWindow(Clone)/NoWindow" });
        // The setup hearts song 101 into the default folder, so the heart removed at the end has a
        // song to take away.
        string output = Run(Student, s => Post(s, "collect/getCollectInfo", "token", Token(s, Student), "songId", "101", "type", "0"), lines.ToArray());
        // The default folder can be neither renamed nor deleted.
        Assert.DoesNotContain("popWindow", After(output, "show MyCollectWindow(Clone)").Split("> click")[0]);
        // The empty name is refused with this tip.
        Assert.Contains("Tip \"内容不能为空\"", output);
        // A name already in use, here the default folder's, is refused with this tip.
        Assert.Contains("Tip \"该名称已存在，请重新命名\"", output);
        // At 20 folders the add button does nothing.
        Assert.Contains("> show CollectCount\nCollectCount \"20\"\n", output);
        // The show right after the add at 20 folders has no pop-up before the next click.
        Assert.DoesNotContain("popWindow", After(output, "show Normal").Split("> click")[0]);
        // Deleting F1 selects the default folder again; removing the heart there empties it.
        Assert.Contains("> show CollectWindow/grid/1001\n1001 [on]\n  name \"默认分类\"\n", output);
        // After the delete the count drops from 20 to 19.
        Assert.Contains("CollectCount \"19\"", After(output, "show CollectCount"));
        // An empty grid: the next command's echo follows straight after it.
        Assert.Contains("SongWindow\n  bar\n  grid\n> ", After(output, "show MyCollectWindow(Clone)/SongWindow"));
        Assert.Contains("> show MyCollectWindow(Clone)/NoWindow\nNoWindow\n", output);
    }

    [Fact]
    public void RecordsOfEarlierPlaysAndTheReportCard()
    {
        // Two plays are saved before the Player starts: song 101 as study type 3 with 10 of 18 and
        // the bar-line hits, song 102 as type 1 with a full 20 of 20 and no hits.
        string output = Run(Student, s =>
            {
                Played(s, Student, 101, 3, 10, 18, KickAndHiHatHit);
                Played(s, Student, 102, 1, 20, 20, "");
            },
            "click right/myresult", "click Btn_Record", "wait 1", "show StudyRecordWindow(Clone)",
            "click 两只老虎/correct", "show PopUp", "click CorrectTip/ok",
            "click StudyRecordWindow(Clone)/Btn_Back", "click Btn_Result", "wait 1", "show ReportCardWindow(Clone)");
        // Type 3 is listed under the Drum mode title and type 1 under the Taste one, as in the
        // play tests' game heads.
        string records = After(output, "show StudyRecordWindow(Clone)");
        Assert.Contains("      小星星\n        Songname \"小星星\"\n", records);
        Assert.Contains("        Score \"10/18\"\n        Studymode \"鼓谱模式\"\n        correct\n", records);
        Assert.Contains("        Score \"20/20\"\n        Studymode \"趣味模式\"\n        correct\n", records);
        // With records present, the empty-list panel does not show before the first click.
        Assert.DoesNotContain("NoRecord", records.Split("> click")[0]);
        // A play without bar lines has nothing to correct.
        Assert.Contains("    CorrectTip\n", After(output, "show PopUp"));
        string card = After(output, "show ReportCardWindow(Clone)");
        Assert.Contains("    Name \"小明的成绩单\"\n", card);
        // Two plays of two songs, one of them at full marks (20 of 20), and points 10 + 20 = 30.
        Assert.Contains("    PracticeNum \"2\"\n", card);
        Assert.Contains("    SongNum \"2\"\n", card);
        Assert.Contains("    FullSongNum \"1\"\n", card);
        Assert.Contains("    IntegralNum \"30\"\n", card);
        Assert.Contains("  QRcode\n", card);
    }

    [Fact]
    public void ReportCardQrCodeHoldsTheShareUrl()
    {
        // The window's QR code and texts need the shared canvas that the other in-process tests
        // use.
        BaseUIWindowTests.StartCanvas();
        ReportCardWindow card = new GameObject("ReportCardWindow").AddComponent<ReportCardWindow>();
        string url = "http://address.example/invitation/pull_new.html?13900000002";
        // The reply is parsed as the server's JSON would be; only countryRank, countryPercent and
        // shareUrl are checked below.
        card.ServerInfo(JsonMapper.ToObject("{\"code\":\"200\",\"message\":\"success\",\"serviceInfo\":{\"joinTime\":\"2024-06-01\",\"firstSong\":\"\","
            + "\"dayNum\":\"1\",\"countryRank\":\"2\",\"countryPercent\":\"66\",\"advanceRank\":\"1\",\"advancePercent\":\"100\",\"pkRank\":\"3\","
            + "\"pkPercent\":\"33\",\"advanceCount\":\"0\",\"practiceCount\":\"4\",\"studyTime\":\"12\",\"studySongCount\":\"2\",\"fullMarkSong\":\"1\","
            + "\"pkCount\":\"0\",\"invateCount\":\"0\",\"integral\":\"40\",\"shareUrl\":\"" + url + "\"}}"));
        Texture2D qr = card.transform.Find("QRcode").GetComponent<Image>().sprite.texture;
        // Unity's GetPixel counts rows from the bottom, so each row is written upside down into
        // the buffer, which ZXing reads from the top; the red channel is taken as the grey level.
        byte[] grey = new byte[qr.width * qr.height];
        for (int y = 0; y < qr.height; y++)
            for (int x = 0; x < qr.width; x++)
                grey[(qr.height - 1 - y) * qr.width + x] = (byte)(qr.GetPixel(x, y).r * 255);
        var bitmap = new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(
            new ZXing.RGBLuminanceSource(grey, qr.width, qr.height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8)));
        // The decoded text must equal the shareUrl exactly.
        Assert.Equal(url, new ZXing.QrCode.QRCodeReader().decode(bitmap).Text);
        // Rank/World shows countryRank and its Num child shows countryPercent.
        Assert.Equal("2", card.transform.Find("Rank/World").GetComponent<Text>().text);
        Assert.Equal("66", card.transform.Find("Rank/World/Num").GetComponent<Text>().text);
        // Destroyed at once so the window leaves nothing on the shared canvas for the next test.
        UnityEngine.Object.DestroyImmediate(card.gameObject);
    }

    [Fact]
    public void SignInAfterLogInAddsTheDaysRewardOnceADay()
    {
        // On Android a user not signed in today gets the sign-in page at log-in (the agreement first).
        string output = PlayerTests.RunPlayer("click Context/close\n" + LogIn(Student, untilMainWindow: true) + "wait 1\n" + string.Join("\n",
            "show DailyTaskWindow(Clone)", "click pageSign/sign", "wait 0.5", "show DailyTaskWindow(Clone)/pageSign", "show Toast", "show Title/IntegralFrame",
            "wait 2", "click pageSign/sign", "wait 1", "show MainWindow(Clone)/Title/IntegralFrame", "show MainWindow(Clone)/Title/MidafenFrame",
            "click DailyTaskWindow(Clone)/Btn_Back", "click left/dailytask", "wait 1", "show Fixed", "quit"), (Action<GameServer>)null, "--platform", "Android");
        // This test calls RunPlayer directly because Run logs in on Windows and closes the daily
        // window, which here must stay open.
        NoFault(output);
        string first = After(output, "show DailyTaskWindow(Clone)");
        // The sign tab is ticked when the window opens at log-in.
        Assert.Contains("  toggle\n    sign [on]\n", first);
        Assert.Contains("      grid\n        1\n          day \"1\"\n          info \"+5积分\"\n        2\n", first);
        Assert.Contains("        7\n          day \"7\"\n          info \"+30积分\"\n", first);
        // Before the first sign click the page has no signed-in marker; the split keeps only what
        // was shown before it.
        Assert.DoesNotContain("signIn", first.Split("> click")[0]);
        Assert.Contains("  signIn\n", After(output, "show DailyTaskWindow(Clone)/pageSign"));
        // After signing, day 1 carries the on mark.
        Assert.Contains("      1\n        day \"1\"\n        info \"+5积分\"\n        on\n      2\n", After(output, "show DailyTaskWindow(Clone)/pageSign"));
        Assert.Contains("Toast\n  Text \"+5积分\"\n", After(output, "show Toast"));
        // The title bar shows the day-1 reward of 5 at once.
        Assert.Contains("  Integral \"5\"\n", After(output, "show Title/IntegralFrame"));
        // The second sign-in the same day is refused: the points stay (coins never change), and the reopened calendar has day 1 signed.
        Assert.Contains("  Integral \"5\"\n", After(output, "show MainWindow(Clone)/Title/IntegralFrame"));
        // The coin count stays 0, since only points are rewarded.
        Assert.Contains("  Midafen \"0\"\n", After(output, "show MainWindow(Clone)/Title/MidafenFrame"));
        // The calendar opened again from the main window shows today as signed.
        Assert.Contains("      signIn\n", After(output, "show Fixed"));
        Assert.Contains("          1\n            day \"1\"\n            info \"+5积分\"\n            on\n", After(output, "show Fixed"));
    }

    [Fact]
    public void VersionThenContentNotesOpenOnceAfterLogInAsOtherLdRemembersThem()
    {
        // Logs out through the settings and logs in again, which reopens whatever notes page is
        // still unseen.
        string again = "click Title/Btn_Set\nclick SetBg/ExitAccount\nwait 1\n" + LogIn(Student, untilMainWindow: true) + "wait 1\n";
        // The daily window is closed after the first two log-ins only; after the third nothing
        // opens, and the notice button opens the notes by hand.
        string output = PlayerTests.RunPlayer(LogIn(Student, untilMainWindow: true) + "wait 1\nshow Fixed\nclick DailyTaskWindow(Clone)/Btn_Back\n" + again
            + "show Fixed\nclick DailyTaskWindow(Clone)/Btn_Back\n" + again + "show Fixed\nclick Title/Btn_Notice\nwait 1\nshow Fixed\nquit");
        NoFault(output);
        // Keeps each show's lines up to the next command echo.
        string[] shown = output.Split("> show Fixed\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
        // First log-in: the version page alone.
        Assert.Contains("    pageUpdate\n      version \"V1.0\"\n      window\n        content \"修复了已知问题。\"\n", shown[0]);
        Assert.DoesNotContain("pageContent", shown[0]);
        // Second log-in: the content page alone.
        Assert.Contains("    pageContent\n      time \"2024-06-01\"\n      window\n        content \"新增曲目：欢乐颂、铃儿响叮当。\"\n", shown[1]);
        Assert.DoesNotContain("pageUpdate", shown[1]);
        // Third log-in: nothing is open, only the bare Fixed node.
        Assert.Equal("Fixed\n  Text", shown[2]);
        // The notice button shows the content page again.
        Assert.Contains("    pageContent\n      time \"2024-06-01\"\n", shown[3]);
    }

    [Fact]
    public void DrumPlayWithMissesShowsItsCorrectionFromGameOverAndFromTheRecordRow()
    {
        // 小星星 in Drum mode with bar lines, only the hi-hat (key S) kept up for the first six seconds.
        List<string> lines = new List<string> { "click mode/pop", "click grid/library", "wait 1", "click Style/48", "wait 1",
            "click 小星星", "click BtnList/drum" };
        // Sixty presses of key S 0.1 s apart keep the hi-hat going for about six seconds and play
        // nothing else.
        for (int i = 0; i < 60; i++) lines.AddRange(new[] { "key S", "wait 0.1" });
        // The correction is opened twice: from the game over, then from the record row after the
        // play has been saved.
        lines.AddRange(new[] { "until GameOverWindow(Clone) 60", "wait 2", "show GameOverWindow(Clone)/result", "click GameOverWindow(Clone)/correction",
            "wait 2", "show Fixed", "click ErrorCorrectionWindow(Clone)/close", "click GameOverWindow(Clone)/back",
            "click SongLibraryWindow(Clone)/Btn_Back", "click TrainSelectWindow(Clone)/Btn_Back", "click right/myresult", "click Btn_Record", "wait 1",
            "show StudyRecordWindow(Clone)", "click 小星星/correct", "wait 2", "show Normal", "show Fixed/ErrorCorrectionWindow(Clone)/window/grid/1/par/number(Clone)" });
        string output = Run(Student, s => s.GrantCoins(Student, 100), lines.ToArray());
        string result = After(output, "show GameOverWindow(Clone)/result");
        Assert.Contains("  Good \"0\"\n", result);
        // Hi-hat hits give perfects, and the missed kicks and snares give misses, so neither count
        // is zero.
        Assert.DoesNotContain("  Perfect \"0\"\n", result);
        Assert.DoesNotContain("  Miss \"0\"\n", result);
        // The score of the play with each note's head marked, from the game's own list.
        string fromGameOver = output.Split("> show Fixed\n")[1];
        Assert.Contains("  ErrorCorrectionWindow(Clone)\n    close\n    Scrollbar\n    window\n      grid\n        1\n          par\n            number(Clone) \"1\"\n", fromGameOver);
        Assert.Contains("            4(Clone)\n              noteHead(Clone)\n", fromGameOver);
        // The saved play, read back from the server.
        string records = After(output, "show StudyRecordWindow(Clone)");
        Assert.Contains("        Songname \"小星星\"\n", records);
        Assert.Contains("        Studymode \"鼓谱模式\"\n        correct\n", records);
        // The record's Score is the game over's Perfect value, leading zeros dropped, over 96.
        Assert.Contains("Score \"" + result.Split("  Perfect \"")[1].Split('"')[0].TrimStart('0') + "/96\"", records);
        // The record row's correction opens the same first bar.
        Assert.Contains("number(Clone) \"1\"", After(output, "show Fixed/ErrorCorrectionWindow(Clone)/window/grid/1/par/number(Clone)"));
    }

    [Fact]
    public void TeacherFindsAStudentAndOpensTheCorrectionOfTheirPlay()
    {
        // The teacher lists the class's students, searches by name, checks that student's records
        // and opens the correction of the play saved in setup.
        string output = Run(Teacher, s => Played(s, Student, 101, 3, 10, 18, KickAndHiHatHit),
            "click mode/wisdomClassRoom", "wait 1", "click grid/correct", "wait 1", "show CorrectStudentWindow(Clone)/Window",
            "type CorrectStudentWindow(Clone)/name 小明", "click CorrectStudentWindow(Clone)/search", "wait 1", "show CorrectStudentWindow(Clone)",
            "click grid/0/check", "wait 1", "show StudyRecordWindow(Clone)", "click 小星星/correct", "wait 2",
            "show Fixed/ErrorCorrectionWindow(Clone)/window/grid/1/par/number(Clone)");
        // Rows are numbered from 1; the account is shown masked.
        string all = After(output, "show CorrectStudentWindow(Clone)/Window");
        // Rows are numbered from 1, so grid row 0 has index "1".
        Assert.Contains("    0\n      index \"1\"\n      name \"小明\"\n", all);
        Assert.Contains("      account \"139****0002\"\n", all);
        Assert.Contains("    2\n      index \"3\"\n      name \"小刚\"\n", all);
        string found = After(output, "show CorrectStudentWindow(Clone)");
        Assert.Contains("    grid\n      0\n        index \"1\"\n        name \"小明\"\n", found);
        // After the search, rows with other names are gone.
        Assert.DoesNotContain("小红", found.Split("> click")[0]);
        Assert.Contains("        Score \"10/18\"\n        Studymode \"鼓谱模式\"\n", After(output, "show StudyRecordWindow(Clone)"));
        Assert.Contains("number(Clone) \"1\"", After(output, "show Fixed/ErrorCorrectionWindow(Clone)/window/grid/1/par/number(Clone)"));
    }

    [Fact]
    public void CorrectionMarksANoteHitOnlyForTheSameDrumWithinFiveMillisecondsWithEitherHiHat()
    {
        BaseUIWindowTests.StartCanvas();
        // Built in process; the hits are set straight into the private list by reflection, so no
        // server or play is needed.
        ErrorCorrectionWindow window = new GameObject("ErrorCorrectionWindow").AddComponent<ErrorCorrectionWindow>();
        // The hit notes as a play saves them: noteId and the note's start time in ms.
        typeof(ErrorCorrectionWindow).GetField("correctionInfoList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(window, new List<CorrectionInfo>
            {
                new CorrectionInfo { noteId = 38, time = 1004 }, new CorrectionInfo { noteId = 46, time = 1000 },
                new CorrectionInfo { noteId = 38, time = 1500 }, new CorrectionInfo { noteId = 38, time = 2005 },
            });
        // Each note is a quarter note whose prefab is the drum folder's "4", so every child built
        // below has a note head as its own first child.
        MidiNoteInfo Note(DrumNoteSignal drum, int noteId, double start, string folder) => new MidiNoteInfo
        {
            MidiNoteSignal = drum, noteId = noteId, startTime = start, midiNoteType = DrumNoteType.QuarterNote, prefabPath = ResoursePath.Prefab_Drum + folder + "/4",
        };
        GameObject score = new GameObject("score");
        // Notes one to four are matched against the hits: a snare 4 ms from a saved snare is hit;
        // a closed hi-hat matches an open hi-hat (46) at the same time; a kick at a snare's time
        // is missed; a snare 5 ms from a saved one is missed.
        window.CreateDrumNoteGameObject(new List<MidiNoteInfo>
        {
            Note(DrumNoteSignal.SNARE, 38, 1000, "snare"), Note(DrumNoteSignal.CLOSEHIHAT, 42, 1000, "hihat"),
            Note(DrumNoteSignal.KICK, 36, 1500, "kick"), Note(DrumNoteSignal.SNARE, 38, 2000, "snare"),
        }, score.transform, 0);
        Color hit = new Color(0f, 120f / 255f, 0f), missed = new Color(176f / 255f, 0f, 0f);
        // Each note head is coloured green or red by its match, in the notes' order.
        Assert.Equal(new[] { hit, hit, missed, missed },
            Enumerable.Range(0, 4).Select(i => score.transform.GetChild(i).GetChild(0).GetComponent<Image>().color));
        // The note image itself stays black either way; only the head shows the result.
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(Color.black, score.transform.GetChild(i).GetComponent<Image>().color));
        UnityEngine.Object.DestroyImmediate(window.gameObject);
        // The score root is a separate object from the window, so it is destroyed too.
        UnityEngine.Object.DestroyImmediate(score);
    }
}
