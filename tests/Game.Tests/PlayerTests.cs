using System;
using System.Diagnostics;
using System.IO;
using MidaFenServer;
using Xunit;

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

    [Fact]
    public void StartWindowUpdatesThenLoginRejectsAnEmptyAccount()
    {
        string output = RunPlayer(string.Join("\n",
            "until Btn_Login",
            "show",
            "click Btn_Login",
            "type InputFieldAccount",
            "type InputFieldPassword 123456",
            "click Btn_Sure",
            "show LoginBg",
            "show Toast",
            "quit"));
        string login = output.Substring(output.IndexOf("> show\n", StringComparison.Ordinal));
        Assert.Contains("\n    LoginWindow(Clone)\n", login);
        Assert.Contains("\n      Btn_Login\n", login);
        Assert.Contains("\n  InputFieldAccount [input \"\"]\n", output);
        Assert.Contains("\n  InputFieldPassword [input \"123456\"]\n", output);
        Assert.Contains("Toast\n  Text \"请输入正确账号\"\n", output);
        Assert.DoesNotContain("Exception", output);
        Assert.DoesNotContain("!! ", output);
    }
}
