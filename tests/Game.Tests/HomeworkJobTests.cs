/*
 * Drives the student's homework and class-record screens end to end. Each scripted test first
 * seeds the GameServer as a teacher through Class, Assign and direct Post calls. Run then logs the
 * student in on the Android platform, opens the classroom and replays the script's clicks. The
 * assertions read the indented window dumps that follow each "show" line. Song builds the
 * teacher-side entries that Assign serialises, and Play101 is a play of song 101 shared by two
 * tests. The last two tests skip the player and drive HomeworkEndWindow and HomeworkStartWindow
 * in-process on the shared canvas, setting GameManager fields directly and closing every window at
 * the end.
 */
using System;
using System.Text.Json.Nodes;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Student homework and the student's side of the class records, on the mobile platform where the
/// classroom shows the student buttons. The teacher's class, homework and lessons are posted to the server stand-in
/// as the teacher's client posts them. Song 101 (小星星, 48 notes in 10.7 s): kick at 0 and 1333 ms, closed hi-hat every
/// 333 ms; the hits come from the kit through the Android plug-in. The in-process tests share the start canvas.
/// </summary>
[Collection("UI")]
public class HomeworkJobTests
{
    /// <summary>
    /// Student is one of the two accounts Class puts in 一班; the detail and ranking windows show it
    /// as 小明.
    /// </summary>
    const string Student = "13900000002", Teacher = "13900000001";

    /// <summary>
    /// Song 101 once started: the kick and the hi-hat at 1333 hit on time, each perfect (2 points, the count the game
    /// shows); combo 2, score 4 of 96, 46 missed.
    /// </summary>
    const string Play101 = "until TasteGameWindow(Clone)\nwait 1.55\nmidi 36 100\nmidi 42 100\nuntil HomeworkEndWindow(Clone) 30\nwait 2";

    /// <summary>Android: the agreement, the log-in, the sign-in page closed, then the classroom.</summary>
    static string Run(Action<GameServer> setup, params string[] lines)
    {
        // The script's order matters: the agreement must be closed before logging in, and the
        // classroom must be open before the test's own lines, which always end with quit.
        string output = PlayerTests.RunPlayer("click Context/close\n" + LogIn(Student, untilMainWindow: true, closeDailyTask: true) + "click mode/wisdomClassRoom\n"
            + string.Join("\n", lines) + "\nquit", setup, "--platform", "Android");
        // Any fault reported during the run fails the test here, before the window dumps are
        // checked.
        NoFault(output);
        return output;
    }

    /// <summary>The teacher's class 一班 of 小明 and 小红; returns the teacher's token and the class id.</summary>
    static (string token, string classId) Class(GameServer server)
    {
        // Both calls use the teacher's token, so the class and anything later assigned to it
        // belong to the teacher.
        string token = Token(server, Teacher);
        // studentInfo is a JSON array of account objects; the first is the Student constant, so
        // that account sees the class.
        Post(server, "homework/createClass", "token", token, "className", "一班", "studentInfo", "[{\"account\":\"13900000002\"},{\"account\":\"13900000003\"}]");
        // The first entry of the list is taken as the new class, so each setup calls Class only
        // once.
        return (token, Post(server, "homework/classInfoList", "token", token, "state", "1", "page", "1", "pageSize", "20")["serviceInfo"][0]["classId"].ToString());
    }

    /// <summary>Homework as EditHomeworkWindow assigns it: the songs as TeahomeworkSongInfo JSON, the day and hour.</summary>
    static void Assign(GameServer server, (string token, string classId) c, string word, DateTime day, params TeahomeworkSongInfo[] songs) =>
        Assert.Equal("200", Post(server, "homework/setHomework", "token", c.token, "classId", c.classId, "sendword", word,
            "completedTime", day.ToString("yyyy.MM.dd") + " 20:00", "homeworkSongInfo", JsonMapper.ToJson(songs.ToList()))["code"].ToString());

    /// <summary>
    /// The test asserts what these values show as. A studyMode of 1 is 趣味模式 and 2 is 晋升模式. A
    /// condition of 1 with number 2 reads 连击数不少于2, and 3 with number 10 reads 正确率不低于10%. barLines
    /// goes into professModeState.
    /// </summary>
    static TeahomeworkSongInfo Song(int songId, string name, int studyMode, int conditions, int number, int speed, int barLines = 0) => new TeahomeworkSongInfo
    {
        songId = songId, songName = name, studyMode = studyMode, conditions = conditions, conditionNumber = number, speed = speed, professModeState = barLines,
    };

