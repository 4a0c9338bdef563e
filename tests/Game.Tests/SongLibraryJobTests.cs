using System;

/// <summary>
/// The song library, search, free trial, grades and courses, run from the start as
/// the student (level 1). The buttons that the windows only count come from src/Resources/window/*.hierarchy.
/// </summary>
public class SongLibraryJobTests
{
    const string Student = "13900000002";
    const string Library = "click mode/pop\nclick grid/library\nwait 1\n";
    const string NoCoinsTip = "tip \"账户余额不足，请前往商城进行充值购买律动币或者VIP套餐\"";

    static string Run(Action<GameServer> setup, params string[] lines)
    {
        string output = PlayerTests.RunPlayer(LogIn(Student, untilMainWindow: true) + string.Join("\n", lines) + "\nquit", setup);
        NoFault(output);
        return output;
    }

    /// <summary>What each run of the command printed, in order (all of them, where the shared Shown gives one).</summary>
    static string[] Shown(string output, string command) =>
        output.Split("> " + command + "\n").Skip(1).Select(s => s.Substring(0, s.IndexOf("\n> ", StringComparison.Ordinal) + 1)).ToArray();

    /// <summary>A song row as the list shows it: name, level, stars, and the lock when it is locked.</summary>
    static string Row(string name, int level, int stars, bool locked, bool heart = true) =>
        name + " [off]\n" + "  nameMask\n    name \"" + name + "\"\n" + (heart ? "  collect\n" : "") + "  level \"Lv." + level + "\"\n  difficulty\n"
        + string.Concat(Enumerable.Range(0, stars).Select(i => "    " + i + "\n")) + (locked ? "  lock\n" : "");

    static string Grid(params string[] rows) =>
        "grid\n" + string.Concat(rows.SelectMany(r => r.Split('\n', StringSplitOptions.RemoveEmptyEntries)).Select(l => "  " + l + "\n"));

    [Fact]
    public void LibraryListsByRankDifficultyAndStyleAndModesFollowTheSong()
    {
        string output = Run(s => s.GrantVip(Student), Library + "show SongWindow/grid", "click grid/摇滚节拍练习", "show BtnList",
            "click Level/2", "wait 1", "show SongWindow/grid", "click Style/52", "wait 1", "click grid/架子鼓独奏", "show BtnList",
            "click Level/1", "wait 1", "drag SongWindow", "show SongWindow/grid",
            "click Style/184", "wait 1", "click grid/铃儿响叮当", "show BtnList", "click BtnList/taste", "wait 3", "show Normal");
        string[] grids = Shown(output, "show SongWindow/grid"), modes = Shown(output, "show BtnList");
        // Opened on the first rank list (130); then difficulty 2. Level 2 and 3 are above the user's, but a VIP has no lock.
        Assert.Equal(Grid(Row("小星星", 1, 1, false), Row("欢乐颂", 2, 2, false), Row("摇滚节拍练习", 3, 4, false)), grids[0]);
        Assert.Equal(Grid(Row("欢乐颂", 2, 2, false), Row("铃儿响叮当", 2, 3, false)), grids[1]);
        // Difficulty 1 holds 14 songs: the pull past the end loads the second page of 10.
        Assert.Equal(14, grids[2].Split('\n').Count(l => l.EndsWith(" [off]")));
        Assert.Contains("\n  小手拍拍 [off]\n", grids[2]);
        // tasteState 0: no Taste. No chart in the update list (架子鼓独奏): no mode. drumState 0: no Promotion or Drum.
        Assert.Equal("BtnList\n  taste [off]\n    shadow\n  promotion [off]\n  drum [off]\n", modes[0]);
        Assert.Equal("BtnList\n  taste [off]\n    shadow\n  promotion [off]\n    shadow\n  drum [off]\n    shadow\n", modes[1]);
        Assert.Equal("BtnList\n  taste [off]\n  promotion [off]\n    shadow\n  drum [off]\n    shadow\n", modes[2]);
        Assert.Contains("  TasteGameWindow(Clone)\n", Shown(output, "show Normal")[0]);
        Assert.Contains("SongName \"铃儿响叮当\"", Shown(output, "show Normal")[0]);
    }

    /// <summary>Back from a game to the search, the song still picked keeps its locked modes (drumState 0: no Promotion or Drum).</summary>
    [Fact]
    public void SearchBackFromAGameKeepsThePickedSongsLockedModes()
    {
        string output = Run(s => s.GrantVip(Student), Library + "click Btn_Serach", "click Num/D", "click Search", "wait 1",
            "click grid/铃儿响叮当", "click BtnList/taste", "until GameOverWindow(Clone) 90", "wait 2", "click GameOverWindow(Clone)/back", "wait 1",
            "show SearchWindow(Clone)/BtnList");
        Assert.Equal("BtnList\n  taste [on]\n  promotion [off]\n    shadow\n  drum [off]\n    shadow\n", Shown(output, "show SearchWindow(Clone)/BtnList")[0]);
    }

