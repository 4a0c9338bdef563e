using System;
using System.Collections.Generic;
using System.Linq;
using AudioSynthesis.Midi;
using NAudio.Midi;
using UnityEngine;

namespace UnityMidi
{
    /// <summary>
    /// The game's MIDI player: reads a chart (.ldmid, a plain MIDI file), hands its notes to the game
    /// (ValrerelMidiFile) and is the game clock (CurrentTime, ms) that every hit is judged against.
    /// It makes no sound: the drum, metronome and voice switches only keep their state.
    /// </summary>
    public class MidiPlayer : MonoBehaviour
    {
        #region 单例
        private static MidiPlayer instance;

        public static MidiPlayer GetInstance()
        {
            if (instance == null)
            {
                instance = new GameObject("MidiPlayer").AddComponent<MidiPlayer>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
        #endregion

        #region 谱面标记
        /// <summary>
        /// Articulation markers (note-ons 12..23 and 97..101), read by NoteBasicHandle.
        /// </summary>
        static bool IsSpecialNote(int note)
        {
            return (note >= 12 && note <= 23) || (note >= 97 && note <= 101);
        }

        /// <summary>
        /// Two-voice marker (note-ons 8..11, the numbers the readers leave free below the articulation
        /// markers); HandleDrumSpectrum only tests that one is there.
        /// </summary>
        static bool IsClassifyNote(int note)
        {
            return note >= 8 && note <= 11;
        }

        /// <summary>
        /// The time-signature code that HandleDrumSpectrum reads as noteId: 0 = 2/4, 1 = 3/4, 2 = 4/4,
        /// 3 = 5/4, 4 = 3/8, 5 = 6/8, 6 = 9/8, 7 = 12/8; -1 for any other.
        /// </summary>
        static int TimeSignatureCode(int numerator, int denominator)
        {
            if (denominator == 4 && numerator >= 2 && numerator <= 5) return numerator - 2;
            if (denominator == 8 && numerator % 3 == 0 && numerator >= 3 && numerator <= 12) return 3 + numerator / 3;
            return -1;
        }
        #endregion

        #region 播放状态
        /// <summary>
        /// Game time of the chart in ms; advances with Time.deltaTime times GameManager.runSpeed while playing.
        /// </summary>
        public float CurrentTime;
        /// <summary>
        /// BPM at the chart's start (or the speed given to LoadMidiData).
        /// </summary>
        public float Tempo;
        /// <summary>
        /// End of the chart's last note, ms.
        /// </summary>
        public double TotalTime;
        /// <summary>
        /// The time last set by ResetTime, ms.
        /// </summary>
        public int int_lastCurrentTime;
        /// <summary>
        /// A chart is loaded, so PlayMidi can start it.
        /// </summary>
        public bool IsReadyPlaying;
        /// <summary>
        /// Metronome switch: 1 on, 2 off.
        /// </summary>
        public int OpenMertronome { get; set; }

        private bool bool_playing;
        private bool bool_midiVoice;
        private bool bool_muteDrum;

        private List<MidiFileData> noteOnList = new List<MidiFileData>();
        private List<MidiFileData> noteOffList = new List<MidiFileData>();
        private List<MidiFileData> batList = new List<MidiFileData>();
        private List<MidiFileData> classifyList = new List<MidiFileData>();
        private List<MidiFileData> specialList = new List<MidiFileData>();
        #endregion

        private void Update()
        {
            if (bool_playing)
            {
                CurrentTime += Time.deltaTime * 1000f * Singleton<GameManager>.Instance.runSpeed;
            }
        }

        /// <summary>
        /// 加载Midi文件: speed -1 keeps the file's tempo map, any other value is the BPM of the whole
        /// chart. The callback runs once the chart is read.
        /// </summary>
        public void LoadMidiData(string path, int speed, Action action)
        {
            MidiFile midiFile = new MidiFile(path, false);
            int ticksPerQuarter = midiFile.DeltaTicksPerQuarterNote;

            // Tempo map: (tick, BPM), starting at the SMF default of 120.
            List<KeyValuePair<long, double>> tempoMap = new List<KeyValuePair<long, double>>();
            tempoMap.Add(new KeyValuePair<long, double>(0, speed == -1 ? 120.0 : speed));
            if (speed == -1)
            {
                for (int t = 0; t < midiFile.Tracks; t++)
                {
                    foreach (MidiEvent e in midiFile.Events[t])
                    {
                        if (e is TempoEvent tempoEvent)
                        {
                            tempoMap.Add(new KeyValuePair<long, double>(e.AbsoluteTime, 60000000.0 / tempoEvent.MicrosecondsPerQuarterNote));
                        }
                    }
                }
                // Stable sort: a tempo at tick 0 replaces the default.
                tempoMap = tempoMap.OrderBy(p => p.Key).ToList();
            }

            noteOnList.Clear();
            noteOffList.Clear();
            batList.Clear();
            classifyList.Clear();
            specialList.Clear();
            TotalTime = 0;

            List<KeyValuePair<long, MidiFileData>> ons = new List<KeyValuePair<long, MidiFileData>>();
            for (int t = 0; t < midiFile.Tracks; t++)
            {
                foreach (MidiEvent e in midiFile.Events[t])
                {
                    double time = TicksToMs(tempoMap, ticksPerQuarter, e.AbsoluteTime);
                    double bpm = BpmAt(tempoMap, e.AbsoluteTime);
                    if (e is TimeSignatureEvent signature)
                    {
                        int code = TimeSignatureCode(signature.Numerator, 1 << signature.Denominator);
                        if (code != -1)
                        {
                            batList.Add(new MidiFileData(time, code, MidiEventTypeEnum.NoteOn, bpm, 0));
                        }
                    }
                    else if (MidiEvent.IsNoteOn(e))
                    {
                        NoteOnEvent on = (NoteOnEvent)e;
                        MidiFileData data = new MidiFileData(time, on.NoteNumber, MidiEventTypeEnum.NoteOn, bpm, on.Velocity);
                        if (IsSpecialNote(on.NoteNumber))
                        {
                            specialList.Add(data);
                        }
                        else if (IsClassifyNote(on.NoteNumber))
                        {
                            classifyList.Add(data);
                        }
                        else if (ValrerelDrumNoteSignal.MIDIFileNoteSignal(on.NoteNumber) != DrumNoteSignal.None)
                        {
                            long offTick = on.OffEvent != null ? on.OffEvent.AbsoluteTime : on.AbsoluteTime;
                            double offTime = TicksToMs(tempoMap, ticksPerQuarter, offTick);
                            data.timeValue = offTime - time;
                            ons.Add(new KeyValuePair<long, MidiFileData>(e.AbsoluteTime, data));
                            TotalTime = Math.Max(TotalTime, offTime);
                        }
                    }
                }
            }
            // Notes of several tracks in time order; each note-off keeps its note-on's place, so
            // start and end lists pair by index.
            foreach (KeyValuePair<long, MidiFileData> on in ons.OrderBy(p => p.Key))
            {
                MidiFileData data = on.Value;
                noteOnList.Add(data);
                noteOffList.Add(new MidiFileData(data.time + data.timeValue, data.noteId, MidiEventTypeEnum.NoteOff, data.speed, 0));
            }

            Tempo = (float)BpmAt(tempoMap, 0);
            CurrentTime = 0;
            int_lastCurrentTime = 0;
            bool_playing = false;
            IsReadyPlaying = true;

            if (action != null)
            {
                action();
            }
        }

        static double BpmAt(List<KeyValuePair<long, double>> tempoMap, long tick)
        {
            double bpm = tempoMap[0].Value;
            foreach (KeyValuePair<long, double> p in tempoMap)
            {
                if (p.Key <= tick) bpm = p.Value;
            }
            return bpm;
        }

        static double TicksToMs(List<KeyValuePair<long, double>> tempoMap, int ticksPerQuarter, long tick)
        {
            double ms = 0;
            for (int i = 0; i < tempoMap.Count && tempoMap[i].Key < tick; i++)
            {
                long end = i + 1 < tempoMap.Count ? Math.Min(tempoMap[i + 1].Key, tick) : tick;
                ms += (end - tempoMap[i].Key) * 60000.0 / tempoMap[i].Value / ticksPerQuarter;
            }
            return ms;
        }

        /// <summary>
        /// 解析谱面: fills GameManager.midiFileDataList (the game notes) and the lists that
        /// HandleDrumSpectrum reads, from the chart last loaded.
        /// </summary>
        public void ValrerelMidiFile()
        {
            HandleDrumSpectrum spectrum = Singleton<HandleDrumSpectrum>.Instance;
            spectrum.ClearData();
            List<MidiFileData> dataList = Singleton<GameManager>.Instance.midiFileDataList;
            dataList.Clear();

            foreach (MidiFileData data in noteOnList)
            {
                dataList.Add(Copy(data));
                spectrum.startNoteData.Add(Copy(data));
            }
            foreach (MidiFileData data in noteOffList) spectrum.endNoteData.Add(Copy(data));
            foreach (MidiFileData data in batList) spectrum.noteBatInfo.Add(Copy(data));
            foreach (MidiFileData data in classifyList) spectrum.noteClassify.Add(Copy(data));
            foreach (MidiFileData data in specialList) spectrum.specialInfo.Add(Copy(data));
        }

        static MidiFileData Copy(MidiFileData data)
        {
            MidiFileData copy = new MidiFileData(data.time, data.noteId, data.command, data.speed, data.dynamics);
            copy.timeValue = data.timeValue;
            return copy;
        }

        #region 播放控制
        /// <summary>
        /// Starts the clock, or goes on from where PausePlayMidi stopped it.
        /// </summary>
        public void PlayMidi()
        {
            if (IsReadyPlaying)
            {
                bool_playing = true;
            }
        }

        public void PausePlayMidi()
        {
            bool_playing = false;
        }

        public void ContinuePlayMidi()
        {
            PlayMidi();
        }

        /// <summary>
        /// Stops the clock and sets it back to the start.
        /// </summary>
        public void StopPlayMidi()
        {
            bool_playing = false;
            CurrentTime = 0;
        }

        /// <summary>
        /// Moves the clock to ms (A-B practice).
        /// </summary>
        public void ResetTime(int ms)
        {
            CurrentTime = ms;
            int_lastCurrentTime = ms;
        }
        #endregion

        /// <summary>
        /// Number of game notes in the chart last loaded.
        /// </summary>
        public int GetMidiCount()
        {
            return noteOnList.Count;
        }

        #region 声音开关
        /// <summary>
        /// Chart drum sound on or off.
        /// </summary>
        public void SetMidiVocie(bool state)
        {
            bool_midiVoice = state;
        }

        public void MuteDrum()
        {
            bool_muteDrum = true;
        }

        public void UnMuteDrum()
        {
            bool_muteDrum = false;
        }
        #endregion
    }
}
