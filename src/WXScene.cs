/// <summary>
/// 微信分享的形式
/// </summary>
public enum WXScene
{
    /// <summary>
    /// Values are explicit 0 to 2, so the order can change without renumbering.
    /// </summary>
    WXSceneSession = 0,       //聊天界面
    WXSceneTimeline = 1,     //朋友圈
    WXSceneFavorite = 2,     //微信收藏
}
