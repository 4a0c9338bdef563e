/*
 * Acts as a lazily created hub for one song session. It loads a song's audio and MIDI through the
 * loading window, builds the note, bar and cursor lists for the chosen mode, and starts, pauses
 * and resumes playback together with game time and the metronome. Server replies for level,
 * homework, fee and PK records arrive at handlers here. Each handler checks code and message,
 * copies score and coin fields into the shared GameManager, then opens an end window or fires the
 * one-shot OnCompleteFunc. For A-B section practice it clears spawned objects, computes the
 * section's time window and rewinds MIDI before rebuilding. The rest instantiates drum-score
 * prefabs under a given parent.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using UnityMidi;

/// <summary>
/// A MonoBehaviour so it can run coroutines and call Instantiate and Destroy; a single instance is
/// created on demand by GetInstance rather than placed in a scene.
/// </summary>
public class CommonInterface : MonoBehaviour, IMsgReceiver, IMsgSender
{
    public Transform ClassDrumPar;

    /// <summary>
    /// One-shot continuation shared by the server handlers: each success path that uses it invokes
    /// it and then sets it back to null, so a caller must assign it again before each request that
    /// should trigger it.
    /// </summary>
    public static Action OnCompleteFunc = null;

    public delegate void IntDelegate(int data);

    /// <summary>
    /// Backing field for GetInstance; it stays null until the first call creates the GameObject.
    /// </summary>
    static CommonInterface instance;

    /// <summary>
    /// Per-line layout of the drum score, filled by DrumGameFunction or PromotionGameFuction once
    /// the MIDI data has loaded.
    /// </summary>
    public List<EveryLineInfo> everyLineList = new List<EveryLineInfo>();
    /// <summary>
    /// Preview layout built with a zero Y offset, set only by DrumGameFunction.
    /// </summary>
    public List<EveryLineInfo> previewList = new List<EveryLineInfo>();
    /// <summary>
    /// Cursor and bar lists are assigned by reference from HandleDrumSpectrum, so later changes to
    /// those lists show up here too.
    /// </summary>
    public List<CursorInfo> cursorList = new List<CursorInfo>();
    public List<BarMidiClass> barLineList = new List<BarMidiClass>();

    /// <summary>
    /// Creates the GameObject and component on the first call only; par is applied only then, so
    /// later calls ignore it and return the same instance.
    /// </summary>
    public static CommonInterface GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("CommonInterface");
            instance = go.AddComponent<CommonInterface>();
            if (par != null)
            {
                go.transform.parent = par;
            }
        }
        return instance;
    }

    /// <summary>
    /// 重置等待窗口时间
    /// </summary>
    public void ResetWaitWindow()
    {
        // Sends a ResetTime event through the message dispatcher; it only has an effect if the
        // wait window is listening.
        MsgDispatcher.SendEvent(this, WindowName.WaitWindow, "ResetTime", null);
    }

    /// <summary>
    /// 打开等待窗口
    /// </summary>
    public void OpenWaitWindow()
    {
        // Shows the window by its enum name, as every window call in this class does.
        UIManager.GetInstance().ShowUIWindow(WindowName.WaitWindow.ToString());
    }

    /// <summary>
    /// 打开提示窗口
    /// </summary>
    public void DisplayTips(TipName obj, string param1 = null, string param2 = null, string param3 = null)
    {
        // The window is shown before the event is sent so that it exists to receive OpenTip.
        UIManager.GetInstance().ShowUIWindow(WindowName.TipsWindow.ToString());
        // When param1 is null only the tip name is sent, so param2 and param3 are dropped even if
        // they are set.
        if (param1 != null)
        {
            object[] paramAry = SystemTool.GetObjectAry(obj, param1, param2, param3);
            MsgDispatcher.SendEvent(this, WindowName.TipsWindow, "OpenTip", paramAry);
        }
        else
        {
            MsgDispatcher.SendEvent(this, WindowName.TipsWindow, "OpenTip", new object[] { obj });
        }
    }

    /// <summary>
    /// 可跳转至购买会员界面的提示窗口
    /// </summary>
    public void DisplayVipTips(VipTipsName obj)
    {
        UIManager.GetInstance().ShowUIWindow(WindowName.VipTipsWindow.ToString());
        MsgDispatcher.SendEvent(this, WindowName.VipTipsWindow, "OpenVipTip", new object[] { obj });
    }


    /// <summary>
    /// 不受倍速影响延迟方法
    /// </summary>
    public void DelayDoRealTime(Action action, float time)
    {
        // The coroutine runs on this component, so destroying or disabling the CommonInterface
        // object stops pending delayed actions.
        StartCoroutine(DelayInvoke(action, time));
    }

    IEnumerator DelayInvoke(Action action, float time)
    {
        // Realtime waiting ignores Time.timeScale, so the action still fires while PauseGameSong
        // has set the time scale to 0.
        yield return new WaitForSecondsRealtime(time);
        action();
    }

    /// <summary>
    /// 获取midi速度
    /// </summary>
    public void MidiTempoFunction(string fileId, IntDelegate action)
    {
        // The local MIDI file is looked up as the local MIDI folder plus fileId plus the .ldmid
        // extension.
        string filePath = Singleton<AliYunManager>.Instance.midiFilePathLocal + fileId + ".ldmid";
        if (FileTool.BoolExistFile(filePath))
        {
            // Loads the file into the shared MidiPlayer with speed -1 and reads Tempo only in the
            // load callback, after the data is in place.
            MidiPlayer.GetInstance().LoadMidiData(filePath, -1, () =>
            {
                int tempo = (int)MidiPlayer.GetInstance().Tempo;
                // A tempo of 0 is replaced by 80, so the callback always gets a non-zero value;
                // for example a file whose Tempo reads 0 reports 80.
                if (tempo == 0)
                {
                    tempo = 80;
                }
                if (action != null)
                {
                    action(tempo);
                }
            });
        }
        else
        {
            // With no local file the callback runs at once with 80, so callers get the value
            // synchronously in this case and asynchronously in the other.
            int tempo = 80;
            if (action != null)
            {
                action(tempo);
            }
        }
    }

    /// <summary>
    /// 异步加载Midi文件
    /// </summary>
    public void LoadSongFile(string songName, string songId, int int_songSpeed, LGameMode objMode)
    {
        // Restores normal time in case a previous session ended while paused at time scale 0.
        Time.timeScale = 1;
        Singleton<GameManager>.Instance.ReSetMIDIData();

        if (Singleton<GameManager>.Instance.bool_levelMode || Singleton<GameManager>.Instance.bool_homework)
        {
            // Only level and homework sessions store songId on the current song info; other modes
            // keep whatever was there.
            Singleton<GameManager>.Instance.currentSongInfo.songId = songId;
        }

        string string_midi_path = Singleton<AliYunManager>.Instance.midiFilePathLocal + songId + ".ldmid";

        string string_audio_path = Singleton<AliYunManager>.Instance.oggFilePathLocal + songId + ".ogg";

        Singleton<GameManager>.Instance.string_songName = songName;
        LGameMode gameMode = objMode;
        int int_speed = 0;
        try
        {
            // If an OGG file exists the speed is forced to -1. Otherwise bool_audio is set and the
            // requested speed is used, with 0 mapped to -1. For example, no OGG and speed 100
            // gives 100; no OGG and speed 0 gives -1.
            if (Singleton<AliYunManager>.Instance.BoolExistOGG(songId + ".ogg"))
            {
                int_speed = -1;
            }
            else
            {
                Singleton<GameManager>.Instance.bool_audio = true;
                int_speed = int_songSpeed;
            }
            if (int_speed == 0)
            {
                int_speed = -1;
            }
            Singleton<GameManager>.Instance.bool_reFresh = false;
            // The loading steps are built before the mode is stored, but both are ready before the
            // loading window receives them.
            Dictionary<int, LoadingFunction> dic_function = LoadingGame(string_midi_path, int_speed, string_audio_path, gameMode);
            Singleton<GameLogicManager>.Instance.currentMode = gameMode;

            UIManager.GetInstance().ShowUIWindow(WindowName.LoadingWindow.ToString());
            // The mode and the step dictionary travel as one object array; the loading window
            // unpacks them.
            MsgDispatcher.SendEvent(this, WindowName.LoadingWindow, "LoadingNextScene", SystemTool.GetObjectAry(gameMode, dic_function));
        }
        catch
        {

        }
    }

    /// <summary>
    /// 进入游戏界面
    /// </summary>
    public void PlayGameSong()
    {
        // Only acts from the Stop state. If the player reports it is not ready after PlayMidi, the
        // state stays Stop, so the call can be repeated.
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Stop)
        {
            MidiPlayer.GetInstance().PlayMidi();
            if (MidiPlayer.GetInstance().IsReadyPlaying)
            {
                AudioManager.GetInstance().PlayGameVoice();
                Singleton<GameManager>.Instance.currentMidiState = MidiState.Play;
                if (Singleton<GameManager>.Instance.bool_barline)
                {
                    // Metronome volume scales with tempo and run speed; tempo 120 at run speed 1
                    // gives 120 / 96 × 1 = 1.25.
                    float volume = ((float)MidiPlayer.GetInstance().Tempo / 96f) * Singleton<GameManager>.Instance.runSpeed;
                    AudioManager.GetInstance().PlayMetronome(volume);
                }
            }
        }
    }

    /// <summary>
    /// 暂停歌曲
    /// </summary>
    public void PauseGameSong()
    {
        // Only acts while playing, so calling it again when paused or stopped does nothing.
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
        {
            AudioManager.GetInstance().PauseGameVoice();
            if (Singleton<GameManager>.Instance.bool_barline)
            {
                AudioManager.GetInstance().PauseMetronome();
            }
            MidiPlayer.GetInstance().PausePlayMidi();
            // Setting the time scale to 0 freezes scaled time for all game objects; only realtime
            // waits such as DelayDoRealTime keep running.
            Time.timeScale = 0;
            Singleton<GameManager>.Instance.currentMidiState = MidiState.Pause;
        }
    }

    /// <summary>
    /// 继续歌曲
    /// </summary>
    public void ContunieGameSong()
    {
        // Mirrors PauseGameSong in reverse: voice and metronome resume, time scale returns to 1,
        // then MIDI playback and the Play state.
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Pause)
        {
            AudioManager.GetInstance().PlayGameVoice();
            if (Singleton<GameManager>.Instance.bool_barline)
            {
                float volume = ((float)MidiPlayer.GetInstance().Tempo / 96f) * Singleton<GameManager>.Instance.runSpeed;
                AudioManager.GetInstance().PlayMetronome(volume);
            }
            Time.timeScale = 1;
            MidiPlayer.GetInstance().PlayMidi();
            Singleton<GameManager>.Instance.currentMidiState = MidiState.Play;
        }
    }

    /// <summary>
    /// 继续计时
    /// </summary>
    public void ContunieTimeStart()
    {
        // Routes the resume-timer event to the window of the current mode; modes other than these
        // three get no event.
        if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.TasteMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.TasteGameWindow, "ContunieTiming", null); ;
        }
        else if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.PromotionGameWindow, "ContunieTiming", null);
        }
        else if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.DrumGameWindow, "ContunieTiming", null);
        }
    }

    /// <summary>
    /// 进入后台
    /// </summary>
    public void BackGroundFuction()
    {
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
        {
            if (Singleton<GameManager>.Instance.bool_levelMode)
            {
                //保存关卡模式的当前状态
                EndSaveLevelMode(Singleton<GameManager>.Instance.midiFileDataList.Count * 2, 0, 0, 0, 0, 0);
            }
            else if (Singleton<GameManager>.Instance.IsPKMode)
            {
                //保存正在PK的状态
                EndSavePkRecord(2);
            }
            else if (Singleton<GameManager>.Instance.bool_baseskill)
            {
                BaseSkillWindow baw = (BaseSkillWindow)UIManager.GetInstance().GetWindowByName(WindowName.BaseSkillWindow.ToString());
                if (baw != null)
                {
                    baw.EndBaseKill();
                }
            }
            else if (Singleton<GameManager>.Instance.currentSongInfo.levelId != 191)
            {
                //普通模式不保存状态
                MidaFenGameNet.GetInstance().FeelInfo(2, EndFeeServer);
            }
            UIManager.GetInstance().ShowUIWindow(WindowName.PauseWindow.ToString());
        }
        // Called after the save so the state is still Play during the checks above; when the state
        // is not Play it does nothing.
        PauseGameSong();
        VideoWindow vw = (VideoWindow)UIManager.GetInstance().GetWindowByName(WindowName.VideoWindow.ToString());
        // Only an active video window is notified, so a hidden one keeps its state.
        if (vw != null && vw.gameObject.activeSelf)
        {
            vw.OnBackGroundRun();
        }
    }

    /// <summary>
    /// 处理音频文件
    /// </summary>
    /// <param name="currentMode">游戏模式</param>
    void HandleMidiFunction(LGameMode currentMode)
    {
        // Runs as the MIDI load callback, after the data is in the player; the voice setting is
        // chosen per song before the mode-specific lists are built.
        string songId = Singleton<GameManager>.Instance.currentSongInfo.songId.ToString();
        MidiPlayer.GetInstance().SetMidiVocie(Singleton<GameManager>.Instance.CheckSpeedState(songId));
        switch (currentMode)
        {
            case LGameMode.PromotionMode:
                MidiPlayer.GetInstance().ValrerelMidiFile();
                PromotionGameFuction();
                break;
            case LGameMode.TasteMode:
                MidiPlayer.GetInstance().ValrerelMidiFile();
                // Taste mode builds drum line data only when bar lines are shown; promotion and
                // drum modes always build their lists.
                if (Singleton<GameManager>.Instance.bool_barline)
                {
                    DrumGameFunction();
                }
                break;
            case LGameMode.DrumMode:
                MidiPlayer.GetInstance().ValrerelMidiFile();
                DrumGameFunction();
                break;
        }

    }

    /// <summary>
    /// 加载歌曲数据
    /// </summary>
    Dictionary<int, LoadingFunction> LoadingGame(string string_midi, int int_speed, string string_audio, LGameMode gameMode)
    {
        Dictionary<int, LoadingFunction> dic = new Dictionary<int, LoadingFunction>();
        {
            //加载音频
            LoadingFunction lff = new LoadingFunction(string_audio, LoadAudio);
            dic.Add(10, lff);
        }

        {
            //加载MIDI文件
            object[] prams = new object[]
            {
            string_midi,
            int_speed,
            string_audio,
            gameMode
            };
            LoadingFunction lff = new LoadingFunction(prams, LoadMidi);
            dic.Add(55, lff);
        }
        return dic;
    }

    /// <summary>
    /// 加载音频
    /// </summary>
    void LoadAudio(object audio_path)
    {
        // The argument is the boxed audio path stored by LoadingGame and must be a string.
        AudioManager.GetInstance().LoadExternalAudio((string)audio_path);
    }

    /// <summary>
    /// 加载Midi
    /// </summary>
    void LoadMidi(object obj)
    {
        object[] list = (object[])obj;
        // The mode is read only inside the callback, so HandleMidiFunction sees the data after
        // loading has finished.
        MidiPlayer.GetInstance().LoadMidiData((string)list[0], (int)list[1], () =>
        {
            HandleMidiFunction((LGameMode)list[3]);
        });
    }

    /// <summary>
    /// 歌曲排行榜
    /// </summary>
    public void SongRankInfo()
    {
        MidaFenGameNet.GetInstance().GetSongRank(SongRankSever);
    }

    /// <summary>
    /// On success it stores the leaderboard under key 1 and the player's own rank under key 2, then
    /// opens the game-over window. Dictionary.Add throws if either key is already present, so
    /// ClearSongRankData must run before another fetch.
    /// </summary>
    void SongRankSever(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            JsonData list = data["serviceInfo"];
            JsonData data1 = data["selfRank"];
            // Both parts are re-serialised to JSON and mapped with LitJson into typed objects.
            List<SongRankInfo> listSongRank = JsonMapper.ToObject<List<SongRankInfo>>(list.ToJson());
            UserSongRankInfo songrank = JsonMapper.ToObject<UserSongRankInfo>(data1.ToJson());
            Singleton<GameManager>.Instance.songRankDic.Add(1, listSongRank);
            Singleton<GameManager>.Instance.songRankDic.Add(2, songrank);
            ShowGameOverWindow(WindowName.GameOverWindow.ToString());
        }

    }

    /// <summary>
    /// 清空数据
    /// </summary>
    public void ClearSongRankData()
    {
        // The count check only avoids calling Clear on an empty dictionary; the end result is the
        // same either way.
        if (Singleton<GameManager>.Instance.songRankDic.Count > 0)
        {
            Singleton<GameManager>.Instance.songRankDic.Clear();
        }
    }
    /// <summary>
    /// 服务器接受截图数据
    /// </summary>
    public void EndSaveServer(JsonData data)
    {
        // Every handler here treats a reply as successful only when the code is "200" and the
        // message is "success"; any other reply changes nothing.
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            Singleton<GameManager>.Instance.userInfo.integral = int.Parse(data["integral"].ToString());
            Singleton<GameManager>.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());
            int int_ldCoin = int.Parse(data["ldCoin"].ToString());
            // Negative coin balances are stored as 0, so for example -5 from the server shows as
            // 0.
            if (int_ldCoin < 0)
            {
                int_ldCoin = 0;
            }
            Singleton<GameManager>.Instance.userInfo.ldCoin = int_ldCoin;
            // The level is recomputed after both integral values are updated, since it depends on
            // them.
            Singleton<GameManager>.Instance.CalculateLevel();

            if (OnCompleteFunc != null)
            {
                OnCompleteFunc();
                OnCompleteFunc = null;
            }
        }
    }

    /// <summary>
    /// 开始关卡模式返回结果
    /// </summary>
    public void StartLevelMode(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            // State 1 means the level can start; any other state shows the not-enough-money tip.
            int int_state = int.Parse(data["state"].ToString());
            if (int_state == 1)
            {
                Singleton<GameManager>.Instance.LevelModeSongInfo.studyRecordId = data["serviceInfo"].ToString();
                Singleton<GameManager>.Instance.userInfo.integral = int.Parse(data["integral"].ToString());
                int int_ldCoin = int.Parse(data["ldCoin"].ToString());
                if (int_ldCoin < 0)
                {
                    int_ldCoin = 0;
                }
                Singleton<GameManager>.Instance.userInfo.ldCoin = int_ldCoin;

                if (Singleton<GameManager>.Instance.levelModeInfo.levelModeId != 0)
                {
                    // The saved level state is cast directly to LGameMode, so only 1, 2 and 3 are
                    // accepted and their numeric values must line up with the enum's.
                    if (Singleton<GameManager>.Instance.levelModeInfo.state == 1 || Singleton<GameManager>.Instance.levelModeInfo.state == 2 || Singleton<GameManager>.Instance.levelModeInfo.state == 3)
                    {
                        LGameMode lgm = (LGameMode)Singleton<GameManager>.Instance.levelModeInfo.state;
                        // The prompt flag arrives as a string; only "1" turns bar lines on, and
                        // they must be set before LoadSongFile builds the mode's lists.
                        if (Singleton<GameManager>.Instance.levelModeInfo.prompt == "1")
                        {
                            Singleton<GameManager>.Instance.bool_barline = true;
                        }
                        else
                        {
                            Singleton<GameManager>.Instance.bool_barline = false;
                        }
                        Debug.LogError(Singleton<GameManager>.Instance.levelModeInfo.levelModeId.ToString());
                        // Level songs are loaded by the level id instead of a song id, with speed
                        // -1.
                        LoadSongFile(Singleton<GameManager>.Instance.levelModeInfo.name, Singleton<GameManager>.Instance.levelModeInfo.levelModeId.ToString(), -1, lgm);
                    }
                }
            }
            else
            {
                DisplayTips(TipName.lessMoney);
            }
        }
    }

    /// <summary>
    /// 关卡模式结束记录数据
    /// </summary>
    public void EndSaveLevelMode(int int_allScore, int int_score, int int_miss, int int_combo, int int_perfect, int int_good)
    {
        Singleton<GameManager>.Instance.LevelModeSongInfo.totalScore = int_allScore;
        Singleton<GameManager>.Instance.LevelModeSongInfo.score = int_score;
        Singleton<GameManager>.Instance.LevelModeSongInfo.miss = int_miss;
        Singleton<GameManager>.Instance.LevelModeSongInfo.maxCombo = int_combo;
        Singleton<GameManager>.Instance.LevelModeSongInfo.perfect = int_perfect;
        Singleton<GameManager>.Instance.LevelModeSongInfo.good = int_good;

        MidaFenGameNet.GetInstance().EndLevelMode(EndLevelModeServer);
    }

    /// <summary>
    /// On success the fields are read from serviceInfo and the level-end window opens. On a 400
    /// failure they are read from the top level of the reply, no window opens, and OnCompleteFunc
    /// runs instead.
    /// </summary>
    void EndLevelModeServer(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            JsonData jdJson = data["serviceInfo"];
            Singleton<GameManager>.Instance.LevelModeSongInfo.isPass = bool.Parse(jdJson["isPass"].ToString());
            if (Singleton<GameManager>.Instance.LevelModeSongInfo.isPass)
            {
                // The award is only read when the level was passed, so a failed attempt keeps any
                // previous award string.
                Singleton<GameManager>.Instance.LevelModeSongInfo.award = jdJson["award"].ToString();
            }
            Singleton<GameManager>.Instance.LevelModeSongInfo.myRank = int.Parse(jdJson["myRank"].ToString());

            Singleton<GameManager>.Instance.userInfo.integral = int.Parse(jdJson["integral"].ToString());
            Singleton<GameManager>.Instance.userInfo.totalIntegral = int.Parse(jdJson["totalIntegral"].ToString());
            int int_ldCoin = int.Parse(jdJson["ldCoin"].ToString());
            if (int_ldCoin < 0)
            {
                int_ldCoin = 0;
            }
            Singleton<GameManager>.Instance.userInfo.ldCoin = int_ldCoin;
            Singleton<GameManager>.Instance.CalculateLevel();
            ShowGameOverWindow(WindowName.LevelEndWindow.ToString());
        }
        else if (string_code == "400" && string_message == "failure")
        {

            Singleton<GameManager>.Instance.userInfo.integral = int.Parse(data["integral"].ToString());
            Singleton<GameManager>.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());
            Singleton<GameManager>.Instance.CalculateLevel();

            int int_ldCoin = int.Parse(data["ldCoin"].ToString());
            if (int_ldCoin < 0)
            {
                int_ldCoin = 0;
            }
            Singleton<GameManager>.Instance.userInfo.ldCoin = int_ldCoin;

            if (OnCompleteFunc != null)
            {
                OnCompleteFunc();
                OnCompleteFunc = null;
            }
        }
    }


    /// <summary>
    /// 开始返回数据
    /// </summary>
    public void StartFeeServer(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            int int_ldCoin = int.Parse(data["ldCoin"].ToString());
            int int_state = int.Parse(data["state"].ToString());
            if (int_ldCoin < 0)
            {
                int_ldCoin = 0;
            }
            Singleton<GameManager>.Instance.userInfo.ldCoin = int_ldCoin;
            // The callback runs for state 2, or for state 1 with a positive balance; state 1 with
            // 0 coins, for example, shows the not-enough-money tip.
            if ((int_state == 1 && int_ldCoin > 0) || int_state == 2)
            {
                if (OnCompleteFunc != null)
                {
                    OnCompleteFunc();
                    OnCompleteFunc = null;
                }
            }
            else
            {
                DisplayTips(TipName.lessMoney);
            }
        }
    }

    /// <summary>
    /// 关闭界面返回数据
    /// </summary>
    public void EndFeeServer(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            int int_ldCoin = int.Parse(data["ldCoin"].ToString());
            if (int_ldCoin < 0)
            {
                int_ldCoin = 0;
            }
            Singleton<GameManager>.Instance.userInfo.ldCoin = int_ldCoin;
            if (OnCompleteFunc != null)
            {
                OnCompleteFunc();
                OnCompleteFunc = null;
            }
        }
    }

    /// <summary>
    /// 打开游戏结束界面 LevelEndWindow GameOverWindow
    /// </summary>
    public void ShowGameOverWindow(string windowName)
    {
        // The game-over flag is set and the game voice stopped before the window opens; both the
        // level-end and the game-over windows use this path.
        Singleton<GameManager>.Instance.bool_gameOver = true;
        AudioManager.GetInstance().StopGameVoice();
        UIManager.GetInstance().ShowUIWindow(windowName);
    }

    /// <summary>
    /// 开始作业返回数据
    /// </summary>
    public void StartSaveHomework(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            // The record id is stored before loading so that EndSaveHomework can send it later.
            Singleton<GameManager>.Instance.songScoreInfo.recordId = data["recordId"].ToString();
            // As with levels, studyMode is cast to LGameMode only for values 1 to 3; the homework
            // is played at GameManager's current speed.
            if (Singleton<GameManager>.Instance.praticeSong.studyMode == 1 || Singleton<GameManager>.Instance.praticeSong.studyMode == 2 || Singleton<GameManager>.Instance.praticeSong.studyMode == 3)
            {
                LGameMode lgm = (LGameMode)Singleton<GameManager>.Instance.praticeSong.studyMode;
                LoadSongFile(Singleton<GameManager>.Instance.praticeSong.songName, Singleton<GameManager>.Instance.praticeSong.songId.ToString(), Singleton<GameManager>.Instance.speed, lgm);
            }
        }
        else if (string_code == "400")
        {
            // A 400 reply with message "1" means not enough money; any other 400 marks homework
            // for refresh and asks the start window to show its tip.
            if (string_message == "1")
            {
                DisplayTips(TipName.lessMoney);
            }
            else
            {
                Singleton<GameManager>.Instance.bool_refreshHomework = true;
                MsgDispatcher.SendEvent(this, WindowName.HomeworkStartWindow, "ShowTips", null);
            }
        }
    }

    /// <summary>
    /// 结束作业保存数据
    /// </summary>
    public void EndSaveHomework(int int_allScore, int int_score, int int_miss, int int_combo)
    {
        Singleton<GameManager>.Instance.songScoreInfo.totleScore = int_allScore;
        Singleton<GameManager>.Instance.songScoreInfo.songScore = int_score;
        Singleton<GameManager>.Instance.songScoreInfo.missCount = int_miss;
        Singleton<GameManager>.Instance.songScoreInfo.comboCount = int_combo;

        MidaFenGameNet.GetInstance().SaveHomeWork(2, Singleton<GameManager>.Instance.homeworkListInfo.homeworkId, EndSaveHomeworkServer);
    }

    void EndSaveHomeworkServer(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            JsonData jsData = data["serviceInfo"];
            // State and completion come from serviceInfo, while the point and coin totals come
            // from the top level of the reply.
            Singleton<GameManager>.Instance.int_state = int.Parse(jsData["state"].ToString());
            Singleton<GameManager>.Instance.int_complete = int.Parse(jsData["isComplete"].ToString());
            Singleton<GameManager>.Instance.userInfo.integral = int.Parse(data["integral"].ToString());
            Singleton<GameManager>.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());
            Singleton<GameManager>.Instance.userInfo.ldCoin = int.Parse(data["ldCoin"].ToString());
            Singleton<GameManager>.Instance.CalculateLevel();

            // The end window opens before OnCompleteFunc runs, so the callback can rely on the
            // window existing.
            UIManager.GetInstance().ShowUIWindow(WindowName.HomeworkEndWindow.ToString());

            if (OnCompleteFunc != null)
            {
                OnCompleteFunc();
                OnCompleteFunc = null;
            }
        }
    }

    /// <summary>
    /// Destroys every spawned bar line, fruit and, for class sessions, drum note object, then
    /// empties the lists. The lists are cleared after their loops end, because a foreach cannot
    /// change the collection it is reading.
    /// </summary>
    void ClearGameObjectData()
    {
        foreach (BarLineGameObject var in Singleton<GameManager>.Instance.barLineGameObject)
        {
            if (var != null)
            {
                Destroy(var.gameObject);
            }
        }
        Singleton<GameManager>.Instance.barLineGameObject.Clear();
        // The bar parent may not exist outside the game scene, so its children are destroyed only
        // when it is present.
        if (GameSceneFuction.tra_bar != null)
        {
            GameSceneFuction.tra_bar.gameObject.DestroyChild();
        }

        foreach (FruitGameObject var in Singleton<GameManager>.Instance.allTasteGameObject)
        {
            if (var != null)
            {
                Destroy(var.gameObject);
            }
        }
        Singleton<GameManager>.Instance.allTasteGameObject.Clear();

        foreach (FruitGameObject var in Singleton<GameManager>.Instance.showTasteGameObject)
        {
            if (var != null)
            {
                Destroy(var.gameObject);
            }
        }
        Singleton<GameManager>.Instance.showTasteGameObject.Clear();
        if (Singleton<GameManager>.Instance.bool_class)
        {
            for (int i = 0; i < Singleton<GameManager>.Instance.drumInfoListAll.Count; i++)
            {
                foreach (ClassMidiGameObject var in Singleton<GameManager>.Instance.drumInfoListAll[i])
                {
                    if (var != null)
                    {
                        Destroy(var.gameObject);
                    }
                }
            }
            foreach (string var in Singleton<GameManager>.Instance.drumShowInfoDic.Keys)
            {
                foreach (ClassMidiGameObject var1 in Singleton<GameManager>.Instance.drumShowInfoDic[var])
                {
                    if (var1 != null)
                    {
                        Destroy(var1.gameObject);
                    }
                }
            }

            // Drum lists are emptied in their own pass after all objects are destroyed. Clearing a
            // list stored as a dictionary value does not change the dictionary, so iterating its
            // keys stays valid.
            for (int i = 0; i < Singleton<GameManager>.Instance.drumInfoListAll.Count; i++)
            {
                Singleton<GameManager>.Instance.drumInfoListAll[i].Clear();
            }

            foreach (string var in Singleton<GameManager>.Instance.drumShowInfoDic.Keys)
            {
                Singleton<GameManager>.Instance.drumShowInfoDic[var].Clear();
            }
        }
    }

    /// <summary>
    /// 计算ab段的开始结束的时间
    /// </summary>
    public void HandleStartEndInfo()
    {
        Singleton<GameManager>.Instance.bool_ab = true;
        double start = 0;
        double end = 0;
        for (int i = 0; i < Singleton<HandleDrumSpectrum>.Instance.barAllList.Count; i++)
        {
            // The start is the start bar's time minus 4, clamped at 0. The end is the time of the
            // bar after the end bar, also minus 4; for example, bar 5 at 2004 gives a start of
            // 2000.
            if (Singleton<HandleDrumSpectrum>.Instance.barAllList[i].index == Singleton<GameManager>.Instance.int_ABStart)
            {
                start = Singleton<HandleDrumSpectrum>.Instance.barAllList[i].startTime - 4;
                if (start <= 0)
                {
                    start = 0;
                }
            }

            if (Singleton<HandleDrumSpectrum>.Instance.barAllList[i].index == Singleton<GameManager>.Instance.int_ABEnd + 1)
            {
                end = Singleton<HandleDrumSpectrum>.Instance.barAllList[i].startTime - 4;
            }
        }

        // If the end bar is the last bar there is no following bar, so the end becomes the song's
        // total time. The list must not be empty here, since its last element is read directly.
        if (Singleton<HandleDrumSpectrum>.Instance.barAllList[Singleton<HandleDrumSpectrum>.Instance.barAllList.Count - 1].index == Singleton<GameManager>.Instance.int_ABEnd)
        {
            end = MidiPlayer.GetInstance().TotalTime;
        }

        Singleton<GameManager>.Instance.double_ABStartTime = start;
        Singleton<GameManager>.Instance.double_ABEndTime = end;

        // The repeat count is not incremented in promotion mode.
        if (Singleton<GameLogicManager>.Instance.currentMode != LGameMode.PromotionMode)
        {
            Singleton<GameManager>.Instance.int_countAB++;
        }
        // The perfect count is added to the total before the per-section counts are reset, so the
        // total covers every completed pass.
        Singleton<GameManager>.Instance.int_totalScoreAB += Singleton<GameManager>.Instance.int_perfectAB;
        Singleton<GameManager>.Instance.int_perfectAB = 0;
        Singleton<GameManager>.Instance.int_missAB = 0;
        Singleton<GameManager>.Instance.int_goodAB = 0;
        MsgDispatcher.SendEvent(this, WindowName.ABWindow, "ShowABInfo", new object[] { 1 });
        // Lead-in before the section: 4.5 by default and 3 in drum mode, multiplied by 1000 below.
        float int_area = 4.5f;

        switch (Singleton<GameLogicManager>.Instance.currentMode)
        {
            case LGameMode.TasteMode:
                TasteGameWindow tgw = (TasteGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.TasteGameWindow.ToString());
                if (tgw != null)
                {
                    tgw.ABDanReset();
                }
                break;
            case LGameMode.DrumMode:
                int_area = 3;
                DrumGameWindow dgw = (DrumGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.DrumGameWindow.ToString());
                if (dgw != null)
                {
                    dgw.ABDanReset();
                }
                break;
            case LGameMode.PromotionMode:
                PromotionGameWindow pgw = (PromotionGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.PromotionGameWindow.ToString());
                if (pgw != null)
                {
                    pgw.ABDanReset();
                }

                break;
        }

        // A start of 10000 with a lead-in of 4.5 rewinds to 10000 - 4500 = 5500. A start of 3000
        // is within the lead-in, so playback rewinds to 0.
        if (start > int_area * 1000)
        {
            Singleton<GameManager>.Instance.int_lastTime = (int)(start - int_area * 1000);
        }
        else
        {
            Singleton<GameManager>.Instance.int_lastTime = 0;
        }
        MidiPlayer.GetInstance().ResetTime(Singleton<GameManager>.Instance.int_lastTime);
    }

    /// <summary>
    /// 重新生成AB段界面
    /// </summary>
    public void CreatABGameObject()
    {
        ClearGameObjectData();

        HandleStartEndInfo();

        for (int i = 0; i < Singleton<GameManager>.Instance.midiFileDataList.Count; i++)
        {
            // Both ends of the window are inclusive, and each note keeps its index in the full
            // MIDI list.
            if (Singleton<GameManager>.Instance.midiFileDataList[i].time >= Singleton<GameManager>.Instance.double_ABStartTime
                && Singleton<GameManager>.Instance.midiFileDataList[i].time <= Singleton<GameManager>.Instance.double_ABEndTime)
            {
                GameSceneFuction.gameSceneFuction.CreateFruitGameObjectObj(Singleton<GameManager>.Instance.midiFileDataList[i], Singleton<GameManager>.Instance.allTasteGameObject, i);
            }
        }
        List<BarMidiClass> list = Singleton<HandleDrumSpectrum>.Instance.ElicitBarNote(Singleton<GameManager>.Instance.int_ABStart, Singleton<GameManager>.Instance.int_ABEnd);
        Singleton<HandleDrumSpectrum>.Instance.ElicitLineNote(list, MidiNoteConfig.improvePosY, MidiNoteConfig.improvePosXS, MidiNoteConfig.improvePosXE, false);

        // Bar lines are spawned only when shown, from the simple bar list prepared by
        // HandleDrumSpectrum.
        if (Singleton<GameManager>.Instance.bool_barline)
        {
            for (int i = 0; i < Singleton<HandleDrumSpectrum>.Instance.barSimpleList.Count; i++)
            {
                CreatTasteBarLineGameObject(Singleton<HandleDrumSpectrum>.Instance.barSimpleList[i], Singleton<GameManager>.Instance.barLineGameObject);
            }
        }
    }

    /// <summary>
    /// AB段页面处理
    /// </summary>
    public void ABSongThing()
    {
        // A paused song is resumed first so the rebuilt section plays straight away.
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Pause)
        {
            ContunieGameSong();
        }
        MsgDispatcher.SendEvent(this, WindowName.ABWindow, "ShowABInfo", new object[] { 1 });
        if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
        {
            // Drum mode builds its section through the scene with PromotionMode as the mode
            // argument. Promotion mode does the same and then also builds the fruit notes.
            GameSceneFuction.gameSceneFuction.CreatDrumABGameObject(Singleton<GameManager>.Instance.int_ABStart, Singleton<GameManager>.Instance.int_ABEnd, LGameMode.PromotionMode);
        }
        else if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.TasteMode)
        {
            CreatABGameObject();
        }
        else if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
        {
            GameSceneFuction.gameSceneFuction.CreatDrumABGameObject(Singleton<GameManager>.Instance.int_ABStart, Singleton<GameManager>.Instance.int_ABEnd, LGameMode.PromotionMode);
            CreatABGameObject();
        }
    }

    /// <summary>
    /// 结束保存PK记录
    /// </summary>
    public void EndSavePkRecord(int type)
    {
        // Type 1 saves a finished match and then fetches the rank; type 2 saves an unfinished one.
        // Any other value sends nothing.
        if (type == 1)
        {
            MidaFenGameNet.GetInstance().EndSavePkRecord(EndSavePKComplete);
        }
        else if (type == 2)
        {
            MidaFenGameNet.GetInstance().EndSavePkRecord(EndSavePKUnComplete);
        }
    }
    /// <summary>
    /// 保存pk已完成
    /// </summary>
    void EndSavePKComplete(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            JsonData jsData = data["serviceInfo"];
            Singleton<GameManager>.Instance.userInfo.integral = int.Parse(jsData["integral"].ToString());
            Singleton<GameManager>.Instance.userInfo.totalIntegral = int.Parse(jsData["totalIntegral"].ToString());
            Singleton<GameManager>.Instance.userInfo.ldCoin = int.Parse(jsData["ldCoin"].ToString());
            Singleton<GameManager>.Instance.CalculateLevel();

            // The rank request uses the PK record id kept in the game manager; its reply opens the
            // PK end window.
            MidaFenGameNet.GetInstance().GetPKRankInfo(Singleton<GameManager>.Instance.pkSongInfo.studyRecordId, RankPKInfo);
        }
    }

    /// <summary>
    /// pk排行数据
    /// </summary>
    void RankPKInfo(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            JsonData jsData = data["serviceInfo"];
            List<PKRankInfo> listPK = JsonMapper.ToObject<List<PKRankInfo>>(jsData.ToJson());
            UIManager.GetInstance().ShowUIWindow(WindowName.PKEndWindow.ToString());
            // The window opens before InitData is sent so it can receive the rank list.
            MsgDispatcher.SendEvent(this, WindowName.PKEndWindow, "InitData", SystemTool.GetObjectAry(1, listPK));
        }
    }

    /// <summary>
    /// PK未完成
    /// </summary>
    void EndSavePKUnComplete(JsonData data)
    {
        string string_code = data["code"].ToString();
        string string_message = data["message"].ToString();
        if (string_code == "200" && string_message == "success")
        {
            JsonData jsData = data["serviceInfo"];
            int int_result = int.Parse(jsData["result"].ToString());
            Singleton<GameManager>.Instance.userInfo.integral = int.Parse(jsData["integral"].ToString());
            Singleton<GameManager>.Instance.userInfo.totalIntegral = int.Parse(jsData["totalIntegral"].ToString());
            Singleton<GameManager>.Instance.userInfo.ldCoin = int.Parse(jsData["ldCoin"].ToString());
            // After an unfinished match the player is returned to the PK window once the totals
            // are updated.
            UIManager.GetInstance().ShowUIWindow(WindowName.PKWindow.ToString());
            Singleton<GameManager>.Instance.CalculateLevel();
        }
    }

    /// <summary>
    /// 初始化按照行存储的List
    /// </summary>
    void DrumGameFunction()
    {
        // ElicitAllLineNote runs first with drum positions. everyLineList then holds the result of
        // the later ElicitLineNote call over all bars, and the preview is built from the same bars
        // with a zero Y offset.
        everyLineList = Singleton<HandleDrumSpectrum>.Instance.ElicitAllLineNote(MidiNoteConfig.drumPosY, MidiNoteConfig.drumPosXS, MidiNoteConfig.drumPosXE);
        previewList = Singleton<HandleDrumSpectrum>.Instance.ElicitLineNote(Singleton<HandleDrumSpectrum>.Instance.barAllList, new float[] { 0f, 0, 0 }, MidiNoteConfig.drumPosXS, MidiNoteConfig.drumPosXE, true);
        everyLineList = Singleton<HandleDrumSpectrum>.Instance.ElicitLineNote(Singleton<HandleDrumSpectrum>.Instance.barAllList, MidiNoteConfig.drumPosY, MidiNoteConfig.drumPosXS, MidiNoteConfig.drumPosXE, false);
        cursorList = Singleton<HandleDrumSpectrum>.Instance.cursorList;
        barLineList = Singleton<HandleDrumSpectrum>.Instance.barAllList;
    }

    /// <summary>
    /// 提升
    /// </summary>
    void PromotionGameFuction()
    {
        // Promotion mode uses its own position constants and builds no preview list.
        everyLineList = Singleton<HandleDrumSpectrum>.Instance.ElicitAllLineNote(MidiNoteConfig.improvePosY, MidiNoteConfig.improvePosXS, MidiNoteConfig.improvePosXE);
        cursorList = Singleton<HandleDrumSpectrum>.Instance.cursorList;
        barLineList = Singleton<HandleDrumSpectrum>.Instance.barAllList;
    }

    /// <summary>
    /// 生成简单品鉴模式的barline小节线
    /// </summary>
    /// <param name="data">位置数据</param>
    /// <param name="list">小节线集合</param>
    public void CreatTasteBarLineGameObject(BarSimpleClass data, List<BarLineGameObject> list)
    {
        string path = "BarLine/BarLine";
        // The prefab is instantiated inactive and named after its bar index, so later code can
        // show it at the right time or find it by name.
        GameObject go = Instantiate(Resources.Load(path) as GameObject);
        go.SetActive(false);
        go.name = data.index.ToString();
        go.transform.SetParent(GameSceneFuction.tra_bar);

        BarLineGameObject fgo = go.AddComponent<BarLineGameObject>();
        // The bar line is added to the caller's list so ClearGameObjectData can destroy it later.
        fgo.Init(go.transform, data);

        list.Add(fgo);

        // Only taste and promotion modes move the bar line and all its children to layer 8.
        if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.TasteMode || Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
        {
            ChangeLayer(go.transform, 8);
        }
    }

    /// <summary>
    /// 生成Barline小节线预制体
    /// </summary>
    /// <param name="param">位置数据信息</param>
    /// <param name="param1">行数据信息</param>
    /// <param name="par">父节点</param>
    public void CreateDrumBarLineGameObject(BarMidiClass param, EveryLineInfo param1, Transform par)
    {
        // A lineValue of -1 means the bar has no line position, so nothing is spawned.
        if (param.lineValue != -1)
        {
            Vector3 vec = new Vector3();
            // For example, barPosX 100, lineValue 2 and currentValue 50 give x = 100 + 2 × 50 + 20
            // = 220.
            vec.x = param1.barPosX + param.lineValue * param1.currentValue + 20;
            vec.y = param1.posY;
            vec.z = 0;
            string string_path = ResoursePath.Prefab_Drum + "other/barLine";
            Vector3 vec1 = Vector3.one / 2;
            CloneGameObject(string_path, vec, vec1, par);
        }
    }

    /// <summary>
    /// 生成休止符预制体
    /// </summary>
    /// <param name="param">休止符对象集合</param>
    public void CreateRestGameObject(List<NoteRestInfo> param, Transform param1)
    {
        // Each rest uses its own prefab path and precomputed position at half scale.
        for (int i = 0; i < param.Count; i++)
        {

            Vector3 vec1 = Vector3.one / 2;
            CloneGameObject(param[i].picturePath, param[i].realPos, vec1, param1);
        }
    }

    /// <summary>
    /// 生成打拍子节拍分子分母预制体
    /// </summary>
    /// <param name="param">节拍分子</param>
    /// <param name="param1">节拍分母</param>
    /// <param name="par">父节点</param>
    public void CreatePatGameObject(int param, int param1, Vector3 objPos, Transform par)
    {
        // Prefabs are chosen by the numbers themselves; 3 over 4 loads number/3 at y - 16 and
        // number/4 at y + 16.
        string string_path = ResoursePath.Prefab_Drum + "number/";
        string string_father = string_path + param;
        string string_child = string_path + param1;
        Vector3 vec_father = new Vector3(objPos.x, objPos.y - 16, 0);
        Vector3 vec_child = new Vector3(objPos.x, objPos.y + 16, 0);
        CloneGameObject(string_father, vec_father, Vector3.one / 2, par);
        CloneGameObject(string_child, vec_child, Vector3.one / 2, par);
    }


    /// <summary>
    /// 生成一个文本Text预制体
    /// </summary>
    public void CreateNumberGameObject(string value, Vector3 objPos, Vector3 objScale, Transform par)
    {
        string string_path = ResoursePath.Prefab_Drum + "other/number";
        GameObject tag = CloneGameObject(string_path, objPos, objScale, par);
        // The prefab must carry a UI Text component, otherwise GetComponent returns null here.
        tag.GetComponent<Text>().text = value;
    }

    /// <summary>
    /// 生成End红点预制体
    /// </summary>
    /// <param name="param">位置数据</param>
    /// <param name="par">父节点</param>
    public void CreateEndLineGameObject(EveryLineInfo param, Transform par)
    {
        string string_path = ResoursePath.Prefab_Drum + "other/end";
        // Promotion mode uses a fixed Y of -23 and an offset of 5, while other modes use the
        // line's Y and an offset of 19.
        if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
        {
            CloneGameObject(string_path, new Vector3(param.endPosX - 5, -23, 0),Vector3.one/2, par);
        }
        else
        {
            CloneGameObject(string_path, new Vector3(param.endPosX - 19, param.posY, 0),Vector3.one/2, par);
        }
    }

    /// <summary>
    /// 生成连音预制体
    /// </summary>
    /// <param name="BatMIDIClass">连音所在的音符</param>
    /// <param name="par">父节点</param>
    public void CreateLedatoLineGameObject(BatMIDIClass BatMIDIClass, EveryLineInfo param, Transform par)
    {
        // Only the first legato entry of a note is drawn; a note without legatos spawns nothing.
        if (BatMIDIClass.legatoList.Count > 0)
        {
            LegatoNumber leagto = BatMIDIClass.legatoList[0];
            Vector3 vec = new Vector3();
            // The horizontal offset depends on whether the number sits below or above the note
            // (negative or non-negative relative Y); the Y position then adds 5.
            if (leagto.relativePos.y < 0)
            {
                vec.x = BatMIDIClass.realPos.x + leagto.relativePos.x * param.currentValue + 20.238096f;
            }
            else
            {
                vec.x = BatMIDIClass.realPos.x + leagto.relativePos.x * param.currentValue + 28.333334f;
            }
            vec.y = param.posY + leagto.relativePos.y+5f;
            vec.z = 0;
            string string_path = ResoursePath.Prefab_Drum + "number/" + leagto.legatoNumber;
            CloneGameObject(string_path, vec, new Vector3(0.4f, 0.4f, 1f), par);
        }
    }

    /// <summary>
    /// Sets the layer on the object and recursively on every descendant, since a Unity layer
    /// applies to one GameObject only.
    /// </summary>
    public void ChangeLayer(Transform param, int param1)
    {
        param.gameObject.layer = param1;
        foreach (Transform par in param.transform)
        {
            ChangeLayer(par, param1);
        }
    }

    /// <summary>
    /// 生成连接线
    /// </summary>
    /// <param name="param">ConnectLine类集合</param>
    /// <param name="param1">父节点</param>
    public void CreateLineGameObject(List<ConnectLine> param, Transform param1)
    {
        if (param.Count > 0)
        {
            for (int i = 0; i < param.Count; i++)
            {
                var pre_font = Resources.Load(param[i].picturePath, typeof(GameObject));
                GameObject go = Instantiate(pre_font) as GameObject;
                go.transform.SetParent(param1);
                go.transform.localPosition = param[i].pos;
                // The left and right pieces keep full scale; every other line prefab is halved.
                if (param[i].picturePath != ResoursePath.Prefab_Drum + "other/left" && param[i].picturePath != ResoursePath.Prefab_Drum + "other/right")
                {
                    go.transform.localScale = Vector3.one / 2;
                }
                else
                {
                    go.transform.localScale = Vector3.one;
                }
                // The width is the line's real length plus 2 and the height is the prefab's own
                // height plus 3; length 40 with height 10 gives 42 by 13.
                float height = go.GetComponent<RectTransform>().sizeDelta.y + 3;
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(param[i].realLength + 2, height);
            }
        }
    }

    /// <summary>
    /// 加载预制
    /// </summary>
    /// <param name="gameObjectPath">物体路径</param>
    /// <param name="selfPos">物体位置</param>
    /// <param name="objPar">父节点</param>
    public GameObject CloneGameObject(string gameObjectPath, Vector3 selfPos, Vector3 objScale, Transform objPar)
    {
        var pre_font = Resources.Load(gameObjectPath, typeof(GameObject));
        GameObject go = Instantiate(pre_font) as GameObject;
        // The object is parented first so that the scale and position set next are relative to the
        // parent, not to world space.
        go.transform.SetParent(objPar);
        go.transform.localScale = objScale;
        go.transform.localPosition = selfPos;
        return go;
    }

}
