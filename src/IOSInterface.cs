/*
 * Bridges Unity to native functions linked in through DllImport("__Internal"): clipboard copy,
 * WeChat sharing and payment, Alipay, saving photos, MIDI device setup, and Bluetooth scanning and
 * connecting. The public methods that take a string parse results and events reported as strings.
 * Drum hits arrive in IOSBackFunc, which filters them and queues a DrumRecord. FixedUpdate takes
 * one record per fixed step and routes it to the window or logic that GameManager's state selects.
 * Bluetooth devices that are found are collected into GameManager.bluetoothDeviceList, keyed by
 * the first field of each device message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Runtime.InteropServices;
using UnityMidi;

public class IOSInterface : MonoBehaviour, IMsgSender, IMsgReceiver
{
    private static IOSInterface instance;
    /// <summary>
    /// Filled by IOSBackFunc and drained one record per FixedUpdate, so a burst of hits is handled
    /// over several fixed steps.
    /// </summary>
    private Queue<DrumRecord> noteQueue = new Queue<DrumRecord>();
    class DrumRecord
    {
        public int noteId;
        public int power;
    }
    /// <summary>
    /// Creates the object on the first call; par only matters then.
    /// </summary>
    public static IOSInterface GetInstance(GameObject par = null)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("IOSInterface");
            instance = go.AddComponent<IOSInterface>();
            if (par != null)
            {
                go.transform.parent = par.transform;
            }
        }
        return instance;
    }

    private static Action fo;

    [DllImport("__Internal")]
    private static extern void CopyStringIOS(string param);


    [DllImport("__Internal")]
    private static extern void InitMidiDevice();

    [DllImport("__Internal")]
    private static extern void IOSWXShare(int type, string picUrl);

    /// <summary>
    /// 微信支付
    /// </summary>
    [DllImport("__Internal")]
    private static extern void IOSWXPay(string partnerid, string prepayid, string noncestr, string timestamp, string sign);

    [DllImport("__Internal")]
    private static extern void IOSAliPay(string orderInfo);

    [DllImport("__Internal")]
    private static extern void _SavePhoto(string readAddr);


    [DllImport("__Internal")]
    private static extern void InitBlueToothDevice();

    [DllImport("__Internal")]
    private static extern void FindBluetoothDevice();

    [DllImport("__Internal")]
    private static extern void ConnectBluetoothDevice(string _macAddress);

    [DllImport("__Internal")]
    private static extern void CancelFindBluetoothDevice();

    [DllImport("__Internal")]
    private static extern void DisconnectBluetoothDevice(string _macAddress);

    /// <summary>
    /// The MIDI device is initialised as soon as the component is added.
    /// </summary>
    void Awake()
    {
        InitMidiDevice();
    }

    private void FixedUpdate()
    {
        if(noteQueue.Count > 0)
        {
            DrumRecord record = noteQueue.Dequeue();
            int note = record.noteId;
            // While a song plays, a hit goes to the base-skill window with its power, or else to
            // GameLogicManager, and also lights the perform window's drum when bool_perform is
            // set; the branches below apply only when no song is playing.
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
            {
                
                DrumNoteSignal song = ValrerelDrumNoteSignal.FromSignal(note);
                
                if (Singleton<GameManager>.Instance.bool_baseskill)
                {
                    BaseSkillWindow bsw = (BaseSkillWindow)UIManager.GetInstance().GetWindowByName(WindowName.BaseSkillWindow.ToString());
                    bsw.HitDrum(song, record.power);
                }
                else
                {
                    Singleton<GameLogicManager>.Instance.HitDrumNoteSignal(song); 
                    
                }
                if (Singleton<GameManager>.Instance.bool_perform)
                {
                    PerformWindow performWindow = (PerformWindow)UIManager.GetInstance().GetWindowByName(WindowName.PerformWindow.ToString());
                    if (performWindow != null)
                    {
                        performWindow.HitDrumPic(song);
                    }
                }
            }
            else if (Singleton<GameManager>.Instance.bool_setMoudle)
            {
                SetModulerWindow modulerWindow = (SetModulerWindow)UIManager.GetInstance().GetWindowByName(WindowName.SetModulerWindow.ToString());
                if (modulerWindow != null)
                {
                    modulerWindow.HitDrum(note);
                }
            }
            else if (Singleton<GameManager>.Instance.bool_perform)
            {
                DrumNoteSignal song = ValrerelDrumNoteSignal.FromSignal(note);
                PerformWindow performWindow = (PerformWindow)UIManager.GetInstance().GetWindowByName(WindowName.PerformWindow.ToString());
                if (performWindow != null)
                {
                    performWindow.HitDrumPic(song);
                }
            }
        }
        
        
    }


    public void CopyString(string param)
    {
        CopyStringIOS(param);
    }

    // 分享图片
    public void ShareImage(WXScene scene)
    {
        // The scene enum is passed as its integer value, together with the picture path from
        // AliYunManager.
        string path = Singleton<AliYunManager>.Instance.sharePicPath;
        IOSWXShare((int)scene, path);
    }

    // 调用微信支付
    public void WeChatPay(WechatPayInfo info)
    {
        IOSWXPay(info.partnerid, info.prepayid, info.noncestr, info.timestamp, info.sign);
    }


    public void AliPay(string orderInfo)
    {
        IOSAliPay(orderInfo);
    }


    public void ALIpayResult(string param)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the braces in the first ';'-separated part become '#', and field 1 is the
            // status: "resultStatus={9000};memo={}" becomes "resultStatus=#9000#", whose field 1
            // is 9000.
            string[] spResult = param.Split(';');
            string replaceStr = string.Empty;
            param = spResult[0];
            replaceStr = param.Replace('{', '#');
            param = replaceStr.Replace('}', '#');
            spResult = param.Split('#');

            if (spResult[1] == "9000")
            {
                MsgDispatcher.SendEvent(this, WindowName.PayWindow, "PaySuccess");
                RunWithUnity.GetInstance().DisPlay("支付宝支付成功", false);
            }
            else
            {
                RunWithUnity.GetInstance().DisPlay("支付宝支付失败", false);
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

            // On iOS the whole string is the status; any value other than 9000 is reported as
            // failure.
            if (param == "9000")
            {
                MsgDispatcher.SendEvent(this, WindowName.PayWindow, "PaySuccess");
                RunWithUnity.GetInstance().DisPlay("支付宝支付成功", false);
            }
            else
            {
                RunWithUnity.GetInstance().DisPlay("支付宝支付失败", false);
            }
        }
    }

    public void WXpayResult(string param)
    {
        // int.Parse throws on a non-numeric string; numbers that match no handled state fall to
        // default and are ignored.
        switch ((PayResultState)int.Parse(param))
        {
            case PayResultState.Succeed:
                {
                    MsgDispatcher.SendEvent(this, WindowName.PayWindow, "PaySuccess");
                    RunWithUnity.GetInstance().DisPlay("微信成功！！！", false);
                    break;
                }
            case PayResultState.Fail:
                {
                    Debug.LogError("微信失败");
                    RunWithUnity.GetInstance().DisPlay("微信失败！！！", false);
                    break;
                }
            case PayResultState.Cancel:
                {
                    Debug.LogError("微信取消");
                    RunWithUnity.GetInstance().DisPlay("微信取消！！！", false);
                    break;
                }
            default:
                break;
        }

    }

    /// <summary>
    /// Expects at least three '#'-separated fields: type, note and power. "9#38#80" queues note 38
    /// with power 80, while "9#38#20" is dropped because power must exceed 35.
    /// </summary>
    public void IOSBackFunc(string info)
    {
        Debug.LogError("毁掉函数=" + info);
        // Strings of length 0 or 1 are only logged.
        if(info.Length > 1)
        {
            string[] spStr = info.Split('#');
            int temp = 0;
            temp = int.Parse(spStr[0]);
            // Hits are parsed further only while a song plays, module setup is open or perform
            // mode is on.
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play || Singleton<GameManager>.Instance.bool_setMoudle || Singleton<GameManager>.Instance.bool_perform)
            {
                int power = 0;
                power = int.Parse(spStr[2]);
                if (temp == 9 && power > 35)
                {
                    int drum = 0;
                    drum = int.Parse(spStr[1]);
                    DrumRecord record = new DrumRecord();
                    record.noteId = drum;
                    record.power = power;
                    noteQueue.Enqueue(record);
                }
            }
        }
    }

    public void SavePhoto(string filePath)
    {
        _SavePhoto(filePath);
    }
    public void OpenBluetooth()
    {
        InitBlueToothDevice();
    }

    public void DiscoveryBlueTooth(string param)
    {
        // Before a new scan the list is cleared, keeping only the connected device's entry if it
        // is listed, so that device stays shown.
        if (Singleton<GameManager>.Instance.bluetoothDevice == string.Empty)
        {
            Singleton<GameManager>.Instance.bluetoothDeviceList.Clear();
        }
        else
        {
            if (Singleton<GameManager>.Instance.bluetoothDeviceList.ContainsKey(Singleton<GameManager>.Instance.bluetoothDevice))
            {
                String bluetooth = Singleton<GameManager>.Instance.bluetoothDeviceList[Singleton<GameManager>.Instance.bluetoothDevice];
                Singleton<GameManager>.Instance.bluetoothDeviceList.Clear();
                Singleton<GameManager>.Instance.bluetoothDeviceList.Add(Singleton<GameManager>.Instance.bluetoothDevice, bluetooth);
            }
        }
        // The scan and the window start after a 0.2 s delay rather than at once.
        CommonInterface.GetInstance().DelayDoRealTime(() => {
            FindBluetoothDevice();
            UIManager.GetInstance().ShowUIWindow(WindowName.BlueToothWindow.ToString());
        }, 0.2f) ;
    }

    public void ConnectBlueTooth(string deviceAddress)
    {
        ConnectBluetoothDevice(deviceAddress);
        
    }

    public void CancelDiscoveryBlueTooth()
    {
        CancelFindBluetoothDevice();
    }

    public void DisConnectBluetoothDevice()
    {
        // Nothing happens when no device is recorded.
        if (Singleton<GameManager>.Instance.bluetoothDevice != string.Empty)
        {
            DisconnectBluetoothDevice(Singleton<GameManager>.Instance.bluetoothDevice);
        }
    }

    public void BluetoothState(string tempInfo)
    {
        switch (tempInfo)
        {
            case "0":
                break;
            case "1":
                break;
            case "01":
                break;
            case "02":
                break;
            case "03":
                break;
            case "04":
                break;

        }
    }

    /// <summary>
    /// Expects "key#name"; messages with fewer than two fields are ignored, as are keys already
    /// listed, so the first name seen is kept.
    /// </summary>
    public void BlueToothDeviceInfo(string info)
    {
        string[] spStr = info.Split('#');
        
        if(spStr.Length > 1)
        {
            string bluetooth = spStr[0];
            string name = spStr[1];
            if (!Singleton<GameManager>.Instance.bluetoothDeviceList.ContainsKey(bluetooth))
            {
                Singleton<GameManager>.Instance.bluetoothDeviceList.Add(bluetooth, name);
            }
        }
        
    }

}
