/*
 * Pause menu shown during play, with restart, continue and exit buttons whose effect depends on
 * GameManager's mode flags. Each handler checks the flags in a fixed order, level mode first, then
 * homework, then the rest, so the first set flag wins. Where a result must be saved first, the
 * handler puts the next step in CommonInterface.OnCompleteFunc and then makes the end-save call;
 * the restart, resume or navigation happens only inside that continuation. OnEnable hides the
 * button a mode does not allow, and OnDisable shows both again.
 */
using UnityEngine;
using DG.Tweening;

public class PauseWindow : BaseUIWindow
{
    #region 组件
    private GameObject btn_ReStart;
    private GameObject btn_Continue;
    private GameObject btn_Exit;
    #endregion

    void Awake()
    {
        // Unlike the HideOther windows, this one is Fixed, uses Normal show mode and belongs to
        // the game scene.
        CurrentUIType.uiWindowType = UIWindowType.Fixed;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.Scene = LGameScene.Game;
        btn_ReStart = transform.Find("1/New").gameObject;
        btn_Continue = transform.Find("1/Continue").gameObject;
        btn_Exit = transform.Find("1/Exit").gameObject;
        EventTriggerListener.Get(btn_ReStart).onUp = go =>
        {
            if (Singleton<GameManager>.Instance.bool_levelMode == true)
            {
                CloseUIWindow();
                MidaFenGameNet.GetInstance().StartLevelMode(CommonInterface.GetInstance().StartLevelMode);
            }
            else if (Singleton<GameManager>.Instance.bool_homework)
            {
                // Homework restart: the continuation closes every window and starts a new homework
                // save. The end-save call gets twice the midiFileDataList count together with the
                // score, misses and max combo.
                CommonInterface.OnCompleteFunc = () =>
                {
                    UIManager.GetInstance().CloseAllWindow();
                    MidaFenGameNet.GetInstance().SaveHomeWork(1, Singleton<GameManager>.Instance.homeworkListInfo.homeworkId,
                        CommonInterface.GetInstance().StartSaveHomework);
                };
                CommonInterface.GetInstance().EndSaveHomework(Singleton<GameManager>.Instance.midiFileDataList.Count * 2,
                    Singleton<GameManager>.Instance.int_gameScore, Singleton<GameManager>.Instance.int_miss,
                    Singleton<GameManager>.Instance.int_maxCombo);
            }
            else if (Singleton<GameManager>.Instance.bool_login == true)
            {
                // Logged-in restart ends the current record save, using the class rank list in
                // class mode, and starts a new one from the continuation.
                if (Singleton<GameManager>.Instance.bool_class)
                {
                    CommonInterface.OnCompleteFunc = () =>
                {
                    CloseUIWindow();
                    MidaFenGameNet.GetInstance().ClassSaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
                };
                    MidaFenGameNet.GetInstance().ClassSaveRecordEnd(Singleton<GameManager>.Instance.classRankList,
                        CommonInterface.GetInstance().EndSaveServer);
                }
                else
                {
                    CommonInterface.OnCompleteFunc = () =>
                        {
                            CloseUIWindow();
                            MidaFenGameNet.GetInstance().SaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
                        };
                    MidaFenGameNet.GetInstance().SaveRecordEnd(CommonInterface.GetInstance().EndSaveServer);
                }
            }
            else
            {
                // Without login, the current song is reloaded from currentSongInfo with its name,
                // its id as text, its speed and its study type cast to LGameMode.
                GameManager staticValue = Singleton<GameManager>.Instance;
                CommonInterface.GetInstance().LoadSongFile(staticValue.currentSongInfo.songName,
                    staticValue.currentSongInfo.songId.ToString(), staticValue.currentSongInfo.songSpeed,
                    (LGameMode)staticValue.currentSongInfo.studyType);
            }
        };
        EventTriggerListener.Get(btn_Continue).onUp = go =>
        {
            // For level id 191, on WebGL or in class mode, play resumes at once; in every other
            // case FeelInfo is requested first and the continuation resumes play.
            if (Singleton<GameManager>.Instance.currentSongInfo.levelId == 191 || Application.platform == RuntimePlatform.WebGLPlayer || Singleton<GameManager>.Instance.bool_class)
            {
                CloseUIWindow();
                CommonInterface.GetInstance().ContunieTimeStart();
            }
            else
            {
                CommonInterface.OnCompleteFunc = () =>
            {
                CloseUIWindow();
                CommonInterface.GetInstance().ContunieTimeStart();
            };
                MidaFenGameNet.GetInstance().FeelInfo(1, CommonInterface.GetInstance().StartFeeServer);
            }
        };
        EventTriggerListener.Get(btn_Exit).onUp = go =>
            {
                // Exit order: level mode opens LevelConditionWindow, homework saves and then
                // reopens HomeWorkSongWindow, AB mode sends ClearData to ABWindow, a logged-in
                // player's record is saved before returning, and otherwise the return happens at
                // once.
                if (Singleton<GameManager>.Instance.bool_levelMode)
                {
                    OpenUIWindow(WindowName.LevelConditionWindow.ToString());
                }
                else if (Singleton<GameManager>.Instance.bool_homework)
                {
                    CommonInterface.OnCompleteFunc = () =>
                    {
                        UIManager.GetInstance().CloseAllWindow();
                        OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());
                    };
                    CommonInterface.GetInstance().EndSaveHomework(Singleton<GameManager>.Instance.midiFileDataList.Count * 2,
                        Singleton<GameManager>.Instance.int_gameScore, Singleton<GameManager>.Instance.int_miss,
                        Singleton<GameManager>.Instance.int_maxCombo);
                }
                else if (Singleton<GameManager>.Instance.bool_ab)
                {
                    // In AB mode the exit only sends the event; this window opens nothing itself.
                    MsgDispatcher.SendEvent(this, WindowName.ABWindow.ToString(), "ClearData", null);
                }
                else if (Singleton<GameManager>.Instance.bool_login == true)
                {
                    if (Singleton<GameManager>.Instance.bool_class)
                    {
                        CommonInterface.OnCompleteFunc = () =>
                        {
                            // ChooseWindowName is set in OnEnable by screens such as
                            // MyResultWindow and MyShopWindow, so the player goes back to the last
                            // of those opened.
                            OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                        };
                        MidaFenGameNet.GetInstance().ClassSaveRecordEnd(Singleton<GameManager>.Instance.classRankList,
                            CommonInterface.GetInstance().EndSaveServer);
                    }
                    else
                    {
                        CommonInterface.OnCompleteFunc = () =>
                        {
                            OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                        };
                        MidaFenGameNet.GetInstance().SaveRecordEnd(CommonInterface.GetInstance().EndSaveServer);
                    }
                }
                else
                {
                    OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                }
            };
    }

    void OnEnable()
    {
        // Child 1 holds the three buttons and is shown on every opening.
        transform.Find("1").gameObject.Show();
        //如果是闯关模式，则不显示继续按钮
        if (Singleton<GameManager>.Instance.bool_levelMode == true)
        {
            btn_Continue.Hide();
        }
        else if (Singleton<GameManager>.Instance.bool_ab)
        {
            // Restart is hidden in AB mode only when level mode is off, since the checks exclude
            // each other.
            btn_ReStart.Hide();
        }
    }

    void OnDisable()
    {
        // Both buttons are restored on disable, so a button hidden for one mode does not stay
        // hidden at the next opening.
        btn_Continue.Show();
        btn_ReStart.Show();
    }
}
