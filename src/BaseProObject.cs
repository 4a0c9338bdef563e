/*
 * Represents one drum note that is judged once. Init binds the note to a parent transform and its
 * MIDI data. While playback is in the Play state, FixedUpdate reports a miss once the player's
 * time passes the note's begin time plus missTime. ChangeThisObj handles both outcomes: it marks
 * the note resolved, spawns a tinted note head under the root, reports perfect, good or miss to
 * the skill window, and asks that window to remove this object. The isEnd flag stops the timeout
 * check after that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;

/// <summary>
/// 打击对象
/// </summary>
public class BaseProObject : MonoBehaviour, IMsgSender, IMsgReceiver
{
    public Transform _Root;//对象父节点
    public MidiInfo _MidiInfo;
    public DrumSignal _Drum;//打击信号
    private bool isEnd;
    /// <summary>
    /// Tint given to the spawned note head when the note is judged a hit; MissColor is used for
    /// timeouts and misses.
    /// </summary>
    private Color HittedColor =new Color(0, 0.47058824f, 0, 1);
    private Color MissColor = new Color(0.6901961f, 0, 0, 1);
    /// <summary>
    /// Late window in the same time units as MidiPlayer.CurrentTime and BeginTime: a note beginning
    /// at 1000 times out once CurrentTime reaches 1400.
    /// </summary>
    private float missTime = 400;
    
    public void Init(Transform root, MidiInfo data)
    {
        _Root = root;
        _MidiInfo = data;
        // Open and closed hi-hat are both stored as HIHAT in _Drum, while _MidiInfo keeps the
        // original signal that ChangeThisObj branches on.
        if(data.MidiSignal== DrumSignal.OPENHIHAT || data.MidiSignal == DrumSignal.CLOSEHIHAT)
        {
            _Drum = DrumSignal.HIHAT;
        }
        else
        {
            _Drum = data.MidiSignal;
        }
    }

    void FixedUpdate()
    {
        if(MIDIGlobalSetting.Midi_State == EMidiState.Play && !isEnd)
        {
            if (UnityMidi.MidiPlayer.GetInstance().CurrentTime >= _MidiInfo.BeginTime + missTime)
            {
                ChangeThisObj(false, 0);
            }
        }
    }

    public void ChangeThisObj(bool isHit, int state)
    {
        isEnd = true;
        // Default folder is prefabPath minus its last segment, e.g. "a/b/note" gives "a/b"; only
        // non-kit signals keep using it.
        string tempPath = _MidiInfo.prefabPath.Substring(0, _MidiInfo.prefabPath.LastIndexOf("/"));
        // Kick, the three toms and snare take a shared note head chosen by note type (whole, half,
        // or any other); every other signal loads "1" from the default folder.
        if (_MidiInfo.MidiSignal == DrumSignal.KICK || _MidiInfo.MidiSignal == DrumSignal.TOM1 || _MidiInfo.MidiSignal == DrumSignal.TOM2 || _MidiInfo.MidiSignal == DrumSignal.TOM3 || _MidiInfo.MidiSignal == DrumSignal.SNARE)
        {
            //如果打开分谱
            if (Singleton<MusicScoreAnalysis>.Instance.pointPart && _MidiInfo.MidiSignal == DrumSignal.KICK)
            {
                // With pointPart on, only kick switches to the kick and down-prefixed heads; the
                // toms and snare still use the tom123 and plain heads.
                if (_MidiInfo.NoteType == NoteType.WholeNote)
                {
                    tempPath = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/kick/1";
                }
                else if (_MidiInfo.NoteType == NoteType.HalfNote)
                {
                    tempPath = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/other/downhalf";
                }
                else
                {
                    tempPath = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/other/downNoteHead";
                }
            }
            else
            {
                if (_MidiInfo.NoteType == NoteType.WholeNote)
                {
                    tempPath = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/tom123/1";
                }
                else if (_MidiInfo.NoteType == NoteType.HalfNote)
                {
                    tempPath = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/other/half";
                }
                else
                {
                    tempPath = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/other/noteHead";
                }
            }
        }
        else
        {
            tempPath = tempPath + "/1";
        }
        // The loaded prefab is cast to GameObject and placed at _Root's local origin with unit
        // scale.
        object songObj = Resources.Load(tempPath, typeof(GameObject));

        GameObject go = UnityEngine.Object.Instantiate((GameObject)songObj);

        go.transform.SetParent(_Root);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        // The skill window may be absent, so every call on it is null-checked; with isHit true,
        // state 1 reports perfect, 2 reports good, and any other state only tints the head.
        BaseSkillWindow skillWin = (BaseSkillWindow)UIManager.GetInstance().GetWindowByName(WindowName.BaseSkillWindow.ToString());
        if (isHit)
        {
            go.GetComponent<Image>().color = HittedColor;
            if(state == 1)
            {
                if(skillWin!= null)
                {
                    skillWin.PerfectHit();
                }
            }
            else if(state == 2)
            {
                if (skillWin != null)
                {
                    skillWin.GoodHit();
                }
            }
        }
        else
        {
            go.GetComponent<Image>().color = MissColor;
            if (skillWin != null)
            {
                skillWin.MissHit();
            }
        }
        // Removal is requested for hits and misses alike, after the result has been reported.
        if (skillWin != null)
        {
            skillWin.RemoveBaseProObject(this);
        }
    }
}
