/// <summary>
/// 系统工具
/// </summary>
public static class SystemTool
{
    /// <summary>
    /// 把参数打包成数组，作为 MsgDispatcher 消息的参数列表（接收方按 param[0]、param[1]… 取）
    /// </summary>
    /// <param name="args">参数</param>
    /// <returns>参数数组</returns>
    public static object[] GetObjectAry(params object[] args)
    {
        return args;
    }
}
