/// <summary>
/// 消息发送者标记接口：MsgDispatcher.SendEvent 以它为扩展对象
/// </summary>
public interface IMsgSender
{
}
