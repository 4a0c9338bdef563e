using HiFramework;
using System;
using System.Net;
using System.Net.Sockets;

namespace HiSocket
{
    /// <summary>
    ///     tcp 客户端
    /// </summary>
    public interface ITcpSocket : IDisposable
    {
        /// <summary>
        ///     Socket对象
        /// </summary>
        Socket Socket { get; }

        /// <summary>
        ///     是否已连接
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        ///     发送数据的循环缓存区
        /// </summary>
        ICircularBuffer<byte> SendBuffer { get; }

        /// <summary>
        ///     接受数据的循环缓冲区
        /// </summary>
        ICircularBuffer<byte> ReceiveBuffer { get; }

        /// <summary>
        ///     连接中事件
        /// </summary>
        event Action OnConnecting;

        /// <summary>
        ///     连接成功事件
        /// </summary>
        event Action OnConnected;

        /// <summary>
        ///     断开连接事件
        /// </summary>
        event Action OnDisconnected;

        /// <summary>
        ///     接受到数据事件
        /// </summary>
        event Action<byte[]> OnSocketReceive;

        /// <summary>
        ///     发送数据事件
        /// </summary>
        event Action<byte[]> OnSocketSend;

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
        ///     发送数据
        /// </summary>
        /// <param name="bytes">数据</param>
        void Send(ArraySegment<byte> bytes);

        /// <summary>
        ///     断开连接
        /// </summary>
        void DisConnect();
    }
}
