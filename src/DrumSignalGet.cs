/*
 * Maps integer MIDI note numbers to DrumSignal values. FromSignal reads the sound module from
 * GameManager's voice settings and picks one of four note tables, so the same note can land on a
 * different drum depending on the module. FromSignal_Note uses one fixed table and also separates
 * open from closed hi-hat. FromId turns an integer into the enum member with that value, and
 * FromRandom feeds a random integer through FromId. A note or id outside the tables gives
 * DrumSignal.None.
 */
using System;
using UnityEngine;

/// <summary>
/// 鼓转换，注意写法，值不要重复
/// </summary>
public class DrumSignalGet
{
    /// <summary>
    /// 获取鼓类型
    /// </summary>
    public static DrumSignal FromSignal( int signal ) {
        // The module is read on every call, so a change to soundModule takes effect on the next
        // note. A module value other than 1 to 4 matches no case, leaves the switch and returns
        // None.
        switch ( Singleton<GameManager>.Instance.voiceSetInfo.soundModule ) {
            case 1:
                // Module 1: notes 49 and 55 give CRASH, 51, 52 and 59 give RIDE, and 57 gives
                // CRASH2. C# rejects duplicate case labels within one switch, so each note maps to
                // at most one drum per module. A note with no case here, such as 35, breaks out
                // and returns None.
                switch ( signal ) {
                   
                    case 38:
                        return DrumSignal.SNARE;
                    case 37:
                        return DrumSignal.SNARE;
                    case 48:
                        return DrumSignal.TOM1;
                    case 50:
                        return DrumSignal.TOM1;
                    case (int)47:
                        return DrumSignal.TOM2;
                    case (int)45:
                        return DrumSignal.TOM2;
                    case (int)43:
                        return DrumSignal.TOM3;
                    case (int)41:
                        return DrumSignal.TOM3;
                    case (int)36:
                        return DrumSignal.KICK;
                    case 46:
                        return DrumSignal.HIHAT;
                    case 22:
                        return DrumSignal.HIHAT;
                    case 42:
                        return DrumSignal.HIHAT;
                    case 26:
                        return DrumSignal.HIHAT;
                    case (int)44:
                        return DrumSignal.HIHAT;
                    case (int)49:
                        return DrumSignal.CRASH;
                    case (int)55:
                        return DrumSignal.CRASH;
                    case (int)52:
                        return DrumSignal.RIDE;
                    case (int)59:
                        return DrumSignal.RIDE;
                    case (int)51:
                        return DrumSignal.RIDE;
                    case (int)57:
                        return DrumSignal.CRASH2;
                    
                }
                break;
            case 2:
                // Module 2 matches module 1 for snare, toms, kick and hi-hat but regroups the
                // cymbals: 49 and 55 give CRASH2, 52 and 57 give CRASH, and only 51 and 59 give
                // RIDE.
                switch ( signal ) {
           
                    case 38:
                        return DrumSignal.SNARE;
                    case 37:
                        return DrumSignal.SNARE;
                    case 48:
                        return DrumSignal.TOM1;
                    case 50:
                        return DrumSignal.TOM1;
                    case (int)45:
                        return DrumSignal.TOM2;
                    case (int)47:
                        return DrumSignal.TOM2;
                    case (int)43:
                        return DrumSignal.TOM3;
                    case (int)41:
                        return DrumSignal.TOM3;
                    case (int)36:
                        return DrumSignal.KICK;
                    case (int)46:
                        return DrumSignal.HIHAT;
                    case 22:
                        return DrumSignal.HIHAT;
                    case 42:
                        return DrumSignal.HIHAT;
                    case 26:
                        return DrumSignal.HIHAT;
                    case (int)44:
                        return DrumSignal.HIHAT;
                    case (int)49:
                        return DrumSignal.CRASH2;
                    case (int)55:
                        return DrumSignal.CRASH2;
                    case (int)51:
                        return DrumSignal.RIDE;
                    case (int)59:
                        return DrumSignal.RIDE;
                    case (int)52:
                        return DrumSignal.CRASH;
                    case (int)57:
                        return DrumSignal.CRASH;
                    
                }
                break;
            case 3:
                // Module 3 has no case for 55 or 57, so those notes return None here. 51 moves to
                // CRASH2, which leaves 52 and 59 as RIDE and 49 as the only CRASH.
                switch ( signal ) {
                
                    case 38:
                        return DrumSignal.SNARE;
                    case 37:
                        return DrumSignal.SNARE;
                    case 48:
                        return DrumSignal.TOM1;
                    case 50:
                        return DrumSignal.TOM1;
                    case (int)47:
                        return DrumSignal.TOM2;
                    case (int)45:
                        return DrumSignal.TOM2;
                    case (int)43:
                        return DrumSignal.TOM3;
                    case (int)41:
                        return DrumSignal.TOM3;
                    case (int)36:
                        return DrumSignal.KICK;
                    case (int)46:
                        return DrumSignal.HIHAT;
                    case 22:
                        return DrumSignal.HIHAT;
                    case (int)42:
                        return DrumSignal.HIHAT;
                    case 26:
                        return DrumSignal.HIHAT;
                    case (int)44:
                        return DrumSignal.HIHAT;
                    case (int)49:
                        return DrumSignal.CRASH;
                    case (int)52:
                        return DrumSignal.RIDE;
                    case (int)59:
                        return DrumSignal.RIDE;
                    case (int)51:
                        return DrumSignal.CRASH2;
                }
                break;
            case 4:
                // Module 4 regroups the toms: 47, 48 and 50 all give TOM1, so TOM2 comes only from
                // 45. The cymbals become 49 and 55 for CRASH, 51 and 57 for RIDE, and 52 and 59
                // for CRASH2.
                switch ( signal ) {
                    case 38:
                        return DrumSignal.SNARE;
                    case 37:
                        return DrumSignal.SNARE;
                    case 47:
                        return DrumSignal.TOM1;
                    case 50:
                        return DrumSignal.TOM1;
                    case 48:
                        return DrumSignal.TOM1;
                    case (int)45:
                        return DrumSignal.TOM2;
                    case (int)43:
                        return DrumSignal.TOM3;
                    case (int)41:
                        return DrumSignal.TOM3;
                    case (int)36:
                        return DrumSignal.KICK;
                    case 46:
                        return DrumSignal.HIHAT;
                    case 22:
                        return DrumSignal.HIHAT;
                    case 42:
                        return DrumSignal.HIHAT;
                    case 26:
                        return DrumSignal.HIHAT;
                    case 44:
                        return DrumSignal.HIHAT;
                    case (int)49:
                        return DrumSignal.CRASH;
                    case (int)55:
                        return DrumSignal.CRASH;
                    case (int)51:
                        return DrumSignal.RIDE;
                    case (int)57:
                        return DrumSignal.RIDE;
                    case (int)52:
                        return DrumSignal.CRASH2;
                    case (int)59:
                        return DrumSignal.CRASH2;
                    
                }
                break;
           
        }
        // Reached when the module is unknown or the note has no case in that module's table.
        // MidiProc drops any strike for which it gets None.
        return DrumSignal.None;
    }
    

