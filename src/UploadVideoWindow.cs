/*
 * Plays a remote video with play and pause buttons, a seek slider, time labels and a rules page.
 * Each enable stops the background music and prepares the video; the prepareCompleted callback
 * unlocks the controls and computes the total length, the frameReady callback moves the slider
 * while no drag is in progress, and disable stops playback and restarts the music. Dragging across
 * the video or the slider sets isHandleUp to false so playback updates do not overwrite the user's
 * position, and releasing seeks the player to the slider value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;

public class UploadVideoWindow : BaseUIWindow {

    private VideoPlayer videoPlayer_vPlayer;
    private RawImage rawImage_video;

    private GameObject btn_Play;
    private GameObject btn_Pause;
    private GameObject btn_Back;
    private GameObject btn_checkRule;
    private GameObject btn_closeRule;

    private Slider slider_Process;

    private GameObject object_loadPicture;
    private GameObject object_btnList;
    private GameObject page_rule;

    private GameObject object_shadow;

    //进度条调剂的值，表示移动百分之十的距离
    private const float float_sensitiveParam = 0.1f;
    private const float float_hideTime = 8f;

    /// <summary>
    /// Total length as mm:ss, built once in Prepared and appended to every time label update.
    /// </summary>
    private string string_timeTotal;
    private string string_timeCurrent;
    private Text text_disPlayTime;
    private Text text_disPlayTimeBig;

    private Tweener tempTween;
    /// <summary>
    /// False while the user drags the video or slider, so VideoPlaying stops writing the slider.
    /// </summary>
    private bool isHandleUp = true;
    /// <summary>
    /// Pointer position and slider value at drag start; drag offsets are measured from these.
    /// </summary>
    private Vector3 beginPos;
    private float temp_Value;
    private float tempHideTime;

    private float lastTime;
    // Use this for initialization
    void Awake() {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        videoPlayer_vPlayer = this.transform.Find("VideoPlayer").GetComponent<VideoPlayer>();
        rawImage_video = this.transform.Find("VideoPlayer").GetComponent<RawImage>();

        object_btnList = this.transform.Find("BtnList").gameObject;
        object_loadPicture = this.transform.Find("LoadPicture").gameObject;
        object_shadow = this.transform.Find("shadow").gameObject;

        slider_Process = this.transform.Find("BtnList/videoProcess").GetComponent<Slider>();

        btn_Play = this.transform.Find("BtnList/BtnPlay").gameObject;
        btn_Pause = this.transform.Find("BtnList/BtnPause").gameObject;
        btn_Back = this.transform.Find("BtnBack").gameObject;
        btn_checkRule = this.transform.Find("BtnCheck").gameObject;
        page_rule = this.transform.Find("rulePage").gameObject;
        btn_closeRule = this.transform.Find("rulePage/close").gameObject;

        text_disPlayTime = this.transform.Find("BtnList/Time").GetComponent<Text>();
        text_disPlayTimeBig = this.transform.Find("BtnList/BigTime").GetComponent<Text>();

        InitButtonClick();

        //监听视频播放完了的操作
        videoPlayer_vPlayer.loopPointReached += EndFunction;

        // frameReady is raised only when sendFrameReadyEvents is on, and VideoPlaying depends on
        // it to move the slider during playback.
        videoPlayer_vPlayer.sendFrameReadyEvents = true;
        videoPlayer_vPlayer.frameReady += VideoPlaying;
        videoPlayer_vPlayer.prepareCompleted += Prepared;
    }

    /// <summary>
    /// 初始化点击事件
    /// </summary>
    void InitButtonClick() {
        //开始暂停对视频的影响
        EventTriggerListener.Get(btn_Play).onClick = (GameObject go) => {
            // Play and pause do nothing until Prepare has finished; playing also hides the shadow
            // overlay shown on enable and at the end.
            if (videoPlayer_vPlayer.isPrepared) {
                videoPlayer_vPlayer.Play();
                btn_Play.Hide();
                btn_Pause.Show();
                object_shadow.Hide();
            }
        };
        EventTriggerListener.Get(btn_Pause).onClick = (GameObject go) => {
            if (videoPlayer_vPlayer.isPrepared) {
                videoPlayer_vPlayer.Pause();
                btn_Pause.Hide();
                btn_Play.Show();
            }
        };
        //返回按钮
        EventTriggerListener.Get(btn_Back).onClick = (GameObject go) => {
            videoPlayer_vPlayer.Stop();
            // Returns to the window named in ChooseWindowName; this window never sets it, so it
            // still names the window that last recorded itself.
            OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
        };
        //显示规则界面和关闭规则界面的参数
        EventTriggerListener.Get(btn_checkRule).onClick = (GameObject go) => {
            page_rule.Show();
        };
        EventTriggerListener.Get(btn_closeRule).onClick = (GameObject go) => {
            page_rule.Hide();
        }; 

        EventTriggerListener.Get(rawImage_video.gameObject).SetScaleChange(false).onUp = (GameObject go) => {
            // Taps while prepared and not mid-drag toggle tempHideTime between float_hideTime and
            // -1.
            if (videoPlayer_vPlayer.isPrepared && isHandleUp) {
                if (tempHideTime <= 0) {
                    tempHideTime = float_hideTime;
                } else {
                    tempHideTime = -1;
                }
            }
        };
        //拖动开始时初始化点击事件和拖动事件
        EventTriggerListener.Get(rawImage_video.gameObject).my_DragBegin = (GameObject go) => {
            //获取最开始点击点的坐标和进度条的位置
            if (videoPlayer_vPlayer.isPrepared) {
                beginPos = Input.mousePosition;
                temp_Value = slider_Process.value;
            }
        };
        EventTriggerListener.Get(rawImage_video.gameObject).my_Drag = (GameObject go) => {
            //当鼠标滑动的话，更改视频的状态
            if (videoPlayer_vPlayer.isPrepared) {
                isHandleUp = false;
                tempHideTime = float_hideTime;
                //控制滑动的值
                float tempValue = temp_Value + (Input.mousePosition - beginPos).x * float_sensitiveParam;

                // Positions outside 0 to the slider's maxValue are ignored, leaving the slider at
                // its last valid value.
                if (tempValue <= slider_Process.maxValue && tempValue >= 0) {
                    slider_Process.value = tempValue;
                    DisplayTime((int)tempValue);
                }
                text_disPlayTimeBig.gameObject.Show();
            }
        };
        EventTriggerListener.Get(rawImage_video.gameObject).my_DragEnd = (GameObject go) => {
            //更改当前视频播放的值
            if (videoPlayer_vPlayer.isPrepared) {
                // Seeking happens only on release, not on every drag event.
                ChangeVideoProgress(slider_Process.value);
            }
            text_disPlayTimeBig.gameObject.Hide();
            isHandleUp = true;
        };
        
        //通过点击滑动条进行操作的话进行操作视频更改
        EventTriggerListener.Get(slider_Process.gameObject).SetScaleChange(false).onUp = (GameObject obj) => {
            // Releasing on the slider seeks to its value; ChangeVideoProgress itself does nothing
            // before preparation.
            ChangeVideoProgress(slider_Process.value);
            text_disPlayTimeBig.gameObject.Hide();
            isHandleUp = true;
        };
        EventTriggerListener.Get(slider_Process.gameObject).my_Drag = (GameObject go) => {
            if (videoPlayer_vPlayer.isPrepared) {
                // Stops VideoPlaying from moving the slider while the user drags it.
                isHandleUp = false;

                DisplayTime((int)slider_Process.value);
                text_disPlayTimeBig.gameObject.Show();
            }
        };
    }
    /// <summary>
    /// 进入后台
    /// </summary>
    public void OnBackGroundRun() {
        // Pauses a prepared video and swaps to the play button, as the pause handler does.
        if (videoPlayer_vPlayer.isPrepared) {
            videoPlayer_vPlayer.Pause();
            btn_Pause.Hide();
            btn_Play.Show();
        }
    }
    /// <summary>
    /// 初始化视频状态和播放时间文本信息
    /// </summary>
    private void InitVideo() {
        // Resets to the loading state: play and pause are hidden and the slider stays locked until
        // Prepared runs.
        object_shadow.Show();
        isHandleUp = true;
        tempHideTime = 8f;
        object_loadPicture.Show();
        btn_Play.Hide();
        btn_Pause.Hide();

        // Endless linear spin of the loading picture on unscaled time; the tween is kept so
        // OnDisable can kill it.
        tempTween = object_loadPicture.transform.DORotate(new Vector3(0, 0, -720), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).SetUpdate(true);

        slider_Process.value = 0;
        slider_Process.interactable = false;

        // The total is not known yet; Prepared combines it with this current time for the first
        // label.
        string_timeCurrent = "00:00";
        string tempPath = "https://videos.example/Download/gupuzhizuo.mp4";
        videoPlayer_vPlayer.url = tempPath;
        //预加载视频（时间比较长）
        videoPlayer_vPlayer.Prepare();
    }
    /// <summary>
    /// 当面板隐藏的时候清除tween
    /// </summary>
    private void OnDisable() {
        if (tempTween != null) {
            tempTween.Kill();
        }
        videoPlayer_vPlayer.Stop();
        // Restarts the background music that OnEnable stopped.
        AudioManager.GetInstance().PlayBGM("Audio/common/BGM");
    }
    /// <summary>
    /// 面板显示的共有的操作
    /// </summary>
    void OnEnable() {
        //停止背景的播放
        AudioManager.GetInstance().StopBGM();
        Time.timeScale = 1;
        InitVideo();
    }

    private void VideoPlaying(VideoPlayer source, long frameIdx) {
        if (isHandleUp) {
            // The slider is in seconds, the unit of VideoPlayer.time.
            slider_Process.value = (float)source.time;
            lastTime = (float)source.time;
            // Adding 0.5 before truncation rounds to the nearest second, e.g. 65.6 s shows 01:06.
            DisplayTime((int)(slider_Process.value + 0.5f));
            // The first frame after a seek hides the loading picture that ChangeVideoProgress
            // showed.
            if (object_loadPicture.activeSelf) {
                object_loadPicture.Hide();
            }
        }
    }

    private void Prepared(VideoPlayer player) {
        btn_Play.Show();
        slider_Process.interactable = true;
        object_loadPicture.Hide();

        rawImage_video.texture = videoPlayer_vPlayer.texture;

        // Length in seconds from frames over frame rate, e.g. 3000 frames at 25 fps gives 120,
        // shown as 02:00.
        slider_Process.maxValue = (float)videoPlayer_vPlayer.frameCount / videoPlayer_vPlayer.frameRate;
        int temp_Second = (int)slider_Process.maxValue;

        int temp_minute = temp_Second / 60;
        int temp_secondShow = temp_Second % 60;

        // Minutes and seconds are zero-padded to two digits; minutes of 100 or more print in full.
        if (temp_minute < 10) {
            string_timeTotal = "0";
        } else {
            string_timeTotal = string.Empty;
        }
        string_timeTotal = string_timeTotal + temp_minute.ToString() + ":";
        if (temp_secondShow < 10) {
            string_timeTotal += "0";
        }
        string_timeTotal += temp_secondShow.ToString();

        text_disPlayTime.text = string_timeCurrent + "/" + string_timeTotal;
    }

    private void ChangeVideoProgress(float value) {
        if (videoPlayer_vPlayer.isPrepared) {
            object_loadPicture.Show();
            // The value is truncated to whole seconds, e.g. 12.9 seeks to 12 s; the loading
            // picture stays until the next frame arrives.
            videoPlayer_vPlayer.time = (long)value;
        }
    }

    /// <summary>
    /// Formats whole seconds as mm:ss, e.g. 605 gives 10:05, and writes it with the total to both
    /// the small and big labels.
    /// </summary>
    private void DisplayTime(int tempTime) {

        //更新进度条上当前的时间
        int temp_minute = tempTime / 60;
        int temp_second = tempTime % 60;

        if (temp_minute < 10) {
            string_timeCurrent = "0";
        } else {
            string_timeCurrent = string.Empty;
        }
        string_timeCurrent = string_timeCurrent + temp_minute.ToString() + ":";
        if (temp_second < 10) {
            string_timeCurrent += "0";
        }
        string_timeCurrent += temp_second.ToString();

        text_disPlayTime.text = string_timeCurrent + "/" + string_timeTotal;
        text_disPlayTimeBig.text = string_timeCurrent + "/" + string_timeTotal;
    }

    private void EndFunction(VideoPlayer player) {
        // At the end the video is rewound and paused instead of looping, with the play button and
        // shadow shown as before the first play.
        slider_Process.value = 0;
        player.time = 0;
        player.Pause();
        btn_Pause.Hide();
        btn_Play.Show();
        object_shadow.Show();
    }

    // Update is called once per frame
    void Update() {
        
    }
}
