/// <summary>
/// 窗口显示模式
/// </summary>
public enum UIWindowShowMode
{
    /// <summary>
    /// Normal is 0, so it is the default show mode.
    /// </summary>
    Normal,                 //普通显示 	
    ReverseChange,          //反向切换，	    
    HideOther,              //隐藏其它
}
