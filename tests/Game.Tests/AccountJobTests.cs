/*
 * The tests drive the game's Player with a script of console commands (until, wait, click, type,
 * show, quit) through PlayerTests.RunPlayer, run against a GameServer that each test can set up
 * first, then assert on the text the show commands printed and on files the Player wrote. Tests
 * that touch disk use their own folder named by a fresh GUID in the temp folder and delete it in
 * finally, so runs do not share state. RunWithSms feeds the script through a named pipe from a
 * background thread, so that later parts of the script can carry the SMS code the server only
 * sends once the earlier part has asked for it.
 */
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Start-up (update check, bundles, the forced notice), log in (saved account and auto-login, log out),
/// register, reset and change the password, personal centre and avatar, heartbeat and scrolling notices, run
/// from the start; then the error paths of the forms they rest on.
/// </summary>
public class AccountJobTests
{
    /// <summary>
    /// It opens the settings from the title bar, logs out and gives the change a second. It keeps
    /// its trailing newline because tests join it to other script text with +.
    /// </summary>
    const string LogOut = "click Title/Btn_Set\nclick SetBg/ExitAccount\nwait 1\n";

    /// <summary>
    /// mkfifo comes from the C library, so RunWithSms needs a host that has libc; it returns 0 on
    /// success.
    /// </summary>
    [DllImport("libc", SetLastError = true)]
    static extern int mkfifo(string path, uint mode);

    /// <summary>
    /// The console fed through a named pipe a part at a time, as a user types: each later part waits for the next SMS
    /// code the server sends to phone (the user reads it off the server's console) and gets it.
    /// </summary>
    internal static string RunWithSms(string phone, Action<GameServer> setup, string first, params Func<string, string>[] then)
    {
        // A fresh name per call, so tests running at the same time never open the same pipe.
        string fifo = Path.Combine(Path.GetTempPath(), "console-" + Guid.NewGuid().ToString("N"));
        // 0x180 is mode 0600, read and write for the owner only; any result but 0 fails the test
        // before the Player starts.
        Assert.Equal(0, mkfifo(fifo, 0x180));
        try
        {
            // The empty inline script is unused here: --script points the Player at the pipe
            // instead. The writer thread is started from the setup callback because that is where
            // the server s, whose SmsCode it polls, is at hand.
            return PlayerTests.RunPlayer("", s =>
            {
                if (setup != null) setup(s);
                new Thread(() =>
                {
                    // Opening a FIFO for writing blocks until the Player opens it for reading.
                    // AutoFlush sends each part as soon as it is written, so the Player can act on
                    // it while the thread waits for the next code.
                    using (StreamWriter console = new StreamWriter(fifo) { AutoFlush = true })
                    {
                        console.Write(first);
                        string last = null;
                        foreach (Func<string, string> part in then)
                        {
                            string code = null;
                            // This polls every 100 ms, up to 600 tries (about 60 s), for a code
                            // sent to phone that differs from the one handed to the previous part.
                            // If time runs out, code holds whatever SmsCode last gave, and the
                            // part still gets it.
                            for (int i = 0; i < 600 && ((code = s.SmsCode(phone)) == null || code == last); i++) Thread.Sleep(100);
                            // last becomes the code just used, so the next part waits for a newer
                            // one. For example, the code for a password change must differ from
                            // the reset's.
                            console.Write(part(last = code));
                        }
                    }
                }) { IsBackground = true }.Start();
            }, "--script", fifo);
        }
        finally
        {
            // By now RunPlayer has returned, so the Player is done with the pipe and its name can
            // go.
            File.Delete(fifo);
        }
    }

    /// <summary>A server log that hands each line on (the tests' own watch on what the server answered).</summary>
    class LineWriter : TextWriter
    {
        readonly Action<string> line;
        public LineWriter(Action<string> line) { this.line = line; }
        public override Encoding Encoding => Encoding.UTF8;
        /// <summary>
        /// Only WriteLine(string) is overridden, so the callback gets the server's log one line at
        /// a time. Writes made any other way end in TextWriter's empty Write(char) and are dropped.
        /// </summary>
        public override void WriteLine(string value) => line(value);
    }

