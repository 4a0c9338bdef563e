/*
 * Manages the lifetime and visibility of UI windows on the current scene's canvas. ShowUIWindow
 * takes a window from sDicAllUIWindow or clones its prefab through ResLoadManager, and parents it
 * under the Normal, Fixed or PopUp node by window type. It then routes the window by show mode:
 * Normal windows join sDicCurrentShowUIWindow, ReverseChange windows go on sStaCurrentUIWindow so
 * that closing one reveals the one beneath, and HideOther windows hide everything else except
 * entries in WindowManager.dicNotCloseWindow. CloseUIWindows undoes whichever path the window's
 * mode selects. The window paths and exemption tables come from WindowManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour {

    private static UIManager instance = null;
    /// <summary>
    /// UI窗体预设路径
    /// 参数1：窗体的名称
    /// 参数2：窗体路径
    /// </summary>
    private Dictionary<string, string> sDicWindowPaths;

    /// <summary>
    /// 缓存所有UI界面窗体
    /// 参数1:窗体的名称,作为键
    /// 参数2:窗体预设的根节点
    /// </summary>
    private Dictionary<string, BaseUIWindow> sDicAllUIWindow;

    /// <summary>
    /// 缓存当前显示的UI窗体
    /// </summary>
    private Dictionary<string, BaseUIWindow> sDicCurrentShowUIWindow;

    /// <summary>
    /// "栈"集合用来缓存当前打开着的UI窗体
    /// </summary>
    private Stack<BaseUIWindow> sStaCurrentUIWindow;

    /// <summary>
    /// 当前场景的Canvas根节点
    /// </summary>
    private Transform sTraCanvasRoot;
    /// <summary>
    /// 当前场景的Normal节点
    /// </summary>
    private Transform sTraNormal;
    /// <summary>
    /// 当前场景的Fixed节点
    /// </summary>
    private Transform sTraFixed;
    /// <summary>
    /// 当前场景的PopUp节点
    /// </summary>
    private Transform sTraPopUp;
    /// <summary>
    /// 当前场景的UIScripts节点
    /// </summary>
    private Transform sTraUIScripts;

    /// <summary>
    /// 临时存储不需要被关闭的窗口
    /// </summary>
    private Dictionary<string, BaseUIWindow> tempUse = new Dictionary<string, BaseUIWindow>();

    #region UIManager的实例化对象
    /// <summary>
    /// Awake runs inside AddComponent and moves the manager under the canvas's ScriptManager node.
    /// When that scene unloads, the manager is destroyed with it and Unity's == reports the stale
    /// reference as null, so the next call builds a fresh manager for the new canvas.
    /// </summary>
    public static UIManager GetInstance() {
        if (instance == null) {
            instance = new GameObject("UIManager").AddComponent<UIManager>();
        }
        return instance;
    }
    #endregion

    #region UIManager生命周期
    /// <summary>
    /// FindGameObjectWithTag returns null when nothing carries _TagCanvas, and reading .transform
    /// then throws, so a tagged canvas must exist before the first GetInstance call. FindChildNode
    /// searches at any depth, and a missing node leaves its field null.
    /// </summary>
    public void Awake() {
        //缓存所有UI窗体
        sDicAllUIWindow = new Dictionary<string, BaseUIWindow>();
        //缓存当前正在显示的窗体
        sDicCurrentShowUIWindow = new Dictionary<string, BaseUIWindow>();
        //缓存UI窗体的路径
        sDicWindowPaths = new Dictionary<string, string>();
        //存储当前栈
        sStaCurrentUIWindow = new Stack<BaseUIWindow>();
        //根据tag找到somecanvas节点 或者结算界面的canvas节点
        sTraCanvasRoot = GameObject.FindGameObjectWithTag("_TagCanvas").transform;
        //找到normal、fixed、popup节点
        sTraNormal = UnityHelper.FindChildNode(sTraCanvasRoot.gameObject, "Normal");
        sTraFixed = UnityHelper.FindChildNode(sTraCanvasRoot.gameObject, "Fixed");
        sTraPopUp = UnityHelper.FindChildNode(sTraCanvasRoot.gameObject, "PopUp");
        //管理脚本存储节点
        sTraUIScripts = UnityHelper.FindChildNode(sTraCanvasRoot.gameObject, "ScriptManager");
        //设置自己管理脚本下的节点
        this.gameObject.transform.SetParent(sTraUIScripts, false);
        //初始化unity窗口预制体数据
        InitUIWindowPathData();
    }
    #endregion

    public Transform GetRoot() { return sTraCanvasRoot; }

    #region 封装菜单栏方法
    /// <summary>
    /// 显示指定名称的UI窗体
    /// </summary>
    /// <param name="uiWindowName"></param>
    public void ShowUIWindow(string uiWindowName) {
        BaseUIWindow winNeedShow = null;
        if (string.IsNullOrEmpty(uiWindowName)) {
            return;
        }
        // From here on the window is in sDicAllUIWindow, which the routing helpers below rely on.
        winNeedShow = LoadWindowToAllUIWindowCatch(uiWindowName);
        if (winNeedShow == null) {
            Debug.LogError(uiWindowName + "is not exsist!!!");
            return;
        }
        // Hides the windows in the stack collection, then empties it.
        if (winNeedShow.CurrentUIType.IsClearStack) {
            ClearStackArray();
        }
        //根据类型判断需要加到什么容器中
        switch (winNeedShow.CurrentUIType.uiWindowShowMode) {
            //普通窗口
            case UIWindowShowMode.Normal:
                LoadUIToCurrentCache(uiWindowName);
                break;
            //界面需求为回退效果
            case UIWindowShowMode.ReverseChange:
                PushUIWindowToStack(uiWindowName);
                break;
            //不希望reverse，但需要隐藏其他窗口
            case UIWindowShowMode.HideOther:
                EnterUIWindowAndHideOther(uiWindowName);
                break;
            default:
                break;
        }

        // Scene holds a build index. When it differs from the active scene and the window is not
        // in dicNotJumpWindow, LoadSceneAsync with no mode replaces the active scene, after the
        // window has already been routed above.
        int sceneNum = (int)winNeedShow.CurrentUIType.Scene;
        if (SceneManager.GetActiveScene().buildIndex != sceneNum && !Singleton<WindowManager>.Instance.dicNotJumpWindow.ContainsKey(uiWindowName)) {
            SceneManager.LoadSceneAsync(sceneNum);
        }
    }

    /// <summary>
    /// 关闭指定名称的UI窗体
    /// 分类处理分栈操作方式的窗口和固定窗口的关闭操作，不再进行缓存，直接删除（注意），灵活变换的窗口不希望被缓存
    /// </summary>
    /// <param name="uiWindowName"></param>
    public void CloseUIWindows(string uiWindowName) {
        if (string.IsNullOrEmpty(uiWindowName)) {
            return;
        }
        BaseUIWindow baseUiWindow;
        // Looks only in sDicAllUIWindow, so a window that was never shown is logged as missing
        // even if its path is registered.
        sDicAllUIWindow.TryGetValue(uiWindowName, out baseUiWindow);
        if (baseUiWindow == null) {
            Debug.LogError(uiWindowName + "is not exsist!!!");
            return;
        }
        switch (baseUiWindow.CurrentUIType.uiWindowShowMode) {
            case UIWindowShowMode.Normal:
                ExitUIWindow(uiWindowName);
                break;
            case UIWindowShowMode.ReverseChange:
                // Pops whatever window is on top of the stack, which need not be the one named by
                // uiWindowName.
                PopUIWindow();
                break;
            case UIWindowShowMode.HideOther:
                ExitUIWindowAndVisibleOther(uiWindowName);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 根据已缓存的字典获取窗口基类
    /// </summary>
    /// <param name="windowName">窗口名</param>
    /// <returns></returns>
    public BaseUIWindow GetWindowByName(string windowName) {
        // Returns null for a name that has never been loaded, and unlike ShowUIWindow it never
        // loads anything.
        BaseUIWindow windowRoot = null;
        if (sDicAllUIWindow.ContainsKey(windowName)) {
            windowRoot = sDicAllUIWindow[windowName];
        }
        return windowRoot;
    }

    /// <summary>
    /// 界面是否被加载一次
    /// </summary>
    /// <param name="windowName"></param>
    /// <returns></returns>
    public bool IsLoadWindow(string windowName) {
        // True once the window has been cloned and cached, even if it is now hidden.
        bool isLoad = false;
        if (sDicAllUIWindow.ContainsKey(windowName)) {
            isLoad = true;
        }
        return isLoad;
    }

    /// <summary>
    /// 界面是否处于显示状态
    /// </summary>
    /// <param name="windowName"></param>
    /// <returns></returns>
    public bool WindowIsShow(string windowName) {
        // Windows shown through the stack are not in this dictionary, so this returns false for
        // them.
        bool isShow = false;
        if (sDicCurrentShowUIWindow.ContainsKey(windowName)) {
            isShow = true;
        }
        return isShow;
    }
    #endregion

    #region 以下是一些方便调用的接口
    /// <summary>
    /// 获取缓存的窗口总数
    /// </summary>
    /// <returns>总窗口个数</returns>
    public int ShowALLUIWindowCount() {
        if (sDicAllUIWindow != null) {
            return sDicAllUIWindow.Count;
        }
        return 0;
    }

    /// <summary>
    /// 获取弹出窗口个数
    /// </summary>
    /// <returns>总窗口个数</returns>
    public int PopWindowCount() {
        // Counts PopUp-typed windows in sDicCurrentShowUIWindow only, so stacked windows are not
        // counted.
        int index = 0;
        foreach (BaseUIWindow item in sDicCurrentShowUIWindow.Values) {
            if (item.CurrentUIType.uiWindowType == UIWindowType.PopUp) {
                index++;
            }
        }
        return index;
    }

    /// <summary>
    /// 获取缓存的运行中的窗口总数
    /// </summary>
    /// <returns>总窗口个数</returns>
    public int ShowCurrentUIWindowCount() {
        if (sDicCurrentShowUIWindow != null) {
            return sDicCurrentShowUIWindow.Count;
        }
        return 0;
    }

    /// <summary>
    /// 获取缓存中栈里的窗口总数
    /// </summary>
    /// <returns>总窗口个数</returns>
    public int ShowCurrentStackUIWindowCount() {
        if (sStaCurrentUIWindow != null) {
            return sStaCurrentUIWindow.Count;
        }
        return 0;
    }

    /// <summary>
    /// 关闭所有当前显示的窗体
    /// </summary>
    public void CloseAllWindow() {
        // Keys are copied first because CloseUIWindows removes entries, which would break an
        // enumeration over the live dictionary. Stacked windows are not in it, so they stay open.
        List<string> delStr = new List<string>();
        foreach (string key in sDicCurrentShowUIWindow.Keys) {
            delStr.Add(key);
        }
        for (int i = 0; i < delStr.Count; i++) {
            CloseUIWindows(delStr[i]);
        }
    }

    /// <summary>
    /// 重置所有窗体
    /// </summary>
    public void ResetAllWindow() {
        if (sDicAllUIWindow.Count > 0) {
            // Resets every cached window, shown or hidden.
            foreach (BaseUIWindow win in sDicAllUIWindow.Values) {
                win.ResetWindow();
            }
        }
    }
    #endregion

    #region UI Function


    /// <summary>
    /// 根据窗口名获取窗体
    /// </summary>
    /// <param name="uiWindowName">窗口Key</param>
    /// <returns>如果字典缓存中存在则直接返回，不存在则读取配置文件中路径直接加载</returns>
    BaseUIWindow LoadWindowToAllUIWindowCatch(string uiWindowName) {
        BaseUIWindow winRoot = null;
        sDicAllUIWindow.TryGetValue(uiWindowName, out winRoot);
        // On success LoadUIWindow adds the window to sDicAllUIWindow, so later calls hit the
        // cache.
        if (winRoot == null) {
            winRoot = LoadUIWindow(uiWindowName);
        }
        return winRoot;
    }

    /// <summary>
    /// 构建新窗体
    /// </summary>
    /// <param name="uiWindowName">窗体名称</param>
    BaseUIWindow LoadUIWindow(string uiWindowName) {
        string strUiWindowPath = null; //UI窗体路径 
        GameObject goCloneUIPrefabs = null;
        BaseUIWindow baseUiWindow = null;//窗口基类
        sDicWindowPaths.TryGetValue(uiWindowName, out strUiWindowPath);
        if (!string.IsNullOrEmpty(strUiWindowPath)) {
            string[] strArray = strUiWindowPath.Split(new char[] { '/' });
            // A path without a '/' splits into one part and nothing is loaded, so the method ends
            // in the logs below. For example, UI/Login gives two parts and is cloned from
            // Resources without caching.
            if (strArray.Length == 1) {
                //不在resource下
            }
            else {
                //在resource下
                goCloneUIPrefabs = ResLoadManager.GetInstance().LoadAssetOfResource(strUiWindowPath, false);
            }
            if (goCloneUIPrefabs != null) {
                //激活窗体
                goCloneUIPrefabs.SetActive(true);
                //判断创建的窗口是否根窗体基类
                if (System.Type.GetType(uiWindowName) != null) {
                    if (goCloneUIPrefabs.GetComponent<BaseUIWindow>() == null) {
                        goCloneUIPrefabs.AddComponent(System.Type.GetType(uiWindowName));
                    }
                }
                else {
                    Debug.LogError(uiWindowName + "无法找到，请检查！！");
                }
            }
        }
        //设置canvas节点
        if (sTraCanvasRoot != null && goCloneUIPrefabs != null) {
            baseUiWindow = goCloneUIPrefabs.GetComponent<BaseUIWindow>();
            // Reached when neither the prefab nor the type added for uiWindowName supplies a
            // BaseUIWindow component.
            if (baseUiWindow == null) {
                Debug.Log("BaseUIWindow==null! ,请先确认窗体预设对象上是否加载了BaseUIWindow的子类脚本！ 参数 uiWindowName=" + uiWindowName);
                return null;
            }
            // SetParent with worldPositionStays false keeps the prefab's local layout under its
            // layer node, and an unlisted window type gets no parent.
            switch (baseUiWindow.CurrentUIType.uiWindowType) {
                //普通
                case UIWindowType.Normal:
                    goCloneUIPrefabs.transform.SetParent(sTraNormal, false);
                    break;
                //固定
                case UIWindowType.Fixed:
                    goCloneUIPrefabs.transform.SetParent(sTraFixed, false);
                    break;
                //弹窗
                case UIWindowType.PopUp:
                    goCloneUIPrefabs.transform.SetParent(sTraPopUp, false);
                    break;
                default:
                    break;
            }
            // Add would throw on a repeated name, but this private method runs only on a cache
            // miss in LoadWindowToAllUIWindowCatch.
            sDicAllUIWindow.Add(uiWindowName, baseUiWindow);
            return baseUiWindow;
        }
        // Reached when the canvas root is missing, the path is unknown or has no '/', or the clone
        // came back null.
        Debug.Log("sTraCanvasTransfrom==null Or goCloneUIPrefabs==null!! ,Plese Check!, 参数uiWindowName=" + uiWindowName);
        Debug.Log("出现不可以预估的错误，请检查，参数 uiWindowName=" + uiWindowName);
        return null;
    }

    /// <summary>
    /// 窗口切换
    /// </summary>
    /// <param name="uiWindowName">窗口Key</param>
    void LoadUIToCurrentCache(string uiWindowName) {
        BaseUIWindow winRoot;
        //当前缓存中是否包含该窗口
        sDicCurrentShowUIWindow.TryGetValue(uiWindowName, out winRoot);
        //已包含则不再处理
        if (winRoot != null) {
            return;
        }
        BaseUIWindow baseUiWindow;
        //判断加载缓存中全部UI窗体是否包含指定UI窗体如果包含则把它添加到当前窗体集合里面来
        sDicAllUIWindow.TryGetValue(uiWindowName, out baseUiWindow);
        //得到需要定义的窗口
        if (baseUiWindow != null) {
            //如果不存在当前缓存就添加
            sDicCurrentShowUIWindow.Add(uiWindowName, baseUiWindow);
            baseUiWindow.Visible();
        }
    }

    /// <summary>
    /// 栈中窗体的管理
    /// </summary>
    /// <param name="uiWindowName">窗口key</param>
    void PushUIWindowToStack(string uiWindowName) {
        BaseUIWindow baseUIForm;
        sDicAllUIWindow.TryGetValue(uiWindowName, out baseUIForm);
        // A window already anywhere in the stack is left alone: it is neither shown again nor
        // moved to the top.
        if (baseUIForm != null && sStaCurrentUIWindow.Contains(baseUIForm)) {
            return;
        }
        //如果UI栈里面有其他对象存在则把上一过UI暂停才显示下一个UI
        if (sStaCurrentUIWindow.Count > 0) {
            //入栈之前先暂停栈中的其他窗口播放
            BaseUIWindow topUIForms = sStaCurrentUIWindow.Peek();//得到UI栈顶部这个对象但不移除
            // PopUIWindow calls ReVisible on this frozen window once the window pushed above it is
            // closed.
            topUIForms.Freeze();
        }
        //加载需要显示的ui窗口  
        sDicAllUIWindow.TryGetValue(uiWindowName, out baseUIForm);
        if (baseUIForm != null) {
            baseUIForm.Visible();
            sStaCurrentUIWindow.Push(baseUIForm);
        }
        else {
            Debug.Log("BaseUIWindow==null,Please Check, 参数 uiWindowName=" + uiWindowName);
        }
    }

    /// <summary>除UI关闭窗体之外(未加载完全的)的其他窗体关闭
    /// </summary>
    /// <param name="uiWindowName">窗口key</param>
    void ExitUIWindow(string uiWindowName) {
        BaseUIWindow baseUiWindow;
        //判断有没有打开的窗口
        sDicCurrentShowUIWindow.TryGetValue(uiWindowName, out baseUiWindow);
        if (baseUiWindow == null) {
            return;
        }
        // The window is hidden but kept in sDicAllUIWindow, so the next ShowUIWindow reuses the
        // same object without reloading it.
        baseUiWindow.Hiding();
        sDicCurrentShowUIWindow.Remove(uiWindowName);
    }

    /// <summary>
    /// 关闭UI界面对应的栈
    /// </summary>
    void PopUIWindow() {
        // With two or more windows, the one beneath is revived. With one, it is only hidden, and
        // an empty stack is left as is.
        if (sStaCurrentUIWindow.Count >= 2) {
            BaseUIWindow topOneUIForms = sStaCurrentUIWindow.Pop();
            topOneUIForms.Hiding();
            BaseUIWindow topTwoUIForms = sStaCurrentUIWindow.Peek();
            //下一窗体显示
            topTwoUIForms.ReVisible();
        }
        else if (sStaCurrentUIWindow.Count == 1) {
            BaseUIWindow topOneUIForms = sStaCurrentUIWindow.Pop();
            topOneUIForms.Hiding();
        }
    }

    /// <summary>
    /// 进入UI窗体并隐藏其他窗体
    /// </summary>
    /// <param name="uiWindowName">窗口key</param>
    void EnterUIWindowAndHideOther(string uiWindowName) {
        // Cleared first so that tempUse holds only the exempt windows found during this call.
        tempUse.Clear();
        if (string.IsNullOrEmpty(uiWindowName)) {
            return;
        }
        //是否正在显示这个窗口
        BaseUIWindow baseUIWindow;
        sDicCurrentShowUIWindow.TryGetValue(uiWindowName, out baseUIWindow);
        // Returns early when the window is already shown, leaving every other window as it is.
        if (baseUIWindow != null) {
            return;
        }
        //获取窗口的脚本对象 
        //需要根据需求将部分界面进入原窗口缓存池，例如进入了弹出界面，下方的界面并不需要被销毁，而是保存 
        if (sDicCurrentShowUIWindow.Count > 0) {
            foreach (string item in sDicCurrentShowUIWindow.Keys) {
                // Exempt windows listed in dicNotCloseWindow stay visible.
                if (!Singleton<WindowManager>.Instance.dicNotCloseWindow.ContainsKey(item)) {
                    sDicCurrentShowUIWindow[item].Hiding();
                }
            }
        }
        if (sStaCurrentUIWindow.Count > 0) {
            foreach (BaseUIWindow item in sStaCurrentUIWindow) {
                // Every stacked window is hidden here, and the stack itself is cleared further
                // down.
                item.Hiding();
            }
        }
        sDicAllUIWindow.TryGetValue(uiWindowName, out baseUIWindow);
        // ShowUIWindow caches the window before routing here, so this lookup succeeds on that
        // path.
        if (baseUIWindow != null) {
            if (sDicCurrentShowUIWindow.Count > 0) {
                // Rebuilds the shown set through tempUse because a dictionary cannot change while
                // it is enumerated. For example, with {A, B} shown, B exempt and C on the stack,
                // showing D hides A and C and leaves {B, D} shown and an empty stack.
                foreach (string item in sDicCurrentShowUIWindow.Keys) {
                    if (Singleton<WindowManager>.Instance.dicNotCloseWindow.ContainsKey(item)) {
                        tempUse.Add(item, sDicCurrentShowUIWindow[item]);
                    }
                }
            }
            sDicCurrentShowUIWindow.Clear();
            if (tempUse.Count > 0) {
                foreach (string key in tempUse.Keys) {
                    sDicCurrentShowUIWindow.Add(key, tempUse[key]);
                }
            }
            sStaCurrentUIWindow.Clear();
            sDicCurrentShowUIWindow.Add(uiWindowName, baseUIWindow);
            baseUIWindow.Visible();
        }
    }

    /// <summary>
    /// 关闭UI窗体并恢复其他窗体使用
    /// </summary>
    /// <param name="uiWindowName">窗口key</param>
    void ExitUIWindowAndVisibleOther(string uiWindowName) {
        if (string.IsNullOrEmpty(uiWindowName)) {
            return;
        }
        BaseUIWindow baseUiWindow;
        sDicCurrentShowUIWindow.TryGetValue(uiWindowName, out baseUiWindow);
        if (baseUiWindow == null) {
            return;
        }
        baseUiWindow.Hiding();
        sDicCurrentShowUIWindow.Remove(uiWindowName);
        // ReVisible is called on every remaining shown window and every stacked window, including
        // exempt windows that stayed visible.
        foreach (BaseUIWindow item in sDicCurrentShowUIWindow.Values) {
            item.ReVisible();
        }
        foreach (BaseUIWindow item in sStaCurrentUIWindow) {
            item.ReVisible();
        }
    }

    /// <summary>
    /// 清空UI栈
    /// </summary>
    bool ClearStackArray() {
        // Returns true only when at least one window was hidden and removed.
        if (sStaCurrentUIWindow != null && sStaCurrentUIWindow.Count >= 1) {
            foreach (BaseUIWindow item in sStaCurrentUIWindow) {
                item.Hiding();
            }
            sStaCurrentUIWindow.Clear();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 把所有UI窗口对应的prefab存入字典
    /// </summary>
    void InitUIWindowPathData() {
        // Replaces the empty dictionary made in Awake with the table that WindowManager builds.
        sDicWindowPaths = Singleton<WindowManager>.Instance.InitWindowInfo();
    }
    #endregion
}
