/*
 * Drives the game player through the teacher's side and checks the window trees it prints. Run
 * logs in as the teacher, opens the wisdomClassRoom mode, plays the given lines and quits, with
 * three drum kits attached so a lesson can give the teacher and each student a kit of their own.
 * Server state is seeded in the setup callback before the player starts: Class creates a
 * two-student class and returns its id, and other setups post homework and attempts on top of it.
 * One test keeps the server and starts it again afterwards to read what the student side receives.
 */
using System;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

/// <summary>The teacher's classes and homework, the live classroom with a drum per student, class records (Windows).</summary>
public class TeacherJobTests
{
    /// <summary>
    /// The teacher's account: used to log in and as the token owner for every seeding call made for
    /// the teacher.
    /// </summary>
    const string Teacher = "13900000001";
    /// <summary>
    /// The studentInfo sent when a class is created; these two accounts become the class's
    /// students, so counts later read 2 and the student lists hold both of them.
    /// </summary>
    const string TwoStudents = "[{\"account\":\"13900000002\"},{\"account\":\"13900000003\"}]";

    /// <summary>
    /// Each test passes its own setup (null for none) and its own script lines. NoFault is checked
    /// before any test-specific assertion.
    /// </summary>
    static string Run(Action<GameServer> setup, params string[] lines)
    {
        // The three device names map to kits 0, 1 and 2, which are the last number of each "midi"
        // line in the lesson scripts.
        string output = PlayerTests.RunPlayer(LogIn(Teacher, untilMainWindow: true, closeDailyTask: true) + "click mode/wisdomClassRoom\n"
            + string.Join("\n", lines) + "\nquit", setup, "--devices", "KitA,KitB,KitC");
        NoFault(output);
        return output;
    }

    /// <summary>
    /// Seeds a class directly through the server API and returns its id as a string, for setups
    /// that post homework to it.
    /// </summary>
    static string Class(GameServer server)
    {
        string teacher = Token(server, Teacher);
        Post(server, "homework/createClass", "token", teacher, "className", "一班", "studentInfo", TwoStudents);
        // Takes entry 0 of the first page, which is only the new class because setup starts with
        // no other class.
        return Post(server, "homework/classInfoList", "token", teacher, "page", "1", "pageSize", "20")["serviceInfo"][0]["classId"].ToString();
    }

    [Fact]
    public void ClassIsMadeOfTheSchoolsStudentsAndANewOneThenDissolved()
    {
        // In order, the script tries to create with nothing picked, searches for an unknown
        // account, adds a new student twice (the second is a duplicate), picks grid rows #3 and
        // #0, creates without a name and then with one, tries the same name again, and finally
        // dismisses the class.
        string output = Run(null, "click grid/setHomework", "wait 1", "click Btn/addClass", "wait 1",
            "click create", "show CreateClassWindow(Clone)/Toast", "wait 3",
            "type searchInput 13900000009", "click search", "show CreateClassWindow(Clone)/noWindow", "type searchInput",
            "click addStudent", "type Input_name 小亮", "type Input_account 13900000005", "click btn_certain", "show CreateClassWindow(Clone)/Toast", "wait 3",
            "click addStudent", "type Input_name 小亮", "type Input_account 13900000005", "click btn_certain", "show CreateClassWindow(Clone)/Toast", "wait 3",
            "click Window/grid/#3", "click Window/grid/#0", "click create", "show CreateClassWindow(Clone)/Toast", "wait 3",
            "type classsNameInput 一班", "click create", "wait 1", "show TeaHomeworkWindow(Clone)",
            "click Btn/addClass", "wait 1", "click CreateClassWindow(Clone)/Window/grid/#0", "type classsNameInput 一班", "click create", "show CreateClassWindow(Clone)/Toast", "click CreateClassWindow(Clone)/close",
            "click Btn/checkStudent", "wait 1", "show StudentWindow(Clone)", "click btn_dismiss", "click tip/btn_ok", "wait 1", "show TeaHomeworkWindow(Clone)");
        // Only presence is checked, not order. The five tips come from the five failing or
        // reporting steps of the script, in that order.
        foreach (string tip in new[] { "请选择学生", "用户账号创建成功！", "用户账号已存在！", "请输入班级名字", "教室名字重复，创建失败！" })
            Assert.Contains("Toast\n  Text \"" + tip + "\"\n", output);
        Assert.Contains("noWindow \"该学生不存在，赶快邀请学生注册吧\"", After(output, "show CreateClassWindow(Clone)/noWindow"));
        // The search starts at the first show of the homework window, which comes before the
        // dismissal, so the new class row with its two picked students is still there.
        Assert.Contains("        className \"一班\"\n        teacherName \"王老师\"\n        homeworkCount \"0\"\n        studentCount \"2\"\n",
            output.Substring(output.IndexOf("> show TeaHomeworkWindow(Clone)", StringComparison.Ordinal)));
        // The student list is read before the class is dismissed.
        string students = After(output, "show StudentWindow(Clone)");
        // Accounts are masked by keeping the first three and last four digits, so "13900000002" is
        // shown as "139****0002".
        Assert.Contains("name \"小明\"\n        head\n        account \"139****0002\"\n", students);
        Assert.Contains("name \"小亮\"\n        head\n        account \"139****0005\"\n", students);
        // Read from the final show, after the dismissal is confirmed, so the class grid is empty.
        Assert.Contains("  Window\n    grid\n    bar\n", After(output, "show TeaHomeworkWindow(Clone)"));
    }

