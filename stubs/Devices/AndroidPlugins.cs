// Stands in for the game's Android Java plug-ins (Unity's activity, com.lantarex.cn NativePlugin, PermissionManager, SharePayUtil); call-backs go through SendMessage as UnitySendMessage does.
using UnityEngine;

namespace AndroidPlugins
{
    /// <summary>com.unity3d.player.UnityPlayer: the activity the game calls for MIDI, Bluetooth, Alipay and updates.</summary>
    public static class UnityPlayer
    {
        public static UnityPlayerActivity currentActivity { get; } = new UnityPlayerActivity();
    }

    /// <summary>
    /// The activity's native methods. The kits are DeviceStandIns.Kits, reachable as USB-MIDI devices and
    /// as Bluetooth kits; hits reach the game while a device is open (OpenMidi or BluetoothMessage) and not
    /// stopped (StopSendMidi, CloseMidi).
    /// </summary>
    public class UnityPlayerActivity
    {
        static bool sending;

        internal static void Reset() { sending = false; }

        /// <summary>A hit as the plug-in reports it to AndroidBackFunc.</summary>
        internal static void Hit(int note, int velocity)
        {
            if (!sending)
            {
                Debug.Log("midi: no MIDI device is open on the Android plug-in");
                return;
            }
            NativePlugin.Send("AndroidBackFunc", "{\"delayTime\":0,\"command\":144,\"channel\":9,\"note\":" + note
                + ",\"dynamics\":" + velocity + ",\"isRight\":true,\"isTimestamp\":false}");
        }

        static string Address(int kit) => "02:00:00:00:00:" + (kit + 1).ToString("X2");

        public int DeviceCount() => DeviceStandIns.Kits.Length;

        public string OpenMidi()
        {
            sending = true;
            return "success";
        }

        public string CloseMidi()
        {
            sending = false;
            return "success";
        }

        public void StopSendMidi() { sending = false; }

        /// <summary>Turns the adapter on; it answers that it is ready.</summary>
        public void OpenBlueTooth() { NativePlugin.Send("DiscoveryBlueTooth", "1"); }

        /// <summary>A scan: every stand-in kit is found.</summary>
        public void DiscoveryBlueTooth()
        {
            for (int i = 0; i < DeviceStandIns.Kits.Length; i++)
                NativePlugin.Send("BlueToothDeviceInfo", Address(i) + "#" + DeviceStandIns.Kits[i]);
        }

        public void CancelDiscoveryDevice() { }

        /// <summary>Connects to a kit by address; an unknown address answers the connection-failed tip.</summary>
        public void BluetoothMessage(string address)
        {
            for (int i = 0; i < DeviceStandIns.Kits.Length; i++)
                if (Address(i) == address)
                {
                    sending = true;
                    return;
                }
            NativePlugin.Send("BlueToothTips", "3");
        }

        /// <summary>Alipay: never paid, the user cancelled (6001); paid (9000) only when a test has set SharePayUtil.PayNext.</summary>
        public void AliPay(string orderInfo)
        {
            if (SharePayUtil.PayNext)
            {
                SharePayUtil.PayNext = false;
                Debug.Log("Alipay: order of " + orderInfo.Length + " characters paid");
                NativePlugin.Send("ALIpayResult", "resultStatus={9000};memo={};result={}");
                return;
            }
            Debug.Log("Alipay: order of " + (orderInfo ?? "").Length + " characters not paid (cancelled)");
            NativePlugin.Send("ALIpayResult", "resultStatus={6001};memo={用户中途取消};result={}");
        }

        public void InstallAPK(string path) { Debug.Log("InstallAPK: " + path); }
    }

    /// <summary>com.lantarex.cn.NativePlugin: keeps the name of the GameObject its call-backs go to.</summary>
    public class NativePlugin
    {
        static NativePlugin instance;
        static string receiver;

        public static NativePlugin GetInstance(string gameObjectName)
        {
            receiver = gameObjectName;
            return instance ?? (instance = new NativePlugin());
        }

        public void onClickCopy(string text) { Debug.Log("Clipboard: " + text); }

        /// <summary>UnitySendMessage(receiver, method, arg): to the active GameObject of that name.</summary>
        internal static void Send(string method, string arg)
        {
            GameObject go = null;
            foreach (GameObject root in Engine.Roots)
                if ((go = Find(root.transform)) != null) break;
            if (go == null) Debug.Log("UnitySendMessage: GameObject " + (receiver ?? "(none given)") + " not found for " + method);
            else go.SendMessage(method, arg);
        }

        static GameObject Find(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return null;
            if (t.name == receiver) return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
            {
                GameObject go = Find(t.GetChild(i));
                if (go != null) return go;
            }
            return null;
        }
    }

    /// <summary>com.lantarex.cn.PermissionManager: every permission is granted.</summary>
    public static class PermissionManager
    {
        public static bool hasPermission(string permission) => true;

        public static void requestPermission(string permission) { NativePlugin.Send("OnAllow", ""); }
    }

    /// <summary>com.lantarex.cn.SharePayUtil: WeChat. Shares are printed; a payment is never made (cancelled, -2) unless a test has set PayNext.</summary>
    public static class SharePayUtil
    {
        /// <summary>Only a test sets it: the next payment (WeChat or Alipay) is made, once.</summary>
        public static bool PayNext;

        public static void RegisterToWechat(object activity) { }

        public static void ShareImage(int scene, byte[] image, int width, int height)
        {
            Debug.Log("WeChat share to scene " + scene + ": image of " + (image == null ? 0 : image.Length) + " bytes, " + width + "x" + height);
        }

        public static void ShareWebPage(int scene, string url, string title, string description, byte[] thumb)
        {
            Debug.Log("WeChat share to scene " + scene + ": web page " + url + " \"" + title + "\" \"" + description + "\", thumbnail of "
                + (thumb == null ? 0 : thumb.Length) + " bytes");
        }

        public static void WechatPay(string partnerid, string prepayid, string noncestr, string timestamp, string sign)
        {
            if (PayNext)
            {
                PayNext = false;
                Debug.Log("WeChat pay: order " + prepayid + " paid");
                NativePlugin.Send("WXpayResult", "0");
                return;
            }
            Debug.Log("WeChat pay: order " + prepayid + " not paid (cancelled)");
            NativePlugin.Send("WXpayResult", "-2");
        }
    }
}
