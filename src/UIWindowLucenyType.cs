/// <summary>
/// 窗口透明类型
/// </summary>
public enum UIWindowLucenyType
{	    
	/// <summary>
	/// Lucency is 0, so it is the default type.
	/// </summary>
	Lucency,                //完全透明，不能穿透	
	Translucence,            //半透明，不能穿透	
	ImPenetrable,            //低透明度，不能穿透	
	Pentrate,                //可以穿透
}
