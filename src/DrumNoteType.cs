/// <summary>
/// 鼓谱
/// </summary>
public enum DrumNoteType
{
    None = 0,            //无
    WholeNote = 1,       //全音符
    HalfNote = 2,        // 2分音符
    QuarterNote = 4,     // 4分音符
    EighthNote = 8,      // 8分音符
    /// <summary>
    /// Dotted values add a trailing digit 1 to the base value, so 8 becomes 81.
    /// </summary>
    EighthNoteDot = 81,  // 8分音符附点
    SixteenthNote = 16,  // 16分音符
    ThirtySecondNote = 32, // 32分音符
    BigTriplet = 13,     // 连音符13号
    Triplet = 3,         // 3个连音符
    Quintuplet = 5,      // 5个连音符
    Sextuplet = 6,       // 6个连音符
    Septulet = 7,         // 7个连音符
}
