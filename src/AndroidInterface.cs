/*
 * Bridges Unity and the Android side. Outgoing calls go through the current activity, a native
 * plugin instance or static Java classes. Java calls back by method name into the public methods
 * of this component, and Awake passes this GameObject's name to the native plugin. Drum hits
 * arrive as JSON in AndroidBackFunc, are filtered and queued, and FixedUpdate routes them one at a
 * time to the active mode's window or game logic. GameManager flags pick every route, and Update
 * reopens the wired MIDI device every five seconds while a drum mode is active. Bluetooth,
 * payment, sharing and permission requests also go out here, and their results come back later
 * through the callbacks below.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// One MIDI event as sent in JSON from the Android side. JsonMapper fills the public fields by
/// name, and of these only command, note and dynamics are read in this class.
/// </summary>
[System.Serializable]
public class MidiDeviceInfo
{
    public int delayTime;
    public int command;
    public int channel;
    public int note;
    public int dynamics;
    public bool isRight;
    public bool isTimestamp;
}

public class AndroidInterface : MonoBehaviour, IMsgReceiver, IMsgSender
{
    #region "member variables"
    /// <summary>
    /// Only GetInstance assigns this, so a component added any other way is never returned by
    /// GetInstance.
    /// </summary>
    private static AndroidInterface instance = null;

    //调用本地 
    private AndroidJavaClass androidJavaClass;
    /// <summary>
    /// The current Unity activity. MIDI, Bluetooth, AliPay and APK install calls go through it.
    /// </summary>
    private AndroidJavaObject androidInterface;
    /// <summary>
    /// Instance returned by the native plugin's GetInstance, which gets this GameObject's name.
    /// Only CopyString uses it.
    /// </summary>
    private AndroidJavaObject jo;

    /// <summary>
    /// Filled by AndroidBackFunc and drained by FixedUpdate.
    /// </summary>
    private Queue<MidiDeviceInfo> noteQueue = new Queue<MidiDeviceInfo>();
    private Queue<string> infoQueue = new Queue<string>();

    /// <summary>
    /// Java class used for the static share, WeChat registration and WeChat pay calls.
    /// </summary>
    public string shareUtils = "com.lantarex.cn.SharePayUtil";

    /// <summary>
    /// Only the first call creates the object, named AndroidUnity, and applies par. Later calls
    /// ignore par and return the same component.
    /// </summary>
    public static AndroidInterface GetInstance(GameObject par = null)
    {
        if (instance == null)
        {
            GameObject my = new GameObject("AndroidUnity");
            instance = my.AddComponent(typeof(AndroidInterface)) as AndroidInterface;
            if (par != null)
            {
                my.transform.parent = par.transform;
            }
        }
        return instance;
    }
    #endregion 

    void Awake()
    {
        androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The activity must be fetched first, because RegisterAppWechat below needs it.
        androidInterface = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass ajc = new AndroidJavaClass("com.lantarex.cn.NativePlugin");
        jo = ajc.CallStatic<AndroidJavaObject>("GetInstance", gameObject.name);

        RegisterAppWechat(androidInterface);//微信支付
    }

    /// <summary>
    /// 得到鼓点信号
    /// </summary>
    void FixedUpdate()
    {
        // Handles at most one hit per physics step, so a burst waits in the queue. At Unity's
        // default 0.02 s step that is at most 50 hits per second.
        if (noteQueue.Count > 0)
        {
            MidiDeviceInfo info = noteQueue.Dequeue();
            int note = info.note;

            // In play mode the raw note is turned into a DrumNoteSignal. The basic-skill window
            // also gets the hit strength, and otherwise the game logic takes the hit. The perform
            // window, if open, additionally shows the hit.
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
            {
                DrumNoteSignal drumSignal = ValrerelDrumNoteSignal.FromSignal(note);

                if (Singleton<GameManager>.Instance.bool_baseskill)
                {
                    // There is no null check here, so the basic-skill window must be open whenever
                    // bool_baseskill is set in play mode.
                    BaseSkillWindow baseSkillWindow = (BaseSkillWindow)UIManager.GetInstance().GetWindowByName(WindowName.BaseSkillWindow.ToString());
                    baseSkillWindow.HitDrum(drumSignal, info.dynamics);
                }
                else
                {
                    Singleton<GameLogicManager>.Instance.HitDrumNoteSignal(drumSignal);
                }

                if (Singleton<GameManager>.Instance.bool_perform)
                {
                    PerformWindow performWindow = (PerformWindow)UIManager.GetInstance().GetWindowByName(WindowName.PerformWindow.ToString());
                    if (performWindow != null)
                    {
                        performWindow.HitDrumPic(drumSignal);
                    }
                }
            }
            else if (Singleton<GameManager>.Instance.bool_setMoudle)
            {
                // Set-module mode gets the raw MIDI note number, not a converted signal.
                SetModulerWindow setModularWindow = (SetModulerWindow)UIManager.GetInstance().GetWindowByName(WindowName.SetModulerWindow.ToString());

                if (setModularWindow != null)
                {
                    setModularWindow.HitDrum(note);
                }
            }
            else if (Singleton<GameManager>.Instance.bool_perform)
            {
                // Reached only when not playing and not in set-module mode, so the hit is only
                // shown and not scored.
                DrumNoteSignal drumSignal = ValrerelDrumNoteSignal.FromSignal(note);
                PerformWindow performWindow = (PerformWindow)UIManager.GetInstance().GetWindowByName(WindowName.PerformWindow.ToString());
                if (performWindow != null)
                {
                    performWindow.HitDrumPic(drumSignal);
                }
            }
        }
    }

    /// <summary>
    /// Grows only while a drum mode is active and is not reset on leaving one, so the count picks
    /// up where it stopped.
    /// </summary>
    float tempTime = 0f;
    void Update()
    {
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play || Singleton<GameManager>.Instance.bool_setMoudle || Singleton<GameManager>.Instance.bool_perform)
        {
            tempTime += Time.deltaTime;
            // Tries to reopen the wired device roughly every five seconds. OpenMidiDevice does
            // nothing while the Bluetooth flag is set.
            if (tempTime > 5f)
            {
                tempTime = 0f;
                OpenMidiDevice();
            }
        }
    }

    public void RegisterAppWechat(AndroidJavaObject currentActivity)
    {
        AndroidJavaClass ajc = new AndroidJavaClass(shareUtils);
        ajc.CallStatic("RegisterToWechat", currentActivity);
    }

    /// <summary>
    /// 分享图片到朋友圈
    /// </summary>
    public void ShareImage(WXScene scene,int dstX,int dstY)
    {
        // FileTool.ReadFile returns null when the file is missing or unreadable, and that null is
        // what reaches the Java method.
        string imgPath = Singleton<AliYunManager>.Instance.sharePicPath;
        byte[] data = FileTool.ReadFile(imgPath);
        AndroidJavaClass ajc = new AndroidJavaClass(shareUtils);
        ajc.CallStatic("ShareImage", (int)scene, data, dstX, dstY);
    }

    public void ShareWebPage(WXScene scene)
    {
        string shareUrl =  Singleton<GameManager>.Instance.userInfo.shareUrl;
        string title = "鼓韵乐园注册";
        string description = "玩转架子鼓";
        // An empty byte array is passed as the page thumbnail.
        byte[] fileContent = new byte[0];
        AndroidJavaClass ajc = new AndroidJavaClass(shareUtils);
        ajc.CallStatic("ShareWebPage", (int)scene, shareUrl,title,description, fileContent);
    }

    public void CopyString(string param)
    {
        // Goes through the native plugin instance rather than the activity.
        jo.Call("onClickCopy", param);
    }

    /// <summary>
    /// 支付宝支付
    /// </summary>
    /// <param name="orderInfo"></param>
    public void AliPay(string orderInfo)
    {
        androidInterface.Call("AliPay", orderInfo);
    }

    /// <summary>
    /// 微信支付
    /// </summary>
    /// <param name="info"></param>
    public void WeChatPay(WechatPayInfo info)
    {
        AndroidJavaClass ajc = new AndroidJavaClass(shareUtils);
        // The five fields are passed by position, so their order must match the Java method. The
        // outcome comes back later through WXpayResult.
        ajc.CallStatic("WechatPay", info.partnerid, info.prepayid, info.noncestr, info.timestamp, info.sign);
    }

    public void WXpayResult(string param)
    {
        // The string must be an integer, or int.Parse throws. Only Succeed tells the pay window to
        // finish; values the switch does not list do nothing.
        PayResultState result = (PayResultState)int.Parse(param);
        switch (result)
        {
            case PayResultState.Succeed:
                MsgDispatcher.SendEvent(this, WindowName.PayWindow, "PaySuccess", null);
                RunWithUnity.GetInstance().DisPlay("微信成功！！！");
                break;
            case PayResultState.Fail:
                RunWithUnity.GetInstance().DisPlay("微信失败！！！");
                break;
            case PayResultState.Cancel:
                RunWithUnity.GetInstance().DisPlay("微信取消！！！");
                break;
            default:
                break;
        }
    }

    public void ALIpayResult(string param)
    {
        // Takes the part before the first ';' and reads the text between its first pair of braces.
        // For example, "status={9000};memo={}" gives "status={9000}", then "status=#9000#", which
        // splits into "status=", "9000" and "". Element 1 is then "9000", and only that exact code
        // counts as success.
        string[] tem = param.Split(';');

        string json = string.Empty;

        param = tem[0];

        json = param.Replace("{", "#");
        param = json.Replace("}", "#");

        tem = param.Split('#');

        if (tem[1] == "9000")
        {
            MsgDispatcher.SendEvent(this, WindowName.PayWindow, "PaySuccess", null);
            RunWithUnity.GetInstance().DisPlay("支付宝支付成功");
        }
        else
        {
            RunWithUnity.GetInstance().DisPlay("支付宝支付失败");
        }
    }

    //强更或普更下载后安装
    public void InstallApk(string path)
    {
        Debug.LogError("apkPath: " + path);
        // Failures from the Java install call are caught and logged, so they do not reach the
        // caller.
        try
        {
            androidInterface.Call("InstallAPK", path);
        }
        catch (System.Exception e)
        {
            Debug.LogError("安装报错：" + e);
        }
    }

    /// <summary>
    /// 枚举鼓设备
    /// </summary>
    public int GetDeviceCount()
    {
        // Returns the wired device count right away. When the Bluetooth flag is set, it also
        // closes the wired device and reconnects the saved Bluetooth address 1 s later.
        int count = androidInterface.Call<int>("DeviceCount");
        if (Singleton<GameManager>.Instance.bool_bluetooth)
        {
            CloseMidiDevice();
            //延迟执行链接蓝牙  
            CommonInterface.GetInstance().DelayDoRealTime(() =>
            {
                ConnectBlueToothDevice(Singleton<GameManager>.Instance.bluetoothDevice);
            }, 1.0f);
        }
        return count;

    }
    /// <summary>
    /// 关闭鼓设备,退出应用释放鼓设备资源,一定要调用
    /// </summary>
    public void StopSendMidi(bool isClose = false)
    {
        // Skipped while the Bluetooth flag is set unless isClose is true, so a Bluetooth session
        // keeps streaming until a forced close.
        if (!Singleton<GameManager>.Instance.bool_bluetooth || isClose)
        {
            androidInterface.Call("StopSendMidi");
        }
    }
    public void SetActiveApp(string info)
    {

    }
    /// <summary>
    /// 打开鼓设备
    /// </summary>
    public void OpenMidiDevice()
    {
        // Runs only in wired mode. The result string is not examined.
        if (!Singleton<GameManager>.Instance.bool_bluetooth)
        {
            string openResult = androidInterface.Call<string>("OpenMidi");
        }
    }
    /// <summary>
    /// 关闭鼓设备
    /// </summary>
    public void CloseMidiDevice()
    {
        // Unlike OpenMidiDevice this ignores the Bluetooth flag, which lets GetDeviceCount close
        // the wired device before connecting over Bluetooth.
        string closeResult = androidInterface.Call<string>("CloseMidi");
        if (closeResult == "success")
        {

        }
    }
    /// <summary>
    /// 鼓点信息,note:对应的鼓点信息；dynamics:对于的鼓点力度
    /// </summary>
    /// <param name="info"></param>
    public void AndroidBackFunc(string info)
    {
        // Malformed JSON makes JsonMapper throw here. Events that arrive outside play, set-module
        // and perform modes are dropped without being queued.
        MidiDeviceInfo value = JsonMapper.ToObject<MidiDeviceInfo>(info);
        
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play || Singleton<GameManager>.Instance.bool_setMoudle || Singleton<GameManager>.Instance.bool_perform)
            {
                if (noteQueue.Count == 0)
                {
                    noteQueue.Clear();
                }

                // Only events with command 144 and strength above 35 are queued. For example,
                // strength 35 is dropped and 36 is kept.
                if (value.dynamics > 35 && value.command == 144)
                {
                    noteQueue.Enqueue(value);
                }
            }
        
    }

    /// <summary>
    /// 打开蓝牙
    /// </summary>
    public void OpenBlueTooth()
    {
        androidInterface.Call("OpenBlueTooth");
    }

    /// <summary>
    /// 发现蓝牙
    /// </summary>
    /// <param name="info"></param>
    public void DiscoveryBlueTooth(string info)
    {
        // With no saved device, the list is emptied. With a saved device that is in the list, only
        // its entry is kept, so it stays listed while new results arrive through
        // BlueToothDeviceInfo. A saved address not in the list leaves the list as it is.
        if (Singleton<GameManager>.Instance.bluetoothDevice == string.Empty)
        {
            Singleton<GameManager>.Instance.bluetoothDeviceList.Clear();
        }
        else
        {
            if (Singleton<GameManager>.Instance.bluetoothDeviceList.ContainsKey(Singleton<GameManager>.Instance.bluetoothDevice))
            {
                string disPlayName = Singleton<GameManager>.Instance.bluetoothDeviceList[Singleton<GameManager>.Instance.bluetoothDevice];

                Singleton<GameManager>.Instance.bluetoothDeviceList.Clear();

                Singleton<GameManager>.Instance.bluetoothDeviceList.Add(Singleton<GameManager>.Instance.bluetoothDevice, disPlayName);
            }
        }
        //延迟执行发现蓝牙，防止和直播流冲突
        CommonInterface.GetInstance().DelayDoRealTime(() =>
        {
            androidInterface.Call("DiscoveryBlueTooth");
            UIManager.GetInstance().ShowUIWindow(WindowName.BlueToothWindow.ToString());
        }, 0.2f);
    }
    /// <summary>
    /// 取消发现蓝牙
    /// </summary>
    public void CancelDiscoveryBlueTooth()
    {
        androidInterface.Call("CancelDiscoveryDevice");
    }

    public void BlueToothDeviceInfo(string info)
    {
        // Expects "address#name". Input with fewer than two parts, or an address that is the
        // literal "null", is ignored. Parts after the name are dropped, and a repeated address
        // keeps its first name.
        string[] name = info.Split('#');
        if (name.Length > 1 && name[0] != "null")
        {
            string address = name[0];
            string bluetoothName = name[1];
            if (!Singleton<GameManager>.Instance.bluetoothDeviceList.ContainsKey(address))
            {
                Singleton<GameManager>.Instance.bluetoothDeviceList.Add(address, bluetoothName);
            }
        }
    }

    public void BlueToothTips(string info)
    {
        // Codes "1" and "2" show the same tip, "3" shows the connect tip, and any other code is
        // ignored.
        switch (info)
        {
            case "1":
            case "2":
                CommonInterface.GetInstance().DisplayTips(TipName.bluetoothMidi);
                break;
            case "3":
                CommonInterface.GetInstance().DisplayTips(TipName.bluetoothConnect);
                break;
        }
    }

    /// <summary>
    /// 连接蓝牙设备
    /// </summary>
    /// <param name="deviceAddress"></param>
    public void ConnectBlueToothDevice(string deviceAddress)
    {      
        androidInterface.Call("BluetoothMessage",deviceAddress);
    }

    #region "权限"
    #region  Permission
    /// <summary>
    /// 请求权限编号
    /// </summary>
    public static int int_index;
    /// <summary>
    /// 请求权限
    /// </summary>
    /// <param name="action"></param>
    public void RequestPermissionUnity(System.Action action)
    {
        // The static counter steps through AndroidPermission values 1 to 4, one per call. Each
        // granted permission calls this method again, either at once or later from OnAllow. The
        // fifth call moves the counter to 6 and runs action, and any later call does nothing. A
        // denial stops the chain, so action never runs in that case.
        int_index++;
        if (int_index < 5)
        {
            //请求权限  
            RequestPermission((AndroidPermission)int_index, () =>
            {
                RequestPermissionUnity(action);            
            });
            
        }
        if (int_index == 5)
        {
            int_index++;
            action();           
        }
    }

    /// <summary>
    /// Java class that checks and requests runtime permissions.
    /// </summary>
    private const string PackageName = "com.lantarex.cn.PermissionManager";

    /// <summary>
    /// 判断是否请求权限
    /// </summary>
    /// <param name="permission"></param>
    /// <returns></returns>
    private bool IsPermitted(AndroidPermission permission)
    {
        // The using block releases the Java class reference after the single call.
        using (var ajc = new AndroidJavaClass(PackageName))
        {
            return ajc.CallStatic<bool>("hasPermission", GetPermissionStr(permission));
        }
    }
    /// <summary>
    ///  请求权限
    /// </summary>
    /// <param name="permission"></param>
    /// <param name="action"></param>
    private void RequestPermission(AndroidPermission permission, System.Action action)
    {
        // An already granted permission runs the continuation at once, which recurses into
        // RequestPermissionUnity. Otherwise the continuation waits for OnAllow, and only one can
        // wait: a new request replaces it.
        if (!IsPermitted(permission))
        {
            this.agreeAction = action;
            using (var ajc = new AndroidJavaClass(PackageName))
            {
                ajc.CallStatic("requestPermission", GetPermissionStr(permission));
            }
        }
        else
        {
            action();
        }
    }

    private System.Action agreeAction;

    /// <summary>
    /// 权限字符串
    /// </summary>
    /// <param name="permission"></param>
    /// <returns></returns>
    private string GetPermissionStr(AndroidPermission permission)
    {
        // The enum member name must match the Android constant's suffix exactly; a member named
        // CAMERA would give "android.permission.CAMERA".
        return "android.permission." + permission.ToString();
    }

    #endregion

    #region UnityCallback

    /// <summary>
    /// 允许
    /// </summary>
    public void OnAllow()
    {
        // Called from Java once a request is granted. agreeAction is not cleared afterwards.
        if (agreeAction != null)
        {
            agreeAction();
        }
    }

    /// <summary>
    /// 不允许
    /// </summary>
    public void OnDeny()
    {
        // Runs no continuation, so a pending permission chain ends here.
        CommonInterface.GetInstance().DisplayTips(TipName.limitTip);
    }

    /// <summary>
    /// 拒绝不再询问
    /// </summary>
    public void OnDenyAndNeverAskAgain()
    {
        //显示限制提示弹窗
        CommonInterface.GetInstance().DisplayTips(TipName.limitTip);
    }

    #endregion
    #endregion

}
