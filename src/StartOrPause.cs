/// <summary>
/// 开始和暂停
/// </summary>
public enum StartOrPause
{
    /// <summary>
    /// Numbered from 1, so an unset field is neither start nor pause.
    /// </summary>
    start = 1,             //开始
    pause = 2,             //暂停
}
