/*
 * Popup spinner for data loading: it rotates an image endlessly and closes the WaitWindow itself
 * after 15 unscaled seconds unless a ResetTime message restarts the countdown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadDataTipWindow : BaseUIWindow
{
    private GameObject loadPic;
    private Tweener tempTween;
    private float closeTime = 15;
    void Awake()
    {
	    CurrentUIType.uiWindowType = UIWindowType.PopUp;
        loadPic = transform.Find("loadPic").gameObject;
        MsgDispatcher.RegisterEvent(this, WindowName.WaitWindow, "ResetTime",ResetTime);
    }

    void OnEnable()
    {
	    closeTime = 15;
	    // SetUpdate(true) keeps the spin on unscaled time, so it runs while the game is paused,
	    // and SetLoops(-1) repeats it until killed.
	    tempTween = loadPic.transform.DORotate(new Vector3(0, 0, -720), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).SetUpdate(true);
    }

    public void ResetTime(object[] obj)
    {
	    closeTime = 15;
    }

    void Update()
    {
	    closeTime -= Time.unscaledDeltaTime;
	    if (closeTime<0)
	    {
		    UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
	    }
    }

    void OnDisable()
    {
	    loadPic.transform.localRotation =new Quaternion(0,0,0,0);
	    if (tempTween!=null)
	    {
		    // Killing the endless tween stops it running on alongside the new tween created by the
		    // next enable.
		    tempTween.Kill();
	    }
    }
}
