/// <summary>
/// 简谱
/// </summary>
public enum DrumNoteSignal
{
    /// <summary>
    /// None is -1, so CRASH is 0 and later members count up.
    /// </summary>
    None = -1,
    CRASH,          //   1
    HIHAT,          //   2
    SNARE,          //   3
    KICK,           //   4
    TOM1,           //   5
    TOM2,           //   6
    TOM3,           //   7
    RIDE,           //  1+
    CRASH2,         //  2+
    /// <summary>
    /// OPENHIHAT and CLOSEHIHAT are 9 and 10.
    /// </summary>
    OPENHIHAT,      //OPENHIHAT
    CLOSEHIHAT,     //CLOSEHIHAT
}
