/*
 * Drives the game two ways: PlayerTests.RunPlayer starts the Player with console scripts that set
 * options and connect a Bluetooth kit, and the output is read back through Shown. Other tests call
 * the game's types directly through the GameManager singleton and AndroidInterface. Those tests
 * change shared state (voiceSetInfo, Application.platform, the MIDI state, the Bluetooth fields)
 * and put it back in finally blocks. The Devices collection keeps them from running in parallel
 * with other tests in that collection.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Settings (sound module and custom pad table, background, beat, drum kit, delay, sound on/off) and the
/// Bluetooth drum on Android, run from the start; then the rules they rest on, in-process.
/// </summary>
[Collection("Devices")]
public class SettingsJobTests
{
    /// <summary>From the main window: song 101 (snare on every second beat, 8 in all) in Taste mode, hitting NOTE every 0.1 s to the end.</summary>
    static string PlaySnareSpam(int note) =>
        "click mode/pop\nwait 1\nclick grid/library\nwait 2\nclick Style/48\nwait 2\nclick grid/小星星\nclick BtnList/taste\nwait 2\n"
        + string.Concat(Enumerable.Repeat("midi " + note + " 100\nwait 0.1\n", 120))
        + "show GameOverWindow(Clone)/result\n";

    [Fact]
    public void SettingsChosenInTheMenuAreInForceAfterANewStart()
    {
        // One persistent folder is shared by both runs, so the second start reads what the first
        // one saved; RunPlayer deletes only its own folder, so this one is removed in finally.
        string persistent = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
        try
        {
            // The custom table: the kit's note 40 recorded on pad 2 (the snare), module 3, beat 1, background 2, kit 3, delay 250 ms, sound off.
            string first = PlayerTests.RunPlayer(LogIn("13900000002") + string.Join("\n",
                "click Title/Btn_Set", "click SetBg/Module", "click MoudleBG/define", "wait 1",
                "click SetModulerWindow(Clone)/Window/grid/2", "midi 40 100", "show SetModulerWindow(Clone)/Window/grid/2",
                "click save", "click Tip/confirm", "click ModleSet/3", "click MoudleBG/close",
                "click SetBg/BeatSet", "click BeatSet/1", "click BeatSet/close",
                "click SetBg/BGSet", "click BGSet/BGSet/2", "click BGSet/close",
                "click SetBg/DrumSet", "wait 1", "show DrumSetWindow(Clone)/Window/grid", "click DrumSetWindow(Clone)/Window/grid/3",
                "show DrumSetWindow(Clone)/Window/grid", "click btn_back",
                "click SetBg/DelaySet", "wait 1", "drag DelaySetWindow(Clone)/Slider 250", "click btn_save", "show DelaySetWindow(Clone)/time", "click btn_back",
                "click Title/Voice_Set", "quit"), "--persistent", persistent);
            NoFault(first);
            // The note recorded on pad 2 is listed under the pad as 40 with the label "midi\n#40".
            Assert.Contains("40 \"midi\\n#40\"", Shown(first, "SetModulerWindow(Clone)/Window/grid/2"));
            Assert.Contains("1 [on]", Shown(first, "DrumSetWindow(Clone)/Window/grid"));
            // nth 1 is the second listing of the kit grid, taken after kit 3 was clicked; the
            // first listing had kit 1 on.
            Assert.StartsWith("grid\n  1 [off]\n  2 [off]\n  3 [on]\n", Shown(first, "DrumSetWindow(Clone)/Window/grid", 1));
            // A drag to 250 ms shows as 0.25 (seconds).
            Assert.Equal("time \"0.25\"\n", Shown(first, "DelaySetWindow(Clone)/time"));

            // A new start (saved account): the choices are shown again (the delay saved again as it stands) and the kit's 40 scores on the snare.
            string second = PlayerTests.RunPlayer(string.Join("\n",
                "until clickScreen", "click clickScreen", "wait 3", "show Title/Voice_Set",
                "click Title/Btn_Set", "click SetBg/Module", "show MoudleBG/ModleSet", "click MoudleBG/close",
                "click SetBg/BeatSet", "show Title/Bounced/BeatSet", "click BeatSet/close",
                "click SetBg/BGSet", "show BGSet/BGSet", "click BGSet/close",
                "click SetBg/DrumSet", "wait 1", "show DrumSetWindow(Clone)/Window/grid", "click btn_back",
                "click SetBg/DelaySet", "wait 1", "click btn_save", "show DelaySetWindow(Clone)/time", "click btn_back", "click BouncedBtn",
                PlaySnareSpam(40), "quit"), s => s.GrantCoins("13900000002", 10), "--persistent", persistent);
            // The second run's setup grants 10 coins so that PlaySnareSpam can start song 101 in
            // Taste mode.
            NoFault(second);
            Assert.Equal("Voice_Set [on]\n", Shown(second, "Title/Voice_Set"));
            Assert.Equal("ModleSet\n  1 [off]\n  2 [off]\n  3 [on]\n", Shown(second, "MoudleBG/ModleSet"));
            Assert.Contains("  1 [on]\n  2 [off]\n", Shown(second, "Title/Bounced/BeatSet"));
            Assert.Equal("BGSet\n  1 [off]\n  2 [on]\n  3 [off]\n", Shown(second, "BGSet/BGSet"));
            Assert.StartsWith("grid\n  1 [off]\n  2 [off]\n  3 [on]\n", Shown(second, "DrumSetWindow(Clone)/Window/grid"));
            Assert.Equal("time \"0.25\"\n", Shown(second, "DelaySetWindow(Clone)/time"));
            // Note 40 is on no built-in module's table: only the recorded one maps it.
            Assert.Matches("  Perfect \"[1-9][0-9]*\"\n", Shown(second, "GameOverWindow(Clone)/result"));
        }
        finally
        {
            // The Exists check stops the finally from throwing when no run created the folder.
            if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
        }
    }

    [Fact]
    public void BluetoothKitIsFoundConnectedAndPlaysOnAndroid()
    {
        string output = PlayerTests.RunPlayer("until Context\nclick Context/close\n" + LogIn("13900000002") + string.Join("\n",
            "click Title/Btn_Set", "click SetBg/BluetoothSet", "wait 1", "show BlueToothWindow(Clone)/Window/grid",
            "click connect", "show BlueToothWindow(Clone)/Window/grid", "click btn_back", "click BouncedBtn",
            PlaySnareSpam(38), "quit"), s => s.GrantCoins("13900000002", 10), "--platform", "Android", "--devices", "BLE drum");
        NoFault(output);
        // The first listing shows the found kit by address and name, with connect not yet on.
        Assert.Equal("grid\n  02:00:00:00:00:01\n    connect\n    name \"BLE drum\"\n", Shown(output, "BlueToothWindow(Clone)/Window/grid"));
        // Cutting the output at the last listing makes Shown's default nth 0 pick the listing
        // taken after connect was clicked.
        string connected = output.Substring(output.LastIndexOf("> show BlueToothWindow", StringComparison.Ordinal));
        Assert.Contains("    connect\n      on\n", Shown(connected, "BlueToothWindow(Clone)/Window/grid"));
        // The game scene closes MIDI and reconnects the kit a second later: the snares from then on score.
        Assert.Matches("  Perfect \"[1-9][0-9]*\"\n", Shown(output, "GameOverWindow(Clone)/result"));
    }

    [Fact]
    public void CustomTableWarnsWhenEmptyKeepsANoteOnItsFirstPadAndClearDropsAPad()
    {
        // The first midi 38 goes to the pad that is current when the window opens, pad 0, which is
        // cleared later. On pad 3 the same 38 brings the conflict toast and 40 is recorded
        // instead.
        string output = PlayerTests.RunPlayer(LogIn("13900000002") + string.Join("\n",
            "click Title/Btn_Set", "click SetBg/Module", "click ModleSet/3", "show TipsWindow(Clone)/ToastBG",
            "click MoudleBG/define", "wait 1",
            "midi 38 100", "click SetModulerWindow(Clone)/Window/grid/3", "midi 38 100", "midi 40 100", "show SetModulerWindow(Clone)/Toast",
            "click SetModulerWindow(Clone)/Window/grid/0/clear", "click save", "click Tip/confirm",
            "click MoudleBG/define", "wait 1", "show SetModulerWindow(Clone)/Window/grid", "quit"));
        NoFault(output);
        // This toast comes from choosing module 3 before anything has been recorded on the custom
        // table.
        Assert.Contains("请先在自定义音源器中录入信号", Shown(output, "TipsWindow(Clone)/ToastBG"));
        Assert.Contains("信号冲突", Shown(output, "SetModulerWindow(Clone)/Toast"));
        // Reopened from the saved file: 38 was cleared with pad 0; 40 stays on pad 3.
        string grid = Shown(output, "SetModulerWindow(Clone)/Window/grid");
        // No pad lists 38, so clearing pad 0 also dropped its note.
        Assert.DoesNotContain("#38", grid);
        // Pad 3 may be on or off; it must keep its name, its clear button and 40 in its midi list.
        Assert.Matches(@"\n  3 \[\w+\]\n    name ""低音鼓""\n    clear\n    midi\n      midi\n        40 ""midi\\n#40""\n", grid);
    }

    /// <summary>
    /// Every in-process test reads and restores fields on this one shared GameManager.
    /// </summary>
    static GameManager Game => Singleton<GameManager>.Instance;

    [Fact]
    public void DelayShiftsEveryKindOfNoteLaterAndClampsAtZero()
    {
        // Saved so the finally block can put back the delay that other tests rely on.
        VoiceSetInfo old = Game.voiceSetInfo;
        GameObject go = new GameObject("notes");
        try
        {
            // Two cases: 1000 + 120 = 1120, and 1000 - 1500 = -500, which is clamped to 0.
            foreach ((int delay, double expected) in new[] { (120, 1120d), (-1500, 0d) })
            {
                Game.voiceSetInfo = new VoiceSetInfo { delayTime = delay };
                MidiNoteInfo chart = new MidiNoteInfo { startTime = 1000, MidiNoteSignal = DrumNoteSignal.SNARE, prefabPath = "Drum/1/side/1" };
                // Each pass adds new components to the same GameObject; all of them go when it is
                // destroyed in the finally block.
                NoteGameObject own = go.AddComponent<NoteGameObject>();
                own.Init(go.transform, chart);
                ClassMidiGameObject classmate = go.AddComponent<ClassMidiGameObject>();
                classmate.InitDrum(go.transform, chart, "token");
                ClassMidiGameObject fruit = go.AddComponent<ClassMidiGameObject>();
                // The MIDI-file path (the fruit notes) starts from its own data, time 1000 and
                // note 38, not from the chart.
                fruit.Init(go.transform, new MidiFileData(1000, 38, default, 1, 100), "token");
                Assert.Equal(expected, own.midiNoteInfo.startTime);
                Assert.Equal(expected, classmate.currentNoteInfo.time);
                Assert.Equal(expected, fruit.currentNoteInfo.time);
                // The shift goes only into each object's own copy; the chart passed in must keep
                // 1000.
                Assert.Equal(1000, chart.startTime);
            }
        }
        finally
        {
            Game.voiceSetInfo = old;
            UnityEngine.Object.DestroyImmediate(go);
        }
    }

    [Fact]
    public void OnBluetoothTheGameSceneReconnectsTheSavedKitAndLeavingItKeepsItSending()
    {
        RuntimePlatform oldPlatform = Application.platform;
        MidiState oldState = Game.currentMidiState;
        // Android plus the Play state is what makes the interface take the Bluetooth paths below.
        Application.platform = RuntimePlatform.Android;
        Game.currentMidiState = MidiState.Play;
        DeviceStandIns.Install(new[] { "kit A" });
        AndroidInterface android = AndroidInterface.GetInstance();
        // noteQueue is private, so it is read through reflection; the same queue object is then
        // counted and cleared.
        var queue = (Queue<MidiDeviceInfo>)typeof(AndroidInterface).GetField("noteQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(android);
        int Heard()
        {
            DeviceStandIns.Hit(38, 100, 0);
            int n = queue.Count;
            queue.Clear();
            return n;
        }
        try
        {
            // Connected in BlueToothWindow.
            Game.bool_bluetooth = true;
            Game.bluetoothDevice = "02:00:00:00:00:01";
            android.ConnectBlueToothDevice(Game.bluetoothDevice);
            Assert.Equal(1, Heard());

            // The game scene opens: MIDI is closed, USB is not opened, and the saved kit is connected again a second later.
            android.GetDeviceCount();
            // GetDeviceCount then OpenMidiDevice, in the order the game scene opens MIDI; right
            // after this, nothing is heard.
            android.OpenMidiDevice();
            Assert.Equal(0, Heard());
            // 1.1 s runs past the one-second delay before the saved kit is connected again.
            Engine.RunFor(1.1f);
            Assert.Equal(1, Heard());

            // Leaving a screen stops only USB MIDI; a tap on the connected row (StopSendMidi(true)) stops the kit.
            android.StopSendMidi(false);
            // StopSendMidi(false) leaves the Bluetooth kit sending, so the hit is still heard.
            Assert.Equal(1, Heard());
            android.StopSendMidi(true);
            Assert.Equal(0, Heard());
        }
        finally
        {
            // Put back in reverse of the setup; the queue is emptied and the interface's object
            // destroyed so no notes or connection carry into later tests.
            Game.bool_bluetooth = false;
            Game.bluetoothDevice = string.Empty;
            Game.currentMidiState = oldState;
            Application.platform = oldPlatform;
            queue.Clear();
            UnityEngine.Object.DestroyImmediate(android.gameObject);
        }
    }
}
