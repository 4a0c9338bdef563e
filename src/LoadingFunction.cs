/// <summary>
/// Pairs a callback with the argument to pass it when the call runs later.
/// </summary>
public struct LoadingFunction {

	/// <summary>
	/// 参数
	/// </summary>
	public object param;

	/// <summary>
	/// 方法
	/// </summary>
	public ParamFuntion funtion;

	public LoadingFunction(object param1, ParamFuntion paramFunc)
	{
		param = param1;
		funtion = paramFunc;
	}
}
