/*
 * Reads drum hits from every Windows MIDI input device through winmm and hands each one to the
 * game on Unity's main thread. The native callback filters and decodes messages, then pushes
 * WindowsMidiInfo records into a static queue under queueLock, and FixedUpdate takes at most one
 * record per fixed step and routes it by GameManager's mode flags to game logic or the open
 * window. Update reopens the devices every 5 seconds, or when the device count changes, while a
 * play, setup, class or perform mode is active. The queue and device id list are created by Awake
 * of the component that GetInstance adds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class GetWindowsDevice : MonoBehaviour
{
    /// <summary>
    /// Set both by GetInstance and by Awake, so it refers to the most recently awakened component.
    /// </summary>
    private static GetWindowsDevice instance = null;
    /// <summary>
    /// Shared between the winmm callback thread and Unity's main thread; both touch it only under
    /// queueLock.
    /// </summary>
    private static Queue<WindowsMidiInfo> DrumNoteSignalList;

    /// <summary>
    /// One queued hit; which fields carry data depends on the mode when the callback ran: only
    /// noteId in sound-module setup, only deviceNumber in class setup, otherwise the translated
    /// signal, device handle and power.
    /// </summary>
    protected class WindowsMidiInfo
    {
        public DrumNoteSignal DrumNoteSignal;
        public IntPtr deviceNumber;
        public double time;
        public int noteId;
        public int power;
        public WindowsMidiInfo(DrumNoteSignal drSignal)
        {
            this.DrumNoteSignal = drSignal;
        }
        public WindowsMidiInfo() { }
    }

    /// <summary>
    /// Handle strings of class devices that failed to restart, rebuilt by CheckExptionDevice and
    /// handed to SetClassRoomWindow.DeviceExption.
    /// </summary>
    public static List<string> deviceIdList;
    private static readonly object queueLock = new object();

    private WindowsMidiInfo objDrum;

    public static GetWindowsDevice GetInstance(GameObject par = null)
    {
        // Creates the host GameObject on first call; AddComponent runs Awake, which sets instance
        // and creates the queue and device id list, so those exist only after this has happened
        // once.
        if (instance == null)
        {
            GameObject go = new GameObject("GetWindowsDevice");
            if (par != null)
            {
                go.transform.parent = par.transform;
            }
            instance = go.AddComponent<GetWindowsDevice>();
        }
        return instance;
    }
    /// <summary>
    /// 清空数据
    /// </summary>
    public void ClearDeviceMidiInfo()
    {
        // Drops every pending hit without dispatching it.
        lock (queueLock) DrumNoteSignalList.Clear();
    }

    protected static void AddDeviceDrumInfo(WindowsMidiInfo info)
    {
        // FixedUpdate does not dequeue while the callback writes.
        lock (queueLock)
        {
            DrumNoteSignalList.Enqueue(info);
        }
    }

    /// <summary>
    /// Device count seen at the last reconnect; Update compares it with the live count to notice
    /// devices being attached or removed.
    /// </summary>
    public static int lastDeviceCount;

    /// <summary>
    /// 关闭midi
    /// </summary>
    public static void CloseMidiDevice()
    {
    }

    private void Awake()
    {
        instance = this;
        // A new queue replaces any earlier one, so hits still queued in the old one are lost if
        // another instance awakes.
        DrumNoteSignalList = new Queue<WindowsMidiInfo>();
        deviceIdList = new List<string>();
    }
    /// <summary>
    /// 打开设备
    /// </summary>
    public static void OpenDevice()
    {
        Input_Device.Connect();
    }

    class Input_Device
    {
        /// <summary>
        /// Asks winmm on every read rather than caching, so each comparison in Update uses the
        /// current number of input devices.
        /// </summary>
        public static int Count { get { return NativeMethods.midiInGetNumDevs(); } }

        /// <summary>
        /// Held in a static field so the delegate given to winmm stays reachable; otherwise the
        /// garbage collector could reclaim it while winmm still holds the pointer and calls it.
        /// </summary>
        static NativeMethods.MidiInProc midiInProc = MidiProc;
        /// <summary>
        /// Handles recorded by Connect and stopped and closed by DisConnect.
        /// </summary>
        public static List<IntPtr> midiDevice = new List<IntPtr>();

        public static Dictionary<IntPtr, int> chanDevice = new Dictionary<IntPtr, int>();

        public static IntPtr userDevice = IntPtr.Zero;

        /// <summary>
        /// 获取设备
        /// </summary>
        public static void Connect()
        {
            // Every device index is opened on each call; a nonzero handle is recorded even when
            // the open reported failure, and input is started only when it succeeded.
            for (int i = 0; i < Count; ++i)
            {
                bool hr = false;
                IntPtr handle = IntPtr.Zero;
                hr = Open(i, out handle);

                if (handle != IntPtr.Zero)
                {
                    midiDevice.Add(handle);
                }
                if (hr)
                {
                    bool start = Start(handle);
                }
            }
            // The queue is emptied after opening, so hits queued before the reconnect are never
            // dispatched.
            lock (GetWindowsDevice.queueLock) GetWindowsDevice.DrumNoteSignalList.Clear();        
        }
        /// <summary>
        /// 检测管线异常
        /// </summary>
        public static void CheckExptionDevice()
        {
            GetWindowsDevice.deviceIdList.Clear();
            // Tries to restart each handle stored in GameManager.tempDeviceInfo; one that fails
            // and whose handle string is a key in classDeviceDic is reported, and the list is
            // rebuilt from scratch each time.
            foreach (IntPtr value in Singleton<GameManager>.Instance.tempDeviceInfo.Values)
            {
                bool start = Start(value);
                if (!start && Singleton<GameManager>.Instance.classDeviceDic.ContainsKey(value.ToString())) {
                    GetWindowsDevice.deviceIdList.Add(value.ToString());
                }
            }
        }

        /// <summary>
        /// 取消连接
        /// </summary>
        public static void DisConnect()
        {
            // Each handle is stopped before it is closed, and the list is cleared afterwards so a
            // later Connect starts from an empty list.
            for (int i = 0; i < midiDevice.Count; ++i)
            {
                IntPtr handle = midiDevice[i];
                Stop(handle);
                Close(handle);
            }
            //清空
            midiDevice.Clear();
        }

        static bool Close(IntPtr param)
        {
            // The helpers report success only when winmm returns MMSYSERR_NOERROR, and Close,
            // Start and Stop return false for a zero handle without calling winmm.
            if (param == IntPtr.Zero)
            {
                return false;
            }
            bool ret = NativeMethods.midiInClose(param) == NativeMethods.MMSYSERR_NOERROR;
            return ret;
        }

        static bool Open(int id, out IntPtr objParam)
        {
            IntPtr param = IntPtr.Zero;
            bool ret = false;
            // CALLBACK_FUNCTION makes winmm deliver input to midiInProc; the handle is passed out
            // even when the open fails.
            ret = NativeMethods.midiInOpen(out param, id, midiInProc, IntPtr.Zero, NativeMethods.CALLBACK_FUNCTION) == NativeMethods.MMSYSERR_NOERROR;
            objParam = param;
            return ret;
        }

        static bool Start(IntPtr param)
        {
            if (param == IntPtr.Zero)
            {
                return false;
            }
            return NativeMethods.midiInStart(param) == NativeMethods.MMSYSERR_NOERROR;
        }

        static bool Stop(IntPtr param)
        {
            if (param == IntPtr.Zero)
            {
                return false;
            }
            return NativeMethods.midiInStop(param) == NativeMethods.MMSYSERR_NOERROR;
        }

        static void MidiProc(IntPtr hMidiIn, uint wMsg, IntPtr dwInstance, uint dwParam1, uint dwParam2)
        {
            // Runs on winmm's thread, not Unity's, so the shared queue is touched only through
            // AddDeviceDrumInfo's lock; the empty catch keeps any exception from escaping into
            // native code.
            try
            {
                Debug.LogError(wMsg.ToString());
                // Only messages with code 963 whose first byte has 0x90 in its high nibble go
                // further.
                if (wMsg == 963 && (dwParam1 & 0xF0) == 0x90)
                {
                    // The three low bytes are split out, v1 being used as the note id and v2 as
                    // the power: for 0x00502699, v0 = 0x99 passes the filter, v1 = 38 and v2 = 80.
                    dwParam1 = dwParam1 & 0x00FFFFFF;

                    uint v0 = 0, v1 = 0, v2 = 0;
                    v0 = dwParam1 & 0x000000FF;
                    v1 = (dwParam1 & 0x0000FF00) >> 8;
                    v2 = (dwParam1 & 0x00FF0000) >> 16;

                    // Hits with power 35 or below are ignored in every branch; this check is
                    // separate from the one below, so with both setup flags set one hit queues two
                    // records.
                    if (Singleton<GameManager>.Instance.bool_setMoudle && v2 > 35)
                    {
                        //声音模式使用
                        AddDeviceDrumInfo(new WindowsMidiInfo()
                        {
                            noteId = (int)v1
                        });
                    }

                    if (Singleton<GameManager>.Instance.bool_classSetMoudle && v2 > 35)
                    {
                        //出厂设置使用
                        AddDeviceDrumInfo(new WindowsMidiInfo()
                        {
                            deviceNumber = hMidiIn
                        });
                    }
                    else if (v2 > 35)
                    {
                        // Notes that FromSignal maps to None are dropped, and translated hits are
                        // queued only during play or perform mode.
                        DrumNoteSignal sig = ValrerelDrumNoteSignal.FromSignal((int)v1);
                        if (sig != DrumNoteSignal.None)
                        {
                            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play || Singleton<GameManager>.Instance.bool_perform)
                            {
                                AddDeviceDrumInfo(new WindowsMidiInfo(sig)
                                {
                                    deviceNumber = hMidiIn,
                                    power = (int)v2
                                });
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }

    internal static class NativeMethods
    {
        internal const int MMSYSERR_NOERROR = 0;
        internal const int CALLBACK_FUNCTION = 0x00030000;

        [DllImport("winmm.dll")]
        internal static extern int midiInGetNumDevs();

        [DllImport("winmm.dll")]
        internal static extern int midiInClose(IntPtr hMidiIn);

        [DllImport("winmm.dll")]
        internal static extern int midiInOpen(out IntPtr lphMidiIn, int uDeviceID, MidiInProc dwCallback, IntPtr dwCallbackInstance, int dwFlags);

        [DllImport("winmm.dll")]
        internal static extern int midiInStart(IntPtr hMidiIn);

        [DllImport("winmm.dll")]
        internal static extern int midiInStop(IntPtr hMidiIn);

        internal delegate void MidiInProc(IntPtr hMidiIn, uint wMsg, IntPtr dwInstance, uint dwParam1, uint dwParam2);
    }

    void Update()
    {
        //当软件从后台回到前台时，会连接midi
        //当进入其它界面时，再进入为游戏界面，解决其它界面打击时会触发play的bug
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play
            || Singleton<GameManager>.Instance.bool_setMoudle
            || Singleton<GameManager>.Instance.bool_classSetMoudle
            || Singleton<GameManager>.Instance.bool_class
            || Singleton<GameManager>.Instance.bool_perform)
        {
            // While any input-using mode is active a 5 s countdown runs, and the devices are
            // reopened when it expires or as soon as winmm reports a different device count.
            checkTime -= Time.deltaTime;

            if (checkTime < 0f || lastDeviceCount != Input_Device.Count)
            {
                // In class mode a count change triggers a restart check of the known devices, and
                // only a drop in count reports the failed ones to SetClassRoomWindow.
                if (Singleton<GameManager>.Instance.bool_class && lastDeviceCount != Input_Device.Count)
                {
                    Input_Device.CheckExptionDevice();
                    //当前连接的设备如果小于 ，数据集合里面个数，就检查连接
                    if (lastDeviceCount> Input_Device.Count)
                    {
                        SetClassRoomWindow classWindow = (SetClassRoomWindow)UIManager.GetInstance().GetWindowByName(WindowName.SetClassRoomWindow.ToString());
                        if (classWindow != null) {
                             classWindow.DeviceExption(deviceIdList);
                        }
                    }
                }
                // Recording the count and resetting the timer after reconnecting keeps this from
                // repeating every frame.
                Input_Device.Connect();
                lastDeviceCount = Input_Device.Count;
                checkTime = 5f;
            }
        }
    }

    private float checkTime = 5.0f;

    /// <summary>
    /// The lock is held for the whole dispatch, so the callback thread waits in AddDeviceDrumInfo
    /// meanwhile; at most one record is taken per fixed step, and when no branch applies it stays
    /// queued.
    /// </summary>
    void FixedUpdate()
    {
        lock (queueLock)
        if (DrumNoteSignalList.Count > 0)
        {
            if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
            {
                objDrum = GetWindowsDevice.DrumNoteSignalList.Dequeue();
                 
                // During play the target is chosen in order: base skill window, then class logic
                // keyed by the device handle string, then plain game logic; perform mode
                // additionally flashes the drum picture.
                if (Singleton<GameManager>.Instance.bool_baseskill)
                {
                    BaseSkillWindow baseskill_window = (BaseSkillWindow)UIManager.GetInstance().GetWindowByName(WindowName.BaseSkillWindow.ToString());

                    baseskill_window.HitDrum(objDrum.DrumNoteSignal,objDrum.power);
                }
                //改为班级管理，通过管线id绑定学生
                else if (Singleton<GameManager>.Instance.bool_class)
                {
                    Singleton<GameLogicManager>.Instance.HitDrumClass(objDrum.DrumNoteSignal, objDrum.deviceNumber.ToString());
                }
                else
                {
                    Singleton<GameLogicManager>.Instance.HitDrumNoteSignal(objDrum.DrumNoteSignal);
                }

                if (Singleton<GameManager>.Instance.bool_perform)
                {
                    PerformWindow window = (PerformWindow)UIManager.GetInstance().GetWindowByName(WindowName.PerformWindow.ToString());
                    if (window != null)
                    {
                        window.HitDrumPic(objDrum.DrumNoteSignal);
                    }
                }
            }
            else if (Singleton<GameManager>.Instance.bool_setMoudle)
            {
                // Sound-module setup passes only the raw note id.
                objDrum = GetWindowsDevice.DrumNoteSignalList.Dequeue();
                //声音模块
                SetModulerWindow window = (SetModulerWindow)UIManager.GetInstance().GetWindowByName(WindowName.SetModulerWindow.ToString());
                if (window != null)
                {

                    window.HitDrum(objDrum.noteId);
                }
            }
            else if (Singleton<GameManager>.Instance.bool_classSetMoudle)
            {
                objDrum = GetWindowsDevice.DrumNoteSignalList.Dequeue();

                SetClassRoomWindow classWindow = (SetClassRoomWindow)UIManager.GetInstance().GetWindowByName(WindowName.SetClassRoomWindow.ToString());
                if (classWindow != null) {
                    classWindow.SetSignal(objDrum.deviceNumber);
                }
            }
            else if (Singleton<GameManager>.Instance.bool_perform)
            {
                //演出模块
                objDrum = GetWindowsDevice.DrumNoteSignalList.Dequeue();
                PerformWindow window = (PerformWindow)UIManager.GetInstance().GetWindowByName(WindowName.PerformWindow.ToString());
                if (window != null)
                {
                    window.HitDrumPic(objDrum.DrumNoteSignal);
                }
            }
        }
    }

    /// <summary>
    /// 非正常退出
    /// </summary>
    void OnDisable()
    {
    }

    /// <summary>
    /// 退出
    /// </summary>
    void OnApplicationQuit()
    {
        CloseMidiDevice();
    }

}