    /// <summary>
    /// Song 101 must be passed with a combo of 2 or more. Play101's two hits make combo 2, so the
    /// end window offers Continue to song 102.
    /// </summary>
    [Fact]
    public void HomeworkIsListedItsSongIsPlayedFromTheKitPassedAndContinueOffersTheNextSong()
    {
        // This uses the same format as Assign's completedTime, so the list's time text can be
        // matched exactly.
        string due = DateTime.Now.AddDays(3).ToString("yyyy.MM.dd") + " 20:00";
        string output = Run(s =>
        {
            var c = Class(s);
            // This homework's due day is long past and it is assigned first. It is therefore
            // listed second, as index 2, under the newer one.
            Assign(s, c, "旧作业", new DateTime(2020, 1, 1), Song(101, "小星星", 1, 2, 50, 90));
            Assign(s, c, "练习", DateTime.Now.AddDays(3), Song(101, "小星星", 1, 1, 2, 90), Song(102, "两只老虎", 2, 3, 10, 100, 1));
            // The coins let the start go ahead. The next test leaves them out to get the refusal.
            s.GrantCoins(Student, 100);
        }, "show WisdomClassWindow(Clone)", "click grid/homework", "wait 1", "show HomeworkWindow(Clone)",
            "click Window/grid/#0/state", "wait 1", "show HomeWorkSongWindow(Clone)", "click 小星星/start", "wait 1", "show HomeworkStartWindow(Clone)",
            "click Sure", Play101, "show HomeworkEndWindow(Clone)", "click Btn/Continue", "wait 1", "show HomeworkStartWindow(Clone)",
            "click Cancle", "click Btn/Exit", "wait 1", "click 小星星/detail", "wait 1", "show HomeworkDetailWindow(Clone)");
        // The student's buttons only.
        Assert.EndsWith("  grid\n    homework\n    stuclassRecord\n", After(output, "show WisdomClassWindow(Clone)"));
        // Newest first, numbered, with the teacher and the due time.
        string list = After(output, "show HomeworkWindow(Clone)");
        // Window/grid/#0 is this newest homework, which is why the script's first state click
        // opens 练习.
        Assert.Contains("        index \"1\"\n        name \"王老师\"\n        time \"" + due + "\"\n        state\n", list);
        Assert.Contains("        index \"2\"\n        name \"王老师\"\n        time \"2020.01.01 20:00\"\n        state\n", list);
        string songs = After(output, "show HomeWorkSongWindow(Clone)");
        Assert.Contains("      小星星\n        index \"1\"\n        songName \"小星星\"\n        speed \"90\"\n        condition \"连击数不少于2\"\n        type \"趣味模式\"\n", songs);
        Assert.Contains("      两只老虎\n        index \"2\"\n        songName \"两只老虎\"\n        speed \"100\"\n        condition \"正确率不低于10%\"\n        type \"晋升模式\"\n", songs);
        Assert.Contains("    time \"" + due + "\"\n    explain \"练习\"\n    className \"一班\"\n    teacher \"王老师\"\n", songs);
        // Cutting the output at "> click Sure" restricts the match to the start window shown for
        // 小星星 before the play. After Continue, the same window shows 两只老虎.
        Assert.Contains("    songName \"小星星\"\n    confition \"连击数不少于2\"\n    studyMode \"趣味模式\"\n    speed \"90\"\n",
            After(output.Substring(0, output.IndexOf("> click Sure", StringComparison.Ordinal)), "show HomeworkStartWindow(Clone)"));
        // Combo 2 meets the song's condition; the homework has another song, so Continue shows and leads to it.
        string end = After(output, "show HomeworkEndWindow(Clone)");
        Assert.Contains("  Btn\n    Exit\n    Again\n    Continue\n", end);
        Assert.Contains("  Tips \"恭喜你已完成作业中该条练习！\"\n", end);
        // Perfect counts points: two perfect hits at 2 each make 4. Miss is 48 notes less the 2
        // hit.
        Assert.Contains("    MaxCombo \"2\"\n    Perfect \"4\"\n    Good \"0\"\n    Miss \"46\"\n", end);
        Assert.Contains("    songName \"两只老虎\"\n    confition \"正确率不低于10%\"\n    studyMode \"晋升模式\"\n    speed \"100\"\n", After(output, "show HomeworkStartWindow(Clone)"));
        // The attempt as the server kept it.
        Assert.Contains("      小星星\n        name \"小明\"\n        songName \"小星星\"\n", After(output, "show HomeworkDetailWindow(Clone)"));
        // The detail row repeats the end window's numbers, so this attempt was saved with score 4
        // and 46 misses.
        Assert.Contains("        speed \"90\"\n        score \"4\"\n        miss \"46\"\n", After(output, "show HomeworkDetailWindow(Clone)"));
    }

