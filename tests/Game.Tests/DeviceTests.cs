using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AndroidPlugins;
using UnityEngine;
using Xunit;

/// <summary>These tests set the shared engine and game state (platform, MIDI state): none run beside them.</summary>
[CollectionDefinition("Devices", DisableParallelization = true)]
public class DevicesCollection { }

/// <summary>
/// Drum hits from the device stand-ins (DeviceStandIns.Hit, as the console's `midi` command) through the
/// game's own GetWindowsDevice (winmm callback) and AndroidInterface (AndroidBackFunc json).
/// </summary>
[Collection("Devices")]
public class DeviceTests
{
    static GameManager Game => Singleton<GameManager>.Instance;

    /// <summary>Runs the test on that platform, playing, with that sound module; restores what it changed.</summary>
    static void Playing(RuntimePlatform platform, int soundModule, Action test)
    {
        RuntimePlatform oldPlatform = Application.platform;
        MidiState oldState = Game.currentMidiState;
        VoiceSetInfo oldVoice = Game.voiceSetInfo;
        Application.platform = platform;
        Game.currentMidiState = MidiState.Play;
        Game.voiceSetInfo = new VoiceSetInfo { soundModule = soundModule };
        try { test(); }
        finally
        {
            Application.platform = oldPlatform;
            Game.currentMidiState = oldState;
            Game.voiceSetInfo = oldVoice;
            ValrerelDrumNoteSignal.UpdateDrumNoteSignal();
        }
    }

    /// <summary>(pad, velocity, device handle) of the hits GetWindowsDevice has queued; clears the queue.</summary>
    static List<(DrumNoteSignal, int, IntPtr)> TakeWindowsHits()
    {
        var queue = (IEnumerable)typeof(GetWindowsDevice).GetField("DrumNoteSignalList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var hits = queue.Cast<object>().Select(h => ((DrumNoteSignal)Field(h, "DrumNoteSignal"), (int)Field(h, "power"), (IntPtr)Field(h, "deviceNumber"))).ToList();
        GetWindowsDevice.GetInstance().ClearDeviceMidiInfo();
        return hits;
    }

    static object Field(object o, string name) => o.GetType().GetField(name).GetValue(o);

    [Fact]
    public void WinmmNoteOnIsQueuedAsThePadOfTheSoundModuleAndTheKitsHandle()
    {
        Playing(RuntimePlatform.WindowsPlayer, 2, () =>
        {
            DeviceStandIns.Install(new[] { "kit A", "kit B" });
            GetWindowsDevice.GetInstance();
            GetWindowsDevice.OpenDevice();

            // Module 2 sends 38 to the snare and 49 to the second crash.
            DeviceStandIns.Hit(38, 100, 0);
            DeviceStandIns.Hit(49, 90, 1);
            var hits = TakeWindowsHits();
            Assert.Equal(new[] { (DrumNoteSignal.SNARE, 100), (DrumNoteSignal.CRASH2, 90) }, hits.Select(h => (h.Item1, h.Item2)));
            Assert.NotEqual(IntPtr.Zero, hits[0].Item3);
            Assert.NotEqual(hits[0].Item3, hits[1].Item3);

            // Module 3 is the user's table (the first entry for a note wins); notes not in it are dropped.
            Game.voiceSetInfo.soundModule = 3;
            Game.voiceSetInfo.DrumNoteSignal = new List<SetDrumMoudle>
            {
                new SetDrumMoudle { key = 60, value = (int)DrumNoteSignal.KICK },
                new SetDrumMoudle { key = 60, value = (int)DrumNoteSignal.TOM1 },
            };
            ValrerelDrumNoteSignal.UpdateDrumNoteSignal();
            DeviceStandIns.Hit(60, 100, 0);
            DeviceStandIns.Hit(38, 100, 0);
            Assert.Equal(new[] { DrumNoteSignal.KICK }, TakeWindowsHits().Select(h => h.Item1));
        });
    }

    [Fact]
    public void WinmmHitAtTheVelocityThresholdIsDropped()
    {
        Playing(RuntimePlatform.WindowsPlayer, 1, () =>
        {
            DeviceStandIns.Install(null);
            GetWindowsDevice.GetInstance();
            GetWindowsDevice.OpenDevice();
            DeviceStandIns.Hit(38, 35, 0);
            DeviceStandIns.Hit(36, 36, 0);
            Assert.Equal(new[] { (DrumNoteSignal.KICK, 36) }, TakeWindowsHits().Select(h => (h.Item1, h.Item2)));
        });
    }

    [Fact]
    public void DrumSignalSourceQueuesAStrikeButNotThePadsRelease()
    {
        Playing(RuntimePlatform.WindowsPlayer, 1, () =>
        {
            DeviceStandIns.Install(null);
            DrumSignalSource source = DrumSignalSource.GetInstance();
            var queue = (IEnumerable)typeof(DrumSignalSource).GetField("drumSignalList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            try
            {
                // A snare strike, then its release: a note-on with velocity 0.
                DeviceStandIns.Hit(38, 100, 0);
                DeviceStandIns.Hit(38, 0, 0);
                Assert.Single(queue.Cast<object>());
            }
            finally { UnityEngine.Object.DestroyImmediate(source.gameObject); }
        });
    }

    [Fact]
    public void AndroidHitArrivesThroughAndroidBackFuncAndAScanListsTheKits()
    {
        Playing(RuntimePlatform.Android, 1, () =>
        {
            DeviceStandIns.Install(new[] { "kit A" });
            AndroidInterface android = AndroidInterface.GetInstance();
            var queue = (Queue<MidiDeviceInfo>)typeof(AndroidInterface).GetField("noteQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(android);
            try
            {
                // As the game scene opens it: count the devices, open MIDI; then a hit and a too soft one.
                Assert.Equal(1, android.GetDeviceCount());
                android.OpenMidiDevice();
                DeviceStandIns.Hit(38, 100, 0);
                DeviceStandIns.Hit(38, 20, 0);
                Assert.Equal(new[] { (38, 100) }, queue.Select(h => (h.note, h.dynamics)));

                // Stopped, the plug-in sends nothing.
                android.StopSendMidi();
                DeviceStandIns.Hit(38, 100, 0);
                Assert.Single(queue);

                // A Bluetooth scan reports the kit to BlueToothDeviceInfo.
                new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call("DiscoveryBlueTooth");
                Assert.Equal("kit A", Game.bluetoothDeviceList["02:00:00:00:00:01"]);
            }
            finally
            {
                queue.Clear();
                Game.bluetoothDeviceList.Clear();
                UnityEngine.Object.DestroyImmediate(android.gameObject);
            }
        });
    }
}
