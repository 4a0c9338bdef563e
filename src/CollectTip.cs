/// <summary>
/// 收藏提示
/// </summary>
public enum CollectTip
{
    /// <summary>
    /// Each action has one member ending in S and one ending in F.
    /// </summary>
    CollectS,         //收藏成功
    CollectF,        //收藏失败，
    CancelS,         //取消收藏成功
    CancelF,          //取消收藏失败
    OverRun,          //收藏超量了
}
