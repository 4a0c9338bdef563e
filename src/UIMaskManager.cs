/*
 * Keeps one full-size Image under the canvas's PopUp node as the mask that pop-up windows share,
 * and holds the UI camera. Awake runs inside GetInstance's AddComponent call, finds the tagged
 * canvas and builds the hidden mask. BaseUIWindow.Visible then calls SetMaskWindow and Hiding
 * calls CancelMaskWindow.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI遮罩管理：弹出窗口(PopUp)显示时，在它下面放一层遮罩，按透明类型挡住后面的窗口；
/// 同时保存UI相机，截图时用它渲染。
/// </summary>
public class UIMaskManager : MonoBehaviour
{
    private static UIMaskManager instance = null;

    /// <summary>
    /// UI相机（画布根节点下的 "UICamera"）
    /// </summary>
    public Camera sUICamera;

    /// <summary>
    /// 当前场景的PopUp节点
    /// </summary>
    private Transform sTraPopUp;

    /// <summary>
    /// 遮罩窗体
    /// </summary>
    private GameObject sGoMaskPanel;

    /// <summary>
    /// 与 UIManager 一样，需要先有 "_TagCanvas" 标签的物体；par 只在创建时使用
    /// </summary>
    public static UIMaskManager GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            instance = new GameObject(typeof(UIMaskManager).ToString()).AddComponent<UIMaskManager>();
            if (par != null)
            {
                // Awake has already run inside AddComponent, so a given par replaces the
                // ScriptManager parent set there.
                instance.transform.parent = par;
            }
        }
        return instance;
    }

    private void Awake()
    {
        // The canvas with this tag must exist before the first GetInstance call, since every
        // lookup below starts from it.
        GameObject goCanvas = GameObject.FindGameObjectWithTag("_TagCanvas");
        //管理脚本存储节点
        transform.SetParent(UnityHelper.FindChildNode(goCanvas, "ScriptManager"), false);
        sTraPopUp = UnityHelper.FindChildNode(goCanvas, "PopUp");
        Transform traCamera = UnityHelper.FindChildNode(goCanvas, "UICamera");
        // Without a UICamera child, sUICamera stays null.
        if (traCamera != null)
        {
            sUICamera = traCamera.GetComponent<Camera>();
        }
        //遮罩铺满PopUp节点，默认隐藏
        sGoMaskPanel = new GameObject("_UIMaskPanel");
        // Adding the Image turns the Transform into a RectTransform, which the lines below read.
        sGoMaskPanel.AddComponent<Image>();
        sGoMaskPanel.transform.SetParent(sTraPopUp, false);
        RectTransform rect = sGoMaskPanel.GetComponent<RectTransform>();
        // Anchors at 0 and 1 with a zero sizeDelta make the mask exactly the size of the PopUp
        // node.
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        sGoMaskPanel.SetActive(false);
    }

    /// <summary>
    /// 设置遮罩：遮罩放到弹出窗口的下面一层
    /// </summary>
    /// <param name="goDisplayWindow">显示的弹出窗口</param>
    /// <param name="lucenyType">透明类型</param>
    public void SetMaskWindow(GameObject goDisplayWindow, UIWindowLucenyType lucenyType = UIWindowLucenyType.Lucency)
    {
        // With alpha 0 the mask is invisible but still takes clicks, because a new Image is a
        // raycast target by default.
        switch (lucenyType)
        {
            //完全透明，不能穿透
            case UIWindowLucenyType.Lucency:
                sGoMaskPanel.SetActive(true);
                sGoMaskPanel.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                break;
            //半透明，不能穿透
            case UIWindowLucenyType.Translucence:
                sGoMaskPanel.SetActive(true);
                sGoMaskPanel.GetComponent<Image>().color = new Color(220 / 255f, 220 / 255f, 220 / 255f, 50 / 255f);
                break;
            //低透明度，不能穿透
            case UIWindowLucenyType.ImPenetrable:
                sGoMaskPanel.SetActive(true);
                sGoMaskPanel.GetComponent<Image>().color = new Color(50 / 255f, 50 / 255f, 50 / 255f, 200 / 255f);
                break;
            //可以穿透：不要遮罩
            case UIWindowLucenyType.Pentrate:
                sGoMaskPanel.SetActive(false);
                break;
            default:
                break;
        }
        //遮罩在下，弹出窗口在最上
        sGoMaskPanel.transform.SetAsLastSibling();
        // The window is moved last after the mask, so it ends on top with the mask just below it;
        // this holds only when the window is also a child of the PopUp node.
        goDisplayWindow.transform.SetAsLastSibling();
    }

    /// <summary>
    /// 取消遮罩
    /// </summary>
    public void CancelMaskWindow()
    {
        if (sGoMaskPanel.activeSelf)
        {
            sGoMaskPanel.SetActive(false);
        }
    }
}
