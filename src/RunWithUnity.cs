/*
 * Holds a log/tip text, a result queue and the app focus handling. Update handles one queued
 * result per frame. A download result runs the one-shot OnComplete. An error result reports the
 * game's end once if Gaming was called, then shows a timeout or no-network tip depending on
 * reachability. When focus returns after more than 7200 s away, the app quits. Awake needs a
 * canvas tagged _TagCanvas with a Fixed/Text child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class RunWithUnity : MonoBehaviour, IMsgReceiver
{
    //! Normal member variables.

    private static RunWithUnity instance = null;


    /// <summary>
    /// Found in Awake. DisPlay appends to it and SetActiveApp hides it.
    /// </summary>
    public UnityEngine.UI.Text text_tips;

    /// <summary>
    /// 程序启动时必须调用此接口来挂载预设
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public static RunWithUnity GetInstance(Transform par = null)
    {
        // Only the first call creates the object and sets tra_root from par. Later calls ignore
        // par.
        if (instance == null)
        {
            GameObject my = new GameObject("RunWithUnity");
            instance = my.AddComponent(typeof(RunWithUnity)) as RunWithUnity;
            if (par != null)
            {
                tra_root = par;
                my.transform.parent = par;
            }
        }
        return instance;
    }

    /// <summary>
    /// 作为打log使用显示位置
    /// </summary>
    public static Transform tra_root;

    public void DisPlay(string content, bool isdis = false)
    {
        // Text is appended with no separator, and isdis also makes the text visible.
        if(isdis)
        {
            text_tips.gameObject.Show();
        }
        text_tips.text += content;
    }

    public void SetActiveApp()
    {
        text_tips.gameObject.Hide();
    }

    public OnComplete OnComplete;
    /// <summary>
    /// Set by Gaming and cleared by the first queued error, so that error reports the game's end
    /// only once per Gaming call.
    /// </summary>
    private bool bool_gaming;//! 游戏中

    public void Gaming()
    {
        bool_gaming = true;
    }

    private void Awake()
    {
        handleQueue = new Queue<ResultType>();
        // Throws if no object has the tag or it has no Fixed/Text child with a Text.
        text_tips = GameObject.FindGameObjectWithTag("_TagCanvas").transform.Find("Fixed/Text").GetComponent<Text>();

        // Seconds, which is two hours.
        maxUnFocusTime = 7200f;
        unFocusTime = DateTime.Now;
    }

    public Queue<ResultType> handleQueue;
    private DateTime unFocusTime;
    private float maxUnFocusTime;
    private void Update()
    {
        if (handleQueue.Count > 0)
        {
            ResultType type = handleQueue.Dequeue();
            switch (type)
            {
                case ResultType.dowanload:
                    if (this.OnComplete != null)
                    {
                        this.OnComplete();
                        // Cleared so each assigned callback runs once, on the first download
                        // result after it is set.
                        this.OnComplete = null;
                    }
                    break;
                case ResultType.error:
                    if (bool_gaming)
                    {
                        bool_gaming = false;
                        // The end-of-game report is skipped for level id 191.
                        if (Singleton<GameManager>.Instance.currentSongInfo.levelId != 191)
                        {
                            MidaFenGameNet.GetInstance().FeelInfo(2, CommonInterface.GetInstance().EndFeeServer);
                        }
                    }
                    if (Singleton<CheckInternet>.Instance.BoolInternet())
                    {
                        CommonInterface.GetInstance().DisplayTips(TipName.requestTimeout);
                    }
                    else
                    {
                        CommonInterface.GetInstance().DisplayTips(TipName.internetExp);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 解决切换后台后长连接报错的问题
    /// </summary>
    /// <param name="focus"></param>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Singleton<GameManager>.Instance.bool_enterBG = false;
            // unFocusTime holds the last focus change. Returning after 7300 s in the background
            // passes the 7200 s limit and quits.
            if ((DateTime.Now - unFocusTime).TotalSeconds > maxUnFocusTime)
            {
                try
                {
                    UnityEngine.Application.Quit();
                }
                catch (Exception)
                {
                }
            }
            unFocusTime = DateTime.Now;
        }
        else
        {
            //后台退出游戏提示
            bool bool_aa = true;
            // Only a logged-in session with heartbeats on runs the background handler and sets
            // bool_enterBG.
            if (Singleton<GameManager>.Instance.bool_login && Singleton<GameManager>.Instance.bool_heart && bool_aa)
            {
                CommonInterface.GetInstance().BackGroundFuction();

                Singleton<GameManager>.Instance.bool_enterBG = true;
            }
            unFocusTime = DateTime.Now;
        }
    }
}
