using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Aliyun.OSS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[CollectionDefinition("Cloud", DisableParallelization = true)]
public class CloudCollection { }

/// <summary>
/// Runs AliYunManager's own update-list read and downloads against the shipped cloud folder
/// (stubs/Aliyun.OSS/cloud), calling it as StartWindow.Init and LoadingWindow.LoadingNext do, with the
/// local file roots in a temp folder. A fresh AliYunManager per test; the platform is the default
/// WindowsPlayer. Run alone: RunWithUnity's queue is drained by whoever ticks the engine.
/// </summary>
[Collection("Cloud")]
public class AliYunManagerTests
{
    /// <summary>The cloud's MidaFenDaRen folder, found as OssClient finds its root.</summary>
    private static readonly string cloud = Path.Combine(
        Environment.GetEnvironmentVariable("OSS_STUB_ROOT") is string root && root != string.Empty
            ? root
            : typeof(OssClient).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "OssStubRoot").Value,
        "lvdongdaren2", "MidaFenDaRen");

    internal static string Cloud(string key) => Path.Combine(cloud, key);

    private static AliYunManager NewManager(string root)
    {
        // GameStart registers the two effect bundles and makes RunWithUnity (which finds the start
        // scene's canvas) before any download; the worker threads read the one and report through the other.
        BaseUIWindowTests.StartCanvas();
        if (ResLoadManager.GetInstance(null).resourceBundle.Count == 0) ResLoadManager.GetInstance(null).Init();
        RunWithUnity.GetInstance(null);
        AliYunManager aliyun = new AliYunManager { rootPath = root + "/", outPut = new GameObject("AliYunManagerTests").AddComponent<Text>() };
        aliyun.AssetFilePathInit(root);
        return aliyun;
    }

    /// <summary>Waits for the worker thread's report and lets RunWithUnity.Update run the call-back.</summary>
    private static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            if (RunWithUnity.GetInstance(null).handleQueue.Count > 0) Engine.Tick();
            else Thread.Sleep(10);
        }
        Assert.True(done());
    }

    [Fact]
    public void UpdateListsQueueChangedAndMissingFilesAndNotUnchangedOnes()
    {
        // Every listed Ver is the MD5 of the file it names (Name is relative to MidaFenDaRen/).
        foreach (string list in new[] { "LDUpdateList.xml", "WindowsUpdate/UpdateList.xml", "AndroidUpdate/UpdateList.xml" })
        {
            foreach (XmlNode file in new XmlFileFuction(Cloud(list)).GetXmlNodeList("AutoUpdater/Files"))
                Assert.Equal(file.Attributes["Ver"].Value, FileTool.ComputeContentMd5(Cloud(file.Attributes["Name"].Value.Replace('\\', '/'))));
        }

        string root = Path.Combine(Path.GetTempPath(), "AliYunManagerTests_" + Guid.NewGuid().ToString("N"));
        try
        {
            // Bundles: starboom as in the cloud, androidfruithitanim changed, AutoUpdate.exe missing.
            // Song 101 as in the cloud; song 102's chart changed and its voice missing.
            Directory.CreateDirectory(root + "/Effect");
            Directory.CreateDirectory(root + "/LDMIDI");
            Directory.CreateDirectory(root + "/Voice");
            File.Copy(Cloud("WindowsUpdate/starboom"), root + "/Effect/starboom");
            File.WriteAllText(root + "/Effect/androidfruithitanim", "an older bundle");
            File.Copy(Cloud("LDMIDI/101.ldmid"), root + "/LDMIDI/101.ldmid");
            File.Copy(Cloud("Voice/101.ogg"), root + "/Voice/101.ogg");
            File.WriteAllText(root + "/LDMIDI/102.ldmid", "an older chart");
            AliYunManager aliyun = NewManager(root);

            // StartWindow.Init: both lists read, the bundles and the updater checked.
            bool listed = false;
            aliyun.RequestOssFile(() => listed = true);
            RunUntil(() => listed);
            Assert.True(aliyun.BoolUpdateEffect());
            Assert.Equal(2, aliyun.CurrentUpdateCount);
            Assert.True(aliyun.BoolExistOGG("G106.ldmid") && aliyun.BoolExistOGG("105.ogg"));

            bool downloaded = false;
            aliyun.DownLoadUpdateFile(() => downloaded = true);
            RunUntil(() => downloaded);
            Assert.Equal(FileTool.ComputeContentMd5(Cloud("WindowsUpdate/androidfruithitanim")), FileTool.ComputeContentMd5(root + "/Effect/androidfruithitanim"));
            Assert.Equal(FileTool.ComputeContentMd5(Cloud("WindowsUpdate/AutoUpdate.exe")), FileTool.ComputeContentMd5(root + "/AutoUpdate.exe"));

            // LoadingWindow.LoadingNext: nothing to fetch for song 101; chart and voice for song 102.
            Assert.False(aliyun.BoolUpdateVoice("101", 1));
            Assert.True(aliyun.BoolUpdateVoice("102", 1));
            Assert.Equal(2, aliyun.CurrentUpdateCount);
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void AChartMissingFromTheCloudReportsAnErrorAndNeverCompletes()
    {
        string root = Path.Combine(Path.GetTempPath(), "AliYunManagerTests_" + Guid.NewGuid().ToString("N"));
        try
        {
            AliYunManager aliyun = NewManager(root);
            // A song with no chart in the cloud: the missing local chart is queued all the same.
            Assert.True(aliyun.BoolUpdateVoice("999", 1));

            // GetObject throws OssException NoSuchKey; DownLoadFile retries once, then queues an error
            // (RunWithUnity shows the requestTimeout tip) and never the completion.
            bool completed = false;
            aliyun.DownLoadUpdateFile(() => completed = true);
            Queue<ResultType> queue = RunWithUnity.GetInstance(null).handleQueue;
            for (int i = 0; i < 1000 && queue.Count == 0; i++) Thread.Sleep(10);
            Assert.Equal(new[] { ResultType.error }, queue.ToArray());
            // Not ticked: the tip would stay open in the UIManager that other tests share.
            queue.Clear();
            RunWithUnity.GetInstance(null).OnComplete = null;
            Assert.False(completed);
            Assert.Equal(1, aliyun.CurrentUpdateIndex);
            Assert.False(File.Exists(root + "/LDMIDI/999.ldmid"));
        }
        finally
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }
    }
}
