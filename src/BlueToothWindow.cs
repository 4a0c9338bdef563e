/*
 * Lists the Bluetooth devices held in GameManager.bluetoothDeviceList and lets the user connect to
 * or disconnect from one of them through the Android or iOS interface for the running platform.
 * Update watches the list count and calls CreateDeviceInfo to rebuild the item grid when it
 * changes. Each item made by CreatPrefab has its own connect toggle. GameManager.bluetoothDevice
 * holds the key of the connected device, or an empty string when none; rebuilt items use it to
 * restore their on marker, and the toggle writes it together with bool_bluetooth.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 此类以视图为依据分成两部分
/// 第一部分：生命周期函数
/// 第二部分：按钮点击处理
/// </summary>
public class BlueToothWindow : BaseUIWindow
{
    #region 窗口控件变量
    Transform grid;
    Transform bar;
    GameObject btn_back;
    GameObject btn_refresh;
    GameObject object_noWindow;

    #endregion

    #region 窗口业务变量

    /// <summary>
    /// Last list count seen by Update; the grid is rebuilt only when the live count differs from
    /// it.
    /// </summary>
    int tempCount;
    #endregion

    #region 窗口的生命周期函数

    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Normal;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;

        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        btn_back = transform.Find("btn_back").gameObject;
        btn_refresh = transform.Find("btn_refresh").gameObject;
        object_noWindow = transform.Find("noWindow").gameObject;

        EventTriggerListener.Get(btn_back).onClick = (GameObject go) =>
        {
            CloseUIWindow();
        };

        EventTriggerListener.Get(btn_refresh).onClick = (GameObject go) =>
        {
            // The button's red channel doubles as a cooldown flag: white (r = 1) means ready, and
            // the grey 0.7 set below blocks further presses until the delayed callback restores
            // white, so repeated taps within the delay of 2 passed to DelayDoRealTime trigger one
            // refresh.
            if (btn_refresh.GetComponent<Image>().color.r > 0.9f)
            {
                btn_refresh.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f, 1);
                RefreshDevice();
                CommonInterface.GetInstance().DelayDoRealTime(() =>
                {
                    btn_refresh.GetComponent<Image>().color = Color.white;
                }, 2);
            }
        };
    }

    private void OnEnable()
    {
        // Resetting to 0 makes the next Update rebuild when the list is non-empty (3 devices gives
        // 3 != 0); resetting the colour clears a cooldown left unfinished when the window was
        // disabled.
        tempCount = 0;
        btn_refresh.GetComponent<Image>().color = Color.white;
        // With no connected device the grid is built at once, which also shows the empty-list
        // placeholder for an empty list, a case Update never reaches because 0 equals tempCount.
        if (Singleton<GameManager>.Instance.bluetoothDevice == string.Empty)
        {
            CreateDeviceInfo();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Only a change in count is noticed; entries replaced while the count stays the same are
        // not redrawn.
        if (tempCount != Singleton<GameManager>.Instance.bluetoothDeviceList.Count)
        {
            tempCount = Singleton<GameManager>.Instance.bluetoothDeviceList.Count;
            CreateDeviceInfo();
        }
    }
    #endregion

    #region 按钮点击处理
    /// <summary>
    /// 刷新设备列表
    /// </summary>
    void RefreshDevice()
    {
        // Any running discovery is cancelled before the open call; platforms other than Android
        // and iOS do nothing here.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance().CancelDiscoveryBlueTooth();
            AndroidInterface.GetInstance().OpenBlueTooth();
        }else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSInterface.GetInstance().CancelDiscoveryBlueTooth();
            IOSInterface.GetInstance().OpenBluetooth();
        }
    }

    /// <summary>
    /// 创建设备列表
    /// </summary>
    void CreateDeviceInfo()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed during this loop
        // and each old item is reached.
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        // Scrollbar value 1 puts the view back at the top.
        bar.GetComponent<Scrollbar>().value = 1;
        foreach (var temp in Singleton<GameManager>.Instance.bluetoothDeviceList.Keys)
        {
            // Each key becomes the item's object name and connection id; its value is the text
            // shown.
            CreatPrefab(temp, Singleton<GameManager>.Instance.bluetoothDeviceList[temp]);
        }
        if (Singleton<GameManager>.Instance.bluetoothDeviceList.Count > 0)
        {
            object_noWindow.Hide();
        }
        else
        {
            object_noWindow.Show();
        }
    }

    /// <summary>
    /// 创建设备列表项
    /// </summary>
    void CreatPrefab(string tempAddress, string tempName)
    {
        GameObject tempData = Resources.Load("PrefabData/bluetoothItem") as GameObject;
        GameObject tempPrefab = Instantiate(tempData, grid);
        tempPrefab.name = tempAddress;
        tempPrefab.transform.Find("name").GetComponent<Text>().text = tempName;
        GameObject tempConnect = tempPrefab.transform.Find("connect").gameObject;
        // Toggles this item: an item already marked disconnects and clears the stored device;
        // otherwise every marker is cleared first so at most one item shows as connected.
        EventTriggerListener.Get(tempConnect).onClick = (GameObject go) =>
        {
            if (go.transform.Find("on").gameObject.activeSelf)
            {
                go.transform.Find("on").gameObject.Hide();
                Singleton<GameManager>.Instance.bool_bluetooth = false;
                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidInterface.GetInstance().StopSendMidi(true);
                    AndroidInterface.GetInstance().CloseMidiDevice();
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    IOSInterface.GetInstance().DisConnectBluetoothDevice();
                }
                Singleton<GameManager>.Instance.bluetoothDevice = string.Empty;
            }
            else
            {
                SetBtnState();
                go.transform.Find("on").gameObject.Show();
                // The item name is the dictionary key, so the key is what gets stored and
                // connected to.
                Singleton<GameManager>.Instance.bluetoothDevice = tempPrefab.name;
                Singleton<GameManager>.Instance.bool_bluetooth = true;

                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidInterface.GetInstance().ConnectBlueToothDevice(Singleton<GameManager>.Instance.bluetoothDevice);
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    IOSInterface.GetInstance().ConnectBlueTooth(Singleton<GameManager>.Instance.bluetoothDevice);
                }
            }
        };
        // After a rebuild, marks the item matching the stored device again.
        if (Singleton<GameManager>.Instance.bluetoothDevice != string.Empty && tempAddress == Singleton<GameManager>.Instance.bluetoothDevice)
        {
            tempPrefab.transform.Find("connect/on").gameObject.Show();
        }
    }

    void SetBtnState()
    {
        for (int i = 0; i < grid.childCount; i++)
        {
            grid.GetChild(i).Find("connect/on").gameObject.Hide();
        }
    }
    #endregion

    /// <summary>
    /// Stops discovery whenever the window is hidden.
    /// </summary>
    private void OnDisable()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance().CancelDiscoveryBlueTooth();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSInterface.GetInstance().CancelDiscoveryBlueTooth();
        }
    }
}
