/// <summary>
/// 网络状态
/// </summary>
public enum InternetType
{
    /// <summary>
    /// wifi is 0 and the default; Data is 1.
    /// </summary>
    wifi,           //翞络
    Data,          //数据
}
