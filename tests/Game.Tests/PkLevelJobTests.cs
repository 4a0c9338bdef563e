/*
 * Drives the whole game through PlayerTests.RunPlayer with a script of console commands: log in,
 * click a path, wait seconds, until a window appears within a limit, show a tree, and quit. Each
 * test then asserts on the printed text. Every test logs in the same account with the daily task
 * closed. All but the paid-start test pass a last argument that grants the account 100 coins
 * before the run. Each test calls NoFault on the whole output before reading any window, and reads
 * window text through Shown with the target of a show command.
 */
using System;

/// <summary>
/// PK battle and level mode (the older Confirm* screens joined as LevelModeWindow, LevelConditionWindow and
/// LevelEndWindow), run from the start. The grade test (GradeTestWindow) has no place
/// and stays out of the build (README).
/// </summary>
public class PkLevelJobTests
{
    /// <summary>Every drum pad once a frame for about 100 s of game time: a player who hits every note.</summary>
    static readonly string HitAll = string.Concat(Enumerable.Repeat("key A\nkey S\nkey D\nkey F\nkey G\nkey H\nkey J\nkey K\nkey L\n", 700));

    /// <summary>
    /// Covers the full PK path: mode, 1V1, a song from the library, a game mode, the match, the
    /// game, the end screen, and the history entry with its detail view.
    /// </summary>
    [Fact]
    public void PkBattleRunsFromTheStartToTheRankingAndTheHistory()
    {
        // After the start the script waits up to 20 for the game window. It then feeds HitAll,
        // which is 6,300 key lines (nine pads times 700), before waiting up to 300 for the end
        // screen.
        string output = PlayerTests.RunPlayer(LogIn("13900000002", closeDailyTask: true) + "wait 1\n" + string.Join("\n",
            "click mode/athletic", "wait 1", "click grid/pk", "wait 1", "show PKWindow(Clone)",
            "click Btn/1V1", "wait 1", "click Btn/songLibrary", "wait 1", "click Style/48", "wait 1", "click grid/小星星", "wait 1",
            "click PK/confirm", "wait 1", "click Mode", "click modeBtn/3", "click Btn/startPk", "wait 1", "show PKNormalWindow(Clone)",
            "until DrumGameWindow 20", "show DrumGameWindow(Clone)/Game_Head", HitAll + "until PKEndWindow 300", "wait 2", "show PKEndWindow(Clone)",
            "click PKEndWindow(Clone)/back", "wait 1", "show PKWindow(Clone)", "click Btn/record", "wait 1", "show PKRecordWindow(Clone)",
            "click detail", "wait 1", "show PKEndWindow(Clone)", "quit"), s => s.GrantCoins("13900000002", 100));
        NoFault(output);
        // This tree is printed before the match, so no success has been recorded yet.
        Assert.Contains("successCount \"0\"", Shown(output, "PKWindow(Clone)"));
        Assert.Contains("cancelPk", Shown(output, "PKNormalWindow(Clone)"));
        // The mode entry picked with modeBtn/3 is the drum chart mode, and the same name is
        // expected on the end screen and in the history.
        Assert.Contains("Mode\n    name \"鼓谱模式\"\n", Shown(output, "PKNormalWindow(Clone)"));
        Assert.Contains("textTitle \"对战模式\"", Shown(output, "DrumGameWindow(Clone)/Game_Head"));
        string end = Shown(output, "PKEndWindow(Clone)");
        Assert.Contains("songName \"小星星\"", end);
        Assert.Contains("mode \"鼓谱模式\"", end);
        Assert.Contains("name \"小明\"", end);
        // The PK window is shown twice, before and after the match. Searching from the last echoed
        // show command reads only the later tree, where the total count has become one.
        Assert.Contains("totalCount \"1\"", output.Substring(output.LastIndexOf("> show PKWindow(Clone)", StringComparison.Ordinal)));
        string history = Shown(output, "PKRecordWindow(Clone)");
        Assert.Contains("songName \"小星星\"", history);
        Assert.Contains("mode \"鼓谱模式\"", history);
    }

    /// <summary>The song library left back to PK and opened again shows each style once.</summary>
    [Fact]
    public void PkSongLibraryOpenedAgainShowsEachStyleOnce()
    {
        // The library is left with its back button and opened again, and its Style list is then
        // printed.
        string output = PlayerTests.RunPlayer(LogIn("13900000002", closeDailyTask: true) + "wait 1\n" + string.Join("\n",
            "click mode/athletic", "wait 1", "click grid/pk", "wait 1", "click Btn/1V1", "wait 1", "click Btn/songLibrary", "wait 1",
            "click SongLibraryWindow(Clone)/Btn_Back", "wait 1", "click Btn/songLibrary", "wait 1", "show SongStyle/Style", "quit"));
        NoFault(output);
        // An exact match: each of the three styles must appear once and unselected. A repeated
        // style line from the second opening would fail it.
        Assert.Equal("Style\n  48 [off]\n  52 [off]\n  184 [off]\n", Shown(output, "SongStyle/Style"));
    }

