/*
 * A singleton component, created on first use, that turns queued results into UI reactions and
 * watches app focus. Other code adds ResultType values to handle, and Update handles one per
 * frame. A download result runs the stored callback once; an error result shows a timeout tip or a
 * no-internet tip, first sending an extra request if Gaming was called. OnApplicationFocus tracks
 * time in the background through unFocusTime. After more than two hours away the app quits when it
 * returns; on leaving, it either ends the classroom session or calls the game interface's
 * background handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ConnectCAndUnity : MonoBehaviour,IMsgReceiver
{

    /// <summary>
    /// Set by GetInstance, which creates its GameObject on the first call.
    /// </summary>
    private static ConnectCAndUnity instance;

    public Text tips;
    public static Transform root;
    public OnComplete OnCompleteDownload;
    private bool isGaming = false;

    /// <summary>
    /// Update removes one entry per frame, so three queued results take three frames to handle.
    /// </summary>
    public Queue<ResultType> handle = new Queue<ResultType>();
    //离开时间
    private DateTime unFocusTime;
    //退出时长
    private float maxUnFocusTime = 2 * 60 * 60;
    /// <summary>
    /// Only the first call creates the object and uses par. Later calls ignore par, so root stays
    /// null if the first call passed none.
    /// </summary>
    public static ConnectCAndUnity GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject tmp = new GameObject(typeof(ConnectCAndUnity).ToString());
            instance = tmp.AddComponent<ConnectCAndUnity>();
            if (par != null)
            {
                root = par;
                tmp.transform.parent = par;
            }
        }
        return instance;
    }

    /// <summary>
    /// Appends with no separator, so successive messages run together in one label.
    /// </summary>
    public void DisPlay(string content)
    {
        tips.text += content;
    }

    public void SetActiveApp()
    {
        tips.gameObject.Hide();
    }

    /// <summary>
    /// Sets a one-shot flag. The next error result clears it and, unless the current song's levelId
    /// is 6, calls GetFeelInfo before showing the tip.
    /// </summary>
    public void Gaming()
    {
        isGaming = true;
    }

    void Awake()
    {
        handle = new Queue<ResultType>();
        // Needs a GameObject tagged "_TagCanvas" with a child at Fixed/Text; if the tagged object
        // is missing, reading its transform throws here.
        Transform tran = GameObject.FindGameObjectWithTag("_TagCanvas").transform.Find("Fixed/Text");
        tips = tran.GetComponent<Text>();
        tips.gameObject.Hide();
        // Starting the clock here means the first focus gain is measured from when the component
        // woke.
        unFocusTime = DateTime.Now;
    }

    void Update()
    {
        if (handle.Count > 0)
        {
            // Only one result is handled per frame; with three queued, the last is handled two
            // frames later.
            ResultType type = handle.Dequeue();
            switch (type)
            {
                case ResultType.dowanload:
                    if (OnCompleteDownload != null)
                    {
                        // The callback is cleared after it runs, so each one fires at most once. A
                        // download result with no callback registered does nothing.
                        OnCompleteDownload();
                        OnCompleteDownload = null;
                    }
                    break;
                case ResultType.error:
                    if (isGaming)
                    {
                        isGaming = false;
                        if (GameManager.Instance.currentSongInfo.levelId != 6)
                        {
                            MidaFenGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);
                        }
                    }
                    // Picks the tip from a live connectivity check: with a network it shows the
                    // timeout tip, without one the no-internet tip.
                    if(CheckInternet.Instance.IsInternet())
                    {
                        GameInterface.GetInstance().OpenTips(TipName.requestTimeout);
                    }
                    else
                    {
                        GameInterface.GetInstance().OpenTips(TipName.internetExp);
                    }
                    
                    break;
            }
        }
    }
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // isFocus is cleared on return and set true only on the background path below.
            GameManager.Instance.isFocus = false;
            // maxUnFocusTime is 2 * 60 * 60 = 7200 seconds, so returning after 7260 seconds away
            // quits the app, while returning after 7000 does not.
            if ((DateTime.Now - unFocusTime).TotalSeconds > maxUnFocusTime)
            {
                try
                {
                    Application.Quit();
                }
                catch (Exception e)
                {
                    // If quitting throws, the exception text is shown in the tips label.
                    DisPlay(e.ToString());
                }
            }
            unFocusTime = DateTime.Now;
        }
        else
        {
            //测试区
            bool tmp = true;
            //触发
            if (GameManager.Instance.isOneMore && tmp)
            {
                // When isOneMore is set, leaving the app sends a leave request with code 2 for the
                // current class number. It then disconnects the socket, sets timeScale back to 1,
                // stops audio and MIDI, closes all windows and shows the join window.
                MidaFenGameNet.GetInstance().EnterOrQuitClassRoom(GameManager.Instance.classRoomInfo.classNumber, 2,GameInterface.GetInstance().QuitClassRoom);
                SocketUnity.GetInstance().Disconnect();
                Time.timeScale = 1;
                AudioManager.GetInstance().StopOrder();
                UnityMidi.MidiPlayer.GetInstance().StopPlayMidi();
                MIDIGlobalSetting.Midi_State = EMidiState.Stop;
                UIManager.GetInstance().CloseAllWindow();
                UIManager.GetInstance().ShowUIWindow(WindowName.JoinClassRoomWindow.ToString());

            }
            else if (GameManager.Instance.isLogin && GameManager.Instance.isSendHeart && tmp)//触发
            {
                // Reached only when isOneMore is not set and both isLogin and isSendHeart are.
                GameInterface.GetInstance().OnBackGround();
                GameManager.Instance.isFocus = true;
            }
            // Records when the app went to the background, which the focus branch measures from.
            unFocusTime = DateTime.Now;
        }
    }

}
