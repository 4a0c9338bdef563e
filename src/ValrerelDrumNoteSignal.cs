/*
 * Translates MIDI note numbers into DrumNoteSignal values. FromSignal handles live device input
 * and picks its table from voiceSetInfo.soundModule: one of two built-in tables, or a user table
 * that UpdateDrumNoteSignal must fill first. MIDIFileNoteSignal handles notes from song data with
 * one fixed table that keeps open and closed hi-hat apart.
 */
using System.Collections.Generic;

public class ValrerelDrumNoteSignal
{
    /// <summary>
    /// User mapping for sound module 3, note number to enum value; empty until UpdateDrumNoteSignal
    /// runs.
    /// </summary>
    private static Dictionary<int, int> DrumNoteSignalList = new Dictionary<int, int>();
    /// <summary>
    /// 翻译鼓点信号
    /// </summary>
    public static DrumNoteSignal FromSignal(int signal)
    {
        // The module 1 and 2 tables agree on snare, toms, kick and hi-hat and differ only for
        // cymbals: 49 and 55 give CRASH under 1 but CRASH2 under 2, 52 gives RIDE under 1 but
        // CRASH under 2, and 57 gives CRASH2 under 1 but CRASH under 2. Any other module number
        // returns None.
        switch (Singleton<GameManager>.Instance.voiceSetInfo.soundModule)
        {
            case 1:
                switch (signal)
                {
                    case 38:
                        return DrumNoteSignal.SNARE;
                    case 37:
                        return DrumNoteSignal.SNARE;
                    case 48:
                        return DrumNoteSignal.TOM1;
                    case 50:
                        return DrumNoteSignal.TOM1;
                    case 47:
                        return DrumNoteSignal.TOM2;
                    case 45:
                        return DrumNoteSignal.TOM2;
                    case 43:
                        return DrumNoteSignal.TOM3;
                    case 41:
                        return DrumNoteSignal.TOM3;
                    case 36:
                        return DrumNoteSignal.KICK;
                    case 46:
                        return DrumNoteSignal.HIHAT;
                    case 22:
                        return DrumNoteSignal.HIHAT;
                    case 42:
                        return DrumNoteSignal.HIHAT;
                    case 26:
                        return DrumNoteSignal.HIHAT;
                    case 44:
                        return DrumNoteSignal.HIHAT;
                    case 49:
                        return DrumNoteSignal.CRASH;
                    case 55:
                        return DrumNoteSignal.CRASH;
                    case 51:
                        return DrumNoteSignal.RIDE;
                    case 59:
                        return DrumNoteSignal.RIDE;
                    case 52:
                        return DrumNoteSignal.RIDE;
                    case 57:
                        return DrumNoteSignal.CRASH2;

                    default:
                        return DrumNoteSignal.None;
                }
            case 2:
                switch (signal)
                {
                    case 38:
                        return DrumNoteSignal.SNARE;
                    case 37:
                        return DrumNoteSignal.SNARE;
                    case 48:
                        return DrumNoteSignal.TOM1;
                    case 50:
                        return DrumNoteSignal.TOM1;
                    case 45:
                        return DrumNoteSignal.TOM2;
                    case 47:
                        return DrumNoteSignal.TOM2;
                    case 43:
                        return DrumNoteSignal.TOM3;
                    case 41:
                        return DrumNoteSignal.TOM3;
                    case 36:
                        return DrumNoteSignal.KICK;
                    case 46:
                        return DrumNoteSignal.HIHAT;
                    case 22:
                        return DrumNoteSignal.HIHAT;
                    case 42:
                        return DrumNoteSignal.HIHAT;
                    case 26:
                        return DrumNoteSignal.HIHAT;
                    case 44:
                        return DrumNoteSignal.HIHAT;
                    case 49:
                        return DrumNoteSignal.CRASH2;
                    case 55:
                        return DrumNoteSignal.CRASH2;
                    case 51:
                        return DrumNoteSignal.RIDE;
                    case 59:
                        return DrumNoteSignal.RIDE;
                    case 52:
                        return DrumNoteSignal.CRASH;
                    case 57:
                        return DrumNoteSignal.CRASH;
                    default:
                        return DrumNoteSignal.None;
                }
            case 3:
                // The stored integer is cast to DrumNoteSignal unchanged; notes with no entry give
                // None.
                if (DrumNoteSignalList.ContainsKey(signal))
                {
                    return (DrumNoteSignal)DrumNoteSignalList[signal];
                }
                else
                {
                    return DrumNoteSignal.None;
                }
            default:
                return DrumNoteSignal.None;
        }
    }
    public static void UpdateDrumNoteSignal()
    {
        // Rebuilds from scratch, and with duplicate keys the first entry wins, so entries 38→1
        // then 38→2 leave 38 mapped to 1.
        DrumNoteSignalList.Clear();
        List<SetDrumMoudle> drumList = Singleton<GameManager>.Instance.voiceSetInfo.DrumNoteSignal;
        for (int i = 0; i < drumList.Count; i++)
        {
            if (!DrumNoteSignalList.ContainsKey(drumList[i].key))
            {
                DrumNoteSignalList.Add(drumList[i].key, drumList[i].value);
            }
        }
    }
    // 底层初版数据进行转换
    public static DrumNoteSignal MIDIFileNoteSignal(int signal)
    {
        // Differs from FromSignal: 47 gives TOM1 here rather than TOM2, 48, 50 and 41 are not
        // mapped, 35 is a second kick, 53 is a ride, and 46 and 42 return OPENHIHAT and
        // CLOSEHIHAT, which FruitGameObject folds into HIHAT.
        switch (signal)
        {
            case 38:
                return DrumNoteSignal.SNARE;
            case 37:
                return DrumNoteSignal.SNARE;
            case 47:
                return DrumNoteSignal.TOM1;
            case 45:
                return DrumNoteSignal.TOM2;
            case 43:
                return DrumNoteSignal.TOM3;
            case 35:
                return DrumNoteSignal.KICK;
            case 36:
                return DrumNoteSignal.KICK;
            case 46:
                return DrumNoteSignal.OPENHIHAT;
            case 42:
                return DrumNoteSignal.CLOSEHIHAT;
            case 44:
                return DrumNoteSignal.HIHAT;
            case 49:
                return DrumNoteSignal.CRASH;
            case 57:
                return DrumNoteSignal.CRASH2;
            case 51:
                return DrumNoteSignal.RIDE;
            case 53:
                return DrumNoteSignal.RIDE;
            default:
                return DrumNoteSignal.None;
        }
    }
}