    [Fact]
    public void SearchListsTheSongsWhoseLettersMatchShowsNoWindowForNoneAndSendsNothingEmpty()
    {
        string output = Run(null, Library + "click Btn_Serach", "click Search", "show SearchWindow(Clone)", "click Num/H", "click Search",
            "show SearchWindow(Clone)/Window/grid", "click Num/NULL", "click Num/Q", "click Search", "show SearchWindow(Clone)/Window/grid",
            "show SearchWindow(Clone)/noWindow", "click Num/NULL", "click Num/X", "click Search", "drag SearchWindow(Clone)/Window",
            "show SearchWindow(Clone)/Window/grid", "click Num/BACK", "click Num/H", "click Search", "click grid/两只老虎", "click BtnList/taste", "wait 1", "show PopUp");
        // Nothing typed: the prompt stays and nothing is asked (the game logs each reply).
        Assert.DoesNotContain("sumPage", Shown(output, "click Search")[0]);
        string empty = Shown(output, "show SearchWindow(Clone)")[0];
        Assert.Contains("  Window\n    grid\n    bar\n", empty);
        Assert.Contains("  Text\n    Text \"请输入歌曲首字母：\"\n", empty);
        Assert.DoesNotContain("noWindow", empty);
        string[] grids = Shown(output, "show SearchWindow(Clone)/Window/grid");
        // H: 两只老虎 (LZLH) and 欢乐颂 (HLS, level 2: locked); Q: none; H again comes from the cache.
        Assert.Equal(Grid(Row("两只老虎", 1, 2, false, false) + "  collect\n", Row("欢乐颂", 2, 2, true, false) + "  collect\n"), grids[0]);
        Assert.Equal("grid\n", grids[1]);
        Assert.Equal("noWindow\n", Shown(output, "show SearchWindow(Clone)/noWindow")[0]);
        // X: 14 songs; the pull past the end loads the second page of 10.
        Assert.Equal(14, grids[2].Split('\n').Count(l => l.EndsWith(" [off]")));
        Assert.Contains(NoCoinsTip, Shown(output, "show PopUp")[0]);
    }

    [Fact]
    public void FreeTrialListsTheTrialSongsAndWithoutCoinsEndsAtTheTip()
    {
        // Drum before a song is chosen does nothing; with one chosen, a user with no coins gets the tip.
        string output = Run(null, "click left/freetrial", "wait 1", "show FreeWindow(Clone)", "show FreeWindow(Clone)/SongWindow/grid", "click BtnList/drum", "wait 1", "show PopUp",
            "click grid/小星星", "click BtnList/drum", "wait 1", "show PopUp");
        Assert.Equal(Grid(Row("小星星", 1, 1, false, false), Row("两只老虎", 1, 2, false, false)), Shown(output, "show FreeWindow(Clone)/SongWindow/grid")[0]);
        Assert.DoesNotContain("NoWindow", Shown(output, "show FreeWindow(Clone)")[0]);
        Assert.Equal(new[] { "PopUp\n" }, Shown(output, "show PopUp").Take(1));
        Assert.Contains(NoCoinsTip, Shown(output, "show PopUp")[1]);
    }

    [Fact]
    public void EachGradeListsItsSongsAndLocksThoseAboveTheUsersLevelAndOpensAgainOnTheFirst()
    {
        string output = Run(null, "click mode/pop", "click grid/grade", "wait 1", "show GradeWindow(Clone)/window/grid", "click gradeBtn/262", "wait 1",
            "show GradeWindow(Clone)/window/grid", "click GradeWindow(Clone)/Btn_Back", "wait 1", "click grid/grade", "wait 1", "show gradeBtn",
            "show GradeWindow(Clone)/window/grid");
        string[] grids = Shown(output, "show GradeWindow(Clone)/window/grid");
        Assert.Equal(Grid(Row("小星星", 1, 1, false)), grids[0]);
        Assert.Equal(Grid(Row("两只老虎", 1, 2, false), Row("欢乐颂", 2, 2, true)), grids[1]);
        // Opened again: 261 alone is ticked, over 261's list.
        Assert.Equal("gradeBtn\n  261 [on]\n  262 [off]\n", Shown(output, "show gradeBtn")[0]);
        Assert.Equal(grids[0], grids[2]);
    }

