/*
 * Drives the game client through text scripts run by PlayerTests.RunPlayer and checks the printed
 * window trees and server replies. Each script logs in one student, opens video lessons,
 * tutorials, teacher training or basic-skill drills, and the setup delegate first grants that
 * student coins or VIP so the replies differ. The tests cover playing, pausing and ending videos,
 * counting drum hits in drills, refusing without coins, and caching cover pictures on disk across
 * two runs.
 */
using System;

/// <summary>Video lessons and benefits, tutorial videos, teacher training, basic-skill drills.</summary>
public class VideoJobTests
{
    /// <summary>
    /// Account every Run logs in as; the setup delegates grant coins or VIP to this same id, so the
    /// server's replies reflect the grant.
    /// </summary>
    const string Student = "13900000002";
    /// <summary>
    /// Opens basic-skill mode and picks the time drill; it ends in a newline so more commands can
    /// be appended directly, which is why the no-coins test trims it before string.Join adds its
    /// own separators.
    /// </summary>
    const string TimeDrill = "click mode/basicskill\nwait 1\nclick Btn/btnTime\nwait 2\n";

    /// <summary>
    /// Builds login prefix + script + "\nquit" so the player always exits after the last command;
    /// setup may be null to keep the server's default state, and flags pass through as in the cover
    /// test's --data.
    /// </summary>
    static string Run(string script, Action<GameServer> setup, params string[] flags) =>
        PlayerTests.RunPlayer(LogIn(Student, closeDailyTask: true) + script + "\nquit", setup, flags);

    [Fact]
    public void BenefitsVideoPlaysPausesResumesAndRecordsItsEnd()
    {
        // Path: open benefits, play 4001, pause, resume, wait to its end, Continue to the next
        // video, back out twice, then reopen the window from course mode.
        string output = Run(string.Join("\n",
            "click right/benefits", "wait 2", "show VideoClassWindow(Clone)/Window/grid", "click grid/4001", "wait 5",
            "click BtnList/BtnPause", "wait 1", "show VideoWindow(Clone)/BtnList", "click BtnList/BtnPlay", "wait 30",
            "show VideoWindow(Clone)", "click EndPage/Btn/Continue", "wait 3", "show VideoWindow(Clone)/BtnList",
            "click BtnList/BtnBack", "wait 1", "show Normal", "click VideoClassWindow(Clone)/Btn_Back", "wait 1", "show Normal",
            "click mode/course", "wait 1", "click video/#0", "wait 2", "show VideoClassWindow(Clone)/Window/grid",
            "click VideoClassWindow(Clone)/Btn_Back", "wait 1", "show Normal"), s => s.GrantCoins(Student, 100));
        NoFault(output, orNullReply: true);
        Assert.Contains("grid\n  4001\n    mask\n      content\n  4004\n", After(output, "show VideoClassWindow(Clone)/Window/grid", false));
        // Each server reply is printed on the line after its command, so matching both lines
        // together pins which click caused which reply; with 100 granted coins the reply carries
        // ldCoin 100 and state 1.
        Assert.Contains("> click grid/4001\nError: {\"code\":\"200\",\"message\":\"success\",\"ldCoin\":100,\"state\":1,\"serviceInfo\":1001}\n", output);
        Assert.Contains("> click BtnList/BtnPause\nError: {\"code\":\"200\",\"message\":\"success\",\"ldCoin\":100}\n", output);
        // While paused, BtnPlay takes BtnPause's place in the list.
        Assert.Contains("  BtnPlay\n  BtnBack\n  Time \"00:06/00:30\"", After(output, "show VideoWindow(Clone)/BtnList", false));
        Assert.Contains("> click BtnList/BtnPlay\nError: {\"code\":\"200\",\"message\":\"success\",\"ldCoin\":100,\"state\":1}\n", output);
        // the end of the video saves the end record and shows the end page, with "next" while a later video exists
        Assert.Contains("> wait 30\nError: {\"code\":\"200\",\"message\":\"success\",\"integral\":0,\"totalIntegral\":0,\"ldCoin\":100}\n", output);
        Assert.Contains("  EndPage\n    Btn\n      RePlay\n      Continue\n      EndPlay\n", After(output, "show VideoWindow(Clone)", false));
        // Continue loads the next video, whose reply carries serviceInfo 1002 instead of the first
        // video's 1001.
        Assert.Contains("\"serviceInfo\":1002}\n", After(output, "click EndPage/Btn/Continue", false));
        // The next video starts playing at once, so BtnPause is back and the clock starts over.
        Assert.Contains("  BtnPause\n  BtnBack\n  Time \"00:03/00:30\"", After(output, "show VideoWindow(Clone)/BtnList"));
        Assert.Contains("\"integral\":0", After(output, "click BtnList/BtnBack", false));
        Assert.Contains("Normal\n  VideoClassWindow(Clone)\n", After(output, "show Normal", false));
        // Back from the benefits goes to the hub; from LessonWindow's first video course (not the benefits), back there
        Assert.Contains("Normal\n  MainWindow(Clone)\n", Shown(output, "Normal", 1));
        // Opened from course mode, the grid's first entry is 4002 rather than 4001.
        Assert.Contains("grid\n  4002\n", After(output, "show VideoClassWindow(Clone)/Window/grid"));
        Assert.Contains("Normal\n  LessonWindow(Clone)\n", After(output, "show Normal"));
    }

