/// <summary>
/// 休止符
/// </summary>
public enum RestType
{
    None = 0,                   //无
    WholeRest = 1,              // 全休止
    HalfRest = 2,               // 二分休止
    QuarterRest = 4,             // 四分休止
    /// <summary>
    /// Dotted rests add a trailing digit 1 to the base value, so 4 becomes 41.
    /// </summary>
    QuarterRestDot = 41,        // 四分休止附点
    EighthRest = 8,              // 八分休止
    EighthRestDot = 81,         // 八分休止附点
    SixteenthRest = 16,          // 十六分休止
    SixteenthRestDot = 161,         // 十六分休止附点
    ThirtySecondRest = 32,      // 三十二分休止
    ThirtySecondRestDot = 321,  // 三十二分休止附点
}