    /// <summary>A favourite picked for PK, the paid start's fake matching, the refused cancel, the game, then leaving it.</summary>
    [Fact]
    public void PkFromFavouritesMatchesAndCannotBeCancelled()
    {
        // The song is first marked as a favourite from the pop mode library, so the PK collect tab
        // has it to offer.
        string output = PlayerTests.RunPlayer(LogIn("13900000002", closeDailyTask: true) + "wait 1\n" + string.Join("\n",
            "click mode/pop", "wait 1", "click grid/library", "wait 1", "click Style/48", "wait 1", "click grid/两只老虎/collect", "wait 1",
            "click SongLibraryWindow(Clone)/Btn_Back", "wait 1", "click TrainSelectWindow(Clone)/Btn_Back", "wait 1",
            "click mode/athletic", "wait 1", "click grid/pk", "wait 1", "click Btn/1V1", "wait 1", "click Btn/collect", "wait 1",
            "click grid/两只老虎", "wait 1", "click PK/confirm", "wait 1", "click Btn/startPk", "wait 1", "show PKNormalWindow(Clone)",
            "click Btn/cancelPk", "wait 1", "show PKNormalWindow(Clone)/Toast", "until TasteGameWindow 20", "show TasteGameWindow(Clone)/Game_Head",
            "click Game_Head/btn/Exit", "click ExitPK/confirm", "wait 1", "show PKWindow(Clone)/Text", "quit"), s => s.GrantCoins("13900000002", 100));
        NoFault(output);
        string matching = Shown(output, "PKNormalWindow(Clone)");
        Assert.Contains("songName \"两只老虎\"", matching);
        Assert.Contains("匹配中", matching);
        Assert.Contains("cancelPk", matching);
        // Cancelling during the paid start's matching is refused with a toast, and the game window
        // still opens afterwards.
        Assert.Contains("Text \"无法取消，已在对局中\"", Shown(output, "PKNormalWindow(Clone)/Toast"));
        string game = Shown(output, "TasteGameWindow(Clone)/Game_Head");
        Assert.Contains("textTitle \"对战模式\"", game);
        Assert.Contains("SongName \"两只老虎\"", game);
        // left with 0 points against an opponent with no record of the song: a tie, not a win
        string left = Shown(output, "PKWindow(Clone)/Text");
        Assert.Contains("successCount \"0\"", left);
        Assert.Contains("totalCount \"1\"", left);
    }

    /// <summary>Without coins both paid starts, a PK match and a level, end at the shop tip and start nothing.</summary>
    [Fact]
    public void PaidStartsWithoutCoinsEndAtTheShopTip()
    {
        // The tip line as the output prints it; both halves of the script must show it.
        const string LessMoney = "tip \"账户余额不足，请前往商城进行充值购买律动币或者VIP套餐\"";
        // No coin grant is passed here, so both paid starts meet an empty balance. Each start is
        // followed by a bare show of the whole scene, and the tip is dismissed with certain before
        // going back.
        string output = PlayerTests.RunPlayer(LogIn("13900000002", closeDailyTask: true) + "wait 1\n" + string.Join("\n",
            "click mode/athletic", "wait 1", "click grid/pk", "wait 1", "click Btn/1V1", "wait 1", "click Btn/songLibrary", "wait 1",
            "click Style/48", "wait 1", "click grid/小星星", "wait 1", "click PK/confirm", "wait 1", "click Btn/startPk", "wait 1", "show",
            "click certain", "wait 1", "click PKNormalWindow(Clone)/Btn_Back", "wait 1", "click PKWindow(Clone)/Btn_Back", "wait 1",
            "click grid/levelMode", "wait 1", "click Btn_begin", "wait 1", "click bg/start", "wait 1", "show", "quit"));
        NoFault(output);
        string pk = Shown(output, "");
        Assert.Contains(LessMoney, pk);
        // Without the matching text, the tip stopped the PK start before any match began.
        Assert.DoesNotContain("匹配中", pk);
        // Searching from the last bare show reads only the scene after the level start, not the
        // earlier PK one.
        string level = output.Substring(output.LastIndexOf("> show\n", StringComparison.Ordinal));
        Assert.Contains(LessMoney, level);
        // The level start leaves the condition window open and opens no game window.
        Assert.Contains("LevelConditionWindow(Clone)", level);
        Assert.DoesNotContain("GameWindow", level);
    }