    [Fact]
    public void DirectWindowPlaysATutorialVideoToItsEndWithoutTheServer()
    {
        // Setup is null, so the student has no coins; the tutorial still plays because it never
        // asks the server.
        string output = Run(string.Join("\n",
            "click left/usedirect", "wait 1", "click pageVideo/handDrum", "wait 3", "show VideoWindow(Clone)/BtnList",
            "wait 30", "click VideoWindow(Clone)/VideoPlayer", "wait 1", "show VideoWindow(Clone)",
            "click BtnList/BtnBack", "wait 1", "show Normal"), null);
        NoFault(output, orNullReply: true);
        Assert.Contains("  BtnPause\n  BtnBack\n  Time \"00:03/00:30\"", After(output, "show VideoWindow(Clone)/BtnList", false));
        // a tutorial rewinds and pauses at its end: no end page, no record
        string end = After(output, "show VideoWindow(Clone)", false);
        Assert.Contains("    BtnPlay\n    BtnBack\n    Time \"00:30/00:30\"", end);
        Assert.DoesNotContain("EndPage", end);
        Assert.Contains("Normal\n  DirectWindow(Clone)\n", After(output, "show Normal", false));
        // Only the output from the direct window onward is searched, so replies from login don't
        // count; no ldCoin there means the video made no server call.
        Assert.DoesNotContain("\"ldCoin\"", output.Substring(output.IndexOf("> click left/usedirect", StringComparison.Ordinal)));
    }

    [Fact]
    public void TeacherTrainingPlaysForAVipWithoutCoins()
    {
        // The VIP grant comes without coins, so playing relies on the VIP alone.
        string output = Run(string.Join("\n",
            "click MainWindow(Clone)/teatrain", "wait 1", "click grid/useLD", "wait 3", "show VideoWindow(Clone)/BtnList",
            "wait 30", "show VideoWindow(Clone)/EndPage", "click EndPage/Btn/EndPlay", "wait 1", "show Normal"), s => s.GrantVip(Student));
        NoFault(output, orNullReply: true);
        // Coin runs get state 1 in the play reply; this VIP run gets state 2 with ldCoin 0.
        Assert.Contains("\"ldCoin\":0,\"state\":2,\"serviceInfo\":1001}", After(output, "click grid/useLD", false));
        Assert.Contains("  BtnPause\n  BtnBack\n  Time \"00:03/00:30\"", After(output, "show VideoWindow(Clone)/BtnList", false));
        Assert.Contains("\"integral\":0,\"totalIntegral\":0,\"ldCoin\":0}", After(output, "wait 30", false));
        // the training list has no "next" button
        Assert.Contains("EndPage\n  Btn\n    RePlay\n    EndPlay\n", After(output, "show VideoWindow(Clone)/EndPage", false));
        Assert.Contains("Normal\n  TeacherTrainWindow(Clone)\n", After(output, "show Normal", false));
    }

