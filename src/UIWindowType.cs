/// <summary>
/// 当前UI类型
/// </summary>
public enum UIWindowType
{	    
	/// <summary>
	/// Normal is 0, so it is the default window type.
	/// </summary>
	Normal,                //普通类型
	Fixed,                 //固定类型	    
	PopUp,                 //弹出类型
}
