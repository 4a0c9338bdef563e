/*
 * Plays a teaching video full-screen, using a VideoPlayer drawn into a RawImage, with a control
 * bar, a seek slider and an end page. A registered "InitData" message sets the entry mode and clip
 * index, and InitVideo loads the clip. The mode decides the source: a fixed index-to-URL table
 * when markVideo is 1, otherwise the videoUrl of an entry in a supplied VideoClassInfo list.
 * Player callbacks drive the rest: Prepared starts playback and sizes the slider, VideoPlaying
 * follows each frame, and EndFunction handles the end. Outside mode 1, play, pause, back and end
 * first send a server request and leave the UI change to CommonInterface.OnCompleteFunc.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

using LitJson;

using DG.Tweening;

public class VideoWindow : BaseUIWindow {
    /// <summary>
    /// 检测上下滑动时候手是否抬起
    /// </summary>
    bool isHandleUp = true;
    /// <summary>
    /// 进入视频教学的方式
    /// 1为点击选项进入 2为在线课程进入
    /// </summary>
    int markVideo = 1;

    /*------------------private member variable------------------*/
    VideoPlayer videoPlayer_vPlayer;
    RawImage rawImage_video;
    GameObject btn_Play;
    GameObject btn_Pause;
    GameObject btn_Back;
    GameObject btn_PlayCenter;
    GameObject btn_PauseCenter;
    GameObject endpage;
    GameObject btn_rePlay;
    GameObject btn_continuePlay;
    GameObject btn_stopPlay;
    Slider slider_Process;
    GameObject object_loadPicture;
    GameObject object_btnList;
    Dictionary<int, string> dicVideoPath;
    string filePath;

    /// <summary>
    /// 拖动画面时进度变化的灵敏度.
    /// </summary>
	const float float_sensitiveParam = 0.1f;
    /// <summary>
    /// 隐藏按钮的时间.
    /// </summary>
    const float float_hideTime = 8f;
    /// <summary>
    /// Key into dicVideoPath when markVideo is 1, otherwise an index into videoClassInfo; the
    /// continue button increments it.
    /// </summary>
    int int_videoIndex = 1;
    string string_timeTotal;
    string string_timeCurrent;
    int int_teaVideoId;
    List<VideoClassInfo> videoClassInfo = new List<VideoClassInfo>();
    /// <summary>
    /// 视频播放时长内容.
    /// </summary>
    Text text_disPlayTime;
    Text text_disPlayTimeBig;
    /// <summary>
    /// Set by EndFunction and cleared by InitData, replay and continue; the back button reads it so
    /// it does not send SaveVideoEnd a second time for a video whose end was already saved.
    /// </summary>
    bool bool_videoEnd = false;
    /// <summary>
    /// Looping rotation of the loading picture, kept so OnDisable can kill it.
    /// </summary>
    Tweener tempTween;
    /// <summary>
    /// Pointer position and slider value captured when a drag on the video surface begins; every
    /// drag step is measured from them.
    /// </summary>
    Vector3 beginPos;
    float temp_Value;
    /// <summary>
    /// Seconds of unscaled time left before Update hides the control bar: 0 means hidden, and -1,
    /// set by a tap, makes the next Update hide it.
    /// </summary>
    float tempHideTime;
    float lastTime;

    /// <summary>
    /// Runs once per window instance: it registers the message handler, resolves every child by
    /// path and attaches the player events. InitButtonClick must come after the lookups, because
    /// its handlers use those fields.
    /// </summary>
    void Awake() {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.VideoWindow, "InitData", InitData);
        videoPlayer_vPlayer = transform.Find("VideoPlayer").GetComponent<VideoPlayer>();
        rawImage_video = transform.Find("VideoPlayer").GetComponent<RawImage>();
        object_btnList = transform.Find("BtnList").gameObject;
        object_loadPicture = transform.Find("LoadPicture").gameObject;
        slider_Process = transform.Find("BtnList/videoProcess").GetComponent<Slider>();

        btn_Play = transform.Find("BtnList/BtnPlay").gameObject;
        btn_Pause = transform.Find("BtnList/BtnPause").gameObject;
        btn_Back = transform.Find("BtnList/BtnBack").gameObject;
        text_disPlayTime = transform.Find("BtnList/Time").GetComponent<Text>();
        text_disPlayTimeBig = transform.Find("BtnList/BigTime").GetComponent<Text>();

        btn_PlayCenter = transform.Find("BtnList/BtnPlayCenter").gameObject;
        btn_PauseCenter = transform.Find("BtnList/BtnPauseCenter").gameObject;

        endpage = transform.Find("EndPage").gameObject;
        btn_rePlay = transform.Find("EndPage/Btn/RePlay").gameObject;
        btn_continuePlay = transform.Find("EndPage/Btn/Continue").gameObject;
        btn_stopPlay = transform.Find("EndPage/Btn/EndPlay").gameObject;

        filePath = string.Empty;

        InitButtonClick();

        // Clips for markVideo 1, keyed by the int_videoIndex that InitData passes; an index
        // missing from the table makes the indexer in InitVideo throw KeyNotFoundException.
        dicVideoPath = new Dictionary<int, string>();
        dicVideoPath.Add(1, "https://media.example/video/Teaching/software.mp4");
        dicVideoPath.Add(2, "https://media.example/video/Teaching/PAD.mp4");
        dicVideoPath.Add(3, "https://media.example/video/Teaching/drum.mp4");

        videoPlayer_vPlayer.loopPointReached += EndFunction;
        // Without frame-ready events, frameReady never fires, so VideoPlaying would never move the
        // slider or hide the loading picture after a seek.
        videoPlayer_vPlayer.sendFrameReadyEvents = true;
        videoPlayer_vPlayer.frameReady += VideoPlaying;
        videoPlayer_vPlayer.prepareCompleted += Prepared;
    }
    /// <summary>
    /// The play and pause handlers do nothing until the player is prepared. In mode 1 they toggle
    /// right away; in other modes they store the same UI change in OnCompleteFunc and send
    /// FeelInfo, code 1 with StartFeeServer for play and code 2 with EndFeeServer for pause.
    /// </summary>
    void InitButtonClick() {
        EventTriggerListener.Get(btn_Play).onClick = delegate (GameObject go) {
            if (videoPlayer_vPlayer.isPrepared)
            {
                if (markVideo == 1)
                {
                    videoPlayer_vPlayer.Play();
                    btn_Play.Hide();
                    btn_Pause.Show();
                    // The centre overlay buttons are left alone while the loading picture is
                    // visible, so they never sit on top of the spinner.
                    if (!object_loadPicture.activeSelf)
                    {
                        btn_PlayCenter.Hide();
                        btn_PauseCenter.Show();
                    }
                }
                else
                {
                    CommonInterface.OnCompleteFunc = () => {
                        videoPlayer_vPlayer.Play();
                        btn_Play.Hide();
                        btn_Pause.Show();
                        if (!object_loadPicture.activeSelf)
                        {
                            btn_PlayCenter.Hide();
                            btn_PauseCenter.Show();
                        }
                    };
                    MidaFenGameNet.GetInstance().FeelInfo(1, CommonInterface.GetInstance().StartFeeServer);
                }
            }
        };
        // Unlike the bar's play button, the centre play hides both centre buttons, clearing the
        // overlay from the picture once playback starts.
        EventTriggerListener.Get(btn_PlayCenter).onClick = delegate (GameObject go) {
            if (videoPlayer_vPlayer.isPrepared)
            {
                if (markVideo == 1)
                {
                    videoPlayer_vPlayer.Play();
                    btn_Pause.Show();
                    btn_Play.Hide();
                    btn_PlayCenter.Hide();
                    btn_PauseCenter.Hide();
                }
                else
                {
                    CommonInterface.OnCompleteFunc = () => {
                        videoPlayer_vPlayer.Play();
                        btn_Pause.Show();
                        btn_Play.Hide();
                        btn_PlayCenter.Hide();
                        btn_PauseCenter.Hide();
                    };
                    MidaFenGameNet.GetInstance().FeelInfo(1, CommonInterface.GetInstance().StartFeeServer);
                }
            }
        };
        EventTriggerListener.Get(btn_Pause).onClick = delegate (GameObject go) {
            if (videoPlayer_vPlayer.isPrepared)
            {
                if (markVideo == 1)
                {
                    videoPlayer_vPlayer.Pause();
                    btn_Pause.Hide();
                    btn_Play.Show();
                    if (!object_loadPicture.activeSelf)
                    {
                        btn_PlayCenter.Show();
                        btn_PauseCenter.Hide();
                    }
                }
                else
                {
                    CommonInterface.OnCompleteFunc = () => {
                        videoPlayer_vPlayer.Pause();
                        btn_Pause.Hide();
                        btn_Play.Show();
                        if (!object_loadPicture.activeSelf)
                        {
                            btn_PlayCenter.Show();
                            btn_PauseCenter.Hide();
                        }
                    };
                    MidaFenGameNet.GetInstance().FeelInfo(2, CommonInterface.GetInstance().EndFeeServer);
                }
            }
        };
        EventTriggerListener.Get(btn_PauseCenter).onClick = delegate (GameObject go) {
            if (videoPlayer_vPlayer.isPrepared)
            {
                if (markVideo == 1)
                {
                    videoPlayer_vPlayer.Pause();
                    btn_Pause.Hide();
                    btn_Play.Show();
                    btn_PlayCenter.Show();
                    btn_PauseCenter.Hide();
                }
                else
                {
                    CommonInterface.OnCompleteFunc = () => {
                        videoPlayer_vPlayer.Pause();
                        btn_Pause.Hide();
                        btn_Play.Show();
                        btn_PlayCenter.Show();
                        btn_PauseCenter.Hide();
                    };
                    MidaFenGameNet.GetInstance().FeelInfo(2, CommonInterface.GetInstance().EndFeeServer);
                }
            }
        };
        // Stops the player before leaving. Outside mode 1, an unfinished video first reports its
        // end with SaveVideoEnd, and the return to ChooseWindowName waits for the completion
        // callback.
        EventTriggerListener.Get(btn_Back).onClick = (go) => {
            videoPlayer_vPlayer.Stop();
            if (markVideo == 1)
            {
                OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
            }
            else
            {
                if (bool_videoEnd)
                {
                    OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                }
                else
                {
                    MidaFenGameNet.GetInstance().SaveVideoEnd(CommonInterface.GetInstance().EndSaveServer);

                    CommonInterface.OnCompleteFunc = () => {
                        OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                    };
                }
            }
        };

        // A tap toggles the bar through the countdown. If the bar is hidden (tempHideTime at or
        // below 0), the countdown restarts at 8 s; otherwise it becomes -1 and Update hides the
        // bar on the next frame. While a drag holds isHandleUp false, the release does not toggle.
        EventTriggerListener.Get(rawImage_video.gameObject).SetScaleChange(false).onUp = delegate (GameObject go) {
            if (videoPlayer_vPlayer.isPrepared && isHandleUp)
            {
                if (tempHideTime <= 0)
                    tempHideTime = float_hideTime;
                else
                    tempHideTime = -1;

                // Only when the bar is being shown do the centre buttons change, and they then
                // match whether the player is actually playing.
                if (!object_loadPicture.activeSelf && tempHideTime != -1)
                {
                    if (videoPlayer_vPlayer.isPlaying)
                    {
                        btn_PauseCenter.Show();
                        btn_PlayCenter.Hide();
                    }
                    else
                    {
                        btn_PauseCenter.Hide();
                        btn_PlayCenter.Show();
                    }
                }
            }
        };
        EventTriggerListener.Get(rawImage_video.gameObject).my_DragBegin = delegate (GameObject go) {
            if (videoPlayer_vPlayer.isPrepared)
            {
                beginPos = Input.mousePosition;
                temp_Value = slider_Process.value;
            }
        };
        EventTriggerListener.Get(rawImage_video.gameObject).my_Drag = delegate (GameObject go) {
            if (videoPlayer_vPlayer.isPrepared)
            {
                isHandleUp = false;
                tempHideTime = float_hideTime;
                // Each pixel of horizontal pointer movement shifts the time by 0.1 s. For example,
                // a drag starting at 30 s that moves 200 px right gives 30 + 200 × 0.1 = 50 s.
                // Values outside 0 to maxValue are ignored, so the slider stays at the last valid
                // value. Resetting tempHideTime keeps the bar visible while dragging.
                float moveDistance = temp_Value + (Input.mousePosition - beginPos).x * float_sensitiveParam;
                if (moveDistance <= slider_Process.maxValue && moveDistance >= 0)
                {
                    slider_Process.value = moveDistance;
                    DisplayTime((int)moveDistance);
                }
                text_disPlayTimeBig.gameObject.Show();
                btn_PlayCenter.Hide();
                btn_PauseCenter.Hide();
            }
        };
        // Dragging only previews the time in the big text; the player seeks once, on release, to
        // the slider value.
        EventTriggerListener.Get(rawImage_video.gameObject).my_DragEnd = delegate (GameObject go) {
            if (videoPlayer_vPlayer.isPrepared)
            {
                ChangeVideoProgress(slider_Process.value);
            }
            text_disPlayTimeBig.gameObject.Hide();
            isHandleUp = true;
        };
        // Releasing the slider seeks in the same way as the end of a surface drag, and
        // ChangeVideoProgress does the prepared check for it.
        EventTriggerListener.Get(slider_Process.gameObject).SetScaleChange(false).onUp = delegate (GameObject obj) {
            ChangeVideoProgress(slider_Process.value);
            text_disPlayTimeBig.gameObject.Hide();
            isHandleUp = true;
        };
        // Setting isHandleUp false stops VideoPlaying from overwriting the value the user is
        // dragging.
        EventTriggerListener.Get(slider_Process.gameObject).my_Drag = delegate (GameObject go) {
            if (videoPlayer_vPlayer.isPrepared)
            {
                isHandleUp = false;
                DisplayTime((int)slider_Process.value);
                text_disPlayTimeBig.gameObject.Show();
            }
        };

        EventTriggerListener.Get(btn_stopPlay).onClick = delegate (GameObject go) {
            OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
            videoPlayer_vPlayer.Stop();
        };
        // Records a new start with type 4, or type 7 when markVideo is 3. The saveComplete
        // callback then calls InitVideo(2), which rewinds and replays the already prepared clip
        // without loading its URL again.
        EventTriggerListener.Get(btn_rePlay).onClick = delegate (GameObject go) {
            bool_videoEnd = false;
            endpage.Hide();
            int type = 4;
            if (markVideo == 3)
                type = 7;
            MidaFenGameNet.GetInstance().SaveVideoStart(type,
                videoClassInfo[int_videoIndex].videoId, HandleSongFuction.GetInstance().SaveVideoStart);
            HandleSongFuction.GetInstance().saveComplete = () => {
                InitVideo(2);
            };
        };
        // Moves to the next entry and records its start; saveComplete then calls InitVideo with
        // type 1, so the new URL is loaded and prepared. EndFunction shows this button only when
        // videoClassInfo has a later entry.
        EventTriggerListener.Get(btn_continuePlay).onClick = delegate (GameObject go) {
            endpage.Hide();
            videoPlayer_vPlayer.Stop();
            bool_videoEnd = false;
            int_videoIndex++;
            int type = 4;
            if (markVideo == 3)
                type = 7;
            MidaFenGameNet.GetInstance().SaveVideoStart(type,
                videoClassInfo[int_videoIndex].videoId, HandleSongFuction.GetInstance().SaveVideoStart);
            HandleSongFuction.GetInstance().saveComplete = () => {
                InitVideo();
            };
        };
    }
    /// <summary>
    /// Public entry for pausing when the application goes to the background; it matches the centre
    /// pause handler, including the fee request outside mode 1.
    /// </summary>
    public void OnBackGroundRun() {
        if (videoPlayer_vPlayer.isPrepared) {
            if (markVideo == 1) {
                videoPlayer_vPlayer.Pause();
                btn_Pause.Hide();
                btn_Play.Show();
                btn_PlayCenter.Show();
                btn_PauseCenter.Hide();
            } else {
                CommonInterface.OnCompleteFunc = () => {
                    videoPlayer_vPlayer.Pause();
                    btn_Pause.Hide();
                    btn_Play.Show();
                    btn_PlayCenter.Show();
                    btn_PauseCenter.Hide();
                };
                MidaFenGameNet.GetInstance().FeelInfo(2, CommonInterface.GetInstance().EndFeeServer);
            }
        }
    }

    /// <summary>
    /// 视频初始化.
    /// </summary>
    /// <param name="type">初始化类型.</param>
    void InitVideo(int type = 1) {
        // Type 1 sets the URL and calls Prepare, and the Prepared callback then starts playback;
        // type 2 seeks the current clip to 0 and plays it. Both show the spinner, show the pause
        // state and restart the hide countdown.
        isHandleUp = true;
        tempHideTime = float_hideTime;
        object_loadPicture.Show();
        btn_Play.Hide();
        btn_PlayCenter.Hide();
        btn_Pause.Show();
        btn_PauseCenter.Hide();
        endpage.Hide();
        btn_continuePlay.Show();
        // Turns the spinner -720° every 1.5 s with no end. SetUpdate(true) runs it on unscaled
        // time, so it keeps turning whatever the time scale.
        tempTween = object_loadPicture.transform.DORotate(new Vector3(0, 0, -720), 1.5f, RotateMode.FastBeyond360).SetLoops(-1)
            .SetEase(Ease.Linear).SetUpdate(true);
        if (markVideo == 1)
        {
            filePath = dicVideoPath[int_videoIndex];
        }
        else
        {
            filePath = videoClassInfo[int_videoIndex].videoUrl;
        }
        slider_Process.value = 0;
        slider_Process.interactable = false;
        // The total time is cleared only for a new clip; a type 2 replay keeps the total already
        // built by Prepared.
        if (type == 1)
            string_timeTotal = "00:00";
        string_timeCurrent = "00:00";
        if (type == 1) {
            videoPlayer_vPlayer.url = filePath;
            videoPlayer_vPlayer.Prepare();
        } else {
            videoPlayer_vPlayer.time = 0;
            videoPlayer_vPlayer.Play();
        }
    }
    /// <summary>
    /// Stops the spinner and the player, and restarts the background music that InitData stopped.
    /// </summary>
    void OnDisable() {
        if (tempTween != null)
            tempTween.Kill();

        videoPlayer_vPlayer.Stop();

        AudioManager.GetInstance().PlayBGM("Audio/common/BGM");
    }
    /// <summary>
    /// OpenUIWindow传递的数据.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public void InitData(object[] param)
    {
        // param[0] is the mode and param[1] the clip index; outside mode 1, param[2] must be the
        // List<VideoClassInfo>, or the casts throw InvalidCastException. Time.timeScale is set
        // back to 1 before the clip is loaded.
        AudioManager.GetInstance().StopBGM();
        bool_videoEnd = false;
        markVideo = (int)param[0];
        if (markVideo == 1)
        {
            int_videoIndex = (int)param[1];
        }
        else
        {
            int_videoIndex = (int)param[1];
            videoClassInfo = (List<VideoClassInfo>)param[2];
        }
        Time.timeScale = 1;
        InitVideo();
    }

    /// <summary>
    /// Skipped while a drag is in progress. The shown time is rounded to the nearest second, so
    /// 59.6 s becomes 60, shown as "01:00". The first frame after loading or seeking hides the
    /// loading picture.
    /// </summary>
    void VideoPlaying(VideoPlayer source, long frameIdx) {
        if (isHandleUp)
        {
            slider_Process.value = (float)source.time;
            lastTime = (float)source.time;
            DisplayTime((int)(slider_Process.value + 0.5f));
            if (object_loadPicture.activeSelf == true)
                object_loadPicture.Hide();
        }
    }

    /// <summary>
    /// The slider range in seconds is frameCount / frameRate. For example, 5400 frames at 30 fps
    /// give 180 s, so the total reads "03:00". The total string uses the same mm:ss padding as
    /// DisplayTime.
    /// </summary>
    void Prepared(VideoPlayer player) {
        player.Play();
        slider_Process.interactable = true;
        object_loadPicture.Hide();
        rawImage_video.texture = videoPlayer_vPlayer.texture;
        slider_Process.maxValue = (float)videoPlayer_vPlayer.frameCount / videoPlayer_vPlayer.frameRate;

        int videoTime = (int)slider_Process.maxValue;
        int minute = (int)videoTime / 60;
        int sec = (int)videoTime % 60;
        if (minute < 10)
        {
            string_timeTotal = "0";
        }
        else
        {
            string_timeTotal = string.Empty;
        }
        string_timeTotal = string_timeTotal + minute.ToString() + ":";
        if (sec < 10)
        {
            string_timeTotal = string_timeTotal + "0";
        }
        string_timeTotal = string_timeTotal + sec.ToString();

        text_disPlayTime.text = string_timeCurrent + "/" + string_timeTotal;
    }

    /// <summary>
    /// Shows the spinner until VideoPlaying sees the next frame. The cast to long drops the
    /// fraction, so a slider value of 42.8 seeks to 42 s.
    /// </summary>
    void ChangeVideoProgress(float value) {
        if (videoPlayer_vPlayer.isPrepared)
        {
            object_loadPicture.Show();
            videoPlayer_vPlayer.time = (long)value;
        }
    }
    /// <summary>
    /// 显示时间
    /// </summary>
    /// <param name="tempTime">Temp time.</param>
    void DisplayTime(int tempTime) {
        int minute = (int)tempTime / 60;
        int sec = (int)tempTime % 60;
        if (minute < 10)
        {
            string_timeCurrent = "0";
        }
        else
        {
            string_timeCurrent = string.Empty;
        }
        string_timeCurrent = string_timeCurrent + minute.ToString() + ":";
        if (sec < 10)
        {
            string_timeCurrent = string_timeCurrent + "0";
        }
        string_timeCurrent = string_timeCurrent + sec.ToString();

        text_disPlayTime.text = string_timeCurrent + "/" + string_timeTotal;
        text_disPlayTimeBig.text = string_timeCurrent + "/" + string_timeTotal;
    }

    /// <summary>
    /// In mode 1 the video rewinds to 0 and waits paused at its start. Otherwise the end is saved
    /// first, and the end page opens from the completion callback, with continue shown only in mode
    /// 2 when another entry follows the current index.
    /// </summary>
    void EndFunction(VideoPlayer player) {
        bool_videoEnd = true;
        if (markVideo == 1)
        {
            slider_Process.value = 0;
            player.time = 0;
            player.Pause();
            btn_Pause.Hide();
            btn_Play.Show();
            btn_PlayCenter.Show();
            btn_PauseCenter.Hide();
        }
        else
        {
            MidaFenGameNet.GetInstance().SaveVideoEnd(
                    CommonInterface.GetInstance().EndSaveServer);
            CommonInterface.OnCompleteFunc = () => {
                endpage.Show();
                if (int_videoIndex < videoClassInfo.Count - 1 && markVideo == 2)
                    btn_continuePlay.Show();
                else
                    btn_continuePlay.Hide();
            };
        }
    }

    /// <summary>
    /// The countdown runs only once the player is prepared. When it passes 0, it is clamped to 0
    /// and the bar is hidden. The bar reappears only with more than 0.2 s left, so a clamped 0
    /// keeps it hidden until a tap or drag sets 8 s.
    /// </summary>
    void Update() {
        if (videoPlayer_vPlayer.isPrepared) {
            tempHideTime -= Time.unscaledDeltaTime;
            if (tempHideTime < 0) {
                tempHideTime = 0;
                if (object_btnList.activeSelf)
                    object_btnList.Hide();
            } else if (tempHideTime > 0.2f && !object_btnList.activeSelf) {
                object_btnList.Show();
            }
        }
    }
}
