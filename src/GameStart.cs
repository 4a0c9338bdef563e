/*
 * Start-up object that survives scene loads and adjusts the canvas for wide screens. It loads
 * cloud storage credentials from a resource and sets AliYunManager's root and asset folders for
 * the current platform. Only after that does it create the resource loader and the time controller
 * and show StartWindow.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameStart:MonoBehaviour
{
    public Text disPlay;

    private void Awake()
    {
        //切换场景的时候
        GameObject.DontDestroyOnLoad(this);
        //程序在后台也继续运行
        Application.runInBackground = true;
        // The aspect ratio is width/height times 100, truncated. 1920x1080 gives 177 and keeps the
        // scaler setting, while 2340x1080 gives 216 and matches height (1).
        int aspectratio = (int)((float)Screen.width / Screen.height * 100);
        if (aspectratio > 178)
        {
            //屏幕横向延长
            transform.Find("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        }
        //读取阿里云密钥  读取，阿里云的密钥
        TextAsset data = Resources.Load("key") as TextAsset;
        if (data != null)
        {
            // The resource text is split on '&': the first part becomes AccessKeyId and the second
            // AccessKeySecret.
            string[] dataArray = data.text.Split('&');
            AliYunConfig.AccessKeyId = dataArray[0];
            AliYunConfig.AccessKeySecret = dataArray[1];
        }
        else
        {
            print("未找到key ");
        }

        // On platforms without a branch below, filepath stays empty and no AliYunManager paths are
        // set.
        string filepath = string.Empty;
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // Dropping the last segment of dataPath yields its parent folder with a trailing
            // slash, so C:/Work/Proj/Assets becomes C:/Work/Proj/. That becomes rootPath, and
            // LDAssetFile under it becomes the asset folder.
            string[] datapath = Application.dataPath.Split('/');
            for (int n = 0; n < datapath.Length - 1; n++)
            {
                filepath = filepath + datapath[n] + "/";
            }
            Singleton<AliYunManager>.Instance.rootPath = filepath;
            filepath += "LDAssetFile";
            Singleton<AliYunManager>.Instance.AssetFilePathInit(filepath);
            Singleton<AliYunManager>.Instance.SetFilePathInit(Application.persistentDataPath);
            Debug.LogError(Application.persistentDataPath);
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // Only the Windows player gets KeyBoardClick; the rest of its path setup matches the
            // editor's.
            this.gameObject.AddComponent<KeyBoardClick>();
            string[] datapath = Application.dataPath.Split('/');
            for (int n = 0; n < datapath.Length - 1; n++)
            {
                filepath = filepath + datapath[n] + "/";
            }
            Singleton<AliYunManager>.Instance.rootPath = filepath;
            filepath += "LDAssetFile";
            Singleton<AliYunManager>.Instance.AssetFilePathInit(filepath);
            Singleton<AliYunManager>.Instance.SetFilePathInit(Application.persistentDataPath);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            //android 测试
            filepath = Application.persistentDataPath;
            // Cuts persistentDataPath before "Android", so
            // /storage/emulated/0/Android/data/app/files gives /storage/emulated/0/. DCIM/ under
            // it becomes androidRoot and MidaFenDaRen becomes rootPath.
            filepath = filepath.Substring(0, filepath.LastIndexOf("Android"));
            Singleton<AliYunManager>.Instance.androidRoot = filepath+"DCIM/";
            filepath += "MidaFenDaRen";
            Singleton<AliYunManager>.Instance.rootPath = filepath;
            //如果是Android 文件加载路径改服务器上下载下来的路径
            Singleton<AliYunManager>.Instance.AssetFilePathInit(filepath);
            Singleton<AliYunManager>.Instance.SetFilePathInit(Application.persistentDataPath);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            filepath = Application.persistentDataPath;
            // On iOS rootPath is persistentDataPath itself, with the MidaFenDaRen asset folder
            // inside it.
            Singleton<AliYunManager>.Instance.rootPath = filepath;
            filepath += @"/MidaFenDaRen";
            //文件加载路径改服务器上下载下来的路径
            Singleton<AliYunManager>.Instance.AssetFilePathInit(filepath);
            Singleton<AliYunManager>.Instance.SetFilePathInit(Application.persistentDataPath);
        }
        else if (Application.platform == RuntimePlatform.OSXEditor)
        {
            //mac 测试
            string[] datapath = Application.dataPath.Split('/');
            for (int n = 0; n < datapath.Length - 1; n++)
            {
                filepath = filepath + datapath[n] + "/";
            }
            Singleton<AliYunManager>.Instance.rootPath = filepath;
            filepath += "LDAssetFile";
            Singleton<AliYunManager>.Instance.AssetFilePathInit(filepath);
            Singleton<AliYunManager>.Instance.SetFilePathInit(Application.persistentDataPath);
        }

        //资源加载器
        ResLoadManager.GetInstance(this.gameObject.transform).Init();
        //时间控制器
        RunWithUnity.GetInstance(this.gameObject.transform);
        //UIManager UI管理器只要调用其中的函数，不会销毁。当调用ShowUIWindow后，会初始化资源加载器
        UIManager.GetInstance().ShowUIWindow(WindowName.StartWindow.ToString());
    }
}
