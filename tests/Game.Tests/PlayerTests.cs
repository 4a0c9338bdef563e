// The usings the test files share, and the helpers below (LogIn, Shown, After, NoFault, Post, Token) by their bare names.
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using MidaFenServer;
global using Xunit;
global using static PlayerTests;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;

/// <summary>The start as a user runs it: the Player in its own process with a console script, the server stand-in here.</summary>
public class PlayerTests
{
    /// <summary>Runs the Player with the script in a fresh data and persistent folder; returns what it printed.</summary>
    internal static string RunPlayer(string script, params string[] flags)
    {
        return RunPlayer(script, null, flags);
    }

    /// <summary>As above; setup first gets the server stand-in (e.g. to grant coins). "--platform Android" runs the mobile paths.</summary>
    internal static string RunPlayer(string script, Action<GameServer> setup, params string[] flags)
    {
        GameServer server = new GameServer();
        server.Log = TextWriter.Null;
        int port = server.Start(0);
        if (setup != null) setup(server);
        string dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        bool android = Array.IndexOf(flags, "Android") > 0;
        try
        {
            // ip.txt where the game's InitAddress reads it: dataPath, or on Android the storage root's MidaFenDaRen.
            string ipFolder = android ? dir + "/storage/MidaFenDaRen" : dir + "/Data";
            Directory.CreateDirectory(ipFolder);
            Directory.CreateDirectory(dir + "/Data");
            File.WriteAllText(ipFolder + "/ip.txt", "http://127.0.0.1:" + port + "/");
            File.WriteAllText(dir + "/script.txt", script);
            ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            // The Windows programs the game starts (cmd.exe, explorer.exe): their stand-ins first on the PATH, as stubs/start puts them.
            start.Environment["PATH"] = typeof(PlayerTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "WindowsPrograms").Value
                + ":" + Environment.GetEnvironmentVariable("PATH");
            foreach (string a in new[] { "exec", Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", dir + "/Data",
                "--persistent", android ? dir + "/storage/Android/data/com.lantarex.cn/files" : dir + "/Persistent",
                "--script", dir + "/script.txt" }) start.ArgumentList.Add(a);
            foreach (string a in flags) start.ArgumentList.Add(a);
            using (Process p = Process.Start(start))
            {
                var error = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000), "the Player did not end");
                return output + error.Result;
            }
        }
        finally
        {
            server.Stop();
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// The console lines that log in from the start window, then wait 3 s or until the main window shows,
    /// and close the sign-in page the first log-in of the day opens if asked.
    /// </summary>
    internal static string LogIn(string account, string password = "123456", bool untilMainWindow = false, bool closeDailyTask = false) =>
        "until Btn_Login\nclick Btn_Login\ntype InputFieldAccount " + account + "\ntype InputFieldPassword " + password + "\nclick Btn_Sure\n"
        + (untilMainWindow ? "until MainWindow(Clone)\n" : "wait 3\n") + (closeDailyTask ? "click DailyTaskWindow(Clone)/Btn_Back\n" : "");

    /// <summary>
    /// The lines the nth `show PATH` printed (up to the next command; "" for a plain `show`); nth -1 is the last.
    /// lastLineEnd false leaves out the end of the last line.
    /// </summary>
    internal static string Shown(string output, string path, int nth = 0, bool lastLineEnd = true)
    {
        string echo = ("> show " + path).TrimEnd() + "\n";
        int start = nth < 0 ? output.LastIndexOf(echo, StringComparison.Ordinal) : -1;
        for (int i = 0; i <= nth; i++)
        {
            start = output.IndexOf(echo, start + 1, StringComparison.Ordinal);
            if (start < 0) break;
        }
        Assert.True(start >= 0, "no show " + path);
        start = output.IndexOf('\n', start) + 1;
        int end = output.IndexOf("\n> ", start, StringComparison.Ordinal);
        return output.Substring(start, (end < 0 ? output.Length : end + (lastLineEnd ? 1 : 0)) - start);
    }

    /// <summary>What the last (or first) run of the command printed: from its echo to the next command.</summary>
    internal static string After(string output, string command, bool last = true)
    {
        int at = last ? output.LastIndexOf("> " + command + "\n", StringComparison.Ordinal) : output.IndexOf("> " + command + "\n", StringComparison.Ordinal);
        Assert.True(at >= 0, "no command " + command);
        int end = output.IndexOf("\n> ", at + 2, StringComparison.Ordinal);
        return end < 0 ? output.Substring(at) : output.Substring(at, end + 1 - at);
    }

    /// <summary>No exception and no fault the Player reports ("!! "); orNullReply: no request left without a reply ("Error: NULL") either.</summary>
    internal static void NoFault(string output, bool orNullReply = false)
    {
        Assert.DoesNotContain("Exception", output);
        Assert.DoesNotContain("!! ", output);
        if (orNullReply) Assert.DoesNotContain("Error: NULL", output);
    }

    /// <summary>Posts a form to the server stand-in as the client does (data a test makes before or after the Player runs).</summary>
    internal static JsonNode Post(GameServer server, string path, params string[] fields)
    {
        var form = new List<KeyValuePair<string, string>>();
        for (int i = 0; i < fields.Length; i += 2) form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
        using (var http = new HttpClient())
            return JsonNode.Parse(http.PostAsync("http://127.0.0.1:" + server.Port + "/midafen/" + path + ".htmls", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
    }

    /// <summary>The token a log-in with the seed password gets.</summary>
    internal static string Token(GameServer server, string account) => (string)Post(server, "login/login", "userAccount", account, "passWord", "123456")["serviceInfo"]["token"];
}