    /// <summary>
    /// No coins are granted here, so the start of the current homework is refused with the balance
    /// tip.
    /// </summary>
    [Fact]
    public void StartIsRefusedWithoutCoinsAndForAnExpiredHomework()
    {
        string output = Run(s =>
        {
            var c = Class(s);
            // This expired homework is reached second, through Window/grid/#1, after backing out
            // of the first.
            Assign(s, c, "旧作业", new DateTime(2020, 1, 1), Song(101, "小星星", 1, 2, 50, 90));
            Assign(s, c, "练习", DateTime.Now.AddDays(3), Song(102, "两只老虎", 1, 2, 50, 100));
        }, "click grid/homework", "wait 1", "click Window/grid/#0/state", "wait 1", "click 两只老虎/start", "wait 1", "click Sure", "wait 1",
            "show TipsWindow(Clone)", "click BG/certain", "click Cancle", "click HomeWorkSongWindow(Clone)/Btn_Back", "wait 1",
            "click Window/grid/#1/state", "wait 1", "click 小星星/start", "wait 1", "show HomeWorkSongWindow(Clone)/Toast", "show PopUp");
        Assert.Contains("    tip \"账户余额不足，请前往商城进行充值购买律动币或者VIP套餐\"\n", After(output, "show TipsWindow(Clone)"));
        Assert.Contains("Toast\n  Text \"本次作业已经超过了规定时间\"\n", After(output, "show HomeWorkSongWindow(Clone)/Toast"));
        // Nothing is left open on the PopUp layer after the toast, so this dump holds only the
        // layer's name.
        Assert.Equal("> show PopUp\nPopUp\n", After(output, "show PopUp"));
    }

    [Fact]
    public void AFailedTryIsPlayedAgainAndItsPassCompletesTheHomework()
    {
        string output = Run(s =>
        {
            // Condition 3 with number 3 requires 3% accuracy. A miss-only try scores 0 of 96 and
            // fails. Play101's 4 of 96, about 4.2%, passes.
            Assign(s, Class(s), "练习", DateTime.Now.AddDays(3), Song(101, "小星星", 1, 3, 3, 90, 1));
            s.GrantCoins(Student, 100);
        }, "click grid/homework", "wait 1", "click Window/grid/#0/state", "wait 1", "click 小星星/start", "wait 1", "click Sure",
            "until HomeworkEndWindow(Clone) 30", "wait 2", "show HomeworkEndWindow(Clone)", "click Btn/Again", Play101, "show HomeworkEndWindow(Clone)",
            "click Btn/Exit", "wait 1", "click 小星星/detail", "wait 1", "show HomeworkDetailWindow(Clone)", "click Window/grid/#0/correct", "wait 2",
            "show Fixed/ErrorCorrectionWindow(Clone)/window/grid/1/par/number(Clone)");
        // No hit: 0 of 96 is under 3%; with the hits 4 of 96 is not.
        string failed = After(output.Substring(0, output.IndexOf("> click Btn/Again", StringComparison.Ordinal)), "show HomeworkEndWindow(Clone)");
        // After the failed try only Exit and Again show, plus correct; there is no Continue.
        Assert.Contains("  Btn\n    Exit\n    Again\n  correct\n  Tips \"很遗憾该条作业未达到老师要求!\"\n", failed);
        Assert.Contains("    Miss \"48\"\n", failed);
        string passed = After(output, "show HomeworkEndWindow(Clone)");
        // The homework has a single song, so passing it shows the whole-homework tip and no
        // Continue button.
        Assert.Contains("  Btn\n    Exit\n    Again\n  correct\n  Tips \"恭喜你已完成本次作业！\"\n", passed);
        Assert.Contains("    Miss \"46\"\n", passed);
        // Both tries, the latest first.
        string detail = After(output, "show HomeworkDetailWindow(Clone)");
        Assert.Contains("        score \"4\"\n        miss \"46\"\n", detail);
        Assert.Contains("        score \"0\"\n        miss \"48\"\n", detail);
        // A lower index for the 46-miss row means the later try is listed first.
        Assert.True(detail.IndexOf("miss \"46\"", StringComparison.Ordinal) < detail.IndexOf("miss \"48\"", StringComparison.Ordinal), detail);
        // With bar lines the try kept its hit notes: its score sheet opens from the row.
        Assert.Contains("number(Clone) \"1\"", After(output, "show Fixed/ErrorCorrectionWindow(Clone)/window/grid/1/par/number(Clone)"));
    }

