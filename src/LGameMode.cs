/// <summary>
/// 游戏模式
/// </summary>
public enum LGameMode
{
    /// <summary>
    /// Values start at 1 and None is 4, so a zero value matches no member.
    /// </summary>
    TasteMode = 1,       //体验模式
    PromotionMode = 2,  //闯关模式
    DrumMode = 3,      //鼓手模式

    None = 4,
}
