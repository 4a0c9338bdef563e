/*
 * Runs the startup screen. It sets up shared singletons and buttons, loads saved voice and user
 * settings, and on Android waits for a consent choice and a permission grant. It then asks the
 * server for the app version and chooses one of three paths: an update prompt, a download of
 * update files, or straight to asset-bundle loading and the login window. Control passes through
 * callbacks from OnEnable to InitData, optionally ReadLocalUserInfo, then Init, GetApkVersion,
 * LoadOSSFile and LoadAssetBundle. The three bool fields are shared between these steps and
 * Update, which copies the matching progress value into the progress bar.
 */
using DG.Tweening;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class StartWindow : BaseUIWindow
{
    /// <summary>
    /// DisplayVersionContent swaps ordinary spaces for this no-break space, so the Text component
    /// does not break notice lines at those spaces.
    /// </summary>
    public static readonly string no_breaking_space = "\u00A0";
    private GameObject object_disPlayUpdate;
    private GameObject object_updateTips;
    private GameObject object_closeTips;
    private GameObject object_loadTime;
    private GameObject object_context;
    private Image image_process;
    private Text text_outPut;
    private GameObject object_newVersion;
    private GameObject btn_sure, grid,btn_quit;
    private GameObject btn_close, btn_noAgree;
    private Scrollbar scrollbar;
    private Text text_content;
    /// <summary>
    /// While true, Update shows the file counter and the download progress from AliYunManager;
    /// GetApkVersion and LoadOSSFile set and clear it.
    /// </summary>
    private bool bool_updateAsset = false;
    /// <summary>
    /// While true, Update shows the ResLoadManager bundle-loading progress instead; LoadAssetBundle
    /// clears it when loading ends.
    /// </summary>
    private bool bool_loadComplete = false;
    /// <summary>
    /// Set by GetApkVersion when the server reports a newer app version, so the download callback
    /// in LoadOSSFile treats the finished download as an installer rather than plain asset files.
    /// </summary>
    private bool bool_updateApk = false;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        // Mobile platforms show the Logo object; every other platform shows Logo1.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            transform.Find("Logo").gameObject.Show();
        }
        else
        {
            transform.Find("Logo1").gameObject.Show();
        }

        // These singletons are first obtained here with the root transform; the rest of this class
        // fetches them by passing null.
        CommonInterface.GetInstance(RunWithUnity.tra_root);
        AudioManager.GetInstance(RunWithUnity.tra_root);
        MidaFenGameNet.GetInstance(RunWithUnity.tra_root).InitAddress();
        GameLogicManager.Instance.Init();
        DownloadPicture.GetInstance(RunWithUnity.tra_root);
        HandleSongFuction.GetInstance(RunWithUnity.tra_root);

        CurrentUIType.Scene = LGameScene.Start;

        object_disPlayUpdate = transform.Find("displayUpdate").gameObject;
        object_updateTips = transform.Find("tips").gameObject;
        object_closeTips = transform.Find("tips/confirm").gameObject;
        object_loadTime = transform.Find("loadTime").gameObject;

        image_process = transform.Find("Process").GetComponent<Image>();
        text_outPut = transform.Find("output").GetComponent<Text>();

        object_newVersion = transform.Find("newVersion").gameObject;
        btn_sure = object_newVersion.transform.Find("sure").gameObject;
        scrollbar = object_newVersion.transform.Find("Scrollbar").GetComponent<Scrollbar>();
        text_content = object_newVersion.transform.Find("content/grid/contData").GetComponent<Text>();
        grid = object_newVersion.transform.Find("content/grid").gameObject;

        object_context = transform.Find("Context").gameObject;
        btn_close = object_context.transform.Find("close").gameObject;
        btn_noAgree = object_context.transform.Find("no").gameObject;

        btn_quit = transform.Find("quit").gameObject;
        RegisterEventClick(btn_quit, delegate (GameObject go) {
            GameManager.Instance.KillProcess("MidaFenDaRen");
        }, true);

        AliYunManager.Instance.outPut = text_outPut;

        // PauseWindow is opened and then closed at once, so it ends up hidden while this screen
        // stays active.
        OpenUIWindow(WindowName.PauseWindow.ToString());
        UIManager.GetInstance().CloseUIWindows(WindowName.PauseWindow.ToString());

        // Confirm button of the update prompt, which GetApkVersion shows only on iPhone; it opens
        // the store page and quits.
        EventTriggerListener.Get(object_closeTips).onClick = delegate (GameObject go) {
            Application.OpenURL("https://apps.apple.com/cn/app/id0000000000");
            
            Application.Quit();
        };

        // Button on the notice panel shown when the server state is "2"; the app cannot continue,
        // so it closes, with Windows players ending the process instead of calling
        // Application.Quit.
        EventTriggerListener.Get(btn_sure).onClick = delegate (GameObject go) {
            object_newVersion.Hide();
            if (Application.platform == RuntimePlatform.WindowsPlayer) {
                GameManager.Instance.KillProcess("MidaFenDaRen");
            }
            else {
                Application.Quit();
            }
        };

        // Agreeing stores "2", so ReadLocalUserInfo skips this panel on later starts. The panel is
        // only shown from ReadLocalUserInfo, which runs only on Android, so the permission request
        // and Init follow here.
        EventTriggerListener.Get(btn_close).onClick = delegate (GameObject go) {
            object_context.Hide();
            WriteUserContext("2");
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidInterface.GetInstance(null).RequestPermissionUnity(() => {
                    text_outPut.text = string.Empty;
                    Init();
                });
            }
        };

        // Declining stores "1" and quits; any value other than "2" brings the panel back on the
        // next start.
        EventTriggerListener.Get(btn_noAgree).onClick = delegate (GameObject go) {
            WriteUserContext("1");
            Application.Quit();
        };
    }

    /// <summary>
    /// Runs each time the window is enabled, so the whole version check and load sequence restarts
    /// on every show; the screen is kept awake during downloads.
    /// </summary>
    void OnEnable()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        InitData();
    }

    private void InitData()
    {
        // Removes any installer left at apkPath by an earlier download before a new version check
        // begins.
        FileTool.DeleteFile(AliYunManager.Instance.apkPath);
        InitVoice();
        if (Application.platform == RuntimePlatform.Android)
        {
            ReadLocalUserInfo();
        }
        else
        {
            // Non-Android platforms skip consent and permissions; Invoke finds Init by its name
            // string, so renaming Init would silently stop startup.
            Invoke("Init",0.2f);
        }
    }

    /// <summary>
    /// Serialises the whole localSetInfo, not just the consent value, and writes it with
    /// EncryptCreateFile; ReadLocalUserInfo reads the same path back with DecodeLoadFileJson.
    /// </summary>
    private void WriteUserContext(string param)
    {
        GameManager.Instance.localSetInfo.usePermission = param;
        string str = JsonMapper.ToJson(GameManager.Instance.localSetInfo);
        FileTool.EncryptCreateFile(AliYunManager.Instance.userInfoPath, str);
    }

    private void ReadLocalUserInfo()
    {
        // An empty result or a read or parse exception leaves GameManager's current localSetInfo
        // in place, and the consent check below then runs on that.
        try
        {
            string info = FileTool.DecodeLoadFileJson(AliYunManager.Instance.userInfoPath);
            if (info != string.Empty)
            {
                Debug.LogError(info);
                GameManager.Instance.localSetInfo = JsonMapper.ToObject<LocalSetInfo>(info);
            }
        }
        catch
        {
            Debug.LogError("出错！！！");
        }

        // Only "2" counts as consent given. Any other value, including the default, shows the
        // consent panel and waits for its buttons.
        if (GameManager.Instance.localSetInfo.usePermission != "2")
        {
            object_context.Show();
        }
        else
        {
            AndroidInterface.GetInstance(null).RequestPermissionUnity(() => {
                text_outPut.text = string.Empty;
                Invoke("Init", 0.2f);
            });
        }
    }

    private void Init()
    {
        try
        {
                // A missing connection only shows a tip; the OSS request below still runs.
                if (!CheckInternet.Instance.BoolInternet())
                {
                    CommonInterface.GetInstance(null).DisplayTips(TipName.internetExp);
                }
            // The version request is made only after RequestOssFile finishes, so bool_updateAsset
            // is already set when GetApkVersion reads it or overrides it.
            AliYunManager.Instance.RequestOssFile(() => {
                bool_updateAsset = AliYunManager.Instance.BoolUpdateEffect();
                MidaFenGameNet.GetInstance(null).GetAPKVersionInfo(GetApkVersion, ExpApkVersion);
            });
        }
        catch (System.Exception err)
        {
            Debug.LogError(err);
        }
    }

    private void InitVoice()
    {
        string voiceSetInfo = string.Empty;
        try
        {
            voiceSetInfo = FileTool.DecodeLoadFileJson(AliYunManager.Instance.voiceSetPath);
            if (voiceSetInfo != string.Empty)
            {
                Debug.LogError(voiceSetInfo);
                GameManager.Instance.voiceSetInfo = JsonMapper.ToObject<VoiceSetInfo>(voiceSetInfo);
            }
        }
        catch
        {
            Debug.LogError("声音配置本地文件出错！！！");
        }

        // This tests the raw string. If the file was read but parsing threw, setVoice comes from
        // the voiceSetInfo GameManager already held.
        if (voiceSetInfo != string.Empty)
        {
            GameManager.Instance.setVoice = (SetVoice)(GameManager.Instance.voiceSetInfo.voice);
        }
        else
        {
            GameManager.Instance.setVoice = SetVoice.open;
        }
        // The drum prefab folder comes from the drum setting; for example, drumSet "B" gives
        // "Drum/B/".
        ResoursePath.Prefab_Drum = "Drum/" + GameManager.Instance.voiceSetInfo.drumSet + "/";
    }

    private void LoadOSSFile()
    {
        try
        {
            // Shows the file counter and hides the load-time object while DownLoadUpdateFile runs;
            // its callback then branches on bool_updateApk.
            if (bool_updateAsset)
            {
         
                object_disPlayUpdate.Show();
                object_loadTime.SetActive(false);
                AliYunManager.Instance.DownLoadUpdateFile(() => {
                    if (bool_updateApk)
                    {
                        // The installer is used only when progress has reached exactly 1; any
                        // other value shows the internet tip and the screen stays here.
                        if (AliYunManager.Instance.float_progress == 1.0f)
                        {
                            if (Application.platform == RuntimePlatform.Android)
                            {
                                AndroidInterface.GetInstance(null).InstallApk(AliYunManager.Instance.apkPath);
                            }
                            else if (Application.platform == RuntimePlatform.WindowsPlayer)
                            {
                                // On Windows, AutoUpdate.exe is started from rootPath after a 0.5
                                // second real-time delay.
                                CommonInterface.GetInstance(null).DelayDoRealTime(()=> {
                                    System.Diagnostics.Process.Start(AliYunManager.Instance.rootPath + "AutoUpdate.exe");
                                   
                                },0.5f);
                                 
                            }
                        }
                        else
                        {
                            CommonInterface.GetInstance(null).DisplayTips(TipName.internetExp);
                        }
                    }
                    else
                    {
                        // For an asset-only update, clearing bool_updateAsset and setting
                        // bool_loadComplete switches Update from download progress to
                        // bundle-loading progress.
                        bool_updateAsset = false;
                        bool_loadComplete = true;
                        object_disPlayUpdate.Hide();
                        object_loadTime.SetActive(true);
                        LoadAssetBundle();
                    }
                });
            }
            else if (bool_updateApk)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    // Installs straight from apkPath on Android without a download step.
                    AndroidInterface.GetInstance(null).InstallApk(AliYunManager.Instance.apkPath);
                }
            }
            else
            {
                // With nothing to download, go straight to bundle loading, with Update showing its
                // progress.
                bool_loadComplete = true;
                object_disPlayUpdate.Hide();
                object_loadTime.SetActive(true);
                LoadAssetBundle(); 
            }
        }
        catch (System.Exception err)
        {
            Debug.LogError(err);
        }
    }

    private void ExpApkVersion(JsonData data) {
        // A failed version request only puts an error result on RunWithUnity's handle queue; this
        // screen takes no further step.
        RunWithUnity.GetInstance(null).handleQueue.Enqueue(ResultType.error);
    }

    private void LoadAssetBundle()
    {
        // When loading finishes, the bar is filled and this window is closed. Animations are set
        // up before LoginWindow opens.
        ResLoadManager.GetInstance(null).LoadAssetBundleFile(() => {
            bool_loadComplete = false;
            image_process.fillAmount = 1;
            CloseUIWindow();
            AnimationManager.GetInstance(RunWithUnity.tra_root).InitAllAnimation();
            OpenUIWindow(WindowName.LoginWindow.ToString());
        });
    }

    private void GetApkVersion(JsonData data)
    {
        string code = (data["code"] as JsonData).ToString();
        string state = (data["message"] as JsonData).ToString();
        // Any response other than code "200" with message "success" is ignored, so startup stops
        // on this screen.
        if (code == "200" && state == "success")
        {
            string apkVersion = (data["apkVersion"] as JsonData).ToString();
            string type = (data["state"] as JsonData).ToString();
            JsonData contentList = data["noticeContent"];
            // The notice list is parsed for every success response but is only displayed for state
            // "2".
            List<VersionNewContent> info = JsonMapper.ToObject<List<VersionNewContent>>(contentList.ToJson());

            string version = Application.version;
           
            // State "1" compares major and minor numbers as floats. For example, server "1.10"
            // against app "1.9" gives 10 > 9, so it counts as newer; parts after the second dot
            // are not compared.
            if (type == "1")
            {  
         
                float n_vH = float.Parse(apkVersion.Split('.')[0]);
                float n_vL = float.Parse(apkVersion.Split('.')[1]);
                float o_vH = float.Parse(version.Split('.')[0]);
                float o_vL = float.Parse(version.Split('.')[1]);
                if (n_vH > o_vH || (n_vH == o_vH && n_vL > o_vL))
                {
                    // iPhone only shows the update prompt, and the flow ends there.
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        object_updateTips.Show();
                    }
                    else
                    {
                        // Windows and the Editor queue a zip package and Android queues an apk;
                        // both flags are then set so LoadOSSFile downloads first and installs in
                        // the callback.
                        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
                        {
                            AliYunManager.Instance.AddOssZipInfo();
                        }
                        else if (Application.platform == RuntimePlatform.Android)
                        {
                            AliYunManager.Instance.AddOSSApkInfo();
                        }
                        bool_updateApk = true;
                        bool_updateAsset = true;
                        LoadOSSFile();
                    }
                }
                else
                {
                    // No newer app: bool_updateAsset keeps the value RequestOssFile produced,
                    // which decides between downloading files and loading bundles.
                    bool_updateApk = false;
                    LoadOSSFile();
                }
            }
            else if (type == "2")
            {
                // State "2" shows the notice and stops startup; only btn_sure, which quits, leads
                // on from here.
                object_newVersion.Show();
                DisplayVersionContent(info);
            }
        }
    }

    private void DisplayVersionContent(List<VersionNewContent> info)
    {
        // Joins entries with "\n" after all but the last; an empty list leaves the text empty.
        // Replacing spaces on each pass is repeated but gives the same result.
        string content = string.Empty;
        for (int i = 0; i < info.Count; i++)
        {
            if (i != info.Count - 1)
            {
                content = content + info[i].content + "\n";
            }
            else
            {
                content += info[i].content;
            }
            content = content.Replace(" ", no_breaking_space);
        }
        text_content.text = content;
    }

    void Update()
    {
        if (bool_updateAsset)
        {
            // The counter text is updated only while the index has not passed the count; the
            // progress bar is updated in any case.
            if (AliYunManager.Instance.CurrentUpdateIndex <= AliYunManager.Instance.CurrentUpdateCount)
            {
                object_disPlayUpdate.GetComponent<Text>().text = AliYunManager.Instance.CurrentUpdateIndex + "/" + AliYunManager.Instance.CurrentUpdateCount;
            }
            image_process.fillAmount = AliYunManager.Instance.float_progress;
        }

        // If both flags are true, bundle progress is written last and is what shows.
        if (bool_loadComplete)
        {
            image_process.fillAmount = ResLoadManager.GetInstance(null).LoadProcess;
        }
    }
}
