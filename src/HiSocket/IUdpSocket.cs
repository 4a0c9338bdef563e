using HiFramework;
using System;
using System.Net;
using System.Net.Sockets;

namespace HiSocket
{
    /// <summary>
    ///     Udp 客户端
    /// </summary>
    public interface IUdpSocket : IDisposable
    {
        /// <summary>
        ///     Socket对象
        /// </summary>
        Socket Socket { get; }

        /// <summary>
        ///     接受到数据事件
        /// </summary>
        event Action<byte[]> OnSocketReceive;

        /// <summary>
        ///     连接
        /// </summary>
        /// <param name="iep"></param>
        void Connect(IPEndPoint iep);

        /// <summary>
        ///     连接
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="port">端口号</param>
        void Connect(string ip, int port);

        /// <summary>
        ///     连接
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="port">端口号</param>
        void Connect(IPAddress ip, int port);

        /// <summary>
        ///     发送数据
        /// </summary>
        /// <param name="bytes">数据</param>
        void Send(byte[] bytes);

        /// <summary>
        ///     断开连接
        /// </summary>
        void DisConnect();
    }
}
