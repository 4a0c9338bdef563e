/*
 * Shows a loading screen that first waits for any needed file download, then loads scene index 2
 * while filling a progress bar. A message event calls LoadingNext; if a download is needed, Update
 * mirrors the download progress, and the download's callback (or the direct path) passes the mode
 * and a percent-keyed step table to LoadingNextScene. That starts a coroutine that loads the scene
 * with activation held back, while Update moves int_current toward the real progress, runs the
 * step registered at each newly reached percent and allows activation at 100. Two decorative
 * objects bounce back and forth while the window is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingWindow : BaseUIWindow
{
    /// <summary>
    /// 加载进度需要执行的方法
    /// </summary>
    Dictionary<int, LoadingFunction> funcDic = new Dictionary<int, LoadingFunction>();

    private GameObject object_loadTime;
    private GameObject objGame;
    private GameObject objGame1;

    private Text text_update;
    private Image image_fill;
    /// <summary>
    /// 异步对象
    /// </summary>
    AsyncOperation asyncOperation;

    /// <summary>
    /// 加载的进度
    /// </summary>
    private int int_current;

    /// <summary>
    /// 已执行加载方法的进度
    /// </summary>
    private int int_handled = -1;

    /// <summary>
    /// 更新标志位
    /// </summary>
    private bool bool_update;

    private AliYunManager aliyun;
    #region 加载
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.LoadingWindow, "LoadingNextScene", LoadingNext);
        aliyun = AliYunManager.Instance;

        image_fill = transform.Find("Fill").GetComponent<Image>();
        text_update = transform.Find("displayUpdate").GetComponent<Text>();
        object_loadTime = transform.Find("loadTime").gameObject;
        objGame = transform.Find("1").gameObject;
        objGame1 = transform.Find("2").gameObject;
    }
    /// <summary>
    /// Each tween's completion starts the reverse tween with the arguments swapped, so the object
    /// swings between the two positions until DOKill ends the chain.
    /// </summary>
    void MyPingPongX(float from, float to, float moveTime)
    {
        objGame.transform.DOLocalMoveX(to, moveTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            MyPingPongX(to, from, moveTime);
        });
    }
    void MyPingPongY(float from, float to, float moveTime)
    {
        objGame1.transform.DOLocalMoveY(to, moveTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            MyPingPongY(to, from, moveTime);
        });
    }
    void OnEnable()
    {
        transform.SetSiblingIndex(99);
        RunWithUnity.GetInstance().Gaming();
        AudioManager.GetInstance().StopBGM();
        int_current = 0;
        int_handled = -1;
        // Kill running tweens before restarting them, so re-enabling does not stack a second
        // swinging chain on the same object.
        objGame.transform.DOKill();
        objGame1.transform.DOKill();

        MyPingPongX(-307, -362, 2);
        MyPingPongY(-458, -400, 3);
        if (GameManager.Instance.bool_class)
        {
            UIManager.GetInstance().CloseUIWindows(WindowName.ClassSelectWindow.ToString());
        }
    }
    void OnDisable()
    {
        objGame.transform.DOKill();
        objGame1.transform.DOKill();
    }
    void Update()
    {
        if (bool_update)
        {
            image_fill.fillAmount = aliyun.float_progress;
            text_update.text = aliyun.CurrentUpdateIndex + "/" + aliyun.CurrentUpdateCount;
        }
        else
        {
            // Nothing advances until a load has started and the game manager's bool_heart flag is
            // set.
            if (asyncOperation == null || !GameManager.Instance.bool_heart) return;
            int current = 0;
            // Unity holds progress at 0.9 while scene activation is blocked, so 0.9 counts as
            // done: progress 0.45 gives 45, and 0.9 gives 100.
            if (asyncOperation.progress < 0.9f)
            {
                current = (int)(asyncOperation.progress * 100);
            }
            else
            {
                current = 100;
            }
            // The bar climbs at most one percent per frame, so even an instant load takes 100
            // frames and passes every percent, so every registered step gets its turn.
            if (int_current < current)
            {
                int_current += 1;
            }
            if (int_current <= 100)
            {
                image_fill.fillAmount = int_current / 100f;
            }
            // A step registered at a percent runs once when the bar first reaches that percent.
            if (int_handled != int_current)
            {
                int_handled = int_current;
                handleLoadFuntion(int_current);
            }
            if (int_current == 100)
            {
                // Allowing activation lets the awaited operation finish, which resumes
                // LoadSceneAsync.
                asyncOperation.allowSceneActivation = true; ;
            }
        }

    }

    /// <summary>
    /// 执行加载时的方法
    /// </summary>
    /// <param name="param"></param>
    void handleLoadFuntion(int param)
    {
        if (funcDic != null)
        {
            // Exceptions thrown by a step are swallowed, so a failing step does not stop the bar
            // or the scene switch.
            try
            {
                LoadingFunction func;
                if (funcDic.TryGetValue(param, out func))
                {
                    func.funtion(func.param);
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// 异步加载场景
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    IEnumerator LoadSceneAsync(LGameMode mode)
    {
        asyncOperation = SceneManager.LoadSceneAsync(2);
        asyncOperation.allowSceneActivation = false;
        yield return asyncOperation;
        // Modes other than these three open no game window.
        switch (mode)
        {
            case LGameMode.TasteMode:
                OpenUIWindow(WindowName.TasteGameWindow.ToString());
                break;
            case LGameMode.PromotionMode:
                OpenUIWindow(WindowName.PromotionGameWindow.ToString());
                break;
            case LGameMode.DrumMode:
                OpenUIWindow(WindowName.DrumGameWindow.ToString());
                break;
        }
        // Resets the bar to empty after the scene is active, ready for the next load.
        int_current = 0;
        image_fill.fillAmount = int_current;
    }

    void LoadingNextScene(LGameMode param, Dictionary<int, LoadingFunction> dic = null)
    {
        funcDic = dic;
        // Reset so that a step registered at 0 percent runs again on this load.
        int_handled = -1;
        StartCoroutine(LoadSceneAsync(param));
    }

    public void LoadingNext(object[] obj)
    {
        bool_update = false;
        //判断是否下载乐谱和换肤
        if (aliyun.BoolUpdateVoice(GameManager.Instance.currentSongInfo.songId.ToString(), 1))
        {
            text_update.gameObject.Show();
            bool_update = true;
            object_loadTime.Hide();

            // While downloading, bool_update makes Update show download progress instead, and the
            // scene load starts only inside this callback.
            aliyun.DownLoadUpdateFile(() =>
                {
                    bool_update = false;
                    text_update.gameObject.Hide();
                    object_loadTime.Show();
                    // obj[0] must be an LGameMode and obj[1] a step table or null.
                    LoadingNextScene((LGameMode)obj[0], (Dictionary<int, LoadingFunction>)obj[1]);
                });
        }
        else
        {
            text_update.gameObject.Hide();
            object_loadTime.Show();
            LoadingNextScene((LGameMode)obj[0], (Dictionary<int, LoadingFunction>)obj[1]);
        }
    }
    #endregion
}
