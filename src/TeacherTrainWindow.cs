/*
 * Builds a fixed list of three training videos and wires a grid of three buttons to it. Each
 * button first reports a video start to the server with category 7 and that video's id. It then
 * sets the shared completion callback so that the video window opens and receives "InitData" with
 * the recommend type, the clicked video's index and the whole list. The back button returns to the
 * main window, and OnEnable records this window as the current choice.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeacherTrainWindow : BaseUIWindow
{
    #region Member
    private GameObject btn_back;

    private GameObject btn_person;
    private GameObject btn_useLD;
    private GameObject btn_promote;
    /// <summary>
    /// Entries are kept in the order 4793, 4794, 4795, so the index that each button sends (0, 1 or
    /// 2) picks out the same video whose id that button reports.
    /// </summary>
    List<VideoClassInfo> teaTrain;
    #endregion

    #region Built-in

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // The list is rebuilt once per Awake, before any click handler can read it.
        InitTeaTrainVideo();

        btn_back = transform.Find("Btn_Back").gameObject;
        btn_person = transform.Find("grid/person").gameObject;
        btn_useLD = transform.Find("grid/useLD").gameObject;
        btn_promote = transform.Find("grid/promote").gameObject;

        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.MainWindow.ToString());
        };

        EventTriggerListener.Get(btn_person).onClick = delegate (GameObject go) {
            // The start request is sent before saveComplete is replaced. That field holds a single
            // delegate shared through the handler singleton, so any completion that runs later
            // uses whichever button was clicked last.
            MidaFenGameNet.GetInstance(null).SaveVideoStart(7, 4793, HandleSongFuction.GetInstance(null).SaveVideoStart);
            HandleSongFuction.GetInstance(null).saveComplete = delegate {
                OpenUIWindow(WindowName.VideoWindow.ToString());
                // Parameter order is type, start index, list; the person button passes index 0,
                // which plays the 4793 entry first.
                MsgDispatcher.SendEvent(this, WindowName.VideoWindow, "InitData", SystemTool.GetObjectAry((int)VideoMainType.recommend, 0, teaTrain));
            };

        };
        EventTriggerListener.Get(btn_useLD).onClick = delegate (GameObject go) {
            MidaFenGameNet.GetInstance(null).SaveVideoStart(7, 4794, HandleSongFuction.GetInstance(null).SaveVideoStart);
            HandleSongFuction.GetInstance(null).saveComplete = delegate
            {
                OpenUIWindow(WindowName.VideoWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.VideoWindow, "InitData", SystemTool.GetObjectAry((int)VideoMainType.recommend, 1, teaTrain));
            };
        };
        EventTriggerListener.Get(btn_promote).onClick = delegate (GameObject go) {
            MidaFenGameNet.GetInstance(null).SaveVideoStart(7, 4795, HandleSongFuction.GetInstance(null).SaveVideoStart);
            HandleSongFuction.GetInstance(null).saveComplete = delegate
            {
                OpenUIWindow(WindowName.VideoWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.VideoWindow, "InitData", SystemTool.GetObjectAry((int)VideoMainType.recommend, 2, teaTrain));
            };
        };
    }
    private void OnEnable()
    {
        // Other windows read ChooseWindowName to know where to return; TipsWindow, for example,
        // reopens it after a record has been saved.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.TeacherTrainWindow;
    }

    #endregion

    #region Custom event


    #endregion

    #region PrivateFunction

    private void InitTeaTrainVideo()
    {
        teaTrain = new List<VideoClassInfo>();
        VideoClassInfo tempInfo = new VideoClassInfo();
        tempInfo.videoId = 4793;
        tempInfo.videoUrl = "https://media.example/video/show.mp4";
        teaTrain.Add(tempInfo);

        tempInfo = new VideoClassInfo();
        tempInfo.videoId = 4794;
        tempInfo.videoUrl = "https://media.example/video/train1.mp4";
        teaTrain.Add(tempInfo);

        tempInfo = new VideoClassInfo();
        tempInfo.videoId = 4795;
        tempInfo.videoUrl = "https://media.example/video/train2.mp4";
        teaTrain.Add(tempInfo);
    }
    #endregion
}
