/// <summary>
/// 声音的设置
/// </summary>
public enum SetVoice
{
    /// <summary>
    /// Numbered from 1, so a zero value matches neither open nor close.
    /// </summary>
    open = 1,            //开启
    close = 2,           //静音
}
