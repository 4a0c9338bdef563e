using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityMidi;
using Xunit;

/// <summary>
/// Loads a chart through MidiPlayer as CommonInterface does (LoadMidiData, ValrerelMidiFile, then
/// HandleDrumSpectrum.ElicitAllLineNote for the drum mode) and checks what the bar analysis makes of it.
/// </summary>
public class MidiPlayerTests
{
    static List<BarMidiClass> LoadAndAnalyse(string chart)
    {
        Singleton<GameLogicManager>.Instance.currentMode = LGameMode.DrumMode;
        bool loaded = false;
        MidiPlayer.GetInstance().LoadMidiData(Path.Combine(AppContext.BaseDirectory, "data", chart), -1, () => loaded = true);
        Assert.True(loaded);
        MidiPlayer.GetInstance().ValrerelMidiFile();
        Singleton<HandleDrumSpectrum>.Instance.ElicitAllLineNote(MidiNoteConfig.drumPosY, MidiNoteConfig.drumPosXS, MidiNoteConfig.drumPosXE);
        return Singleton<HandleDrumSpectrum>.Instance.barAllList;
    }

    [Fact]
    public void FourFourChartAt120MakesFourBeatBarsAndTheClockRunsWithGameTime()
    {
        List<BarMidiClass> bars = LoadAndAnalyse("chart44_120.mid");
        MidiPlayer player = MidiPlayer.GetInstance();

        // 8 quarter snares, then 8 eighths of kick and hi-hat: every note is a game note.
        List<MidiFileData> notes = Singleton<GameManager>.Instance.midiFileDataList;
        Assert.Equal(120f, player.Tempo);
        Assert.Equal(16, player.GetMidiCount());
        Assert.Equal(new double[] { 0, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4250, 4500 },
            notes.Take(11).Select(n => Math.Round(n.time, 3)));
        Assert.Equal(6000, player.TotalTime, 3);

        Assert.Equal(new double[] { 0, 2000, 4000 }, bars.Select(b => b.startTime));
        Assert.All(bars, b => Assert.Equal((4, 4, 4), (b.oneBatValue, b.twoBatValue, b.barInfoList.Count)));
        Assert.All(bars[0].barInfoList, beat => Assert.Equal(DrumNoteType.QuarterNote, beat.oneInfoList.Single().midiNoteType));
        Assert.Equal(new[] { DrumNoteSignal.KICK, DrumNoteSignal.CLOSEHIHAT },
            bars[2].barInfoList[0].oneInfoList.Select(n => n.MidiNoteSignal));

        // The clock: one second of game time is 1000 ms; paused, it stands still.
        player.PlayMidi();
        Assert.True(player.IsReadyPlaying);
        Engine.RunFor(1f);
        Assert.Equal(1000f, player.CurrentTime, 1);
        player.PausePlayMidi();
        Engine.RunFor(0.5f);
        Assert.Equal(1000f, player.CurrentTime, 1);
        player.StopPlayMidi();
    }

    [Fact]
    public void AChartWithNoNotesMakesNoLinesAndANoteHeldFiveBeatsIsAWholeNote()
    {
        Singleton<HandleDrumSpectrum>.Instance.ClearData();
        Assert.Empty(Singleton<HandleDrumSpectrum>.Instance.ElicitAllLineNote(MidiNoteConfig.drumPosY, MidiNoteConfig.drumPosXS, MidiNoteConfig.drumPosXE));

        // At 120 a beat is 500 ms: a snare held 2500 ms is longer than any note type, so it is drawn whole.
        MidiNoteInfo held = Singleton<NoteBasicHandle>.Instance.HandleMidiNote(new MidiFileData { noteId = 38, speed = 120, dynamics = 100 }, 2500, 4);
        Assert.Equal((DrumNoteType.WholeNote, 2500d), (held.midiNoteType, held.timeValue));
    }

    [Fact]
    public void ThreeFourChartWithATempoChangeLengthensTheBarsAfterTheChange()
    {
        List<BarMidiClass> bars = LoadAndAnalyse("chart34_tempo.mid");

        // 12 quarter snares in 3/4: two bars at 120 (500 ms a beat), two at 60 (1000 ms a beat).
        List<MidiFileData> notes = Singleton<GameManager>.Instance.midiFileDataList;
        Assert.Equal(new double[] { 0, 500, 1000, 1500, 2000, 2500, 3000, 4000, 5000, 6000, 7000, 8000 },
            notes.Select(n => Math.Round(n.time, 3)));
        Assert.Equal(new double[] { 120, 120, 120, 120, 120, 120, 60, 60, 60, 60, 60, 60 }, notes.Select(n => n.speed));

        Assert.Equal(new double[] { 0, 1500, 3000, 6000 }, bars.Select(b => b.startTime));
        Assert.All(bars, b => Assert.Equal((4, 3, 3), (b.oneBatValue, b.twoBatValue, b.barInfoList.Count)));
        Assert.Equal(new float[] { 120, 120, 60, 60 }, bars.Select(b => b.speed));
        // The tempo sign is drawn on bar 1 and where the tempo changes; bar lines start from bar 2.
        Assert.Equal(new float[] { 1, -1, 1, -1 }, bars.Select(b => b.speedValue));
        Assert.Equal(new double[] { 1500, 3000, 6000 }, Singleton<HandleDrumSpectrum>.Instance.barSimpleList.Select(b => b.startTime));
    }
}
