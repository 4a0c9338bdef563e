/*
 * Holds the game's shared playback state as static fields. These cover play and pause flags and
 * times, the parsed note list, and lists of spawned note, score and bar objects. They also hold
 * per-drum anchor transforms and the hit, miss and score counters. Note objects update the
 * counters and remove themselves from the shown lists as they are hit or missed. ReSet_MIDI
 * returns all of this to its starting state by stopping audio and MIDI playback, zeroing the
 * counters and destroying every tracked object.
 */
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityMidi;

public static class MIDIGlobalSetting
{
    public static EMidiState Midi_State = EMidiState.Stop;
    public static bool MidiCurTime_isPlay = false;
    public static bool isReady_Audio = false;
    public static double Pause_Time = 0;
    public static double Pause_Totle_Time = 0;
    public static bool isReadyBegin_Midi = false;
    public static bool isOver_Midi = false;
    public static List<DrumMidiData> List_MidiData = new List<DrumMidiData>();
    public static List<MusicProObject> List_AllProObj = new List<MusicProObject>();
    public static List<BarObject> List_AllBarLineObj = new List<BarObject>();
    public static List<BarObject> List_ShowBarLineObj = new List<BarObject>();
    public static List<BarObject> List_ABDanBarLineObj = new List<BarObject>();
    public static List<BarObject> List_ABShowBarLineObj = new List<BarObject>();
    /// <summary>
    /// Object lists come in normal and ABDan pairs. A note object joins one or the other depending
    /// on GameManager.Instance.isAB.
    /// </summary>
    public static List<MidiGameObject> List_AllMidiObj = new List<MidiGameObject>();
    public static List<MidiGameObject> List_ShowedMidiObj = new List<MidiGameObject>();
    public static List<MidiGameObject> List_ABDanMidiObj = new List<MidiGameObject>();
    public static List<MidiGameObject> List_ABDanShowedMidiObj = new List<MidiGameObject>();
    /// <summary>
    /// MidiObj_EndPos is indexed by the DrumSignal value, so its entries must follow that enum's
    /// order.
    /// </summary>
    public static List<Transform> MidiObj_StartPos = new List<Transform>();
    public static List<Transform> MidiObj_EndPos = new List<Transform>();
    /// <summary>
    /// Only the first entry is read, as the height below which unhit falling notes are destroyed.
    /// </summary>
    public static List<Transform> MidiObj_ClickDrum = new List<Transform>();
    public static List<Vector2> List_MidiEleStartPos = new List<Vector2>();

    public static List<Vector2> List_MidiEleMissEndPos = new List<Vector2>();

    /// <summary>
    /// Advanced once per resolved note, hit or miss, by both MidiGameObject and MusicProObject.
    /// </summary>
    public static int Cur_MidiIndex = 0;

    public static int ABDan_TotleScore = 0;
    public static int ABDan_Count = 0;
    public static int ABDan_Perfect = 0;
    public static int ABDan_Good = 0;
    public static int ABDan_Miss = 0;

    public static int Game_GetScore = 0;
    public static int Max_Combo = 0;

    public static int GameOve_MissCount = 0;
    public static int GameOve_PerfectCount = 0;
    public static int GameOve_GoodCount = 0;

    public static int FruitMode_Level = 0;
    public static int FruitMode_CurStar = 0;

    //重置quit
    public static void ReSet_MIDI()
    {
        // Stops audio and MIDI playback first, then zeroes flags and counters. The anchor
        // transform and position lists are not cleared here and carry over across resets.
        AudioManager.GetInstance(null).StopOrder();
        UnityMidi.MidiPlayer.GetInstance().StopPlayMidi();

        Midi_State = EMidiState.Stop;
        MidiCurTime_isPlay = false;
        isOver_Midi = false;
        isReadyBegin_Midi = false;
        Pause_Time = 0;
        Pause_Totle_Time = 0;

        int zero = 0;
        ABDan_Good = zero;
        ABDan_Perfect = zero;
        ABDan_Miss = zero;
        ABDan_TotleScore = zero;
        ABDan_Count = zero;

        Game_GetScore = zero;

        Cur_MidiIndex = zero;

        GameOve_GoodCount = zero;
        GameOve_PerfectCount = zero;
        GameOve_MissCount = zero;
        Max_Combo = zero;

        FruitMode_Level = FruitMode_CurStar = 0;

        Clean_List();
    }

    /// <summary>
    /// Each list is cleared only after its objects are destroyed. The null check uses Unity's
    /// equality, so objects that are already destroyed are skipped. Destroy takes effect at the end
    /// of the frame, so the objects remain until then. List_MidiData holds plain data and is only
    /// cleared.
    /// </summary>
    private static void Clean_List()
    {
        List_MidiData.Clear();

        //读谱线
        foreach (var item in List_AllBarLineObj)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        List_AllBarLineObj.Clear();

        foreach (var item in List_ShowBarLineObj)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        List_ShowBarLineObj.Clear();

        foreach (var item in List_AllProObj)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        List_AllProObj.Clear();

        foreach (var item in List_ShowedMidiObj)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        List_ShowedMidiObj.Clear();

        foreach (var item in List_AllMidiObj)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        List_AllMidiObj.Clear();

        foreach (var item in List_ABDanMidiObj)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        List_ABDanMidiObj.Clear();
        foreach (var item in List_ABDanShowedMidiObj)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        List_ABDanShowedMidiObj.Clear();

        foreach (var item in List_ABDanBarLineObj)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        List_ABDanBarLineObj.Clear();

        foreach (var item in List_ABShowBarLineObj)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        List_ABShowBarLineObj.Clear();
    }
}