    [Fact]
    public void TimeDrillCountsKitHitsForTwoMinutesAndRecordsItsEnd()
    {
        // One hit six seconds after start: the counters then show that hit as perfect and two
        // misses so far.
        string output = Run(TimeDrill + string.Join("\n",
            "click middle/btn/start", "wait 6", "midi 38 100", "wait 0.1", "show BaseSkillWindow(Clone)/text",
            "wait 120", "show BaseSkillWindow(Clone)/middle/btn", "show BaseSkillWindow(Clone)/text", "show BaseSkillWindow(Clone)/time"),
            s => s.GrantCoins(Student, 100));
        NoFault(output, orNullReply: true);
        Assert.Contains("\"ldCoin\":100,\"state\":1,\"serviceInfo\":1001}", After(output, "click middle/btn/start", false));
        Assert.Contains("  allHit \"1\"\n  score \"1\"\n  perfect \"1\"\n  good \"0\"\n  miss \"2\"\n", After(output, "show BaseSkillWindow(Clone)/text", false));
        // Another 120 seconds lets the drill end on its own, and its end record reports integral
        // 1.
        Assert.Contains("> wait 120\nError: {\"code\":\"200\",\"message\":\"success\",\"integral\":1,\"totalIntegral\":1,\"ldCoin\":100}\n", output);
        // a drill run to its time keeps its counters and is ready to start again
        Assert.Contains("btn\n  start\n  stop\n", After(output, "show BaseSkillWindow(Clone)/middle/btn", false));
        // Misses keep counting for the whole run while the single hit stays as it was.
        Assert.Contains("  allHit \"1\"\n  score \"1\"\n  perfect \"1\"\n  good \"0\"\n  miss \"191\"\n", After(output, "show BaseSkillWindow(Clone)/text"));
        Assert.Contains("timeText \"02:00\"", After(output, "show BaseSkillWindow(Clone)/time", false));
    }

    [Fact]
    public void WithoutCoinsVideosAndDrillsEndAtTheNotEnoughCoinsTip()
    {
        // No setup, so no coins: the benefits video and the time drill both end at the tip, and
        // the drill never starts, so its clock stays at 02:00.
        string output = Run(string.Join("\n",
            "click right/benefits", "wait 2", "click grid/4001", "wait 1", "show Normal", "show PopUp", "click TipsWindow(Clone)/BG/certain",
            "click VideoClassWindow(Clone)/Btn_Back", "wait 1", TimeDrill.TrimEnd('\n'), "click middle/btn/start", "wait 7",
            "show BaseSkillWindow(Clone)/middle/btn", "show BaseSkillWindow(Clone)/time", "show PopUp"), null);
        NoFault(output, orNullReply: true);
        // Exact tip text that both refusals must show.
        const string tip = "TipsWindow(Clone)\n    BG\n      certain\n      tip \"账户余额不足，请前往商城进行充值购买律动币或者VIP套餐\"";
        Assert.Contains("Normal\n  VideoClassWindow(Clone)\n", After(output, "show Normal", false));
        Assert.Contains(tip, After(output, "show PopUp", false));
        Assert.Contains("btn\n  start\n  stop\n", After(output, "show BaseSkillWindow(Clone)/middle/btn", false));
        Assert.Contains("timeText \"02:00\"", After(output, "show BaseSkillWindow(Clone)/time", false));
        Assert.Contains(tip, After(output, "show PopUp"));
    }

    [Fact]
    public void PowerDrillCountsOnlyHitsInTheChosenStrengthBand()
    {
        // Android: the hits come through the Java plug-in stand-in with their velocity
        string output = PlayerTests.RunPlayer("until Context\nclick Context/close\n" + LogIn(Student, closeDailyTask: true) + string.Join("\n",
            "click mode/basicskill", "wait 1", "click Btn/btnDynamic", "wait 1", "click power/btn2", "click middle/btn/start", "wait 6",
            "midi 38 50", "wait 0.05", "midi 38 110", "wait 0.05", "show BaseSkillWindow(Clone)/text", "midi 38 80", "wait 0.05", "show BaseSkillWindow(Clone)/text", "quit"),
            s => s.GrantCoins(Student, 100), "--platform", "Android", "--devices", "TD-11");
        NoFault(output, orNullReply: true);
        // After 50 and 110: two hits seen, none scored.
        Assert.Contains("  allHit \"2\"\n  score \"0\"\n  perfect \"0\"\n", After(output, "show BaseSkillWindow(Clone)/text", false));
        // After 80: the third hit is the first one scored.
        Assert.Contains("  allHit \"3\"\n  score \"1\"\n  perfect \"1\"\n", After(output, "show BaseSkillWindow(Clone)/text"));
    }

