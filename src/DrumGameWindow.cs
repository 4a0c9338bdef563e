/*
 * Runs the in-game window for a drum session. Awake and Init look up child objects and wire the
 * buttons. OnEnable resets the on-screen status display (HUD) and picks which buttons to show from
 * the mode flags on the GameManager singleton. The hit callbacks add to the score counters in
 * GameManager and move the progress bar, and when progress reaches the note count, game over is
 * scheduled and the record is saved by mode. Update drives three timers on unscaled time: the
 * paged export of the drum score as images, the MP3 download percentage, and the countdown before
 * the song resumes. Many buttons outside class mode store their next UI step in the shared
 * CommonInterface.OnCompleteFunc before sending a fee request, so that step is not run directly by
 * the click.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;

public class DrumGameWindow : BaseUIWindow
{
    private Image image_head;
    private Image image_slider;
    /// <summary>
    /// Countdown image: HandleTimeFunction swaps its sprite on each step and fades it out, and its
    /// child named Timing is visible only while the countdown runs.
    /// </summary>
    private Image image_timing;
    /// <summary>
    /// Shows int_gameScore as a four-digit number, and ExitInit puts it back to 0000.
    /// </summary>
    private Text text_coin;
    private Text text_songName;
    private Text text_perfect;
    private Text text_good;
    private Text text_miss;
    private Text text_title;
    private GameObject game_Head;
    private GameObject btn_pause;
    private GameObject loadPage;
    private GameObject btn_abDan;
    /// <summary>
    /// Shown by default in OnEnable, and hidden in bar-line practice unless the song's lessonId is
    /// 13.
    /// </summary>
    private GameObject changeSpeed;
    private GameObject btn_perform;

    /// <summary>
    /// Found by scene path rather than under this window; its Background child is hidden while the
    /// window is enabled and shown again by ExitInit.
    /// </summary>
    private Transform canvas;
    private Transform drumPic;
    private Transform previewPar;
    private Scrollbar previewbar;

    private GameObject btn_exitPk;
    private GameObject ExitPK;
    private GameObject previewWindow;
    private GameObject btn_preview;
    private GameObject btn_closePreview;
    private GameObject previewshadow;

    private GameObject cursorGame;
    private Toggle toggle_beat;

    //连击数
    private int int_combo = 0;
    //倒计时序号
    private int int_timeIndex = 0;
    //是否正在倒计时
    private bool bool_timing = false;
    /// <summary>
    /// 倒计时累计时间
    /// </summary>
    private float float_allTime = 0;
    /// <summary>
    /// Seconds left until the next screenshot page. Update counts it down, and both CreateDrumLine
    /// and Update reset it to 0.15, so one page is captured about every 0.15 s while isBegin is
    /// true.
    /// </summary>
    private float tempTime = 0.15f;
    /// <summary>
    /// Capture size passed to CaptureScreenshot together with XPos and YPos for every page.
    /// </summary>
    private int width = 1487;
    private int height = 2105;
    /// <summary>
    /// Page number for the score export: CreateDrumLine starts it at 1, it names the file
    /// index.png, and Doit raises it after each capture.
    /// </summary>
    private int index = 1;
    /// <summary>
    /// Length of one countdown step; Update calls HandleTimeFunction each time float_allTime
    /// reaches it.
    /// </summary>
    private float runTime = 1f;
    /// <summary>
    /// Last runSpeed written to the tempo labels; Update rewrites them only when
    /// GameManager.runSpeed differs from this value.
    /// </summary>
    private float tempRunSpeed = 1f;

    //********戴鼓截图功能*********
    private List<Image> drumLight;

    /// <summary>
    /// Offset passed with width and height to CaptureScreenshot for each page.
    /// </summary>
    private int XPos;
    private int YPos;
    /// <summary>
    /// True while the score export is running; CreateDrumLine sets it and Doit clears it once the
    /// grid is empty.
    /// </summary>
    private bool isBegin =  false;

    /// <summary>
    /// While true, Update copies the download progress into text_loadProgress. It is set when a
    /// download starts, and cleared on completion, on cancel, when the preview opens and in
    /// OnEnable.
    /// </summary>
    private bool bool_downloadMP3;

    //*****************
    private Text text_tips;

    private Text text_page;
    private Text text_loadProgress;
    private GameObject btn_close;
    private GameObject object_page;

    /// <summary>
    /// Grid holding the score lines for the export; Doit removes the rows it has already captured.
    /// </summary>
    private GameObject par_drum;

    /// <summary>
    /// Shown with the first page and hidden after the first capture, so only page 1 carries it.
    /// </summary>
    private GameObject object_QR;
    private GameObject object_btnList;
    private GameObject object_loadPage;
    private GameObject object_toastTip;
    private GameObject object_loadTip;
    private GameObject btn_closeLoadTip;

    /// <summary>
    /// 鼓谱截图按钮
    /// </summary>
    private GameObject btn_shotScreen;

    private GameObject btn_openFile;
    private GameObject btn_downLoadMP3;
    private GameObject btn_cancelLoad;

    public DrumGameWindow()
    {
      
    }
    /// <summary>
    /// Sets the window's display mode and scene, and subscribes to the two messages other windows
    /// send here. Init must run before the later lookups, because OnEnable reads fields from both.
    /// </summary>
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = LGameScene.Game;

        // ContunieTiming starts the resume countdown; CloseLoading hides the loading overlay that
        // ExitInit shows.
        MsgDispatcher.RegisterEvent(this, WindowName.DrumGameWindow, "ContunieTiming", ContinueDrumGame);
        MsgDispatcher.RegisterEvent(this, WindowName.DrumGameWindow, "CloseLoading", CloseLoadPage);
        drumLight = new List<Image>();

        Init();
        //***************
        par_drum = transform.Find("page/window/grid").gameObject;
        btn_close = transform.Find("page/close").gameObject;
        text_tips = transform.Find("page/tips").GetComponent<Text>();
        text_page = transform.Find("page/page").GetComponent<Text>();
        text_loadProgress = transform.Find("DownloadPage/progress").GetComponent<Text>();
        btn_cancelLoad = transform.Find("DownloadPage/cancel").gameObject;
        object_loadPage = transform.Find("DownloadPage").gameObject;
        object_page = transform.Find("page").gameObject;
        object_QR = transform.Find("page/QR").gameObject;
        object_btnList = transform.Find("PreviewWindow/BtnList").gameObject;
        btn_shotScreen = transform.Find("PreviewWindow/BtnList/downloadDrum").gameObject;
        btn_downLoadMP3 = transform.Find("PreviewWindow/BtnList/downloadMP3").gameObject;
        btn_openFile = transform.Find("PreviewWindow/BtnList/openFile").gameObject;
        object_toastTip = transform.Find("Toast").gameObject;
        object_loadTip = transform.Find("DownloadTip").gameObject;
        btn_closeLoadTip = transform.Find("DownloadTip/close").gameObject;

        EventTriggerListener.Get(btn_close).onClick = delegate (GameObject go)
        {
            object_page.Hide();
        };
        // Starts the score export: the page and QR are shown, the grid is filled, and from then on
        // Update captures one page at a time.
        EventTriggerListener.Get(btn_shotScreen).onClick = delegate (GameObject go)
        {
            object_page.Show();
            object_QR.Show();
            CreateDrumLine();
        };
        EventTriggerListener.Get(btn_downLoadMP3).onClick = delegate (GameObject go)
        {
            //下载MP3文件
            bool isExitFile = Singleton<AliYunManager>.Instance.BoolExistMP3();
            // The progress overlay appears only when an MP3 exists. Update then polls the
            // percentage until the completion callback hides the overlay, stops polling and shows
            // the download tip.
            if (isExitFile)
            {
                object_loadPage.Show();
                bool_downloadMP3 = true;
                text_loadProgress.text = "0%";
                Singleton<AliYunManager>.Instance.DownloadMP3(() =>
                {
                    object_loadPage.Hide();
                    bool_downloadMP3 = false;
                    object_loadTip.Show();
                });
            }
            else
            {
                ToastTipFunction("该曲目暂无MP3伴奏");
            }
        };
        // The polling flag is cleared together with the cancel request, so the label no longer
        // follows the progress value.
        EventTriggerListener.Get(btn_cancelLoad).onClick = delegate (GameObject go)
        {
            object_loadPage.Hide();
            bool_downloadMP3 = false;
            Singleton<AliYunManager>.Instance.CancelDownloadMP3();
        };
        // The screenshot folder is created first, so the file browser gets an existing path even
        // before any export has run.
        EventTriggerListener.Get(btn_openFile).onClick = delegate (GameObject go)
        {
            //确认是否有存储图片的文件夹
            string local = Singleton<AliYunManager>.Instance.screenShotLocal;
            FileTool.CreateDirtory(local);
            OpenDirectory(local);
        };
        EventTriggerListener.Get(btn_closeLoadTip).onClick = delegate (GameObject go)
        {
            object_loadTip.Hide();
        };
        //***************
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            object_btnList.Show();
            btn_openFile.Show();
        }
        else
        {
            object_btnList.Show();
            btn_openFile.Hide();
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                btn_downLoadMP3.Hide();
            }
        }
    }

    /// <summary>
    /// Message handler; its arguments are ignored.
    /// </summary>
    private void ContinueDrumGame(object[] obj)
    {
        ContunieGame();
    }
    private void CloseLoadPage(object[] obj)
    {
        CloseLoad();
    }
    /// <summary>
    /// Looks up the HUD elements and registers handlers for the metronome, preview, pause, exit, AB
    /// and perform buttons. Where a step depends on the fee request, it is stored in
    /// CommonInterface.OnCompleteFunc before FeelInfo is sent, because that shared callback slot is
    /// read on the callback path.
    /// </summary>
    private void Init()
    {
        image_head = transform.Find("Game_Head/Head/headmask/Image").GetComponent<Image>();
        image_slider = transform.Find("Game_Head/Slider").GetComponent<Image>();
        image_timing = transform.Find("Timing").GetComponent<Image>();
        text_coin = transform.Find("Game_Head/Coin/Text").GetComponent<Text>();
        text_songName = transform.Find("Game_Head/NameMask/Mask/SongName").GetComponent<Text>();
        // Added here so InitSomething can later scroll or reset a long song name.
        text_songName.gameObject.AddComponent<SongNameMove>();

        text_perfect = transform.Find("Game_Head/Perfect").GetComponent<Text>();
        text_good = transform.Find("Game_Head/Good").GetComponent<Text>();
        text_miss = transform.Find("Game_Head/Miss").GetComponent<Text>();
        game_Head = transform.Find("Game_Head").gameObject;
        btn_pause = transform.Find("Game_Head/btn/Pause").gameObject;
        loadPage = transform.Find("Loading").gameObject;
        btn_abDan = game_Head.transform.Find("btn/ABDan").gameObject;
        btn_perform = game_Head.transform.Find("btn/Perform").gameObject;
        drumPic = transform.Find("drumPic");
        canvas = GameObject.Find("GameStart/Canvas").transform;
        changeSpeed = transform.Find("Game_Head/changeSpeed").gameObject;
        previewWindow = transform.Find("PreviewWindow").gameObject;
        previewPar = transform.Find("PreviewWindow/window/grid");
        previewbar = transform.Find("PreviewWindow/Scrollbar").GetComponent<Scrollbar>();
        btn_preview = transform.Find("Game_Head/preview").gameObject;
        btn_closePreview = transform.Find("PreviewWindow/close").gameObject;
        previewshadow = transform.Find("Game_Head/previewshadow").gameObject;
        text_title = transform.Find("Game_Head/textTitle").GetComponent<Text>();
        btn_exitPk = transform.Find("Game_Head/btn/Exit").gameObject;
        ExitPK = transform.Find("ExitPK").gameObject;
        GameObject confirm = transform.Find("ExitPK/confirm").gameObject;
        GameObject close = transform.Find("ExitPK/close").gameObject;
        toggle_beat = transform.Find("Game_Head/btn/beat").GetComponent<Toggle>();
        cursorGame = transform.Find("pro/markPos").gameObject;

        // Mutes or unmutes the metronome to match the toggle; OnEnable relies on this listener
        // firing to apply the saved setting.
        toggle_beat.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn)
            {
                AudioManager.GetInstance().MetronomeUnMute();
            }
            else
            {
                AudioManager.GetInstance().MetronomeMute();
            }
        });

        // In class mode the preview opens and the song pauses at once. Otherwise the same step
        // waits behind a FeelInfo request with code 2. Opening sends OpenOrClose 2 to the speed
        // window, and closing sends 1.
        EventTriggerListener.Get(btn_preview).onUp = delegate (GameObject go)
        {
            if (Singleton<GameManager>.Instance.bool_class)
            {
                previewWindow.gameObject.Show();
                MsgDispatcher.SendEvent(this, WindowName.SpeedWindow, "OpenOrClose", 2);
                CommonInterface.GetInstance().PauseGameSong();
            }
            else
            {
                CommonInterface.OnCompleteFunc = delegate ()
                {
                    previewWindow.gameObject.Show();
                    MsgDispatcher.SendEvent(this, WindowName.SpeedWindow, "OpenOrClose", 2);
                    CommonInterface.GetInstance().PauseGameSong();
                };
                MidaFenGameNet.GetInstance().FeelInfo(2,
                    CommonInterface.GetInstance().EndFeeServer);
            }
            // Stops Update from writing download progress while the preview is open; any overlay
            // is hidden again by the download callback or by OnEnable.
            bool_downloadMP3 = false;
        };

        // Class mode and levelId 191 resume the song immediately. Every other case resumes only
        // through the step stored in OnCompleteFunc, after FeelInfo with code 1 and
        // StartFeeServer.
        EventTriggerListener.Get(btn_closePreview).onUp = delegate (GameObject go)
        {
            if (Singleton<GameManager>.Instance.bool_class)
            {
                previewWindow.gameObject.Hide();
                MsgDispatcher.SendEvent(this, WindowName.SpeedWindow, "OpenOrClose", 1);
                CommonInterface.GetInstance().ContunieTimeStart();
            }
            else if (Singleton<GameManager>.Instance.currentSongInfo.levelId == 191)
            {
                //转型题
                previewWindow.gameObject.Hide();
                MsgDispatcher.SendEvent(this, WindowName.SpeedWindow, "OpenOrClose", 1);
                CommonInterface.GetInstance().ContunieTimeStart();
            }
            else
            {
                CommonInterface.OnCompleteFunc = delegate ()
                {
                    previewWindow.gameObject.Hide();
                    MsgDispatcher.SendEvent(this, WindowName.SpeedWindow, "OpenOrClose", 1);
                    CommonInterface.GetInstance().ContunieTimeStart();
                };
                MidaFenGameNet.GetInstance().FeelInfo(1,
                    CommonInterface.GetInstance().StartFeeServer);
            }
        };
        // Uses EndSavePkRecord(2), while finishing a PK game normally goes through
        // EndSavePkRecord(1) in EnterGameOver.
        EventTriggerListener.Get(confirm).onUp = delegate (GameObject go)
        {
            //处理退出PK的事件
            CommonInterface.GetInstance().EndSavePkRecord(2);
        };
        EventTriggerListener.Get(close).onUp = delegate (GameObject go)
        {
            ExitPK.Hide();
        };

        // Clicks are ignored while the countdown runs, so the song cannot be paused halfway
        // through a resume. The pause is immediate for levelId 191, the Windows player or class
        // mode; otherwise it waits behind a fee request with code 2.
        RegisterEventClick(btn_pause, delegate (GameObject go)
        {
            //暂停游戏
            if (!bool_timing)
            {
                if (Singleton<GameManager>.Instance.currentSongInfo.levelId == 191 ||
                    Application.platform == RuntimePlatform.WindowsPlayer || Singleton<GameManager>.Instance.bool_class)
                {
                    CommonInterface.GetInstance().PauseGameSong();
                    OpenUIWindow(WindowName.PauseWindow.ToString());
                }
                else
                {
                    CommonInterface.OnCompleteFunc = delegate ()
                    {
                        CommonInterface.GetInstance().PauseGameSong();
                        OpenUIWindow(WindowName.PauseWindow.ToString());
                    };
                    MidaFenGameNet.GetInstance().FeelInfo(2,
                        CommonInterface.GetInstance().EndFeeServer);
                }
            }
        }, true);

        // In level mode the run is saved at once with a maximum score of twice the note count and
        // zero for every result, and the stored step then opens the pause window. In PK mode only
        // a confirm dialog appears.
        RegisterEventClick(btn_exitPk, delegate (GameObject go)
        {
            if (Singleton<GameManager>.Instance.bool_levelMode)
            {
                //结束闯关
                CommonInterface.OnCompleteFunc = delegate ()
                {
                    CommonInterface.GetInstance().PauseGameSong();
                    OpenUIWindow(WindowName.PauseWindow.ToString());
                };
                //最终目的：退出闯关，保存游戏记录
                CommonInterface.GetInstance().EndSaveLevelMode(Singleton<GameManager>.Instance.midiFileDataList.Count * 2,
                    0,
                    0,
                    0,
                    0,
                    0);
            }
            else if (Singleton<GameManager>.Instance.IsPKMode)
            {
                ExitPK.Show();
            }
        }, true);
        //AB断
        EventTriggerListener.Get(btn_abDan).onClick = delegate (GameObject go)
        {
            // Clearing bool_timing stops any countdown in Update before the song is paused for the
            // AB window.
            bool_timing = false;
            CommonInterface.GetInstance().PauseGameSong();
            OpenUIWindow(WindowName.ABWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.ABWindow.ToString(), "InitData", 1);

        };
        //表演
        EventTriggerListener.Get(btn_perform).onClick = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.PerformWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.PerformWindow.ToString(), "InitData", 1);
        };
    }
    /// <summary>
    /// Runs each time the window is shown. It hides every optional control first and then shows
    /// them by mode. Level mode and PK mode show only the exit button and their title. Otherwise
    /// pause is always shown, perform unless homework, and AB and the metronome only for bar-line
    /// play outside homework.
    /// </summary>
    private void OnEnable()
    {
        object_loadTip.Hide();
        object_toastTip.Hide();
        object_loadPage.Hide();
        bool_downloadMP3 = false;
        cursorGame.transform.localPosition = new Vector3(0, -214, 0);
        previewWindow.Show();
        previewbar.value = 1;
        previewWindow.Hide();
        // Old preview notes are destroyed before CreatePreviewNote fills the grid again, so
        // showing the window again does not duplicate them. Mode 1 is used here; the export grid
        // uses 2.
        previewPar.gameObject.DestroyChild();
        GameSceneFuction.gameSceneFuction.CreatePreviewNote(previewPar, 1);
        // The toggle starts off and hidden, so modes without the metronome never show a stale
        // state.
        toggle_beat.isOn = false;
        toggle_beat.gameObject.Hide();
        changeSpeed.Show();
        ExitPK.Hide();
        btn_pause.Hide();
        btn_abDan.Hide();
        btn_exitPk.Hide();
        btn_perform.Hide();
        image_slider.fillAmount = 0;
        text_title.text = "鼓谱模式";
        image_timing.transform.Find("Timing").gameObject.Hide();
        canvas.Find("Background").gameObject.Hide();
        InitSomething();
        previewshadow.Show();
        if (Singleton<GameManager>.Instance.bool_levelMode)
        {
            btn_exitPk.Show();
            text_title.text = "闯关模式";
        }
        else if (Singleton<GameManager>.Instance.IsPKMode)
        {
            btn_exitPk.Show();
            text_title.text = "对战模式";
        }
        else
        {
            if (Singleton<GameManager>.Instance.bool_barline && !Singleton<GameManager>.Instance.bool_homework)
            {
                btn_abDan.Show();
                toggle_beat.gameObject.Show();
                //重置节拍器状态
                if (Singleton<GameManager>.Instance.voiceSetInfo.beatSet == 1)
                {
                    toggle_beat.GetComponent<Toggle>().isOn = false;
                    toggle_beat.GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    toggle_beat.GetComponent<Toggle>().isOn = true;
                    toggle_beat.GetComponent<Toggle>().isOn = false;
                }
                if (Singleton<GameManager>.Instance.currentSongInfo.lessonId != 13)
                {
                    changeSpeed.Hide();
                }
                previewshadow.Hide();
            }
            if (!Singleton<GameManager>.Instance.bool_homework)
            {
                btn_perform.Show();
            }
            btn_pause.Show();
        }
        // Shows the plain MIDI tempo cut to an int; Update rewrites it scaled by runSpeed when
        // that value changes.
        game_Head.transform.Find("speed/Text").GetComponent<Text>().text = ((int)MidiPlayer.GetInstance().Tempo).ToString();
    }
    //*****************


    /// <summary>
    /// 创建打击线
    /// </summary>
    private void CreateDrumLine()
    {
        // Clears the grid and adds a header item with the song name and tempo. The grid is then
        // filled with score lines (mode 2), the close button is hidden and the Update timer is
        // armed, so page 1 is captured about 0.15 s later. The header sits in the grid like any
        // row and goes out with the first page.
        par_drum.DestroyChild();
        var item = Resources.Load("PrefabData/shotItem") as GameObject;
        var par_create = UnityEngine.Object.Instantiate(item, par_drum.transform);
        par_create.name = "head";
        var par = par_create.transform.Find("par").gameObject;
        par.Hide();
        var head = par_create.transform.Find("1").gameObject;
        head.Show();
        par_create.transform.Find("1/name").GetComponent<Text>().text = Singleton<GameManager>.Instance.currentSongInfo.songName;
        par_create.transform.Find("1/speed").GetComponent<Text>().text = ((int)MidiPlayer.GetInstance().Tempo).ToString();
        GameSceneFuction.gameSceneFuction.CreatePreviewNote(par_drum.transform, 2);
        btn_close.Hide();
        tempTime = 0.15f;
        isBegin = true;
        index = 1;
    }

    /// <summary>
    /// 通过打开资源管理器打开文件夹
    /// </summary>
    /// <param name="path"></param>
    private void OpenDirectory(string path)
    {
        // Explorer is started on a separate thread because CmdOpenDirectory waits for the process
        // to exit, which would otherwise hold up the main thread.
        Thread thread = new Thread(CmdOpenDirectory);
        thread.Start(path);
    }

    /// <summary>
    /// 用资源管理器打开指定文件夹
    /// </summary>
    /// <param name="obj"></param>
    private void CmdOpenDirectory(object obj)
    {
        Process p = new Process();
        p.StartInfo.FileName = "explorer.exe";
        // The path is quoted so a folder name with spaces stays one argument.
        p.StartInfo.Arguments = "\"" + obj.ToString() + "\"";
        UnityEngine.Debug.Log(p.StartInfo.Arguments);
        // Redirecting the standard streams requires UseShellExecute to be false.
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardInput = true;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.RedirectStandardError = true;
        p.StartInfo.CreateNoWindow = true;
        p.Start();
        p.WaitForExit();
        p.Close();
    }

    /// <summary>
    /// 创建图片
    /// </summary>
    private void Doit()
    {
        // Captures one page per call. While the grid has children, it saves index.png in a folder
        // named after the song. After 0.08 s of real time it destroys up to 12 children, so the
        // next call captures the following rows. Once the grid is empty, the export stops and the
        // download tip appears. Example: 30 children gives 1.png, 2.png and 3.png, with 12, 12 and
        // 6 rows removed, and the fourth call finds the grid empty.
        if (par_drum.transform.childCount > 0)
        {
            text_page.text = "- " + index + " -";

            string shareImagePath = Singleton<AliYunManager>.Instance.screenShotLocal + Singleton<GameManager>.Instance.currentSongInfo.songName +
                "/" + index + ".png";
            CaptureScreenshot(shareImagePath, width, height, XPos, YPos);
            //如果是IOS的设备需要调用以下方法才能将图片保存到相册
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IOSInterface.GetInstance().SavePhoto(shareImagePath);
            }
            // Destroy takes effect at the end of a frame. The 0.08 s delay is shorter than the
            // 0.15 s page timer, so the removed rows are gone before the next capture counts the
            // children.
            CommonInterface.GetInstance().DelayDoRealTime(() =>
            {
                int signal = 12;
                index++;
                if (index > 1)
                {
                    object_QR.Hide();
                }
                if (par_drum.transform.childCount < 12)
                {
                    signal = par_drum.transform.childCount;
                }
                for (int i = 0; i < signal; i++)
                {
                    UnityEngine.Object.Destroy(par_drum.transform.GetChild(i).gameObject);
                }
            }, 0.08f);
        }
        else
        {
            isBegin = false;
            object_page.Hide();
            object_loadTip.Show();
        }
    }

    /// <summary>
    /// 截图
    /// </summary>
    /// <param name="shareImagePath"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    private void CaptureScreenshot(string shareImagePath, int width, int height, int x = 0, int y = 0)
    {
        // Renders the UI camera once into a temporary RenderTexture, reads the given rect into a
        // Texture2D, encodes it as PNG and writes it to the path. The camera's targetTexture is
        // cleared and RenderTexture.active is restored, so normal on-screen rendering carries on
        // afterwards.
        Rect rect = new Rect(x, y, width, height);

        //先创建一个的空纹理，大小可根据实现需要来设置  
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 80);

        int abs_x = Mathf.Abs(x);
        int abs_y = Mathf.Abs(y);
        // With the default offsets of zero, the texture matches the capture size, for example 1487
        // by 2105.
        Texture2D tex = new Texture2D(width - abs_x, height - abs_y, TextureFormat.RGB24, false);
        //将相机的targetTexture设为rt, 并手动渲染相机  
        UIMaskManager.GetInstance().sUICamera.targetTexture = rt;
        UIMaskManager.GetInstance().sUICamera.Render();
        //ps: 每个相机会按他们的depth顺序渲染, 上面的手动调用可能会导致游戏画面看起来闪一下.  
        //因为相机是按照depth顺序来的, 如果手动调用，会导致需要的那一帧被多渲染了一次.  
        //可以用 OnPostRender()来解决, 这个函数会在相机渲染结束后被调用.  

        //激活这个rt, 并从中中读取像素。  
        UIMaskManager.GetInstance().sUICamera.targetTexture = null;
        RenderTexture prev = RenderTexture.active;
        RenderTexture.active = rt;
        tex.ReadPixels(rect, x, y);// 注：这个时候，它是从RenderTexture.active中读取像素  
        tex.Apply();

        //重置相关参数，以使用camera继续在屏幕上显示  
        RenderTexture.active = prev;

        //最后将这些纹理数据，转成png图片文件  
        byte[] bytes = tex.EncodeToPNG();
        FileTool.CreateFile(shareImagePath, bytes);
        // A new texture pair is made on every page, so both are destroyed here to keep the paged
        // export from piling them up.
        UnityEngine.Object.Destroy(tex);
        UnityEngine.Object.Destroy(rt);
    }
    /// <summary>
    /// 加载关闭
    /// </summary>
    private void CloseLoad()
    {
        loadPage.Hide();
    }

    /// <summary>
    /// Shows the player's head picture and the song name. A name whose preferred width is over 440
    /// is anchored left and set scrolling by SongNameMove; a shorter name is centred and its motion
    /// reset.
    /// </summary>
    private void InitSomething()
    {
        image_head.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
        text_songName.text = Singleton<GameManager>.Instance.string_songName;
        if (text_songName.preferredWidth > 440f)
        {
            text_songName.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
            text_songName.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
            text_songName.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
            text_songName.GetComponent<SongNameMove>().SongItemClick();
        }
        else
        {
            text_songName.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            text_songName.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            text_songName.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            text_songName.GetComponent<SongNameMove>().ResetSongItem();
        }
        Singleton<GameManager>.Instance.gameFruit.Clear();
        drumLight.Clear();
    }

    /// <summary>
    /// signal is cast straight to AnimationName, so it must match an existing value of that enum.
    /// </summary>
    public void HitDrumAnime(int signal)
    {
        AnimationManager.GetInstance().GetAnimationByName((AnimationName)signal).AnimationPlay();
    }

    /// <summary>
    /// A perfect adds 2 to the score. In AB mode only int_perfectAB grows, and combo and progress
    /// are left as they are. Otherwise int_perfect also grows by 2, so its label counts in steps of
    /// two, and the combo, max combo and progress bar are updated. The score label is refreshed in
    /// both cases.
    /// </summary>
    public void PerfectHit()
    {
        //显示信息
        Singleton<GameManager>.Instance.int_gameScore += 2;
        //减速选项
        if (Singleton<GameManager>.Instance.bool_ab)
        {
            Singleton<GameManager>.Instance.int_perfectAB += 2;
            Singleton<GameManager>.Instance.SetTextNumber(Singleton<GameManager>.Instance.int_perfectAB, text_perfect, 4);
        }
        else
        {
            Singleton<GameManager>.Instance.int_perfect += 2;
            //combo值
            int_combo++;
            if (int_combo > Singleton<GameManager>.Instance.int_maxCombo)
            {
                Singleton<GameManager>.Instance.int_maxCombo = int_combo;
            }
            //进度条
            UpdateSongProgressUI();
            Singleton<GameManager>.Instance.SetTextNumber(Singleton<GameManager>.Instance.int_perfect, text_perfect, 4);
        }
        Singleton<GameManager>.Instance.SetTextNumber(Singleton<GameManager>.Instance.int_gameScore, text_coin, 4);
    }

    /// <summary>
    /// Same flow as PerfectHit, but every counter grows by 1 instead of 2.
    /// </summary>
    public void GoodHit()
    {
        //显示信息
        Singleton<GameManager>.Instance.int_gameScore += 1;
        //减速选项 
        if (Singleton<GameManager>.Instance.bool_ab)
        {
            Singleton<GameManager>.Instance.int_goodAB++;
            Singleton<GameManager>.Instance.SetTextNumber(Singleton<GameManager>.Instance.int_goodAB, text_good, 4);
        }
        else
        {
            Singleton<GameManager>.Instance.int_good++;
            //combo值
            int_combo++;
            //最值combo
            if (int_combo > Singleton<GameManager>.Instance.int_maxCombo)
            {
                Singleton<GameManager>.Instance.int_maxCombo = int_combo;
            }
            //进度条
            UpdateSongProgressUI();
            Singleton<GameManager>.Instance.SetTextNumber(Singleton<GameManager>.Instance.int_good, text_good, 4);

        }
        Singleton<GameManager>.Instance.SetTextNumber(Singleton<GameManager>.Instance.int_gameScore, text_coin, 4);
    }

    /// <summary>
    /// A miss always breaks the combo and always raises int_miss, even in AB mode, where int_missAB
    /// is raised as well and shown instead. Only outside AB mode does it move the progress bar.
    /// </summary>
    public void MissHit()
    {
        //combo
        int_combo = 0;
        Singleton<GameManager>.Instance.int_miss++;
        //减速选项
        if (Singleton<GameManager>.Instance.bool_ab)
        {
            Singleton<GameManager>.Instance.int_missAB++;
            Singleton<GameManager>.Instance.SetTextNumber(Singleton<GameManager>.Instance.int_missAB, text_miss, 4);
        }
        else
        {
            UpdateSongProgressUI();
            Singleton<GameManager>.Instance.SetTextNumber(Singleton<GameManager>.Instance.int_miss, text_miss, 4);
        }
    }

    /// <summary>
    /// 更新歌曲进度条
    /// </summary>
    private void UpdateSongProgressUI()
    {
        // Fills the bar by the share of judged notes: 150 of 300 gives 0.5. Reaching exactly the
        // note count schedules game over after float_resultTime seconds of real time.
        image_slider.fillAmount = (float)Singleton<GameManager>.Instance.gameProgress / Singleton<GameManager>.Instance.midiFileDataList.Count;
        if (Singleton<GameManager>.Instance.gameProgress == Singleton<GameManager>.Instance.midiFileDataList.Count)
        {
            //最后一个音符，跳转下一个界面
            CommonInterface.GetInstance().DelayDoRealTime(() =>
            {
                EnterGameOver();
            }, Singleton<GameManager>.Instance.float_resultTime);
        }
    }
    /// <summary>
    /// 完成歌曲或者结束歌曲之后保存游戏记录
    /// </summary>
    private void EnterGameOver()
    {
        // Saves by the first flag that matches: level mode, then homework, then PK, then normal
        // play. Level and homework saves pass twice the note count as the maximum score, matching
        // 2 points per perfect.
        if (Singleton<GameManager>.Instance.bool_levelMode)
        {
            CommonInterface.GetInstance().EndSaveLevelMode(Singleton<GameManager>.Instance.midiFileDataList.Count * 2,
                Singleton<GameManager>.Instance.int_gameScore, Singleton<GameManager>.Instance.int_miss, Singleton<GameManager>.Instance.int_maxCombo,
                Singleton<GameManager>.Instance.int_perfect, Singleton<GameManager>.Instance.int_good);
        }
        else if (Singleton<GameManager>.Instance.bool_homework)
        {
            CommonInterface.GetInstance().EndSaveHomework(Singleton<GameManager>.Instance.midiFileDataList.Count * 2,
                Singleton<GameManager>.Instance.int_gameScore, Singleton<GameManager>.Instance.int_miss, Singleton<GameManager>.Instance.int_maxCombo);
        }
        else if (Singleton<GameManager>.Instance.IsPKMode)
        {
            CommonInterface.GetInstance().EndSavePkRecord(1);
        }
        else
        {
            //判定是排课课程还是
            if (Singleton<GameManager>.Instance.bool_login)
            {
                // In class mode the class record is saved first, and the stored step then opens
                // the class end window.
                if (Singleton<GameManager>.Instance.bool_class)
                {
                    CommonInterface.OnCompleteFunc = delegate ()
                    {
                        OpenUIWindow(WindowName.ClassEndWindow.ToString());
                        MsgDispatcher.SendEvent(this, WindowName.ClassEndWindow, "InitData", 1);
                    };
                    MidaFenGameNet.GetInstance().ClassSaveRecordEnd(Singleton<GameManager>.Instance.classRankList,
                        CommonInterface.GetInstance().EndSaveServer);
                }
                else
                {
                    //先读取服务器排行榜情况，再跳转结算页面
                    CommonInterface.OnCompleteFunc = delegate ()
                    {
                        CommonInterface.GetInstance().SongRankInfo();
                    };
                    MidaFenGameNet.GetInstance().SaveRecordEnd(CommonInterface.GetInstance().EndSaveServer);
                }
            }
            else
            {
                // Without login nothing is sent to the server; the game over window opens straight
                // away.
                CommonInterface.GetInstance().ShowGameOverWindow(WindowName.GameOverWindow.ToString());
            }
        }
    }

    /// <summary>
    /// 减速时重设UI显示
    /// </summary>
    public void ABDanReset()
    {
        // Only the labels and the local combo are zeroed; the AB counters kept in GameManager are
        // not changed here.
        Singleton<GameManager>.Instance.SetTextNumber(0, text_perfect, 4);
        Singleton<GameManager>.Instance.SetTextNumber(0, text_good, 4);
        Singleton<GameManager>.Instance.SetTextNumber(0, text_miss, 4);
        int_combo = 0;
    }

    /// <summary>
    /// 倒计时功能(时间倒数完成之后恢复播放)
    /// </summary>
    private void HandleTimeFunction()
    {
        // Each call shows one countdown number. The first call, from ContunieGame, shows
        // ComboNumberList[3] and sets the index to 1. One second later Update shows [2] and sets
        // it to 2. The third call shows [1], resets the index, stops the timer and resumes the
        // song while that number fades.
        float_allTime = 0;
        // Stops the previous fade, and setting the colour to white restores full alpha, so each
        // number starts fully visible.
        image_timing.DOKill();
        image_timing.transform.Find("Timing").gameObject.Show();

        Sprite sp_time = Singleton<GameLogicManager>.Instance.ComboNumberList[3 - int_timeIndex];
        image_timing.color = Color.white;
        image_timing.sprite = sp_time;
        // The sprite is drawn at 1.5 times its own size.
        image_timing.GetComponent<RectTransform>().sizeDelta = new Vector2(sp_time.rect.width * 1.5f,
            sp_time.rect.height * 1.5f);

        image_timing.DOFade(0, 1f);
        if (int_timeIndex < 2)
        {
            int_timeIndex++;
        }
        else
        {
            int_timeIndex = 0;
            image_timing.transform.Find("Timing").gameObject.Hide();
            bool_timing = false;
            Singleton<GameManager>.Instance.isContinues = false;
            CommonInterface.GetInstance().ContunieGameSong();
        }
    }
    /// <summary>
    /// 继续游戏
    /// </summary>
    public void ContunieGame()
    {
        // The step length is set before the first step runs, so every later step waits a full
        // second.
        runTime = 1f;
        bool_timing = true;
        HandleTimeFunction();
    }
    /// <summary>
    /// Runs the export timer, the download percentage, the countdown and the tempo label each
    /// frame. Timers use unscaledDeltaTime, so they keep counting even when Time.timeScale is zero.
    /// </summary>
    private void Update()
    {
        if (isBegin)
        {
            tempTime -= Time.unscaledDeltaTime;
            if (tempTime < 0)
            {
                tempTime = 0.15f;
                Doit();
            }
        }

        if (bool_downloadMP3)
        {
            text_loadProgress.text = (int)(Singleton<AliYunManager>.Instance.float_progress * 100) + "%";
        }

        if (bool_timing)
        {
            float_allTime += Time.unscaledDeltaTime;
            if (float_allTime >= runTime)
            {
                HandleTimeFunction();
            }
        }
        if (tempRunSpeed != Singleton<GameManager>.Instance.runSpeed)
        {
            tempRunSpeed = Singleton<GameManager>.Instance.runSpeed;
            // The tempo shown is the MIDI tempo times runSpeed, cut to an int: a tempo of 120 at
            // 0.5 shows 60.
            transform.Find("Game_Head/speed/Text").GetComponent<Text>().text = "" + (int)(MidiPlayer.GetInstance().Tempo * tempRunSpeed);
            transform.Find("pro/Book/Speed/Number").GetComponent<Text>().text = "" + (int)(MidiPlayer.GetInstance().Tempo * tempRunSpeed);
        }
    }
    /// <summary>
    /// After clearing the HUD, a game that did not finish and is not homework gets its MIDI hit
    /// data reset, and the menu music for its mode starts.
    /// </summary>
    private void OnDisable()
    {
        ExitInit();
        //重置打击数据
        if (!Singleton<GameManager>.Instance.bool_gameOver && !Singleton<GameManager>.Instance.bool_homework)
        {
            Singleton<GameManager>.Instance.ReSetMIDIData();
            if (Singleton<GameManager>.Instance.bool_levelMode)
            {
                AudioManager.GetInstance().PlayBGM("Audio/LevelMode/BGM");
            }
            else if(Singleton<GameManager>.Instance.IsPKMode)
            {
                AudioManager.GetInstance().PlayBGM("Audio/common/PKBGM");
            }
            else
            {
                AudioManager.GetInstance().PlayBGM("Audio/common/BGM");
            }
        }
    }

    ///<summary>
    ///tips提示
    ///</summary>
    public void ToastTipFunction(string info, Action action = null)
    {
        // Shows the message for 2.5 s, then runs the optional action after the toast is hidden. A
        // second call within that time replaces the text, while the earlier coroutine still hides
        // the toast when its own wait ends.
        StartCoroutine(ShowToastTip(info,action));
    }
    private IEnumerator ShowToastTip(string info,Action action = null)
    {
        object_toastTip.Show();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        // Waits in real time, so the toast keeps its length whatever Time.timeScale is.
        yield return new WaitForSecondsRealtime(2.5f);
        object_toastTip.Hide();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        if (action != null)
        {
            action();
        }
    }
    /// <summary>
    /// Clears the HUD through the same path as OnDisable, so ExitInit may run twice when both
    /// happen.
    /// </summary>
    public override void ResetWindow()
    {
        ExitInit();
    }

    /// <summary>
    /// Puts the labels back to zero and stops the countdown. It shows the scene Background and the
    /// loading overlay again, and the overlay stays until a CloseLoading message hides it.
    /// </summary>
    public void ExitInit()
    {
        canvas.Find("Background").gameObject.Show();
        image_head.sprite = null;
        text_coin.text = "0000";
        text_songName.text = string.Empty;
        text_perfect.text = "0000";
        text_good.text = "0000";
        text_miss.text = "0000";
        int_combo = 0;

        bool_timing = false;
        float_allTime = 0;
        int_timeIndex = 0;

        Singleton<GameManager>.Instance.gameFruit.Clear();
        loadPage.Show();
    }
}