    [Fact]
    public void HomeworkSongsArePickedFromTheLibraryEditedAndSent()
    {
        // A date without an hour ends at the editor's "fill in everything" tip; then the 1st of next month at 20:00 is sent.
        GameServer server = null;
        // The server is captured from the setup so it can be restarted and queried after the
        // player exits. Two songs are picked and edited; 102 is deleted; the first assign has a
        // date but no hour, and the second sets the hour from row #20.
        string output = Run(s => { Class(s); server = s; }, "click grid/setHomework", "wait 1", "click Btn/assign", "click Btn/library", "wait 1", "click Style/48", "wait 1",
            "click SongWindow/grid/小星星", "click SongWindow/grid/两只老虎", "show SelectSongWindow(Clone)", "click Page/Add", "wait 5",
            "click Window/grid/101/edit", "type inputField_number 150", "show inputField_number",
            "click condition/0", "type inputField_number 150", "show inputField_number", "type inputField_number 20", "click studyType/2", "click btn_confirm", "wait 1",
            "click Window/grid/102/delete", "click Time/Data", "click Calendar/OK", "click Btn/assignHomework", "show EditHomeworkWindow(Clone)", "wait 3",
            "click Time/Data", "click Calendar/Title/Next", "click Calendar/OK", "click Time/Hour", "click HourContain/Contain/grid/#20",
            "click Btn/assignHomework", "wait 1", "show EditHomeworkWindow(Clone)/Toast", "wait 3", "show TeaHomeworkWindow(Clone)");
        // Both picked songs are listed in the selection window before they are added.
        Assert.Contains("        小星星\n          name \"小星星\"\n          delete\n        两只老虎\n", After(output, "show SelectSongWindow(Clone)"));
        // Condition 3 is a percentage: 150 is cut to 100; a combo (condition 1) is cut to the song's score, 96.
        Assert.Contains("inputField_number [input \"100\"]", After(output.Substring(0, output.LastIndexOf("> show inputField_number", StringComparison.Ordinal)), "show inputField_number"));
        // The last read, after condition 0 was picked and 150 was typed again.
        Assert.Contains("inputField_number [input \"96\"]", After(output, "show inputField_number"));
        string editor = After(output, "show EditHomeworkWindow(Clone)");
        // The final edit of 101 is kept: condition text with 20, the default speed of 90, and the
        // study type picked by studyType/2.
        Assert.Contains("      101\n        index \"1\"\n        songName \"小星星\"\n        word \"连击数不少于20\"\n        speed \"90\"\n        studyType \"鼓谱模式\"\n", editor);
        Assert.DoesNotContain("两只老虎", editor);
        Assert.Contains("className \"一班\"", editor);
        // This tip comes from the first assign, which had no hour, so the editor stays open.
        Assert.Contains("Toast\n    Text \"请完整填写作业信息\"", editor);
        Assert.Contains("Text \"作业发送成功\"", After(output, "show EditHomeworkWindow(Clone)/Toast"));
        // The class's homework count goes from 0 to 1.
        Assert.Contains("homeworkCount \"1\"", After(output, "show TeaHomeworkWindow(Clone)"));
        // A student of the class has it, as the editor sent it.
        server.Start();
        // Stop sits in finally so a failing assertion does not leave the restarted server running.
        try
        {
            string student = Token(server, "13900000002");
            JsonNode homework = Post(server, "stuHomework/homeworkList", "token", student, "page", "1", "pageSize", "10")["serviceInfo"][0];
            // Only Year and Month are kept, so a run on the last day of a month still yields the
            // 1st of the next month, and a December run yields 1 January of the next year.
            DateTime next = DateTime.Now.AddMonths(1);
            Assert.Equal(new DateTime(next.Year, next.Month, 1).ToString("yyyy.MM.dd") + " 20:00", (string)homework["completedTime"]);
            // The script never types a description, so the editor's default text is sent.
            Assert.Equal("请同学们按照老师要求和规定的时间完成家庭作业！", (string)homework["homeworkDescribe"]);
            // Single also checks that the deleted 102 was not sent.
            JsonNode song = Post(server, "stuHomework/homeworkDetail", "token", student, "homeworkId", homework["homeworkId"].ToString())["serviceInfo"].AsArray().Single();
            // The four fields are joined with spaces; studyType/2 in the editor is sent as
            // studyMode 3.
            Assert.Equal("小星星 1 20 3", song["songName"] + " " + song["condition"] + " " + song["conditionNumber"] + " " + song["studyMode"]);
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void TeacherSeesEachStudentsAttemptAtAHomework()
    {
        string output = Run(s =>
        {
            // The homework as the editor above sends it.
            string classId = Class(s);
            // The song is posted with conditions 3 (a percentage) and conditionNumber 90, so a
            // result must reach 90% of the 96 total.
            Post(s, "homework/setHomework", "token", Token(s, Teacher), "classId", classId, "sendword", "练习", "completedTime", DateTime.Now.AddDays(3).ToString("yyyy.MM.dd") + " 20:00",
                "homeworkSongInfo", "[{\"score\":96,\"songName\":\"小星星\",\"songId\":101,\"professModeState\":1,\"speed\":90,\"studyMode\":1,\"conditions\":3,\"conditionNumber\":90}]");
            // The student's attempt, as their client saves it: 80 of 96 is under the 90% asked.
            s.GrantCoins("13900000002", 10);
            string student = Token(s, "13900000002");
            // Only one homework exists, so entry 0 is the one just posted.
            string homework = Post(s, "stuHomework/homeworkList", "token", student, "page", "1", "pageSize", "10")["serviceInfo"][0]["homeworkId"].ToString();
            string song = (string)Post(s, "stuHomework/homeworkDetail", "token", student, "homeworkId", homework)["serviceInfo"][0]["songToken"];
            // Saving takes two calls: type 1 opens a record and returns its recordId, and type 2
            // fills that record with the result.
            string record = Post(s, "stuHomework/saveHomework", "token", student, "type", "1", "homeworkId", homework, "songToken", song)["recordId"].ToString();
            Post(s, "stuHomework/saveHomework", "token", student, "type", "2", "homeworkId", homework, "songToken", song, "recordId", record,
                "speed", "90", "songScore", "80", "totalScore", "96", "miss", "3", "combo", "20", "correct", "[]");
        }, "click grid/setHomework", "wait 1", "show TeaHomeworkWindow(Clone)", "click Btn/checkHomework", "wait 1", "show TeaCheckWindow(Clone)",
            "click Window/grid/#0/check", "wait 1", "show TeaStudentCheckWindow(Clone)", "click Window/grid/#0/check", "wait 1", "show TeaHomeworkDetailWindow(Clone)");
        Assert.Contains("homeworkCount \"1\"\n        studentCount \"2\"", After(output, "show TeaHomeworkWindow(Clone)"));
        Assert.Contains("        index \"1\"\n        name \"王老师\"\n", After(output, "show TeaCheckWindow(Clone)"));
        // Nobody counts as done: the only attempt scored 80 of 96, about 83%, below 90%, so the
        // count is 0 of the 2 students.
        Assert.Contains("        state \"未完成(0/2)\"\n", After(output, "show TeaCheckWindow(Clone)"));
        string students = After(output, "show TeaStudentCheckWindow(Clone)");
        // The per-student count stays at 0 for both students, including the one with a saved
        // attempt.
        Assert.Contains("        name \"小明\"\n        count \"0\"\n", students);
        Assert.Contains("        name \"小红\"\n        count \"0\"\n", students);
        Assert.Contains("      小星星\n        name \"小明\"\n        songName \"小星星\"\n", After(output, "show TeaHomeworkDetailWindow(Clone)"));
        // The detail window shows the attempt's speed, score and misses as they were saved.
        Assert.Contains("        speed \"90\"\n        score \"80\"\n        miss \"3\"\n", After(output, "show TeaHomeworkDetailWindow(Clone)"));
    }

    // The lesson begun: kits bound (0 the teacher, 1 小明, 2 小红), 小星星 picked, 小红's notes shown.
    static readonly string[] LessonBegun = {
        "click grid/classRoom", "wait 1", "click Btn/startClass", "wait 1", "click btn_next", "show SetClassRoomWindow(Clone)/tip", "click tip/btn_close",
        "click teacher", "midi 38 100 0", "click popWindow/btn_save", "click grid/#0", "midi 38 100 0", "midi 38 100 1", "click popWindow/btn_save",
        "click grid/#1", "midi 38 100 2", "click popWindow/btn_save", "show SetClassRoomWindow(Clone)", "click btn_next",
        "click grid/song", "wait 1", "click Style/48", "wait 1", "click SongWindow/grid/小星星",
        "click ClassSelectWindow(Clone)/select", "click close/window/grid/#1" };

    [Fact]
    public void InTasteModeAStudentNotShownScoresHiHats()
    {
        // 小星星's hi-hats are closed ones in the chart; a kit's hit is a plain hi-hat. Only 小明, not shown, plays.
        string output = Run(s => { Class(s); s.GrantCoins(Teacher, 10); }, LessonBegun.Concat(new[] { "click BtnList/taste", "wait 1" })
            .Concat(Enumerable.Range(0, 40).Select(i => "midi 42 100 1\nwait 0.3")).Concat(new[] { "wait 8", "show ClassEndWindow(Clone)/grid" }).ToArray());
        // The regex takes the score on the row after the student's name in the ranking. Only a
        // positive score is required, because timing varies between runs; the whole output is the
        // failure message.
        Assert.True(int.Parse(Regex.Match(After(output, "show ClassEndWindow(Clone)/grid"), "name \"Lv.1 小明\"\n *score \"(\\d+)\"").Groups[1].Value) > 0, output);
    }

    [Fact]
    public void ALessonWithADrumPerStudentIsRankedAndKeptInTheClassRecords()
    {
        // Kit 0 the teacher, kit 1 小明 (snare every other beat), kit 2 小红 (hi-hat), whose notes are shown.
        IEnumerable<string> hits = Enumerable.Range(0, 40).Select(i => "midi 42 100 2\n" + (i % 2 == 1 ? "midi 38 100 1\n" : "") + "wait 0.3");
        // After the drum run the script ends on the ranking, then starts a second play with the
        // A/B loop, ends the lesson and opens the class records down to the kept ranking.
        string output = Run(s => { Class(s); s.GrantCoins(Teacher, 10); }, LessonBegun.Concat(new[] { "show ClassSelectWindow(Clone)", "click BtnList/drum", "wait 1" })
            .Concat(hits).Concat(new[] {
            "wait 8", "show ClassEndWindow(Clone)/grid",
            // the A/B loop over the whole song, in class
            "click ClassEndWindow(Clone)/Btn_Back", "wait 1", "click BtnList/drum", "wait 2", "click btn/ABDan", "click select/btn_startAB", "wait 3",
            "click btn/ABDan", "click select/btn_end", "click ExitTip/ok", "wait 2", "show Normal",
            "click SongLibraryWindow(Clone)/Btn_Back", "click btn_endClass", "click tip/btn_ok", "wait 1", "click LocalClassRoomWindow(Clone)/Btn_Back",
            "click grid/teaclassRecord", "wait 1", "show ClassRoomWindow(Clone)", "click Window/grid/#0/check", "wait 1", "show ClassRoomRecordWindow(Clone)",
            "click Window/grid/#0/check", "wait 1", "show ClassRoomRecordDetailWindow(Clone)", "click Window/grid/#0/check", "wait 1", "show ClassEndWindow(Clone)/grid" }).ToArray());
        // Next is refused until every student and the teacher have a kit; a kit has one owner.
        Assert.Contains("tip\n  btn_close\n  btn_ok\n", After(output, "show SetClassRoomWindow(Clone)/tip"));
        string bound = After(output, "show SetClassRoomWindow(Clone)");
        // Each of the two students and the teacher shows "on" once bound.
        Assert.Contains("      name \"小明\"\n      head\n      on\n", bound);
        Assert.Contains("      name \"小红\"\n      head\n      on\n", bound);
        Assert.Contains("  teacher\n    on\n", bound);
        // The extra try at binding kit 0 to a student is refused, and the message names the kit's
        // owner.
        Assert.Contains("Text \"该设备已被 '王老师' 使用\"", bound);
        // The student chosen with close/window/grid/#1 is named in the select area.
        Assert.Contains("  select\n    name \"小红\"\n", After(output, "show ClassSelectWindow(Clone)"));
        // The ranking at the end and the one kept in the records: each student scored from their own kit, best first.
        // (The exact scores depend on the frame each reply arrives in.)
        foreach (string ranking in new[] { After(output.Substring(0, output.LastIndexOf("> show ClassEndWindow(Clone)/grid", StringComparison.Ordinal)), "show ClassEndWindow(Clone)/grid"),
            After(output, "show ClassEndWindow(Clone)/grid") })
        {
            // Scores are read in the order: hi-hat player, snare player, teacher.
            int[] scores = new[] { "小红", "小明", "王老师" }.Select(n => int.Parse(Regex.Match(ranking, "name \"Lv.1 " + n + "\"\n *score \"(\\d+)\"").Groups[1].Value)).ToArray();
            // Forty hi-hat hits beat twenty snare hits, and the teacher's kit is never played, so
            // its score is 0.
            Assert.True(scores[0] > scores[1] && scores[1] > 0 && scores[2] == 0, ranking);
            // The hi-hat player's row must come before the snare player's row.
            Assert.True(ranking.IndexOf("小红", StringComparison.Ordinal) < ranking.IndexOf("小明", StringComparison.Ordinal), ranking);
        }
        // Leaving the A/B loop returns to the song library.
        Assert.Contains("SongLibraryWindow(Clone)", After(output, "show Normal"));
        // The lesson just ended is the class's only record, so the count is 1.
        Assert.Contains("        name \"一班\"\n        teacher \"王老师\"\n        count \"1\"\n", After(output, "show ClassRoomWindow(Clone)"));
        Assert.Contains("        index \"第1次课\"\n        name \"王老师\"\n", After(output, "show ClassRoomRecordWindow(Clone)"));
        // The lesson's detail lists one entry for each play of the song in class: the drum run and
        // the A/B run.
        string detail = After(output, "show ClassRoomRecordDetailWindow(Clone)");
        Assert.Contains("        index \"1\"\n        songName \"小星星\"\n        studyMode \"鼓谱模式\"\n", detail);
        Assert.Contains("        index \"2\"\n        songName \"小星星\"\n", detail);
    }
}
