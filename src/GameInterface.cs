/*
 * Serves as the game's central bridge between UI windows, MIDI and audio playback, and server
 * replies, reached through the lazily created singleton from GetInstance. Loading a song builds
 * two loader steps that LoadingWindow runs: one loads the audio file, and the other loads the MIDI
 * file and then runs mode-specific analysis. Playback moves through the shared
 * MIDIGlobalSetting.Midi_State from UnPlay to Play and between Play and Pause, with Time.timeScale
 * at 0 while paused and back at 1 on resume or load. Most server handlers take a JsonData reply,
 * act on code "200" with "success", update GameManager's coins, integral and gold, then open the
 * next window or fire static one-shot callbacks. AB replay clears spawned objects, computes the
 * section's time window and lead-in, rewinds the MIDI player and rebuilds notes and bar lines for
 * that section.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
using UnityMidi;

/// <summary>
/// Every MsgDispatcher.SendEvent call here passes this object as the sender.
/// </summary>
public class GameInterface : MonoBehaviour, IMsgReceiver, IMsgSender
{
    public string url;
    public delegate void ProcessingDataOne(JsonData data);
    /// <summary>
    /// Callback type for GetSongTempo; it receives the tempo as an int, or 80 when no usable tempo
    /// is found.
    /// </summary>
    public delegate void OnGetSpeed(int data);

    /// <summary>
    /// Assigned only in GetInstance, so a GameInterface added to a scene some other way is not
    /// registered here.
    /// </summary>
    private static GameInterface instance = null;

    public bool isGetConfirmEnd = false;
    /// <summary>
    /// Both fields are filled from praticeResultInfo by EndSaveHomework and keep their last values
    /// until the next successful homework save.
    /// </summary>
    public int state = 0;
    public int isComplete = 0;
    /// <summary>
    /// Set to true by StartSaveHomework when the server answers 400 with a message other than "1";
    /// nothing in this class resets it.
    /// </summary>
    public bool isShua = false;
    public bool isCanClickCollect = true;
    public string SearchTex = string.Empty;
    /// <summary>
    /// Static one-shot callbacks: each handler that runs one invokes it and then sets it to null,
    /// so a registration fires at most once and later handlers find null.
    /// </summary>
    public static System.Action openPauseWindow;
    public static System.Action openPauseHomeworkWindow;
    public static System.Action GetFee;

    private static System.Action Action;


    /// <summary>
    /// 获取单例
    /// </summary>
    public static GameInterface GetInstance(Transform par = null)
    {
        // The first call, or the first call after the object is destroyed (Unity's null check
        // treats a destroyed object as null), builds a new GameObject. par is applied only at that
        // moment, so later calls with a different parent do not move it.
        if (instance == null)
        {
            GameObject obj = new GameObject("GameInterface");
            instance = obj.AddComponent<GameInterface>();
            if (par != null)
            {
                obj.transform.parent = par;
            }

        }
        return instance;
    }

    /// <summary>
    /// 重置加载框的显示时间
    /// </summary>
    public void ResetWaitWindow()
    {
        // Only tells the loading tip window to restart its timer; it does not open the window,
        // which OpenWaitWindow does.
        MsgDispatcher.SendEvent(this, WindowName.LoadDataTipWindow, "ResetTime");
    }
    /// <summary>
    /// 打开加载框
    /// </summary>
    public void OpenWaitWindow()
    {
        UIManager.GetInstance().ShowUIWindow(WindowName.LoadDataTipWindow.ToString());
    }

    /// <summary>
    /// 打开提示窗口
    /// </summary>
    public void OpenTips(TipName obj, string param1 = null, string param2 = null, string param3 = null)
    {
        UIManager.GetInstance().ShowUIWindow(WindowName.TipsWindow.ToString());
        if (param1 != null)
        {
            // With extra text, the tip name and all three strings travel as one object array. When
            // param1 is null, only the tip name is sent, so param2 and param3 are dropped even if
            // given.
            object[] list = SystemTool.GetObjectAry(obj, param1, param2, param3);

            MsgDispatcher.SendEvent(this, WindowName.TipsWindow, "OpenTip", list);
        }
        else
        {
            MsgDispatcher.SendEvent(this, WindowName.TipsWindow, "OpenTip", obj);
        }
    }

    /// <summary>
    /// 打开VIP提示窗口
    /// </summary>
    public void OpenVipTips(VipTipsName obj)
    {
        UIManager.GetInstance().ShowUIWindow(WindowName.VipTipsWindow.ToString());
        MsgDispatcher.SendEvent(this, WindowName.VipTipsWindow, "OpenVipTip", obj);
    }

    /// <summary>
    /// 获取速度
    /// </summary>
    public void GetSongTempo(string file_name, OnGetSpeed action)
    {

        // Looks for <file_name>.mid in the local MIDI folder. When the file exists, the callback
        // runs from LoadMidiData's completion callback; when it does not, it runs directly in this
        // call with the default 80.
        string midiFile = AliYunDownload.Instance.midiFilePathLocal + file_name + ".mid";
        if (FileTool.IsExistFile(midiFile))
        {
            MidiPlayer.GetInstance().LoadMidiData(midiFile, -1, () => {

                // Tempo is truncated to int, and 0 is treated as missing: 96.7 gives 96, while 0
                // gives 80.
                int speed = (int)MidiPlayer.GetInstance().Tempo;
                if (speed == 0)
                {
                    speed = 80;
                }


                if (action != null)
                {
                    action.Invoke(speed);
                }
            });
        }
        else
        {
            int speed = 80;
            if (action != null)
            {
                action.Invoke(speed);
            }
        }

    }

    /// <summary>
    /// 延时执行
    /// </summary>
    public void DelayDo(System.Action _action, float _time)
    {
        // Runs as a coroutine on this component, so it stops if the GameInterface object is
        // destroyed or deactivated before the delay ends.
        StartCoroutine(DelayInvokeDo(_action, _time));
    }

    private IEnumerator DelayInvokeDo(System.Action _action, float _time)
    {
        // Waits in real time, so the delay still elapses while PauseMidi has Time.timeScale at 0.
        yield return new WaitForSecondsRealtime(_time);
        // Invoked without a null check, so passing a null action throws when the delay ends.
        _action.Invoke();
    }

    private void Update()
    {
    }

    /// <summary>
    /// 加载音频
    /// </summary>
    private void Loading_Audio(object audio_path)
    {
        // Receives the audio path stored in the preacher built by Loading_Game; an argument that
        // is not a string throws InvalidCastException.
        AudioManager.GetInstance().LoadExternalAudio((string)audio_path);
    }

    /// <summary>
    /// 加载Midi
    /// </summary>
    private void Loading_Midi(object obj)
    {
        // Unpacks the array built in Loading_Game: [0] MIDI path, [1] tempo (-1 when an OGG
        // exists), [2] audio path, [3] game mode. The casts depend on that exact order.
        object[] list = (object[])obj;
        MidiPlayer.GetInstance().LoadMidiData((string)list[0], (int)list[1], () =>
        {
            // Analysis starts only from the completion callback, after LoadMidiData reports it has
            // finished.
            AnalyzeMidi((EGameMode)list[3]);
        });
    }

    /// <summary>
    /// 解析Midi
    /// </summary>
    private void AnalyzeMidi(EGameMode state)
    {

        // The voice is set from the current song's speed state before any analysis. The song id
        // comes from currentSongInfo, which LoadGameFile overwrites in the mission, one-more and
        // homework flows.
        string song_id = GameManager.Instance.currentSongInfo.songId.ToString();
        MidiPlayer.GetInstance().SetMidiVocie(GameManager.Instance.CheckSpeedState(song_id));

        // Animal mode reuses the fruit MIDI analysis and then runs the pro-style load. Fruit mode
        // builds its further data only when bar lines are on. Any other mode does nothing after
        // setting the voice.
        switch (state)
        {
            case EGameMode.AnimalMode:
                MidiPlayer.GetInstance().AnalysisFruitMidi();
                GameModeManager.LoadAndProAnalysisMidi();
                break;
            case EGameMode.FruitMode:

                MidiPlayer.GetInstance().AnalysisFruitMidi();
                if (GameManager.Instance.isBarLine)
                {
                    Debug.LogError("是否进来！！");
                    GameModeManager.LoadAndAnalysisMidi();
                }
                break;
            case EGameMode.ProMode:
                MidiPlayer.GetInstance().AnalysisProMidi();
                GameModeManager.LoadAndAnalysisMidi();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 加载游戏
    /// </summary>
    private Dictionary<int, LoadingPreacher> Loading_Game(string midi_path, int midi_temop, string audio_path, EGameMode game_mode)
    {

        // Builds the loader steps handed to LoadingWindow, keyed by int. The audio step gets a
        // random key from 10 to 19 (Unity's int Range excludes the max) and the MIDI step gets 50,
        // so the two Add calls can never collide.
        Dictionary<int, LoadingPreacher> list = new Dictionary<int, LoadingPreacher>();

        LoadingPreacher l = new LoadingPreacher(audio_path, Loading_Audio);
        list.Add(UnityEngine.Random.Range(10, 20), l);

        // Packed as one object array because the loader callback takes a single object;
        // Loading_Midi reads it back by index.
        object[] loadlist = new object[] { midi_path, midi_temop, audio_path, game_mode };

        LoadingPreacher r = new LoadingPreacher(loadlist, Loading_Midi);
        list.Add(50, r);
        return list;
    }

    /// <summary>
    /// 加载游戏文件
    /// </summary>
    public void LoadGameFile(string songName, string songId, int songSpeed, EGameMode studyType)
    {
        // Normal time is restored because PauseMidi leaves Time.timeScale at 0. The shared MIDI
        // settings are then reset before a new song loads.
        Time.timeScale = 1;
        MIDIGlobalSetting.ReSet_MIDI();
        if (MacroPara.isMission || GameManager.Instance.isOneMore || GameManager.Instance.isHomework)
        {


            // In the mission, one-more and homework flows, the current song id is replaced by this
            // songId. int.Parse runs outside the try, so a non-numeric id throws to the caller
            // instead of being logged.
            GameManager.Instance.currentSongInfo.songId = int.Parse(songId);
        }

        string midiFile = AliYunDownload.Instance.midiFilePathLocal + songId + ".mid";
        string OggFile = AliYunDownload.Instance.oggFilePathLocal + songId + ".ogg";

        MacroPara.songName = songName;
        EGameMode mode = studyType;
        int speed = 0;
        // Exceptions thrown inside this block are only logged. Every step after the throwing line
        // is skipped, including opening LoadingWindow.
        try
        {
            // When an OGG exists for the song, -1 is passed as the tempo. Without one, audio is
            // marked ready at once and the caller's songSpeed is passed on: songSpeed 90 without
            // an OGG sends 90 to LoadMidiData.
            if (AliYunDownload.Instance.isExistOGG(songId + ".ogg"))
            {

                speed = -1;//此值只做为术语守恒才赋值-1；

            }
            else
            {
                MIDIGlobalSetting.isReady_Audio = true;
                speed = songSpeed;
            }

            GameManager.Instance.isReset = false;
            var preacher = Loading_Game(midiFile, speed, OggFile, mode);
            MusicGameManager.Instance.MGMode = mode;
            Debug.LogError(MusicGameManager.Instance.MGMode);
            UIManager.GetInstance().ShowUIWindow(WindowName.LoadingWindow.ToString());
            // LoadingWindow receives the mode and the loader dictionary as one object array and
            // runs both steps.
            MsgDispatcher.SendEvent(this, WindowName.LoadingWindow, "LoadingNextScene", SystemTool.GetObjectAry(mode, preacher));
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

    }

    //由调用开始命令开始解析歌谱
    public void PlayMidiAndAudio()
    {

        // Playback starts only from UnPlay. MidiCurTime_isPlay is raised before PlayMidi and
        // lowered again by ActualBeginGame once playback really begins.
        if (MIDIGlobalSetting.Midi_State == EMidiState.UnPlay)
        {
            MIDIGlobalSetting.MidiCurTime_isPlay = true;
            MidiPlayer.GetInstance().PlayMidi();
            ActualBeginGame();//此处为实际加载游戏。解决音乐与游戏不同步问题

        }
        else
        {
            Debug.LogError("Now midi is Playing!");
        }
    }
    /// <summary>
    /// 在此处才加载开始游戏。不可更改游戏开始顺序
    /// </summary>
    public void ActualBeginGame()
    {
        // If the player is not ready yet, nothing changes: Midi_State stays UnPlay and
        // MidiCurTime_isPlay stays true, so audio start and the Play state wait for a later
        // ActualBeginGame call.
        if (MidiPlayer.GetInstance().IsReadyPlaying)
        {
            // Audio is started and the state switched only here, which ties the audio start to the
            // moment the MIDI player reports it is ready.
            AudioManager.GetInstance().PlayOrder();
            MIDIGlobalSetting.Midi_State = EMidiState.Play;
            MIDIGlobalSetting.MidiCurTime_isPlay = false;
        }
    }

    //暂停歌谱同后台
    public void PauseMidi()
    {
        // Only a playing song is paused. The order is audio, then MIDI, then freezing game time,
        // and Midi_State becomes Pause, which MidiContunieOrder requires.
        if (MIDIGlobalSetting.Midi_State == EMidiState.Play)
        {
            AudioManager.GetInstance().PauseOrder();
            MidiPlayer.GetInstance().PausePlayMidi();
            Time.timeScale = 0;

            MIDIGlobalSetting.Midi_State = EMidiState.Pause;
        }
        else
        {
            Debug.LogError("Now midi not Playing!");
        }


    }
    /// <summary>
    /// 手机切换到后台时
    /// </summary>
    public void OnBackGround()
    {
        // When a song is playing, the current result is reported first, by flow. A mission sends
        // the MIDI note count as the total score with every other figure 0. PK saves an incomplete
        // record. Other songs, except level 6, request fee settlement with GetFeeEndServer as the
        // callback.
        if (MIDIGlobalSetting.Midi_State == EMidiState.Play)
        {

            if (MacroPara.isMission)
            {
                GetConfirmScores(MIDIGlobalSetting.List_MidiData.Count, 0, 0, 0, 0, 0);
            }
            else if (GameManager.Instance.IsPKMode)
            {
                GameInterface.GetInstance().EndSavePkRecord(2);
            }
            else
            {
                if (GameManager.Instance.currentSongInfo.levelId != 6)
                {
                    MidaFenGameNet.GetInstance().GetFeelInfo(2, GetFeeEndServer);
                }
            }
            UIManager.GetInstance().ShowUIWindow(WindowName.PauseWindow.ToString());
        }
        // Runs whether or not a song is playing; when not in Play, it only logs.
        PauseMidi();
    }

    /// <summary>
    /// 继续游戏计时
    /// </summary>
    public void ContunieMidi()
    {

        // Only forwards ContunieTiming to the window of the current mode; MIDI and audio are
        // resumed separately by MidiContunieOrder.
        if (MusicGameManager.Instance.MGMode == EGameMode.FruitMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "ContunieTiming");
        }
        else if (MusicGameManager.Instance.MGMode == EGameMode.AnimalMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.AnimalGameWindow, "ContunieTiming");
        }
        else if (MusicGameManager.Instance.MGMode == EGameMode.ProMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.ProGameWindow, "ContunieTiming");
        }
    }

    /// <summary>
    /// 歌谱继续
    /// </summary>
    public void MidiContunieOrder()
    {

        // Resuming mirrors PauseMidi and works only from Pause: audio first, then game time back
        // to 1, then MIDI, then state Play.
        if (MIDIGlobalSetting.Midi_State == EMidiState.Pause)
        {
            AudioManager.GetInstance().PlayOrder();
            Time.timeScale = 1;
            MidiPlayer.GetInstance().PlayMidi();

            MIDIGlobalSetting.Midi_State = EMidiState.Play;
        }
        else
        {
            Debug.LogError("Now midi not Pause!");
        }
    }



    /// <summary>
    /// 退出
    /// </summary>
    /// <param name="data"></param>
    public void SaveEndServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        // As in the other handlers, success needs both code "200" and message "success"; any other
        // reply changes nothing here.
        if (code == "200" && message == "success")
        {

            GameManager.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            GameManager.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());

            // The server's sum becomes goldCoin, floored at 0: a sum of -15 stores 0, and a sum of
            // 30 stores 30.
            int gold = int.Parse(data["sum"].ToString());
            if (gold < 0)
            {
                gold = 0;
            }
            GameManager.Instance.userInfo.goldCoin = gold;
            // The level is recalculated after coins and integral are updated. The pause-window
            // callback then fires once and is cleared.
            GameManager.Instance.CalculateLevel();
            if (openPauseWindow != null)
            {
                openPauseWindow();
                openPauseWindow = null;
            }
        }
    }
    //歌曲排行榜信息
    public void GetServerRankInfo()
    {
        // Requests the song rank with type 1; AllSongRank handles the reply.
        MidaFenGameNet.GetInstance().GetSongRank(1, AllSongRank);
    }
    private void AllSongRank(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData pkRankInfo = data["songRankInfo"];
            JsonData selfRank = data["selfRank"];
            List<SongRankInfo> songRankList = JsonMapper.ToObject<List<SongRankInfo>>(pkRankInfo.ToJson());
            UserSongRankInfo userRank = JsonMapper.ToObject<UserSongRankInfo>(selfRank.ToJson());
            // Results are stored under the fixed keys 1 (song list) and 2 (own rank).
            // Dictionary.Add throws if either key is already there, so ClearRankInfo must run
            // before another rank reply can be stored.
            GameManager.Instance.songRankDic.Add(1, songRankList);
            GameManager.Instance.songRankDic.Add(2, userRank);
            // The game-over window opens only after the rank data is stored.
            ShowGameOverWindow(WindowName.GameOverWindow.ToString());
        }
    }
    //清除保存的歌曲信息
    public void ClearRankInfo()
    {
        // Emptying the rank dictionary frees keys 1 and 2 for the next AllSongRank reply.
        if (GameManager.Instance.songRankDic.Count > 0)
        {
            GameManager.Instance.songRankDic.Clear();

        }
    }
    //挑战开始进入游戏
    public void SaveConfirmStart(JsonData data)
    {

        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            int state = int.Parse(data["state"].ToString());

            // State 1 means the challenge entry was accepted; any other state shows the
            // not-enough-money tip.
            if (state == 1)
            {
                GameManager.Instance.confirmSongInfo.studyRecordId = data["studyRecordId"].ToString();
                GameManager.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
                int gold = int.Parse(data["sum"].ToString());
                if (gold < 0)
                {
                    gold = 0;
                }

                GameManager.Instance.userInfo.goldCoin = gold;

                // gameState picks the mode: 1 fruit, 2 animal, 3 pro, each loaded with -1 as the
                // song speed. A gameId of 0, or any other gameState, loads nothing.
                if (GameManager.Instance.confirmInfo.gameId != 0)
                {
                    if (GameManager.Instance.confirmInfo.gameState == 1)
                    {
                        LoadGameFile(GameManager.Instance.confirmInfo.gameName, GameManager.Instance.confirmInfo.gameId.ToString(), -1, EGameMode.FruitMode);
                    }
                    else if (GameManager.Instance.confirmInfo.gameState == 2)
                    {
                        LoadGameFile(GameManager.Instance.confirmInfo.gameName, GameManager.Instance.confirmInfo.gameId.ToString(), -1, EGameMode.AnimalMode);
                    }
                    else if (GameManager.Instance.confirmInfo.gameState == 3)
                    {
                        LoadGameFile(GameManager.Instance.confirmInfo.gameName, GameManager.Instance.confirmInfo.gameId.ToString(), -1, EGameMode.ProMode);
                    }
                }
            }
            else
            {
                OpenTips(TipName.lessMoney);
            }
        }
    }
    /// <summary>
    /// 获取积分
    /// </summary>
    public void GetConfirmScores(int totalScore, int songScore, int miss, int combo, int perfect, int good)
    {


        // The figures are stored on confirmSongInfo, and then the end-of-challenge request is sent
        // with SaveConfirmEnd as its reply handler.
        GameManager.Instance.confirmSongInfo.totalScore = totalScore;
        GameManager.Instance.confirmSongInfo.score = songScore;
        GameManager.Instance.confirmSongInfo.miss = miss;
        GameManager.Instance.confirmSongInfo.maxCombo = combo;
        GameManager.Instance.confirmSongInfo.perfect = perfect;
        GameManager.Instance.confirmSongInfo.good = good;
        MidaFenGameNet.GetInstance().EndCorfirmRecord(SaveConfirmEnd);

    }
    public void SaveConfirmEnd(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData gameRecordInfo = data["gameRecordInfo"];
            // isPass is parsed from its string form. isExistence is read only on a pass; otherwise
            // it keeps its earlier value.
            GameManager.Instance.confirmSongInfo.isPass = bool.Parse(gameRecordInfo["isPass"].ToString());
            if (GameManager.Instance.confirmSongInfo.isPass)
            {
                GameManager.Instance.confirmSongInfo.isExistence = gameRecordInfo["isExistence"].ToString();
            }
            GameManager.Instance.confirmSongInfo.myRank = int.Parse(gameRecordInfo["myRank"].ToString());

            GameManager.Instance.userInfo.gameCoin = int.Parse(gameRecordInfo["gameCoin"].ToString());
            GameManager.Instance.userInfo.totalIntegral = int.Parse(gameRecordInfo["totalIntegral"].ToString());
            int gold = int.Parse(gameRecordInfo["sum"].ToString());
            if (gold < 0)
            {
                gold = 0;
            }

            GameManager.Instance.userInfo.goldCoin = gold;
            GameManager.Instance.CalculateLevel();
            // On success, the confirm end window opens through ShowGameOverWindow, which also
            // stops audio.
            ShowGameOverWindow(WindowName.ConfirmEndWindow.ToString());
        }
        else if (code == "400" && message == "failure")
        {
            GameManager.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            GameManager.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());
            GameManager.Instance.CalculateLevel();
            int gold = int.Parse(data["sum"].ToString());

            if (gold < 0)
            {
                gold = 0;
            }

            GameManager.Instance.userInfo.goldCoin = gold;

            if (openPauseWindow != null)
            {
                openPauseWindow();
                openPauseWindow = null;
            }
        }
    }
    public void GetFeeStartServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            int gold = int.Parse(data["sum"].ToString());

            int state = int.Parse(data["state"].ToString());//1有钱    2VIP

            if (gold < 0)
            {
                gold = 0;
            }

            GameManager.Instance.userInfo.goldCoin = gold;
            // Play is allowed for state 1 with gold above 0 after the floor, for state 2, or when
            // the song's classTypeId is 6. For example, state 1 with sum -3 floors to 0 and shows
            // the not-enough-money tip. When allowed, both one-shot callbacks fire and are
            // cleared.
            if ((state == 1 && gold > 0) || state == 2 || GameManager.Instance.currentSongInfo.classTypeId == 6)
            {
                if (openPauseWindow != null)
                {
                    openPauseWindow();
                    openPauseWindow = null;
                }

                if (GetFee != null)
                {
                    GetFee();
                    GetFee = null;
                }
            }
            else
            {
                GameInterface.GetInstance().OpenTips(TipName.lessMoney);
            }
        }

    }
    public void GetFeeEndServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            // Floors sum at 0 and, on success, fires the one-shot pause-window callback;
            // OnBackGround passes this method as its fee callback.
            int gold = int.Parse(data["sum"].ToString());
            if (gold < 0)
            {
                gold = 0;
            }
            GameManager.Instance.userInfo.goldCoin = gold;

            if (openPauseWindow != null)
            {
                openPauseWindow();
                openPauseWindow = null;
            }
        }
    }

    //结束时
    public void OpenGameOverWindow()
    {
        ShowGameOverWindow(WindowName.GameOverWindow.ToString());
    }
    /// <summary>
    /// Shared by every end-of-song window: it flags a normal finish, stops audio, opens the given
    /// window and clears isOver_Midi.
    /// </summary>
    private void ShowGameOverWindow(string windowName)
    {
        MacroPara.isNormalOver = true;
        AudioManager.GetInstance().StopOrder();

        UIManager.GetInstance().ShowUIWindow(windowName);
        MIDIGlobalSetting.isOver_Midi = false;
    }

    public void QuitClassRoom(JsonData data)
    {
        // Ignores the response and drops the socket connection.
        SocketUnity.GetInstance().Disconnect();
    }

    #region 作业
    //开始保存作业
    public void StartSaveHomework(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            // recordId is kept for the homework save. studyMode 1, 2 and 3 load fruit, animal and
            // pro mode with GameManager's speed; any other value loads nothing.
            GameManager.Instance.songScoreInfo.recordId = data["recordId"].ToString();

            switch (GameManager.Instance.praticeSong.studyMode)
            {
                case 1:
                    LoadGameFile(GameManager.Instance.praticeSong.songName, GameManager.Instance.praticeSong.songId.ToString(), GameManager.Instance.speed, EGameMode.FruitMode);
                    break;
                case 2:
                    LoadGameFile(GameManager.Instance.praticeSong.songName, GameManager.Instance.praticeSong.songId.ToString(), GameManager.Instance.speed, EGameMode.AnimalMode);
                    break;
                case 3:
                    LoadGameFile(GameManager.Instance.praticeSong.songName, GameManager.Instance.praticeSong.songId.ToString(), GameManager.Instance.speed, EGameMode.ProMode);
                    break;
            }

        }
        else if (code == "400")
        {
            // A 400 with message "1" means not enough money. Any other 400 message sets isShua and
            // asks HomeworkStartWindow to show its tip.
            if (message == "1")
            {
                GameInterface.GetInstance().OpenTips(TipName.lessMoney);
            }
            else
            {
                isShua = true;
                MsgDispatcher.SendEvent(this, WindowName.HomeworkStartWindow, "ShowTips");

            }
        }
    }
    public void GetHomewprkScores(int totleScore, int songScore, int miss, int combo)
    {
        GameManager.Instance.songScoreInfo.totleScore = totleScore;
        GameManager.Instance.songScoreInfo.songScore = songScore;
        // missCount is derived as totleScore minus songScore, so 120 and 100 give 20; the miss
        // argument is only logged.
        GameManager.Instance.songScoreInfo.missCount = totleScore - songScore;
        GameManager.Instance.songScoreInfo.comboCount = combo;
        Debug.LogError("totleScore==" + totleScore);
        Debug.LogError("miss==" + miss);
        // Saves with type 2 and the current homework id; EndSaveHomework handles the reply.
        MidaFenGameNet.GetInstance().SavePratice(2, GameManager.Instance.homeworkListInfo.homeworkId, EndSaveHomework);
    }
    //作业结束
    public void EndSaveHomework(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData resultInfo = data["praticeResultInfo"];
            // state and isComplete go to this object's public fields. sum is stored as goldCoin as
            // is, without the floor at 0 used in the fee and confirm handlers.
            state = int.Parse(resultInfo["state"].ToString());
            isComplete = int.Parse(resultInfo["isComplete"].ToString());




            GameManager.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            GameManager.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());
            GameManager.Instance.userInfo.goldCoin = int.Parse(data["sum"].ToString());

            GameManager.Instance.CalculateLevel();
            // The end window opens before the homework pause callback fires once and is cleared.
            UIManager.GetInstance().ShowUIWindow(WindowName.HomeworkEndWindow.ToString());
            if (openPauseHomeworkWindow != null)
            {
                openPauseHomeworkWindow();
                openPauseHomeworkWindow = null;
            }
        }
    }
    #endregion

    #region AB段重刷

    private void ClearSomthing()
    {
        //消除原有的方块
        foreach (MidiGameObject item in MIDIGlobalSetting.List_ShowedMidiObj)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        MIDIGlobalSetting.List_ShowedMidiObj.Clear();

        foreach (BarObject item in MIDIGlobalSetting.List_ShowBarLineObj)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        MIDIGlobalSetting.List_ShowBarLineObj.Clear();
        foreach (BarObject item in MIDIGlobalSetting.List_ABDanBarLineObj)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        MIDIGlobalSetting.List_ABDanBarLineObj.Clear();
        foreach (BarObject item in MIDIGlobalSetting.List_ABShowBarLineObj)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        MIDIGlobalSetting.List_ABShowBarLineObj.Clear();
        foreach (MidiGameObject item in MIDIGlobalSetting.List_ABDanMidiObj)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        MIDIGlobalSetting.List_ABDanMidiObj.Clear();

        foreach (MidiGameObject item in MIDIGlobalSetting.List_ABDanShowedMidiObj)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        MIDIGlobalSetting.List_ABDanShowedMidiObj.Clear();


    }

    /// <summary>
    /// Reads ResPath.ABStart and ABEnd, so both must be set first. It indexes the last bar, so
    /// barMidiInfoList must not be empty.
    /// </summary>
    public void SetSomething()
    {
        //赋值起点终点  

        GameManager.Instance.isAB = true;

        double startTime = 0;
        double endTIme = 0;

        for (int i = 0; i < MusicScoreAnalysis.Instance.barMidiInfoList.Count; i++)
        {

            if (MusicScoreAnalysis.Instance.barMidiInfoList[i].index == ResPath.ABStart)
            {
                // Start is the ABStart bar's beginTime minus 5, floored at 0. End is the beginTime
                // of the bar after ABEnd, minus 5. If no bar matches, the value stays 0.
                startTime = MusicScoreAnalysis.Instance.barMidiInfoList[i].beginTime - 5;
                if (startTime <= 0)
                {
                    startTime = 0;
                }
            }
            if (MusicScoreAnalysis.Instance.barMidiInfoList[i].index == ResPath.ABEnd + 1)
            {
                endTIme = MusicScoreAnalysis.Instance.barMidiInfoList[i].beginTime - 5;
            }
        }
        // When ABEnd is the last bar there is no following bar, so the end becomes the MIDI
        // player's total time.
        if (MusicScoreAnalysis.Instance.barMidiInfoList[MusicScoreAnalysis.Instance.barMidiInfoList.Count - 1].index == ResPath.ABEnd)
        {
            endTIme = MidiPlayer.GetInstance().TotalTime;
        }

        ResPath.ABStartTime = startTime;
        ResPath.ABEndTime = endTIme;
        //赋值AB段播出次数
        if (MusicGameManager.Instance.MGMode != EGameMode.AnimalMode)
        {
            // The replay count rises for fruit and pro mode but not for animal mode. The last
            // pass's perfect count is added to ABDan_TotleScore before the per-pass counts reset
            // to 0.
            MIDIGlobalSetting.ABDan_Count++;
        }
        MIDIGlobalSetting.ABDan_TotleScore += MIDIGlobalSetting.ABDan_Perfect;

        //置零AB结果
        MIDIGlobalSetting.ABDan_Perfect = 0;
        MIDIGlobalSetting.ABDan_Miss = 0;
        MIDIGlobalSetting.ABDan_Good = 0;

        // The info window is closed first if it is loaded, so it is shown fresh on each pass.
        if (UIManager.GetInstance().IsLoadWindow(WindowName.ABShowInfoWindow.ToString()))
        {
            UIManager.GetInstance().CloseUIWindows(WindowName.ABShowInfoWindow.ToString());
        }
        UIManager.GetInstance().ShowUIWindow(WindowName.ABShowInfoWindow.ToString());


        // Lead-in before the AB start: 4.5 by default, 5 in any one-more mode, and 3 in pro mode
        // otherwise.
        float lastSecond = 4.5f;
        switch (MusicGameManager.Instance.MGMode)
        {
            case EGameMode.FruitMode:
                if (GameManager.Instance.isOneMore)
                {
                    lastSecond = 5f;
                }
                FruitGameWindow fruitWindow = (FruitGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.FruitGameWindow.ToString());
                if (fruitWindow != null)
                {
                    fruitWindow.ABDanReset();
                }

                break;
            case EGameMode.ProMode:
                if (GameManager.Instance.isOneMore)
                {
                    lastSecond = 5f;
                }
                else
                {
                    lastSecond = 3f;
                }
                ProGameWindow proWindow = (ProGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.ProGameWindow.ToString());
                if (proWindow != null)
                {
                    proWindow.ABDanReset();
                }
                break;
            case EGameMode.AnimalMode:
                if (GameManager.Instance.isOneMore)
                {
                    lastSecond = 5f;
                }
                AnimalGameWindow animalWindow = (AnimalGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.AnimalGameWindow.ToString());
                if (animalWindow != null)
                {
                    animalWindow.ABDanReset();
                }
                break;
            default:
                break;
        }
        // lastTime is the start minus the lead-in scaled by 1000, floored at 0. For example,
        // startTime 12000 in pro mode without one-more gives 12000 - 3000 = 9000, while startTime
        // 3000 with the 4.5 default gives 0.
        if (startTime > lastSecond * 1000)
        {
            ResPath.lastTime = (int)(startTime - lastSecond * 1000);

        }
        else
        {
            ResPath.lastTime = 0;
        }

        // The MIDI player is rewound to lastTime, so playback resumes one lead-in ahead of the
        // section.
        MidiPlayer.GetInstance().ResetTime(ResPath.lastTime);

    }

    public void CreatABPractice()
    {
        // The order matters: old objects are cleared, and then SetSomething sets ABStartTime and
        // ABEndTime, which the note filter below reads.
        GameManager.Instance.isABExercise = false;
        ClearSomthing();
        SetSomething();
        //创建该AB段的键盘信息
        for (int i = 0; i < MIDIGlobalSetting.List_MidiData.Count; i++)
        {
            //判断是否在AB段内

            if (MIDIGlobalSetting.List_MidiData[i].time >= ResPath.ABStartTime && MIDIGlobalSetting.List_MidiData[i].time <= ResPath.ABEndTime)
            {
                GameModeManager.gameModeManager.CreateObj(MIDIGlobalSetting.List_MidiData[i],  MIDIGlobalSetting.List_ABDanMidiObj, i);
            }
        }

        List<BarMidiInfo> tempList = MusicScoreAnalysis.Instance.GetBarInfo(ResPath.ABStart, ResPath.ABEnd);
        // Line info for the AB bars is computed with the animal-mode positions. Bar lines are then
        // created from barLineInfoList only when bar lines are on.
        MusicScoreAnalysis.Instance.CaculateLineMidiInfo(tempList, MidiPosition.YPostionAni, MidiPosition.XStartPositionAni, MidiPosition.XEndPostionPAni);

        if (GameManager.Instance.isBarLine)
        {
            //生成相应小节对象

            for (int i = 0; i < MusicScoreAnalysis.Instance.barLineInfoList.Count; i++)
            {
                GameModeManager.gameModeManager.CreatBarLine(MusicScoreAnalysis.Instance.barLineInfoList[i], MIDIGlobalSetting.List_ABDanBarLineObj);
            }
        }
    }

    public void ABSongThing()
    {

        // A paused song is resumed before the section is rebuilt.
        if (MIDIGlobalSetting.Midi_State == EMidiState.Pause)
        {
            GameInterface.GetInstance().MidiContunieOrder();
        }

        UIManager.GetInstance().CloseUIWindows(WindowName.ABWindow.ToString());
        if (UIManager.GetInstance().IsLoadWindow(WindowName.ABShowInfoWindow.ToString()))
        {
            UIManager.GetInstance().CloseUIWindows(WindowName.ABShowInfoWindow.ToString());
        }
        UIManager.GetInstance().ShowUIWindow(WindowName.ABShowInfoWindow.ToString());
        // Pro uses CreatProABPractice alone and fruit uses CreatABPractice alone. Animal calls
        // both, the pro version first.
        if (MusicGameManager.Instance.MGMode == EGameMode.ProMode)
        {
            GameModeManager.gameModeManager.CreatProABPractice(ResPath.ABStart, ResPath.ABEnd, EGameMode.ProMode);
        }
        else if (MusicGameManager.Instance.MGMode == EGameMode.FruitMode)
        {
            GameInterface.GetInstance().CreatABPractice();
        }
        else if (MusicGameManager.Instance.MGMode == EGameMode.AnimalMode)
        {
            GameModeManager.gameModeManager.CreatProABPractice(ResPath.ABStart, ResPath.ABEnd, EGameMode.AnimalMode);
            GameInterface.GetInstance().CreatABPractice();
        }

        // The pause background goes to the window for GameManager.mode: one and four to fruit, two
        // to animal, three to pro. Other values send nothing.
        switch (GameManager.Instance.mode)
        {
            case ChooseMode.one:
                MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "ShowPuaseBg", 1);
                break;
            case ChooseMode.two:
                MsgDispatcher.SendEvent(this, WindowName.AnimalGameWindow, "ShowPuaseBg", 1);
                break;
            case ChooseMode.three:
                MsgDispatcher.SendEvent(this, WindowName.ProGameWindow, "ShowPuaseBg", 1);
                break;
            case ChooseMode.four:
                MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "ShowPuaseBg", 1);
                break;
            default:
                break;
        }
    }
    public void ABDanServer(JsonData data)
    {

        string code = data["code"].ToString();
        string message = data["message"].ToString();

        // On success, coins and integral update, every window closes, and the window named by
        // ChooseWindowName opens.
        if (code == "200" && message == "success")
        {

            GameManager.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            GameManager.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());

            UIManager.GetInstance().CloseAllWindow();
            UIManager.GetInstance().ShowUIWindow(GameManager.Instance.ChooseWindowName.ToString());
        }
    }

    #endregion

    #region 一起玩
    public void EnterClassRoom(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        // Only the code is checked here, not the message.
        if (code == "200")
        {
            GameManager.Instance.isOneMore = true;
            UIManager.GetInstance().CloseAllWindow();
            UIManager.GetInstance().ShowUIWindow(WindowName.ClassRoomWindow.ToString());
            // Class number, token and name are copied into socketClassInfo before connecting,
            // because the connect callback sends that object.
            GameManager.Instance.socketClassInfo.classNumber = GameManager.Instance.classRoomInfo.classNumber;
            GameManager.Instance.socketClassInfo.token = GameManager.Instance.userInfo.token;
            GameManager.Instance.socketClassInfo.name = GameManager.Instance.userInfo.name;

            SocketUnity.GetInstance().ScoketConnect(() =>
            {
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.socketClassInfo, GameManager.Instance.socketClassInfo);
            });
        }
        else if (code == "400")
        {
            // A 400 with message "1" sets the kick tip style, and any other 400 message sets
            // scatterd; both open OneMoreTipWindow.
            if (message == "1")
            {
                GameManager.Instance.tipStyle = TipStyle.kick;
                UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreTipWindow.ToString());
            }
            else
            {
                GameManager.Instance.tipStyle = TipStyle.scatterd;
                UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreTipWindow.ToString());
            }

        }
    }
    #endregion
    #region PK接口

    /// <summary>
    /// 结束保存PK
    /// </summary>
    /// <param name="type">1：pk完整弹出结束界面2：pk不完整弹出PK界面</param>
    public void EndSavePkRecord(int type)
    {
        // Any type other than 1 or 2 sends no request.
        if (type == 1)
        {
            MidaFenGameNet.GetInstance().EndSavePkRecord(EndSavePKComplete);
        }
        else if (type == 2)
        {
            MidaFenGameNet.GetInstance().EndSavePkRecord(EndSavePKUnComplete);
        }
    }
    private void EndSavePKComplete(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData pkResultInfo = data["pkResultInfo"];

            GameManager.Instance.userInfo.gameCoin = int.Parse(pkResultInfo["gameCoin"].ToString());
            GameManager.Instance.userInfo.totalIntegral = int.Parse(pkResultInfo["totalIntegral"].ToString());
            GameManager.Instance.userInfo.goldCoin = int.Parse(pkResultInfo["sum"].ToString());

            GameManager.Instance.CalculateLevel();

            // After the complete save, the rank list for this PK's studyRecordId is fetched, and
            // RankInfoPK opens the end window.
            MidaFenGameNet.GetInstance().GetPKRankInfo(GameManager.Instance.pkSongInfo.studyRecordId, RankInfoPK);
        }
    }
    private void RankInfoPK(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData pkRankInfo = data["pkRankInfo"];
            List<PKRankInfo> pkRankList = JsonMapper.ToObject<List<PKRankInfo>>(pkRankInfo.ToJson());

            UIManager.GetInstance().ShowUIWindow(WindowName.PKEndWindow.ToString());
            // PKEndWindow receives 1 and the parsed rank list together in one object array.
            MsgDispatcher.SendEvent(this, WindowName.PKEndWindow, "InitData", SystemTool.GetObjectAry(1, pkRankList));

        }
    }
    private void EndSavePKUnComplete(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData pkResultInfo = data["pkResultInfo"];
            int result = int.Parse(pkResultInfo["result"].ToString());//0：表示当前没有PK（初始状态）。1：PK成功 2：PK失败

            GameManager.Instance.userInfo.gameCoin = int.Parse(pkResultInfo["gameCoin"].ToString());
            GameManager.Instance.userInfo.totalIntegral = int.Parse(pkResultInfo["totalIntegral"].ToString());
            GameManager.Instance.userInfo.goldCoin = int.Parse(pkResultInfo["sum"].ToString());

            // An incomplete PK opens PKWindow. Coins, integral and sum are stored as sent, without
            // the floor at 0.
            UIManager.GetInstance().ShowUIWindow(WindowName.PKWindow.ToString());
            GameManager.Instance.CalculateLevel();
        }
    }
    #endregion
}
