/// <summary>
/// 完成回调
/// </summary>
public delegate void OnComplete();

/// <summary>
/// 带参数的回调
/// </summary>
public delegate void ParamFuntion(object param);