    [Fact]
    public void StartUpFetchesTheUpdatesAndLoadsTheBundlesThenShowsTheLogIn()
    {
        // The Player's data folder is the test's, so the updated files (beside it) stay to be read.
        string root = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        try
        {
            Directory.CreateDirectory(root + "/Data");
            // The setup writes ip.txt into the Player's data folder with the test server's port,
            // which points the Player at this server. until Btn_Login then waits for the log-in
            // form before the bare show.
            string output = PlayerTests.RunPlayer("wait 0.1\nshow StartWindow(Clone)\nuntil Btn_Login\nshow\nquit",
                s => File.WriteAllText(root + "/Data/ip.txt", "http://127.0.0.1:" + s.Port + "/"), "--data", root + "/Data");
            NoFault(output);
            // On Windows: Logo1, and none of the iOS tips, the forced notice or the Android agreement.
            Assert.Equal("StartWindow(Clone)\n  Logo1\n  loadTime\n  Process\n  output\n  quit\n", Shown(output, "StartWindow(Clone)"));
            // The bare show prints the whole scene: the log-in window sits two levels deep (four
            // spaces) and the start window is gone.
            string login = Shown(output, "");
            Assert.Contains("\n    LoginWindow(Clone)\n", login);
            Assert.Contains("\n      version \"V1.0\"\n", login);
            Assert.DoesNotContain("StartWindow", login);
            // Each updated file must equal, byte for byte, the cloud's copy under WindowsUpdate/
            // plus its file name, and must lie under root, beside Data rather than in it.
            foreach (string file in new[] { "AutoUpdate.exe", "LDAssetFile/Effect/starboom", "LDAssetFile/Effect/androidfruithitanim" })
                Assert.Equal(File.ReadAllBytes(AliYunManagerTests.Cloud("WindowsUpdate/" + Path.GetFileName(file))), File.ReadAllBytes(Path.Combine(root, file)));
        }
        finally
        {
            // This deletes the whole tree, including the files the update wrote beside Data.
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void AnOlderVersionDownloadsTheZipAndStartsAutoUpdateWhichThisHostCannotRun()
    {
        // The server announces 1.0 (seed.json); this build says 0.9.
        string root = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        try
        {
            Directory.CreateDirectory(root + "/Data");
            // until /3" waits for the first printed text with that ending. --version 0.9 makes the
            // build older than the server's 1.0, and wait 3 lets the zip arrive and the start of
            // AutoUpdate.exe fail.
            string output = PlayerTests.RunPlayer("until /3\"\nshow StartWindow(Clone)/displayUpdate\nwait 3\nshow Normal\nquit",
                s => File.WriteAllText(root + "/Data/ip.txt", "http://127.0.0.1:" + s.Port + "/"), "--data", root + "/Data", "--version", "0.9");
            // The download counter must read one digit over 3 when it is shown.
            Assert.Matches("^displayUpdate \"[0-9]/3\"\n$", Shown(output, "StartWindow(Clone)/displayUpdate"));
            Assert.Equal(File.ReadAllBytes(AliYunManagerTests.Cloud("WindowsUpdate/MidaFenDaRen.zip")), File.ReadAllBytes(root + "/MidaFenDaRen.zip"));
            // The start of the downloaded AutoUpdate.exe fails here; the Player logs it as Unity does and goes on.
            Assert.Contains("Exception: System.ComponentModel.Win32Exception (13): An error occurred trying to start process '" + root + "/AutoUpdate.exe'",
                After(output, "wait 3"));
            // The start window is still under Normal after the failed process start.
            Assert.StartsWith("Normal\n  StartWindow(Clone)\n", Shown(output, "Normal"));
            Assert.Contains("> quit\nApplication.Quit()", output);
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void ForcedNoticeStopsTheStartAndItsButtonQuits()
    {
        // The server is set to force a notice before the Player starts; wait 2 gives the start
        // time to fetch it.
        string output = PlayerTests.RunPlayer("wait 2\nshow newVersion\nclick newVersion/sure",
            s => s.ForceNotice("系统维护中", "请于 18:00 后再登录"));
        NoFault(output);
        // The title and body are joined by a newline, and the body's plain spaces come out as
        // no-break spaces (U+00A0).
        Assert.Equal("newVersion\n  sure\n  Scrollbar\n  content\n    grid\n      contData \"系统维护中\\n请于\u00A018:00\u00A0后再登录\"\n",
            Shown(output, "newVersion"));
        // No log-in window is made at any point while the notice is up.
        Assert.DoesNotContain("LoginWindow", output);
        // The notice's sure button quits the application at once.
        Assert.Contains("> click newVersion/sure\nApplication.Quit()\n", output);
    }

    [Fact]
    public void AndroidStartWaitsForTheAgreementWhichTheLogInThenDoesNotAskAgain()
    {
        // --platform Android makes the start show the agreement (Context). The show Normal comes
        // before the click on close, so it records the scene while the start is still waiting.
        string output = PlayerTests.RunPlayer("wait 1\nshow StartWindow(Clone)/Context\nshow Normal\nclick Context/close\n"
            + "until Btn_Login\nshow LoginWindow(Clone)\nquit", "--platform", "Android");
        NoFault(output);
        Assert.Equal("Context\n  close\n  no\n", Shown(output, "StartWindow(Clone)/Context"));
        // Before close is clicked, Normal holds no log-in window: the start waits on the
        // agreement.
        Assert.DoesNotContain("LoginWindow", Shown(output, "Normal"));
        string login = Shown(output, "LoginWindow(Clone)");
        Assert.StartsWith("LoginWindow(Clone)\n  Btn_Register\n  Logo\n  Btn_Login\n", login);
        // Once the agreement is closed on start, the log-in window does not carry a second one.
        Assert.DoesNotContain("\n  Context\n", login);
    }

    [Fact]
    public void LogInIsSavedForTheNextStartUntilTheUserLogsOut()
    {
        // One persistent folder is shared by all three runs, so the account saved in the first run
        // is read by the second, and its removal by the third.
        string persistent = Path.Combine(Path.GetTempPath(), "account-" + Guid.NewGuid().ToString("N"));
        try
        {
            string first = PlayerTests.RunPlayer(LogIn("13900000002", "123456") + "show Title/Frame\nquit", "--persistent", persistent);
            NoFault(first);
            Assert.Equal("Frame\n  Name \"小明\"\n  Head\n  UseType \"普通用户\"\n", Shown(first, "Title/Frame"));

            // The next start offers the saved account; "switch" shows the empty form, back offers it again.
            string second = PlayerTests.RunPlayer(string.Join("\n", "until AutomaticLogin", "show AutomaticLogin",
                "click SwitchAccount", "show LoginBg", "click LoginBg/BackBtn", "click clickScreen", "wait 3", "show Title/Frame/Name",
                LogOut + "show LoginWindow(Clone)", "quit"), "--persistent", persistent);
            NoFault(second);
            Assert.Equal("AutomaticLogin\n  account \"账号  13900000002\"\n", Shown(second, "AutomaticLogin"));
            // After SwitchAccount, both fields are empty even though an account is saved.
            Assert.Contains("\n  InputFieldAccount [input \"\"]\n  InputFieldPassword [input \"\"]\n", Shown(second, "LoginBg"));
            // Back, then clickScreen, leads with the offered account to the title bar; wait 3 lets
            // the reply arrive first.
            Assert.Equal("Name \"小明\"\n", Shown(second, "Title/Frame/Name"));
            string loggedOut = Shown(second, "LoginWindow(Clone)");
            Assert.Contains("\n  Btn_Login\n", loggedOut);
            Assert.DoesNotContain("AutomaticLogin", loggedOut);

            // Logged out: the saved account is gone on the next start too.
            string third = PlayerTests.RunPlayer("until Btn_Login\nshow LoginWindow(Clone)\nquit", "--persistent", persistent);
            NoFault(third);
            Assert.DoesNotContain("AutomaticLogin", Shown(third, "LoginWindow(Clone)"));
        }
        finally
        {
            // The check guards the case where the Player never created the folder.
            if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
        }
    }

    [Fact]
    public void LogInFormRejectsAnEmptyAccountAndAShortPasswordAndShowsTheServersWrongPasswordTip()
    {
        // The first two tries are stopped by the form itself (an empty account, then a five-digit
        // password); the third sends 654321, which the server refuses.
        string output = PlayerTests.RunPlayer("until Btn_Login\nclick Btn_Login\nclick Btn_Sure\nshow Toast\nwait 3\n"
            + "type InputFieldAccount 13900000002\ntype InputFieldPassword 12345\nclick Btn_Sure\nshow Toast\nwait 3\n"
            + "type InputFieldPassword 654321\nclick Btn_Sure\nshow TipsWindow(Clone)\nwait 3\nshow Normal\nquit");
        NoFault(output);
        Assert.Equal("Toast\n  Text \"请输入正确账号\"\n", Shown(output, "Toast"));
        // The index 1 picks the second show of Toast, after the first toast has had wait 3 to go.
        Assert.Equal("Toast\n  Text \"请输入正确密码\"\n", Shown(output, "Toast", 1));
        Assert.Contains("ToastBG \"账号密码错误,请重新输入\"", Shown(output, "TipsWindow(Clone)"));
        // The refused log-in leaves no main window.
        Assert.DoesNotContain("MainWindow", Shown(output, "Normal"));
    }

    [Fact]
    public void RegisterWithTheSmsCodeThenTheNewAccountLogsIn()
    {
        // The first part runs up to the code request. The one later part types the code the server
        // sent to 13900000009, finishes the form and logs in with the new account.
        string output = RunWithSms("13900000009", null,
            string.Join("\n", "until Btn_Login", "click Btn_Login", "click LoginBg/Btn_register", "type content/name 小李",
                "type content/phone 13900000009", "click btn_getCode", "wait 1", "show againGet", ""),
            code => string.Join("\n", "type content/code " + code, "type content/password 654321", "type content/surePassword 654321",
                "click btn_sure", "show Tip", "wait 60", "show RegisterWindow(Clone)/btn_getCode", "click Tip/sure",
                "type InputFieldAccount 13900000009", "type InputFieldPassword 654321", "click Btn_Sure", "wait 3",
                "show Title/Frame/Name", "show Title/MidafenFrame", "show Title/Frame/UseType", "quit", ""));
        NoFault(output);
        // One second after the request, the resend countdown reads 59.
        Assert.Equal("againGet\n  time \"59\"\n", Shown(output, "againGet"));
        Assert.Equal("Tip\n  sure\n  registContent\n", Shown(output, "Tip"));
        // After wait 60 the countdown is over, and btn_getCode is shown with no child.
        Assert.Equal("btn_getCode\n", Shown(output, "RegisterWindow(Clone)/btn_getCode"));
        Assert.Equal("Name \"小李\"\n", Shown(output, "Title/Frame/Name"));
        // a new account has no coins and no VIP
        Assert.Equal("MidafenFrame\n  Midafen \"0\"\n", Shown(output, "Title/MidafenFrame"));
        Assert.Equal("UseType \"普通用户\"\n", Shown(output, "Title/Frame/UseType"));
    }

    [Fact]
    public void RegisterShowsTheGamesMessagesForATakenPhoneAWrongCodeAndUnequalPasswords()
    {
        // 13900000002 is taken, so the game rejects it both at the code request and at submit,
        // with two wordings. Only then does the phone change to 13900000008, whose code the later
        // part waits for.
        string output = RunWithSms("13900000008", null,
            string.Join("\n", "until Btn_Login", "click Btn_Login", "click LoginBg/Btn_register", "type content/name 小李",
                "type content/phone 13900000002", "click btn_getCode", "show tip/content", "wait 3",
                "type content/code 123456", "type content/password 654321", "type content/surePassword 654321",
                "click btn_sure", "show tip/content", "wait 3",
                "type content/phone 13900000008", "click btn_getCode", ""),
            code => string.Join("\n", "type content/code 000000", "click btn_sure", "show tip/content", "wait 3",
                "type content/code " + code, "type content/surePassword 654322", "click btn_sure", "show tip/content", "quit", ""));
        NoFault(output);
        Assert.Equal("content \"该手机号已注册\"\n", Shown(output, "tip/content"));
        Assert.Equal("content \"该手机号已经注册\"\n", Shown(output, "tip/content", 1));
        // The code 000000 is refused first; the real code then gets past the check, and the
        // unequal confirmation 654322 gives the last message.
        Assert.Equal("content \"请输入正确的验证码\"\n", Shown(output, "tip/content", 2));
        Assert.Equal("content \"两次输入的密码不一致\"\n", Shown(output, "tip/content", 3));
    }

    [Fact]
    public void ResetAForgottenPasswordThenChangeItInThePersonalCentre()
    {
        // There are two later parts: the first waits for the reset's code, and the second for a
        // newer code, sent for the change in the personal centre.
        string output = RunWithSms("13900000004", null,
            string.Join("\n", "until Btn_Login", "click Btn_Login", "click LoginBg/Btn_resetPassword",
                "type content/phone 13900000004", "click btn_getCode", ""),
            code => string.Join("\n", "type content/code " + code, "type content/password 112233", "type content/surePassword 112233",
                "click btn_certain", "show Tip", "click Tip/sure",
                "type InputFieldAccount 13900000004", "type InputFieldPassword 112233", "click Btn_Sure", "wait 3", "show Title/Frame/Name",
                "click Title/Frame", "click ChangePassWord", "show RegisterWindow(Clone)/content", "click btn_getCode", ""),
            code => string.Join("\n", "type content/code " + code, "type content/password 445566", "type content/surePassword 445566",
                "click btn_certain", "show Tip", "click Tip/sure", "click PersonalWindow(Clone)/Btn_Back",
                LogOut + LogIn("13900000004", "112233").Replace("wait 3\n", "show PopUp"), "wait 3",
                "type InputFieldPassword 445566", "click Btn_Sure", "wait 3", "show Title/Frame/Name", "quit", ""));
        NoFault(output);
        Assert.Equal("Tip\n  sure\n  resetContent\n", Shown(output, "Tip"));
        Assert.Equal("Name \"小刚\"\n", Shown(output, "Title/Frame/Name"));
        // The change form fills in the logged-in account's phone.
        Assert.Contains("\n  Text_phone \"13900000004\"\n", Shown(output, "RegisterWindow(Clone)/content"));
        Assert.Equal("Tip\n  sure\n  resetContent\n", Shown(output, "Tip", 1));
        Assert.Contains("ToastBG \"账号密码错误,请重新输入\"", Shown(output, "PopUp"));
        Assert.Equal("Name \"小刚\"\n", Shown(output, "Title/Frame/Name", 1));
    }

    [Fact]
    public void PersonalCentreShowsTheProfileAndVipAndKeepsTheNewAvatar()
    {
        // The setup grants VIP for 13900000003; the expected end date is today plus 30 days,
        // worked out when the test runs.
        string vipEnd = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd");
        string output = PlayerTests.RunPlayer(LogIn("13900000003", "123456") + string.Join("\n",
            "click Btn_Back", "click Title/Frame", "show PersonalWindow(Clone)/BG", "show PersonalWindow(Clone)/UserTime",
            "click ChangeHead", "click HeadPage/window/grid/5", "click HeadPage/confirm", "show PersonalWindow(Clone)/Toast",
            "wait 3", "click PersonalWindow(Clone)/Btn_Back", LogOut + LogIn("13900000003", "123456") + "quit"),
            s => s.GrantVip("13900000003"));
        NoFault(output);
        Assert.Equal("BG\n  Name \"小红\"\n  Level \"Lv.1\"\n  Phone \"13900000003\"\n  Organization \"示范鼓校\"\n  City\n  Integral \"0\"\n"
            + "  LDCoin \"0\"\n  userType \"普通用户\"\n  percent \"0%\"\n", Shown(output, "PersonalWindow(Clone)/BG"));
        Assert.Equal("UserTime \"" + vipEnd + "到期\"\n", Shown(output, "PersonalWindow(Clone)/UserTime"));
        Assert.Equal("Toast\n  Text \"头像修改成功\"\n", Shown(output, "PersonalWindow(Clone)/Toast"));
        // The second log in's reply (the game logs it) carries the new avatar.
        Assert.Contains("\"headNumber\":\"5\"", output.Substring(output.LastIndexOf("> click Btn_Sure", StringComparison.Ordinal)));
    }

    [Fact]
    public void NoticesScrollAndTheHeartbeatTellsOfALogInElsewhere()
    {
        // Another device logs in to the same account as soon as the Player has.
        string output = PlayerTests.RunPlayer(LogIn("13900000002", "123456") + string.Join("\n",
            "click Btn_Back", "show message", "wait 1", "show message", "wait 2", "show message", "until 账号异地登录 60", "show PopUp", "click certain"), s =>
        {
            // once lets only the first 200 reply to login/login start the second device. Without
            // it, that device's own log-in (also logged as login/login -> 200) would start
            // another.
            int once = 0;
            s.Log = new LineWriter(line =>
            {
                // Interlocked.Exchange returns the old value 0 only once, even when log lines come
                // from several server threads. The post runs on a pool thread, so the log call
                // returns at once.
                if (line.EndsWith("login/login -> 200") && Interlocked.Exchange(ref once, 1) == 0)
                    Task.Run(() => new HttpClient().PostAsync("http://127.0.0.1:" + s.Port + "/midafen/login/login.htmls", new FormUrlEncodedContent(
                        new Dictionary<string, string> { ["addressIp"] = "", ["userAccount"] = "13900000002", ["passWord"] = "123456" })).Wait());
            });
        });
        NoFault(output);
        // The first notice (type "1", marked) rolls up and the second rolls in; after the last the list is asked for again.
        Assert.Equal("message\n  messageWindow\n    2\n    1 \"欢迎使用架子鼓课堂！\"\n    3 \"每日签到可以领取积分。\"\n", Shown(output, "message"));
        Assert.Equal("message\n  messageWindow\n    2 \"每日签到可以领取积分。\"\n    1 \"每日签到可以领取积分。\"\n    3 \"每日签到可以领取积分。\"\n",
            Shown(output, "message", 1));
        // After the last notice, the third show ends with the first notice back in slot 3 and the
        // mark.
        Assert.EndsWith("    3 \"欢迎使用架子鼓课堂！\"\n  mark\n", Shown(output, "message", 2));
        // The heartbeat reports the other device's log-in in a PopUp; until waits for its text,
        // with 60 as its limit.
        Assert.Contains("\n      tip \"账号异地登录，请注意账号安全\"\n", Shown(output, "PopUp"));
        // certain quits the application.
        Assert.Contains("> click certain\nApplication.Quit()\n", output);
    }
}
