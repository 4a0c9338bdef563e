/// <summary>
/// 模块消息名，游戏窗口注册的是同名字符串
/// </summary>
public enum EVENT_NAME
{
    CloseLoading,       //关闭加载界面
}
