/*
 * Watches reachability and the server heartbeat through an Update(float) that other code must call
 * with the elapsed seconds; it is not Unity's parameterless Update. Every second it checks
 * reachability. On the third failed check in a row and each one after, it pauses the song and
 * shows the network tip. Every five seconds, while logged in with heartbeats on, a heartbeat is
 * sent; its success callback resets errors or acts on the server state, and its error callback
 * shows timeout or server tips.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

public class CheckInternet : Singleton<CheckInternet>
{
    #region "public varibales"
    /// <summary>
    /// Set only by BoolInternet, and left unchanged when the network is unreachable.
    /// </summary>
    public InternetType currentType;
    const float float_checkTime = 5.0f;//! 五秒检测一次       
    /// <summary>
    /// Number of one-second checks in a row that found no network.
    /// </summary>
    private int int_tempCount;
    /// <summary>
    /// Heartbeat errors with code 700 since the last successful heartbeat.
    /// </summary>
    private int heartErrorCount;
    #endregion

    #region "private variables"
    /// <summary>
    /// Starts at the full interval, so the first heartbeat goes out about five seconds after Update
    /// calls begin.
    /// </summary>
    private float tempFloatTime = CheckInternet.float_checkTime;
    
    /// <summary>
    /// 检测无网络
    /// </summary>
    private float tempNetTime = 1.0f;
    #endregion

    #region "功能函数"
    /// <summary>
    /// Besides returning reachability, this records whether the connection is LAN or carrier data.
    /// </summary>
    public bool BoolInternet()
    {
        bool b = false;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            b = false;
        }
        else
        {
            b = true;
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                currentType = InternetType.wifi;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                currentType = InternetType.Data;
            }
        }
        return b;
    }
    #endregion

    public void Update(float delTime)
    {
        // Keeps counting down even when not logged in, so a heartbeat goes out on the first
        // eligible frame once the flags turn on.
        tempFloatTime -= delTime;

        tempNetTime -= delTime;
        if (tempNetTime < 0)
        {
            tempNetTime = 1.0f;
            if (!BoolInternet())
            {
                int_tempCount += 1;
                // More than two means the third failure in a row. With failures at 1 s, 2 s and 3
                // s the tip appears at 3 s and again every second while offline.
                if (int_tempCount > 2)
                {
                    //游戏中
                    CommonInterface.GetInstance().PauseGameSong();
                    CommonInterface.GetInstance().DisplayTips(TipName.internetExp);                   
                }
            }
            else
            {
                int_tempCount = 0;
            }
        }

        if (Singleton<GameManager>.Instance.bool_login)
        {
            if (Singleton<GameManager>.Instance.bool_heart)
            {
                //服务器连接时间检测
                if (tempFloatTime < 0)
                {
                    //先检测是否有网络
                    if (BoolInternet())
                        MidaFenGameNet.GetInstance().HeartBeat(HeartBeatSever, ExceptionHeart);

                    // Reset only inside this branch; otherwise the timer keeps going below zero.
                    tempFloatTime = CheckInternet.float_checkTime;
                }
            }

        }
    }

    private void ExceptionHeart(JsonData data)
    {
        string code = data["code"].ToString();
        // Code 600 shows the timeout tip right away. Code 700 shows the server tip from the second
        // error on. Other codes are ignored.
        if (code == "600")
        {
            CommonInterface.GetInstance().DisplayTips(TipName.requestTimeout);
            return;
        }
        if (code == "700")
        {
            heartErrorCount += 1;
            if (heartErrorCount > 1)
            {
                CommonInterface.GetInstance().DisplayTips(TipName.serverExp);
            }
        }
    }

    private void HeartBeatSever(JsonData data)
    {
        if (data == null || data.ToJson() == string.Empty || data.ToJson() == null)
            return;
        string code = data["code"].ToString();
        string message = data["message"].ToString();//实际消息

        // Both the code and the message must match before the server state is read and the error
        // count resets.
        if (code == "200" && message == "success")
        {
            heartErrorCount = 0;
            JsonData data1 = data["serverInfo"];
            string state = data1["state"].ToString(); //0表示异常，1表示正常，2：表示未登录，3：表示无有效课程
            switch (state)
            {
                // State strings not listed here are ignored.
                case "1":
                    break;
                case "2":
                    CommonInterface.GetInstance().DisplayTips(TipName.otherLogin);
                    break;
                case "3":
                    //重置信息
                    Singleton<GameManager>.Instance.ReSetMIDIData();
                    UIManager.GetInstance().CloseAllWindow();
                    UIManager.GetInstance().ShowUIWindow(WindowName.StartWindow.ToString());
                    break;
            }

        }
    }
}