    /// <summary>
    /// Fixed table that turns a chart note's noteId into a drum, independent of soundModule. Unlike
    /// FromSignal it accepts 35 as KICK and 53 as RIDE, and it has no case for 48, 50, 41, 22, 26,
    /// 52, 55 or 59. It maps 47 to TOM1 as module 4 does, and it splits 46 to OPENHIHAT, 42 to
    /// CLOSEHIHAT and 44 to plain HIHAT.
    /// </summary>
    public static DrumSignal FromSignal_Note( int signal ) {
        switch ( signal ) {
            case 38:
                return DrumSignal.SNARE;
            case 37:
                return DrumSignal.SNARE;
            case 47:
                return DrumSignal.TOM1;
            case (int)45:
                return DrumSignal.TOM2;
            case (int)43:
                return DrumSignal.TOM3;
            case (int)35:
                return DrumSignal.KICK;
            case (int)36:
                return DrumSignal.KICK;
            case 46:
                return DrumSignal.OPENHIHAT;
            case (int)42:
                return DrumSignal.CLOSEHIHAT;
            case (int)44:
                return DrumSignal.HIHAT;
            case (int)49:
                return DrumSignal.CRASH;
            case (int)57:
                return DrumSignal.CRASH2;
            case (int)51:
                return DrumSignal.RIDE;
            case (int)53:
                return DrumSignal.RIDE;


        }
        return DrumSignal.None;
    }
    /// <summary>
    /// 通过数字获取鼓类型
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static DrumSignal FromId( int id ) {
        // Enum.GetValues lists members in ascending order of value, so when two members share a
        // value the first one listed is returned. An id that matches no member yields None.
        foreach ( DrumSignal drum in Enum.GetValues(typeof(DrumSignal)) ) {
            if ( (int)drum == id )
                return drum;
        }
        return DrumSignal.None;
    }

    public static DrumSignal FromRandom() {
        // The int overload of Random.Range excludes its upper bound, so the id drawn runs from 0
        // to the member count minus 2; with 12 members the draw is 0 to 10. FromId then maps the
        // id and returns None when no member has that value.
        var listlength = Enum.GetValues(typeof(DrumSignal)).Length;
        return FromId(UnityEngine.Random.Range(0,listlength-1));
    }
}