    /// <summary>
    /// The seeded lesson is an ordinary classroom save: a start, then a record with state 0 for the
    /// song, then state 1 with each student's result.
    /// </summary>
    [Fact]
    public void StudentSeesTheLessonsOfTheirClassAndASongsRanking()
    {
        string output = Run(s =>
        {
            // A lesson of one song, as the teacher's classroom saves it, with each student's result.
            var c = Class(s);
            Post(s, "classRoom/beginClassStudy", "token", c.token, "classId", c.classId);
            // The state 0 save returns the record id in serviceInfo, and the state 1 save below
            // needs that id.
            string record = Post(s, "classRoom/classSaveRecord", "token", c.token, "classId", c.classId, "songId", "101", "studyType", "3", "songSpeed", "90",
                "upLevelId", "48", "state", "0")["serviceInfo"].ToString();
            JsonArray students = Post(s, "homework/classStudentInfo", "token", c.token, "classId", c.classId)["serviceInfo"].AsArray();
            // Builds one classInfo entry from the server's student list. totalIntegral is 0, so
            // both students show as Lv.1.
            string Rank(int i, int score) => "{\"token\":\"" + students[i]["token"] + "\",\"headNumber\":\"1\",\"name\":\"" + students[i]["name"]
                + "\",\"score\":" + score + ",\"perfect\":10,\"good\":2,\"miss\":36,\"combo\":5,\"currentCombo\":0,\"totalIntegral\":0,\"correct\":[]}";
            // The state 1 save carries both entries, 小明 with 22 and 小红 with 30, which the ranking
            // must put in score order.
            Post(s, "classRoom/classSaveRecord", "token", c.token, "state", "1", "recordId", record, "classInfo", "[" + Rank(0, 22) + "," + Rank(1, 30) + "]");
        }, "click grid/stuclassRecord", "wait 1", "show ClassRoomWindow(Clone)", "click Window/grid/#0/check", "wait 1", "show ClassRoomRecordWindow(Clone)",
            "click Window/grid/#0/check", "wait 1", "show ClassRoomRecordDetailWindow(Clone)", "click Window/grid/#0/check", "wait 1", "show ClassEndWindow(Clone)",
            "click ClassEndWindow(Clone)/Btn_Back", "show Normal");
        Assert.Contains("        name \"一班\"\n        teacher \"王老师\"\n        count \"1\"\n", After(output, "show ClassRoomWindow(Clone)"));
        Assert.Contains("        index \"第1次课\"\n        name \"王老师\"\n", After(output, "show ClassRoomRecordWindow(Clone)"));
        Assert.Contains("        count \"1\"\n", After(output, "show ClassRoomRecordWindow(Clone)"));
        // A studyType of 3 shows as 鼓谱模式, both here and in the ranking's song title.
        Assert.Contains("        index \"1\"\n        songName \"小星星\"\n        studyMode \"鼓谱模式\"\n", After(output, "show ClassRoomRecordDetailWindow(Clone)"));
        // Best first, each with the level of their points.
        string rank = After(output, "show ClassEndWindow(Clone)");
        Assert.Contains("  songName \"小星星(鼓谱模式)\"\n", rank);
        string grid = rank.Substring(rank.IndexOf("\n  grid\n", StringComparison.Ordinal));
        Assert.Contains("      name \"Lv.1 小红\"\n      score \"30\"\n", grid);
        Assert.Contains("      name \"Lv.1 小明\"\n      score \"22\"\n", grid);
        // 小红 comes first because 30 beats 22.
        Assert.True(grid.IndexOf("小红", StringComparison.Ordinal) < grid.IndexOf("小明", StringComparison.Ordinal), grid);
        // Back from the ranking returns to the record detail window on the Normal layer.
        Assert.Contains("ClassRoomRecordDetailWindow(Clone)", After(output, "show Normal"));
    }

