/// <summary>
/// 下载结果的返回类型
/// </summary>
public enum ResultType
{
    /// <summary>
    /// dowanload is 0 and the default; error is 1.
    /// </summary>
    dowanload,           //下载完成
    error,               //有错误
}
