/*
 * Pop-up loading spinner that closes itself after 15 seconds of unscaled time. Each "ResetTime"
 * message restarts the countdown, as each enable does.
 */
using UnityEngine;

using DG.Tweening;

public class WaitWindow : BaseUIWindow
{
    GameObject object_loadPic;

    Tweener tempTween;

    float float_closeTime = 15;

    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        object_loadPic = transform.Find("loadPic").gameObject;
        MsgDispatcher.RegisterEvent(this, WindowName.WaitWindow, "ResetTime", ResetTime);
    }

    void OnEnable()
    {
        float_closeTime = 15;
        tempTween = object_loadPic.transform.DORotate(new Vector3(0, 0, -720), 1.5f, RotateMode.FastBeyond360).SetLoops(-1)
            .SetEase(Ease.Linear).SetUpdate(true);
    }

    public void ResetTime(object[] obj)
    {
        float_closeTime = 15;
    }

    void Update()
    {
        // Unscaled time keeps the countdown running when timeScale is 0. After it expires, the
        // close request repeats every frame until the window is disabled.
        float_closeTime -= Time.unscaledDeltaTime;
        if (float_closeTime < 0)
            UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
    }

    void OnDisable()
    {
        object_loadPic.transform.localRotation = new Quaternion(0, 0, 0, 0);
        if (tempTween != null)
            tempTween.Kill();
    }
}
