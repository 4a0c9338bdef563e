/*
 * Tracks one note on the scrolling score in pro mode and marks it as hit or missed. Init records
 * the score note and its drum, folding open and closed hi-hat into the single hi-hat lane. While
 * playing, FixedUpdate resolves the note as a miss if it is still pending 500 ms after its begin
 * time; otherwise a caller passes the judgement to ChangeThisObj. That method overlays a green or
 * red copy of the note head and updates the shared counters and the game window unless recording
 * is off. It then removes the object from MIDIGlobalSetting.List_AllProObj.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;

public class MusicProObject : MonoBehaviour, IMsgSender, IMsgReceiver
{
    public Transform _Root;
    public MidiInfo _MidiInfo;
    public DrumSignal _Drum;
    private bool isEnd;

    /// <summary>
    /// When false (set by NotRecord), the note is still recoloured, but counts, score and windows
    /// are left untouched.
    /// </summary>
    private bool IsRecord = true;

    Color HittedColor = new Color(0, 0.470588235f, 0);
    Color MissColor = new Color(0.690196078f, 0, 0);

    public void Init(Transform root, MidiInfo data)
    {
        _Root = root;
        _MidiInfo = data;

        if (data.MidiSignal == DrumSignal.OPENHIHAT || data.MidiSignal == DrumSignal.CLOSEHIHAT)
        {
            _Drum = DrumSignal.HIHAT;
        }
        else
        {
            _Drum = data.MidiSignal;
        }
    }

    public void NotRecord()
    {
        IsRecord = false;
    }

    private void FixedUpdate()
    {
        if (MIDIGlobalSetting.Midi_State == EMidiState.Play)
        {
            if (!isEnd)
            {
                var midiTime = MidiPlayer.GetInstance().CurrentTime;
                // Times are MIDI clock milliseconds; 500 is the miss window after the note's begin
                // time.
                if (midiTime >= _MidiInfo.BeginTime + 500)
                {
                    ChangeThisObj(false, 0);
                }
            }
        }
    }

    /// <summary>
    /// state 1 means perfect and state 2 good. When isHit is true, any other state only recolours
    /// the note, though it still advances Cur_MidiIndex when recording. isEnd only stops the
    /// timeout; a direct call always runs in full.
    /// </summary>
    public void ChangeThisObj(bool isHit, int state)
    {
        isEnd = true;
        // The default overlay comes from the note's own prefab folder: a path a/b/c is cut to a/b,
        // and for drums outside the list below "/1" is appended.
        string resName = _MidiInfo.prefabPath.Substring(0, _MidiInfo.prefabPath.LastIndexOf("/"));
        if (_MidiInfo.MidiSignal == DrumSignal.KICK || _MidiInfo.MidiSignal == DrumSignal.TOM1 ||
            _MidiInfo.MidiSignal == DrumSignal.TOM2 || _MidiInfo.MidiSignal == DrumSignal.TOM3 ||
            _MidiInfo.MidiSignal == DrumSignal.SNARE)
        {
            // A kick on a split score uses the downward head variants, and the other listed drums
            // use the upward ones. Each is picked by note type: whole, half, or anything shorter.
            if (Singleton<MusicScoreAnalysis>.Instance.pointPart && _MidiInfo.MidiSignal == DrumSignal.KICK)
            {
                if (_MidiInfo.NoteType == NoteType.WholeNote)
                {
                    resName = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/kick/1";
                }
                else if (_MidiInfo.NoteType == NoteType.HalfNote)
                {
                    resName = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/downhalf";
                }
                else
                {
                    resName = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/downNoteHead";
                }
            }
            else
            {
                if (_MidiInfo.NoteType == NoteType.WholeNote)
                {
                    resName = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/tom123/1";
                }
                else if (_MidiInfo.NoteType == NoteType.HalfNote)
                {
                    resName = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/half";
                }
                else
                {
                    resName = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/noteHead";
                }
            }
        }
        else
        {
            resName += "/1";
        }

        // Resources.Load only finds prefabs under a Resources folder. The prefab's root must carry
        // an Image for the recolouring below.
        var objItem = Resources.Load(resName, typeof(GameObject));
        GameObject obj = GameObject.Instantiate((GameObject)objItem);
        obj.transform.SetParent(_Root);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;

        if (isHit)
        {
            obj.GetComponent<Image>().color = HittedColor;

            if (IsRecord)
            {
                ProGameWindow pg_window =
                    (ProGameWindow) UIManager.GetInstance().GetWindowByName(WindowName.ProGameWindow.ToString());
                MIDIGlobalSetting.Cur_MidiIndex++;
                if (state == 1)
                {
                    // A perfect adds 2 to both the perfect count and the score, while a good adds
                    // 1 to each.
                    MIDIGlobalSetting.GameOve_PerfectCount += 2;
                    if (pg_window != null)
                    {
                        if (GameManager.Instance.isAB)
                        {
                            pg_window.ABDanPerfectHit();
                        }
                        else
                        {
                            pg_window.PerfectHit();
                        }
                    }

                    MIDIGlobalSetting.Game_GetScore += 2;
                }
                else if (state == 2)
                {
                    MIDIGlobalSetting.GameOve_GoodCount += 1;
                    if (pg_window != null)
                    {
                        if (GameManager.Instance.isAB)
                        {
                            pg_window.ABDanGoodHit();
                        }
                        else
                        {
                            pg_window.GoodHit();
                        }
                    }

                    MIDIGlobalSetting.Game_GetScore += 1;
                }
            }
        }
        else
        {
            obj.GetComponent<Image>().color = MissColor;
            if (IsRecord)
            {
                MIDIGlobalSetting.Cur_MidiIndex++;

                MIDIGlobalSetting.GameOve_MissCount++;
                ProGameWindow pg_window =
                    (ProGameWindow) UIManager.GetInstance().GetWindowByName(WindowName.ProGameWindow.ToString());
                if (pg_window != null)
                {
                    if (GameManager.Instance.isAB)
                    {
                        pg_window.ABDanMissHit();
                    }
                    else
                    {
                        pg_window.MissHit();
                    }
                }

                if (MacroPara.isMission)
                {
                    MissionHeadWindow fw = (MissionHeadWindow) UIManager.GetInstance()
                        .GetWindowByName(WindowName.MissionHeadWindow.ToString());
                    if (fw != null)
                    {
                        fw.ShowMiss();
                    }
                }
            }
        }

        // Removed from the shared list on both outcomes, so ReSet_MIDI will no longer destroy it.
        MIDIGlobalSetting.List_AllProObj.Remove(this);
    }
}
