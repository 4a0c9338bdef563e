/// <summary>
/// 消息接收者标记接口：MsgDispatcher.RegisterEvent/DetachEvent 以它为扩展对象，并用它匹配注销
/// </summary>
public interface IMsgReceiver
{
}