    /// <summary>
    /// Level mode from ShowPartWindow: own figures, the rules, the next level's conditions, a level played
    /// and passed, its end screen, the next level, the rank and the record.
    /// </summary>
    [Fact]
    public void LevelModeRunsFromTheStartToTheEndScreenRankAndRecord()
    {
        // Visits the rule window and back, starts level one from its condition window, plays
        // HitAll until the end screen, takes Next to level two's conditions, then backs out to the
        // mode window's figures, the rank and the record.
        string output = PlayerTests.RunPlayer(LogIn("13900000002", closeDailyTask: true) + "wait 1\n" + string.Join("\n",
            "click mode/athletic", "wait 1", "click grid/levelMode", "wait 1", "show LevelModeWindow(Clone)",
            "click rule", "wait 1", "show LevelRuleWindow(Clone)", "click LevelRuleWindow(Clone)/Btn_Back", "wait 1",
            "click Btn_begin", "wait 1", "show LevelConditionWindow(Clone)", "click bg/start", "until TasteGameWindow 20",
            "show TasteGameWindow(Clone)/Game_Head", HitAll + "until LevelEndWindow 300", "wait 2", "show LevelEndWindow(Clone)",
            "click Btn/Next", "wait 1", "show LevelConditionWindow(Clone)/bg", "click LevelConditionWindow(Clone)/back", "wait 1",
            "show LevelModeWindow(Clone)/MyInfo", "show LevelModeWindow(Clone)/Window", "click record", "wait 1", "show LevelRecordWindow(Clone)",
            "quit"), s => s.GrantCoins("13900000002", 100));
        NoFault(output);
        // Printed before any level is played, so the total is still zero.
        Assert.Contains("total \"0\"", Shown(output, "LevelModeWindow(Clone)"));
        Assert.Contains("Btn_Back", Shown(output, "LevelRuleWindow(Clone)"));
        string condition = Shown(output, "LevelConditionWindow(Clone)");
        Assert.Contains("Num \"1\"", condition);
        Assert.Contains("SongName \"小星星\"", condition);
        Assert.Contains("Condition \"得分率达到60%\"", condition);
        Assert.Contains("textTitle \"闯关模式\"", Shown(output, "TasteGameWindow(Clone)/Game_Head"));
        string end = Shown(output, "LevelEndWindow(Clone)");
        // With every note hit, level one is passed, so the end screen has Win and no Lose.
        Assert.Contains("Win", end);
        Assert.DoesNotContain("Lose", end);
        Assert.Contains("Text \"小星星\"", end);
        Assert.Contains("积分\"", end);
        string next = Shown(output, "LevelConditionWindow(Clone)/bg");
        // Next moves the condition window on to level two with its own song.
        Assert.Contains("Num \"2\"", next);
        Assert.Contains("SongName \"两只老虎\"", next);
        // After backing out, the figures count the one passed level, and the rank shows the player
        // at level 1.
        Assert.Contains("success \"1\"", Shown(output, "LevelModeWindow(Clone)/MyInfo"));
        Assert.Contains("name \"Lv.1 小明\"", Shown(output, "LevelModeWindow(Clone)/Window"));
        Assert.Contains("songName \"小星星\"", Shown(output, "LevelRecordWindow(Clone)"));
    }

    /// <summary>Leaving a level mid-song saves it as lost; the pause window then offers restart and exit, not continue.</summary>
    [Fact]
    public void LeavingALevelSavesItLostAndReopensPause()
    {
        // The game is left twice. The first exit opens the pause window and New restarts the
        // level. The second exit is confirmed with Exit, which returns to the Normal layer's
        // condition window.
        string output = PlayerTests.RunPlayer(LogIn("13900000002", closeDailyTask: true) + "wait 1\n" + string.Join("\n",
            "click mode/athletic", "wait 1", "click grid/levelMode", "wait 1", "click Btn_begin", "wait 1", "click bg/start",
            "until TasteGameWindow 20", "wait 2", "click Game_Head/btn/Exit", "wait 1", "show PauseWindow(Clone)",
            "click 1/New", "wait 2", "click Game_Head/btn/Exit", "wait 1", "click 1/Exit", "wait 1", "show Normal",
            "click LevelConditionWindow(Clone)/back", "wait 1", "show LevelModeWindow(Clone)/MyInfo", "quit"), s => s.GrantCoins("13900000002", 100));
        NoFault(output);
        string pause = Shown(output, "PauseWindow(Clone)");
        Assert.Contains("New", pause);
        Assert.Contains("Exit", pause);
        // Continue is not offered while in level mode.
        Assert.DoesNotContain("Continue", pause);
        Assert.Contains("LevelConditionWindow(Clone)", Shown(output, "Normal"));
        string mine = Shown(output, "LevelModeWindow(Clone)/MyInfo");
        // One restart and one exit with nothing passed end as two losses out of two levels.
        Assert.Contains("lose \"2\"", mine);
        Assert.Contains("total \"2\"", mine);
    }
}
