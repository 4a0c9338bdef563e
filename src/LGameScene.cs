/// <summary>
/// 游戏场景
/// </summary>
public enum LGameScene
{
    /// <summary>
    /// Values are implicit 0 to 2, so reordering changes any stored integer.
    /// </summary>
    Start,
    Login,
    Game,
}
