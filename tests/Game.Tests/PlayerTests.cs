using System;
using System.Diagnostics;
using System.IO;
using MidaFenServer;
using Xunit;

/// <summary>The start as a user runs it: the Player in its own process with a console script, the server stand-in here.</summary>
public class PlayerTests
{
    /// <summary>Runs the Player (WindowsPlayer) with the script in a fresh data and persistent folder; returns what it printed.</summary>
    internal static string RunPlayer(string script, params string[] flags)
    {
        GameServer server = new GameServer();
        server.Log = TextWriter.Null;
        int port = server.Start(0);
        string dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        try
        {
            Directory.CreateDirectory(dir + "/Data");
            File.WriteAllText(dir + "/Data/ip.txt", "http://127.0.0.1:" + port + "/\n");
            File.WriteAllText(dir + "/script.txt", script);
            ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            foreach (string a in new[] { "exec", Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", dir + "/Data",
                "--persistent", dir + "/Persistent", "--script", dir + "/script.txt" }) start.ArgumentList.Add(a);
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
