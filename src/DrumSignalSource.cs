/*
 * Reads drum strikes from every Windows MIDI input through winmm and hands them to the game one
 * per physics step. Input_Device opens and starts all devices. Its MidiProc callback runs on
 * winmm's thread, keeps note-on strikes, maps each note with DrumSignalGet.FromSignal and enqueues
 * it into a static queue under queueLock. FixedUpdate on the main thread dequeues the strikes and
 * passes them to GameLogicManager. Devices are split into one user device and a set of chart
 * devices: SetUserDevice lets the next strike claim its device, and Connect, rerun during play,
 * prunes dead devices and fills a missing role.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;

public class DrumSignalSource : MonoBehaviour
{
    
    //鼓机队列
    protected class DrumInfoFromDevice
    {
        public DrumSignal drumSignal;
        public double time;

        public DrumInfoFromDevice(DrumSignal drSignal, double clickTime)
        {
            drumSignal = drSignal;
            time = clickTime;
        }

        public DrumInfoFromDevice(DrumSignal drSignal)
        {
            drumSignal = drSignal;
        }

        public DrumInfoFromDevice() { }
    }
    /// <summary>
    /// Set in Awake as well as in GetInstance, so the last component to wake becomes the shared
    /// instance.
    /// </summary>
    private static DrumSignalSource instance = null;

    /// <summary>
    /// Created in Awake, so ClearDeviceMidiInfo and the callback need Awake to have run first.
    /// Every access takes queueLock.
    /// </summary>
    private static Queue<DrumInfoFromDevice> drumSignalList;

    /// <summary>
    /// Armed by SetUserDevice and cleared by MidiProc on the next valid strike, which then assigns
    /// the device roles and sets isGetDevInfo.
    /// </summary>
    private static bool isSetDev;
    private static bool isGetDevInfo;

    /// <summary>
    /// Copied from midiInGetNumDevs once in Awake; later Connect calls do not refresh it.
    /// </summary>
    private int midiDeviceCount = 0;

    private static bool isPlayPk = false;

    public bool isNeedSetDev = false;  //是否需要设置

    public bool IsPlayPK
    {
        get
        {
            return isPlayPk;
        }

        set
        {
            isPlayPk = value;
        }
    }


    //测试
    private static Action devAction;
    private Action devExeption;  //设备数量异常

    /// <summary>
    /// When true, MidiProc queues strikes even while the game state is not Play. SetUserDevice
    /// turns it on, and SetDeviceComplete and SetDeviceUnComplete turn it off.
    /// </summary>
    private static bool disPlayClickDrum = false; //点击鼓显示

    private bool deviceCountException = false;  //设备数量异常

    public bool oneDeviceEx = false;
    public bool twoDeviceEx = false;

    public void DeviceCountExeptionSet() {
        deviceCountException = false;
    }
    /// <summary>
    /// Stores the callback and raises deviceCountException; DeviceCountExeptionSet lowers the flag
    /// again.
    /// </summary>
    public void DeviceCountExeption(Action action = null) {
        devExeption = action;
        deviceCountException = true;
    }

    /// <summary>
    /// 设置设备完成，恢复或完成的时候设置
    /// </summary>
    public void SetDeviceComplete()
    {
        // Ends setup mode: strikes are no longer queued outside play, and anything queued during
        // setup is dropped.
        isNeedSetDev = false;
        disPlayClickDrum = false;
        ClearDeviceMidiInfo();
	}



    /// <summary>
    /// The callback thread enqueues and the main thread dequeues or clears drumSignalList only
    /// under this lock.
    /// </summary>
    private static readonly object queueLock = new object();
    /// <summary>
    /// 进入设备模式
    /// </summary>
    public void SetUserDevice(Action action = null)
    {
        // The order matters. The queue is emptied and both roles are wiped before isSetDev is
        // armed, so the next strike to arrive decides the user device.
        ClearDeviceMidiInfo();

        Input_Device.userDevice = IntPtr.Zero;
        Input_Device.chanDevice.Clear();

        isSetDev = true;

        isNeedSetDev = true;
        disPlayClickDrum = true;
        devAction = action;
    }

    public void SetDeviceUnComplete() //设备重连时候
    {
    
        // Clears both roles without arming isSetDev. The next Connect then sees neither role and
        // leaves both unassigned until SetUserDevice runs again.
        Input_Device.userDevice = IntPtr.Zero;
        Input_Device.chanDevice.Clear();

        disPlayClickDrum = false;

        ClearDeviceMidiInfo();
    }

    /// <summary>
    /// 获取当前有多少个鼓机设备
    /// </summary>
    public int MidiDeviceCount
    {
        get
        {
            return midiDeviceCount;
        }
        
    }

    #region GetInstance
    public static DrumSignalSource GetInstance(GameObject par = null)
    {
        // Returns the existing component if there is one. Otherwise it builds a new GameObject,
        // parents it under par when given, and adds the component, whose Awake sets instance
        // again.
        if (instance != null)
        {
            return instance;
        }
        GameObject inst = new GameObject("DrumSignalSource");
        if (par != null)
        {
            inst.transform.parent = par.transform;
        }
        instance = inst.AddComponent<DrumSignalSource>();

        return instance;
    }

    #endregion

    /// <summary>
    /// 每一局游戏开始时调用
    /// </summary>
    public void ClearDeviceMidiInfo()
    {
        lock (queueLock) drumSignalList.Clear();
    }

    #region Add&Remove
    protected static void AddDeviceDrumInfo(DrumInfoFromDevice info) {
        lock (queueLock) drumSignalList.Enqueue(info);
    }
    #endregion

    //关闭设备
    void CloseMidiDevice()
    {
        Input_Device.DisConnect();
    }

    void Awake()
    {
        instance = this;
        // Starts in the needs-setup state. The device count is read, then Connect opens every
        // device and starts listening.
        isNeedSetDev = true;
        drumSignalList = new Queue<DrumInfoFromDevice>();
        midiDeviceCount = Input_Device.Count;
        Input_Device.Connect();
    }
    /// <summary>
    /// 监测OBS切换到悬浮窗后，连接状态会关闭（API的OPEN函数会出错）的情况，循环重复OPEN
    /// </summary>
    private float checkTime = 5;
    void Update() 	{
        // checkTime counts down every frame but resets only when Connect runs. While the state is
        // not Play it stays negative, so Connect runs on the first frame of play and then every
        // five seconds.
        checkTime -= Time.deltaTime;
        if(checkTime < 0 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Play) {
            Input_Device.Connect();
            checkTime = 5f;
        }
    }

    void FixedUpdate() {
        // The lock covers the whole if, so the count check and the dequeue are atomic against
        // MidiProc. At most one strike is handed on per fixed step, so a burst of three hits is
        // spread over three steps, and outside Play strikes stay queued. The cast yields the
        // DrumNoteSignal with the same underlying value.
        lock (queueLock)
        if ( drumSignalList.Count > 0 && Singleton<GameManager>.Instance.currentMidiState == MidiState.Play) {
            objDrum = drumSignalList.Dequeue();
            Singleton<GameLogicManager>.Instance.HitDrumNoteSignal((DrumNoteSignal)objDrum.drumSignal);
        }
    }
    DrumInfoFromDevice objDrum;

    /// <summary>
    /// Disabling the component or quitting the application stops and closes every handle in
    /// midiDevice.
    /// </summary>
    void OnDisable()
    {
        CloseMidiDevice();
    }
    void OnApplicationQuit()
    {
        CloseMidiDevice();
    }


    #region INPUT_DEVICE INTERFACE
    class Input_Device
    {
        /// <summary>
        /// 所有已打开的Midi设备
        /// </summary>
        public static List<IntPtr> midiDevice = new List<IntPtr>();    //迎接所有可用Midi，才可以发射，，立即处理是否为谱面Midi后，再分层次输入谱面Midi和输入设备Midi
        /// <summary>
        /// 谱面Midi设备
        /// </summary>
        public static Dictionary<IntPtr, int> chanDevice = new Dictionary<IntPtr, int>();

        /// <summary>
        /// Kept in a static field because winmm holds only a native function pointer to this
        /// delegate. Without a managed reference the garbage collector could reclaim it while winmm
        /// still calls it.
        /// </summary>
        static NativeMethods.MidiInProc midiInProc = new
            NativeMethods.MidiInProc(MidiProc);

        /// <summary>
        /// 玩家使用Midi
        /// </summary>
        public static IntPtr userDevice = IntPtr.Zero;

        public static void Connect()
        {
            bool isHasUser = false;   //是否存在用户设备
            bool isHasChan = false;   //是否存在谱面设备

            #region 获取Midi设备_可打开  
            // Opens every device index. A non-zero handle is appended even when the open reports
            // failure, and each successful open is started.
            for (int i = 0; i < Count; i++)
            {
                bool open = false;
                IntPtr midiInDevice = IntPtr.Zero; //接收杂质输出
                open =  Open( i ,out midiInDevice);
                if (midiInDevice != IntPtr.Zero) midiDevice.Add( midiInDevice );
                if (open) Start( midiInDevice );
             
            }

            //检测Midi设备可用_删除不可用Midi
            List<IntPtr> removeDevice = new List<IntPtr>();
            // Pending strikes are discarded every time Connect runs, including the periodic
            // reconnect during play.
            lock (DrumSignalSource.queueLock) DrumSignalSource.drumSignalList.Clear();
            for (int i = 0; i < midiDevice.Count; i++)
            {
                // A handle that starts is stopped and restarted around the role check. One that
                // fails to start loses any chart role and is collected for removal. Removal
                // happens after the loop, so the list does not change while it is indexed.
                bool falg = Start( midiDevice[ i ] );
                #region  判断当前设备身份
                if (falg)
                {
                    Stop(midiDevice[ i ]);  //先停止，方便判断正式Midi
                    
                    if ( userDevice != IntPtr.Zero && userDevice == midiDevice[ i ] ) {
                        isHasUser = true; //用户设备已存在，不再更改
                    }
                    if ( chanDevice.Count > 0 && chanDevice.ContainsKey( midiDevice[ i ] ) ) {
                        isHasChan = true; //谱面设备已存在，不再更改
                    }

                    Start( midiDevice[ i ] ); //定义结束，下标即可重新开始

                }
                else
                {
                    if (chanDevice.Count > 0 && chanDevice.ContainsKey(midiDevice[ i ]))//谱面Midi，不是必须，安全起见，效率不重要
                    {
                        chanDevice.Remove(midiDevice[ i ]);
                    }
                    removeDevice.Add(midiDevice[ i ]); //移除当前Id
                }
                #endregion
            }

            for (int i = 0; i < removeDevice.Count; i++)
            {
                Stop( removeDevice[ i ] ); //停止
                Close( removeDevice[ i ] );  //关闭
                midiDevice.Remove( removeDevice[ i ] ); //不可用
            }

            removeDevice.Clear();
            #endregion

            #region != Midi_State 用途
            // Fills in only a missing role. Example: handles A, B and C, with userDevice B and no
            // surviving chart device, put A and C into chanDevice. If chart devices survived but
            // the user device did not, userDevice becomes the last handle not in chanDevice,
            // because each match overwrites it. With both roles present, or neither, nothing
            // changes.
            for (int i = 0; i < midiDevice.Count; i++)
            {
                if(isHasUser && !isHasChan && midiDevice[i] != userDevice) {
                    chanDevice.Add( midiDevice[ i ] , 0 );
                }
                if ( !isHasUser && isHasChan && !chanDevice.ContainsKey(midiDevice[i]))
                {
                    userDevice = midiDevice[ i ];
                }
            }

            #endregion
        }

        //醒来的时候需要唤醒输入设备重连
        public static void DisConnect( ) {
            for (int i = 0; i < midiDevice.Count; i++)
            {
                var dev = midiDevice[i];
                Stop( dev );
                Close( dev );
            }
        }
   
        public static int Count
        {
            // Asks winmm on every read, so the value follows devices as they are attached or
            // removed.
            get { return NativeMethods.midiInGetNumDevs(); }
        }

        #region Open Start Stop Close

        //关闭输入设备
        private static bool Close(IntPtr param)
        {
            // A zero handle returns false without calling winmm; Start and Stop use the same
            // guard.
            if (param == IntPtr.Zero)
                return false;
            bool result = NativeMethods.midiInClose(param) ==
                NativeMethods.MMSYSERR_NOERROR;
            return result;
        }

        //开启输入设备
        private static bool Open( int id , out IntPtr objParam )
        {
            IntPtr param = IntPtr.Zero;
            bool result = false;

            // CALLBACK_FUNCTION makes winmm deliver input to midiInProc. The handle is passed out
            // whether or not the call succeeds.
            result = NativeMethods.midiInOpen(out param, id, midiInProc,
                IntPtr.Zero, NativeMethods.CALLBACK_FUNCTION) ==
                NativeMethods.MMSYSERR_NOERROR;

            objParam = param;

            return result;
        }

        private static bool Start(IntPtr param)
        {
            if (param == IntPtr.Zero)
                return false;

            return NativeMethods.midiInStart(param) ==
                NativeMethods.MMSYSERR_NOERROR;
        }

        private static bool Stop(IntPtr param)
        {
            if (param == IntPtr.Zero)
                return false;

            return NativeMethods.midiInStop(param) ==
                    NativeMethods.MMSYSERR_NOERROR;
        }

        //回调函数，是鼓机的输入
        private static void MidiProc(IntPtr hMidiIn, uint wMsg, IntPtr
            dwInstance, uint dwParam1, uint dwParam2)
        {
            // Any exception is swallowed, so none escapes into winmm's native caller.
            try
            {
                // 0x3C3 is the winmm MIM_DATA message, a short MIDI message packed into dwParam1.
                // Only a note-on (status 0x9n) with a velocity above 0 is a strike; a note-off or a
                // note-on with velocity 0 is the pad's release.
                if (wMsg == 0x3C3 && (dwParam1 & 0xF0) == 0x90 && ((dwParam1 >> 16) & 0xFF) > 0)
                {
                    //击打MIDI鼓机，每响应一次产生一次信号
                    dwParam1 &= 0xFFFF;
                    uint nVelocity = 0;
                    uint nNote = 0;

                    // Example: dwParam1 0x642699 passes the filter with velocity 0x64, is masked
                    // to 0x2699, and gives note 0x26 = 38. Its status low nibble is 9, and
                    // FromSignal maps 38 to SNARE in every module.
                    nVelocity = dwParam1 & 0xFF;
                    nNote = (dwParam1 >> 8) & 0xFF;

                    // Low nibble of the status byte, the MIDI channel field. Only the value 9
                    // passes the check below, so 0x99 strikes are kept and 0x90 strikes are
                    // dropped.
                    uint uiSignal = dwParam1 & 0xF;
                    //打击事件
                    DrumSignal sink = DrumSignalGet.FromSignal((int)nNote);

                    if (isPlayPk)
                    {
                        if (hMidiIn == userDevice)
                        {
                            sink = DrumSignalGet.FromSignal((int)nNote);
                        }
                        else
                        {
                            sink = DrumSignalGet.FromSignal((int)nNote);
                        }
                    }

                    if (sink != DrumSignal.None && uiSignal == 9 /*过滤掉二踏板信息*/)
                    {

                        // First valid strike after SetUserDevice: its device becomes the user
                        // device and every other open handle becomes a chart device.
                        if (isSetDev)
                        {
                            isSetDev = false;
                            userDevice = IntPtr.Zero;
                            chanDevice.Clear();

                            userDevice = hMidiIn;
                            for (int i = 0; i < midiDevice.Count; i++)
                            {
                                if (midiDevice[i] != userDevice)
                                {
                                    chanDevice.Add(midiDevice[i], 0);
                                }
                            }
                            isGetDevInfo = true;
                        }

                        // Queued during play, or while setup mode shows pad hits; otherwise the
                        // strike is dropped. Enqueueing takes queueLock because this code runs on
                        // winmm's callback thread.
                        if ( Singleton<GameManager>.Instance.currentMidiState == MidiState.Play || disPlayClickDrum) {
                            DrumInfoFromDevice data = new DrumInfoFromDevice(sink);                            
                            DrumSignalSource.AddDeviceDrumInfo(data);
                        }
                        return; 
                    }

                }
            }
            catch
            {

            }
        }
        #endregion
    }

    internal static class NativeMethods
    {
        public delegate void MidiInProc(IntPtr hMidiIn, uint wMsg,
            IntPtr dwInstance, uint dwParam1, uint dwParam2);

        /// <summary>
        /// winmm constants: 0 is the success code of the midiIn calls, and 0x30000 tells midiInOpen
        /// that dwCallback is a function.
        /// </summary>
        internal const int MMSYSERR_NOERROR = 0;
        internal const int CALLBACK_FUNCTION = 0x30000;

        [DllImport("winmm.dll")]
        internal static extern int midiInGetNumDevs();

        [DllImport("winmm.dll")]
        internal static extern int midiInClose(IntPtr hMidiIn);

        [DllImport("winmm.dll")]
        internal static extern int midiInOpen(out IntPtr lphMidiIn, int
            uDeviceID, MidiInProc dwCallback, IntPtr dwCallbackInstance, int
            dwFlags);

        [DllImport("winmm.dll")]
        internal static extern int midiInStart(IntPtr hMidiIn);

        [DllImport("winmm.dll")]
        internal static extern int midiInStop(IntPtr hMidiIn);
    }
    #endregion
}