    /// <summary>
    /// This overload builds the student-side song entries that HomeworkEndWindow walks. songToken
    /// is derived from index.
    /// </summary>
    static PraticeSongInfo Song(string index, string name, int isComplete) => new PraticeSongInfo
    {
        index = index, songToken = "t" + index, songName = name, songId = 101, studyMode = 1, condition = 1, conditionNumber = 2, speed = 90, isComplete = isComplete,
    };

    [Fact]
    public void ContinueTakesTheNextUnfinishedSongPastTheLastAndTheDoneOnes()
    {
        UIManager ui = BaseUIWindowTests.StartCanvas();
        GameManager manager = GameManager.Instance;
        manager.homeworkListInfo = new HomeworkListInfo { homeworkId = 1, isCompleted = 2 };
        // 一 has isComplete 1 and the others 2. Since Continue skips 一 and lands on 二, 1 marks a
        // song already done.
        manager.praticeSongInfo = new List<PraticeSongInfo> { Song("0", "一", 1), Song("1", "二", 2), Song("2", "三", 2) };
        // The last song has just passed; the homework is not complete yet.
        manager.praticeSong = manager.praticeSongInfo[2];
        // These two fields, with the homework's isCompleted of 2, put the end window in the case
        // the comment above describes: song passed, homework not complete.
        manager.int_state = 1;
        manager.int_complete = 2;
        ui.ShowUIWindow(WindowName.HomeworkEndWindow.ToString());
        // One frame is advanced so the end window has set its tip and buttons before they are
        // read.
        Engine.Tick();
        Transform end = ui.GetWindowByName("HomeworkEndWindow").transform;
        Assert.Equal("恭喜你已完成作业中该条练习！", end.Find("Tips").GetComponent<Text>().text);
        GameObject next = end.Find("Btn/Continue").gameObject;
        Assert.True(next.activeSelf);
        // Calling the listener's onClick directly has the same effect as clicking Continue.
        EventTriggerListener.Get(next).onClick(next);
        // From the last song, the search for a next song wraps past the end and skips 一, which is
        // done, so it picks 二. The start window then shows 二's name.
        Assert.Same(manager.praticeSongInfo[1], manager.praticeSong);
        Assert.Equal("二", ui.GetWindowByName("HomeworkStartWindow").transform.Find("Info/songName").GetComponent<Text>().text);
        // The canvas and GameManager are shared across the UI collection, so the windows are
        // closed for later tests.
        ui.CloseAllWindow();
    }

    [Fact]
    public void AStartRefusedForAChangedHomeworkShowsTheTipAndMarksTheSongsForReloading()
    {
        UIManager ui = BaseUIWindowTests.StartCanvas();
        GameManager manager = GameManager.Instance;
        manager.praticeSong = Song("0", "一", 2);
        manager.bool_refreshHomework = false;
        ui.ShowUIWindow(WindowName.HomeworkStartWindow.ToString());
        Transform start = ui.GetWindowByName("HomeworkStartWindow").transform;
        // The tip is hidden first, so the assertion below proves the refusal itself turns it on.
        start.Find("Tips").gameObject.SetActive(false);
        // Any 400 but "1" (no money): the homework is no longer as it was listed.
        CommonInterface.GetInstance().StartSaveHomework(JsonMapper.ToObject("{\"code\":\"400\",\"message\":\"2\"}"));
        Assert.True(manager.bool_refreshHomework);
        Assert.True(start.Find("Tips").gameObject.activeSelf);
        // The tip hides itself within about 2 seconds, so 2.1 s of game time passes that point.
        Engine.RunFor(2.1f);
        Assert.False(start.Find("Tips").gameObject.activeSelf);
        // The flag lives on the shared GameManager, so it is cleared for the other tests.
        manager.bool_refreshHomework = false;
        ui.CloseAllWindow();
    }
}
