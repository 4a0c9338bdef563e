using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 所有UI窗体的基类：UIManager 按窗口名(=类名)把子类挂到窗体预设上，并通过下面的方法显示、隐藏、冻结窗体。
/// 子类在自己的 Awake 中设置 CurrentUIType，基类没有 Awake。
/// </summary>
public class BaseUIWindow : MonoBehaviour, IMsgReceiver, IMsgSender
{
    /// <summary>
    /// 当前窗体类型，声明时即创建，子类只改它的字段
    /// </summary>
    public UIType CurrentUIType = new UIType();

    #region 窗体的四种状态
    /// <summary>
    /// 显示状态：弹出窗口按透明类型加遮罩
    /// </summary>
    public void Visible()
    {
        gameObject.SetActive(true);
        if (CurrentUIType.uiWindowType == UIWindowType.PopUp)
        {
            UIMaskManager.GetInstance().SetMaskWindow(gameObject, CurrentUIType.uiFormLucencyType);
        }
    }

    /// <summary>
    /// 隐藏状态：弹出窗口同时取消遮罩
    /// </summary>
    public void Hiding()
    {
        gameObject.SetActive(false);
        if (CurrentUIType.uiWindowType == UIWindowType.PopUp)
        {
            UIMaskManager.GetInstance().CancelMaskWindow();
        }
    }

    /// <summary>
    /// 重新显示状态：上层窗口关闭后恢复
    /// </summary>
    public void ReVisible()
    {
        Visible();
    }

    /// <summary>
    /// 冻结状态：反向切换的窗口压入时，下面的窗口仍然显示
    /// </summary>
    public void Freeze()
    {
        gameObject.SetActive(true);
    }
    #endregion

    #region 子类常用方法
    /// <summary>
    /// 重置窗体（UIManager.ResetAllWindow 对每个已加载的窗体调用），子类按需重写
    /// </summary>
    public virtual void ResetWindow()
    {
    }

    /// <summary>
    /// 打开指定名称的UI窗体
    /// </summary>
    /// <param name="uiWindowName">窗口名，WindowName 枚举的 ToString()</param>
    protected void OpenUIWindow(string uiWindowName)
    {
        UIManager.GetInstance().ShowUIWindow(uiWindowName);
    }

    /// <summary>
    /// 关闭当前UI窗体：窗口名就是类名
    /// </summary>
    protected void CloseUIWindow()
    {
        UIManager.GetInstance().CloseUIWindows(GetType().ToString());
    }

    /// <summary>
    /// 给子节点注册点击事件
    /// </summary>
    /// <param name="childName">子节点名字</param>
    /// <param name="handler">点击回调</param>
    /// <param name="isScale">点击时是否缩放</param>
    protected void RegisterEventClick(string childName, EventTriggerListener.VoidDelegate handler, bool isScale = true)
    {
        RegisterEventClick(UnityHelper.FindChildNode(gameObject, childName).gameObject, handler, isScale);
    }

    /// <summary>
    /// 给物体注册点击事件：播放点击音效，isScale 时先播放缩放动画再回调
    /// </summary>
    /// <param name="go">点击物体</param>
    /// <param name="handler">点击回调</param>
    /// <param name="isScale">点击时是否缩放</param>
    protected void RegisterEventClick(GameObject go, EventTriggerListener.VoidDelegate handler, bool isScale = true)
    {
        EventTriggerListener.Get(go).SetScaleChange(isScale).onClick = handler;
    }

    /// <summary>
    /// 给物体的 Button 注册点击事件（无参回调）
    /// </summary>
    /// <param name="go">按钮物体</param>
    /// <param name="action">点击回调</param>
    /// <param name="isSound">点击时是否播放点击音效</param>
    protected void RegisterButtonClick(GameObject go, UnityAction action, bool isSound = true)
    {
        Button button = go.GetComponent<Button>();
        if (button == null)
        {
            button = go.AddComponent<Button>();
        }
        button.onClick.AddListener(() =>
        {
            if (isSound)
            {
                AudioManager.GetInstance().PlaySoundEffect("ClickSound");
            }
            action();
        });
    }
    #endregion
}
