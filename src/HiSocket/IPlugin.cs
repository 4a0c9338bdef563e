namespace HiSocket
{
    /// <summary>
    ///     插件
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        ///     通信实例
        /// </summary>
        IConnection Connection { get; set; }

        /// <summary>
        ///     名称
        /// </summary>
        string Name { get; }
    }
}
