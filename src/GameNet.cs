/*
 * Keeps one TCP connection to a game server and exchanges length-prefixed UTF-8 strings over it.
 * GetInstance creates the single GameNet on first use. ConnectServer builds a SocketClient, adopts
 * its queue as the shared InfoQueue and connects, which starts a background thread that cuts
 * incoming bytes into frames and queues each message string. SendMsg frames and sends a string on
 * the caller's thread. On a send failure, a receive failure or a server close, a JSON SocketInfo
 * with type 10 and an encrypted fixed string is queued so the queue reader can see the drop, and
 * the socket is closed.
 */
using HiSocket;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class GameNet   {
    private static GameNet instance;
    private SocketClient socketClient;
    /// <summary>
    /// Replaced by the client's queue on each ConnectServer, so a reference taken before connecting
    /// points at an older queue.
    /// </summary>
    private Queue<string> infoQueue = new Queue<string>();

    private GameNet()
    {
    }

    public void ConnectServer(string ipAddresss,int port)
    {
        // Each call builds a new client and socket, so GameNet can connect again after DisConnect
        // has closed the previous one.
        socketClient = new SocketClient();
        infoQueue = socketClient.InfoQueue;
        // Connect blocks until the TCP handshake ends; a malformed address string or a refused
        // connection throws out of ConnectServer to the caller.
        socketClient.Connect(ipAddresss, port);
    }

    public static GameNet GetInstance()
    {
        // Created on the first call; this check takes no lock.
        if (instance==null)
        {
            instance = new GameNet();
        }
        return instance;
    }

    /// <summary>
    /// The receive thread enqueues while the main thread reads, so a reader dequeues under
    /// lock (InfoQueue), as the writers here enqueue.
    /// </summary>
    public Queue<string> InfoQueue
    {
        get { return infoQueue; }
    }

    public void SendMsg(string info)
    {
        try
        {
            // Sending before ConnectServer only logs an error; nothing is queued.
            if (socketClient == null)
            {
                Debug.LogError("socket is null !");
                return;
            }
            // Runs on the caller's thread and may block in Socket.Send; any exception ends up in
            // the catch below.
            socketClient.OnOperationRequest(info);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            // Uses the same type-10 SocketInfo shape as the receive thread, so both kinds of
            // failure look the same in the queue.
            SocketInfo infoSocket = new SocketInfo()
            {
                type = 10,
                info = FileTool.EncryptString("xiaoshiniudao")
            };
            string oop = JsonMapper.ToJson(infoSocket);
            // Locked because the receive thread may be enqueueing at the same moment.
            lock (infoQueue) infoQueue.Enqueue(oop);
            DisConnect();
        }
    }

    public void DisConnect()
    {
        if (socketClient!=null)
        {
            socketClient.Disconnect();
        }
    }

    /// <summary>
    /// Owns the socket, the receive thread and the byte buffers for one connection. After
    /// Disconnect the socket is closed and isRecieve is false, so a new connection needs a new
    /// SocketClient.
    /// </summary>
    private class SocketClient
    {

        private Thread receiveThread;
        private Socket mTcpSocket;
        private readonly IByteArray receive = new ByteArray();//存储已经截取来的信息
        /// <summary>
        /// Staging buffer for outgoing frames: each send writes the body, puts its length in front
        /// and reads the whole frame back out.
        /// </summary>
        private readonly IByteArray send = new ByteArray();
        private Queue<string> infoQueue;
        /// <summary>
        /// Cleared by Disconnect; the receive loop and its catch read it to tell a local disconnect
        /// from a failure.
        /// </summary>
        private bool isRecieve = true;
        /// <summary>
        /// Counts connect attempts; only the retry branch reads it.
        /// </summary>
        private int connectTimes;

        public SocketClient()
        {
            mTcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            infoQueue = new Queue<string>();
        }

        public Queue<string> InfoQueue
        {
            get { return infoQueue; }
        }

        public void Connect(string ip, int point)
        {
            if (mTcpSocket != null)
            {
                connectTimes++;
                IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), point);
                mTcpSocket.Connect(ipEndPoint);
                // The receive thread starts only after the blocking Connect has succeeded.
                if (mTcpSocket.Connected)
                {
                    receiveThread = new Thread(ReceiveMsg);
                    receiveThread.Start();
                }
                Debug.LogError("连接服务器！");
            }
            else
            {
                if (connectTimes < 3)
                {
                    Connect(ip, point);
                }
                else
                {
                    SocketInfo info = new SocketInfo()
                    {
                        type = 10,
                        info = FileTool.EncryptString("xiaoshiniudao")
                    };
                    string oop = JsonMapper.ToJson(info);
                    infoQueue.Enqueue(oop);
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="info"></param>
        public void OnOperationRequest(string info)
        {
            // Sends on a closed or missing socket are only logged, and the message is dropped.
            if (mTcpSocket == null || mTcpSocket.Connected == false)
            {
                Debug.LogError("与服务器断开连接!");
            }
            else
            {
                // Null or empty strings are not sent, so no zero-length frame leaves from here.
                if (!string.IsNullOrEmpty(info))
                {
                    byte[] data = Encoding.UTF8.GetBytes(info);
                    send.Write(data);
                    // The length counts only body bytes, not the 4-byte prefix. Example: "hello"
                    // gives 5 bytes, a header of 5 and 9 bytes on the wire.
                    int length = send.Length;
                    // BitConverter writes in the machine's byte order, and the receive loop reads
                    // the header with the same convention.
                    byte[] temp = BitConverter.GetBytes(length);  //得到的是四个字节

                    send.Insert(0, temp);
                    // Reading the whole buffer takes header and body together, so they go out in
                    // one Send call.
                    byte[] buffer = send.Read(send.Length);
                    mTcpSocket.Send(buffer);// 发送数据
                }
            }
        }

        /// <summary>
        /// 接收服务端发来的消息
        /// </summary>
        private void ReceiveMsg()
        {
            // Runs on the background thread until Disconnect clears isRecieve or the socket drops.
            while (isRecieve == true)
            {
                if (receiveThread == null || mTcpSocket == null || mTcpSocket.Connected == false)
                {
                    Disconnect();
                    Debug.LogError("与服务器断开连接");
                    break;
                }
                try
                {
                    // A fresh 1 MB buffer for each Receive call; only the first length bytes are
                    // copied into receive.
                    byte[] result = new byte[1024 * 1024 * 1];
                    int length = mTcpSocket.Receive(result);
                    // Receive returns 0 when the peer has closed the connection; throwing sends
                    // this case to the catch, so it is reported like any other failure.
                    if (length == 0)
                    {
                        throw new InvalidOperationException("connection closed by server");
                    }
                    byte[] data = new byte[length];
                    Array.Copy(result, 0, data, 0, data.Length);

                    receive.Write(data);

                    // Decodes as many complete frames as the buffered bytes hold, because one
                    // Receive may carry several frames or only part of one.
                    while (receive.Length >= 4)
                    {
                        byte[] buffer = receive.Read(4);
                        var size = BitConverter.ToInt32(buffer, 0); //int32,就是4个字节的数据拿出来是一个整数
                        // A negative header cannot be a length, so the stream is treated as broken
                        // and the connection is dropped.
                        if (size < 0)
                        {
                            throw new InvalidOperationException("invalid frame length: " + size);
                        }
                        // Example: a header of 20 with only 12 body bytes buffered takes the else
                        // branch and waits for more data.
                        if (receive.Length >= size)
                        {
                            byte[] buffer2 = receive.Read(size);
                            int length2 = buffer2.Length;
                            string var = Encoding.UTF8.GetString(buffer2, 0, length2); //消息内容解析出来，变成字符串
                            // Only strings longer than 10 characters are queued; shorter frames
                            // are consumed and dropped.
                            if (var.Length > 10)
                            {
                                lock (infoQueue) infoQueue.Enqueue(var);
                                Debug.LogError("收到服务端信息：" + var);
                            }
                        }
                        else
                        {
                            // Puts the 4 header bytes back at the front, so the next pass reads
                            // the same length again once the body is complete.
                            receive.Insert(0, buffer);
                            break;
                        }
                    }
                }
                catch
                {
                    Debug.LogError("与服务器断开连接");
                    // False when Disconnect ran first (a local close), so only unexpected failures
                    // queue the type-10 notice.
                    if (isRecieve == true)
                    {
                        SocketInfo info = new SocketInfo()
                        {
                            type = 10,
                            info = FileTool.EncryptString("xiaoshiniudao")
                        };
                        string oop = JsonMapper.ToJson(info);
                        lock (infoQueue) infoQueue.Enqueue(oop);
                    }
                    Disconnect();
                    break;
                }
            }
        }

        private DateTime GetCurrentTime()
        {
            DateTime currentTime = new DateTime();
            currentTime = DateTime.Now;
            return currentTime;
        }

        public void Disconnect()
        {
            // Cleared first, so that when Close makes the blocked Receive fail, the receive
            // thread's catch skips the failure notice.
            isRecieve = false;
            if (receiveThread != null)
            {
                receiveThread.Abort();
            }

            if (mTcpSocket != null)
            {
                mTcpSocket.Close();
            }
        }
    }
}

/// <summary>
/// 操作游戏信息
/// </summary>
public class OperationGameInfo
{
    public string time;
    public string classNumber;
    public string token;
}

/// <summary>
/// 回复信息
/// </summary>
public class ReplyInfo
{
    public string classNumber;
    public string token;
    public string orderNumber;

    public ReplyInfo()
    {

    }

    public ReplyInfo(string classNumber, string token, string orderNumber)
    {
        this.classNumber = classNumber;
        this.token = token;
        this.orderNumber = orderNumber;
    }
}