    [Fact]
    public void SpeedDrillClimbsToItsEndTempoAndRunsUntilStopped()
    {
        // After 25 seconds the tempo reads 120; back is refused with a toast while the drill runs,
        // and only stop ends it and records the result.
        string output = Run(string.Join("\n",
            "click mode/basicskill", "wait 1", "click Btn/btnSpeed", "wait 2", "click middle/btn/start", "wait 25",
            "show BaseSkillWindow(Clone)/speedEnd", "click BaseSkillWindow(Clone)/back", "show BaseSkillWindow(Clone)/Toast",
            "click middle/btn/stop", "wait 1", "show BaseSkillWindow(Clone)/middle/btn", "show BaseSkillWindow(Clone)/text"), s => s.GrantCoins(Student, 100));
        NoFault(output, orNullReply: true);
        Assert.Contains("\"state\":1,\"serviceInfo\":1001}", After(output, "click middle/btn/start", false));
        Assert.Contains("  currentSpeed \"120\"\n", After(output, "show BaseSkillWindow(Clone)/speedEnd", false));
        Assert.Contains("Toast\n  Text \"请先结束再进行操作！\"", After(output, "show BaseSkillWindow(Clone)/Toast", false));
        Assert.Contains("\"integral\":0,\"totalIntegral\":0,\"ldCoin\":100}", After(output, "click middle/btn/stop", false));
        Assert.Contains("btn\n  start\n  stop\n", After(output, "show BaseSkillWindow(Clone)/middle/btn", false));
        // The miss count is checked only as a nonzero number.
        Assert.Matches("miss \"[1-9][0-9]*\"", After(output, "show BaseSkillWindow(Clone)/text", false));
    }

    [Fact]
    public void ACoverIsFetchedFromTheServerOnceThenReadFromItsLocalFile()
    {
        // A fresh temp folder per run, so covers cached by other runs can't stop the first pass
        // from downloading.
        string dir = Path.Combine(Path.GetTempPath(), "covers-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir + "/Data");
        try
        {
            string script = "click right/benefits\nwait 2\nshow VideoClassWindow(Clone)/Window/grid";
            // One log per pass, so the requests of each pass can be checked on their own.
            StringWriter[] logs = { new StringWriter(), new StringWriter() };
            for (int i = 0; i < 2; i++)
            {
                StringWriter log = logs[i];
                // Each Run starts its own server, so setup rewrites ip.txt with that server's port
                // before the player reads it from the --data folder.
                NoFault(Run(script, s => { s.Log = log; File.WriteAllText(dir + "/Data/ip.txt", "http://127.0.0.1:" + s.Port + "/"); }, "--data", dir + "/Data"), orNullReply: true);
            }
            // The first pass downloads the covers and stores them under LDAssetFile/LocalPicture
            // beside the Data folder.
            Assert.Contains("GameServer: picture/video/4001.png -> 200", logs[0].ToString());
            Assert.Contains("GameServer: picture/video/4004.png -> 200", logs[0].ToString());
            Assert.True(File.Exists(dir + "/LDAssetFile/LocalPicture/4001.png"));
            // The second pass still fetches the class list but requests no pictures, so the covers
            // come from the local files.
            Assert.Contains("GameServer: video/videoClassInfo -> 200", logs[1].ToString());
            Assert.DoesNotContain("picture/", logs[1].ToString());
        }
        finally
        {
            // The recursive delete in finally removes the downloaded covers even when an assertion
            // fails.
            Directory.Delete(dir, true);
        }
    }
}
