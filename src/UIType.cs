/// <summary>
/// 窗体类型：每个窗口在 Awake 中设置，UIManager 据此决定挂载节点、显示方式和场景
/// </summary>
public class UIType
{
    /// <summary>
    /// 显示前是否清空UI栈
    /// </summary>
    public bool IsClearStack = false;
    /// <summary>
    /// 窗口类型：Normal/Fixed/PopUp 节点
    /// </summary>
    public UIWindowType uiWindowType = UIWindowType.Normal;
    /// <summary>
    /// 窗口显示模式
    /// </summary>
    public UIWindowShowMode uiWindowShowMode = UIWindowShowMode.Normal;
    /// <summary>
    /// 窗口透明类型（仅 PopUp 窗口的遮罩使用）
    /// </summary>
    public UIWindowLucenyType uiFormLucencyType = UIWindowLucenyType.Lucency;
    /// <summary>
    /// 窗口所在场景，UIManager 把它作为场景序号加载。
    /// 只有游戏窗口(Game)和启动窗口(Start)设置它，其余菜单窗口都在登录场景。
    /// </summary>
    public LGameScene Scene = LGameScene.Login;
}