    [Fact]
    public void ALockedCourseDoesNothingAndAnOpenOneListsEachGradesBasicsAndPractice()
    {
        string output = Run(null, "click mode/course", "wait 1", "show Btn/course", "click course/202", "show Normal", "click course/201", "wait 1",
            "show LDCourseWindow(Clone)/grade/grid", "show LDCourseWindow(Clone)/window/grid",
            "click grade/grid/1", "wait 1", "show LDCourseWindow(Clone)/window/grid",
            "click baseAndsong/1", "wait 1", "show LDCourseWindow(Clone)/window/grid");
        // videoCatalog: 201 open, 202 for VIPs only.
        Assert.Equal("course\n  201\n  202\n    lock\n", Shown(output, "show Btn/course")[0]);
        Assert.Contains("  LessonWindow(Clone)\n", Shown(output, "show Normal")[0]);
        // ldCourseName: the grades are named by 基本功's items (1101, 1102); 随堂练习 holds 1201, 1202.
        Assert.Equal("grid\n  0 [on]\n    name \"第一课 四分音符\"\n  1 [off]\n    name \"第二课 八分音符\"\n", Shown(output, "show LDCourseWindow(Clone)/grade/grid")[0]);
        string[] grids = Shown(output, "show LDCourseWindow(Clone)/window/grid");
        Assert.Equal(new[] { Grid(Row("小星星", 1, 1, false)), Grid(Row("两只老虎", 1, 2, false)), Grid(Row("铃儿响叮当", 2, 3, true)) }, grids);
    }

    [Fact]
    public void AVipOpensTheVipCourseOnItsOwnItemsAndPlaysOne()
    {
        string output = Run(s => s.GrantVip(Student), "click mode/course", "wait 1", "click course/202", "wait 1",
            "show LDCourseWindow(Clone)/grade/grid", "show LDCourseWindow(Clone)/window/grid", "click grid/欢乐颂", "click BtnList/taste", "wait 3", "show Normal");
        Assert.Equal("grid\n  0 [on]\n    name \"第一课 十六分音符\"\n  1 [off]\n    name \"第二课 切分节奏\"\n", Shown(output, "show LDCourseWindow(Clone)/grade/grid")[0]);
        Assert.Equal(Grid(Row("欢乐颂", 2, 2, false)), Shown(output, "show LDCourseWindow(Clone)/window/grid")[0]);
        Assert.Contains("SongName \"欢乐颂\"", Shown(output, "show Normal")[0]);
    }

    [Fact]
    public void AModeStartsNoSongWhenNoneIsChosenInTheListShown()
    {
        // 小星星 chosen in one style; then another style's list, nothing chosen there: Taste starts nothing.
        string output = Run(s => s.GrantCoins(Student, 100), Library + "click Style/48", "wait 1", "click grid/小星星", "click Style/184", "wait 1",
            "click BtnList/taste", "wait 3", "show Normal");
        Assert.Contains("  SongLibraryWindow(Clone)\n", Shown(output, "show Normal")[0]);
        Assert.DoesNotContain("LoadingWindow", Shown(output, "show Normal")[0]);
    }

    [Fact]
    public void APkPickCancelledWhileSearchingIsUntickedInTheSearchList()
    {
        // SelectSongWindow's cancel tells the window the user is on (ChooseWindowName) to untick the song.
        string output = Run(null, "click mode/athletic", "click grid/pk", "wait 1", "click Btn/1V1", "click Btn/songLibrary", "wait 1",
            "click Btn_Serach", "click Num/H", "click Search", "click grid/两只老虎", "show SelectSongWindow(Clone)/PK/Text", "click PK/cancel",
            "show SearchWindow(Clone)/Window/grid");
        Assert.Equal("Text \"两只老虎\"\n", Shown(output, "show SelectSongWindow(Clone)/PK/Text")[0]);
        Assert.StartsWith("grid\n  两只老虎 [off]\n", Shown(output, "show SearchWindow(Clone)/Window/grid")[0]);
    }

    [Fact]
    public void TheTempoControlStaysWithin30And300()
    {
        string[] Clicks(string button, int n) => Enumerable.Repeat("click speed/" + button, n).ToArray();
        string output = Run(null, new[] { "click mode/pop", "click grid/grade", "wait 1" }
            .Concat(Clicks("add10", 22)).Append("show speed/speedText").Concat(Clicks("add", 11)).Append("show speed/speedText")
            .Concat(Clicks("down10", 27)).Append("show speed/speedText").Concat(Clicks("down", 11)).Append("show speed/speedText").ToArray());
        Assert.Equal(new[] { "speedText \"290\"\n", "speedText \"300\"\n", "speedText \"40\"\n", "speedText \"30\"\n" }, Shown(output, "show speed/speedText"));
    }
}
