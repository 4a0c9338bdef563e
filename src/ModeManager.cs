/*
 * Sets up and runs a drum game scene in one of three modes, read from MusicGameManager: TasteMode,
 * PromotionMode or DrumMode. Awake opens MIDI input for the platform, shows only that mode's
 * canvas and schedules GameInit 0.1 s later. In TasteMode and PromotionMode, GameInit builds
 * hidden fruit and bar-line objects that FixedUpdate reveals as playback time reaches them. In
 * PromotionMode and DrumMode, it clones score lines from the static list_midiInfoList into UI
 * rows; FixedUpdate then moves a cursor mark by mark and refills the rows as lines change. One of
 * the static Load methods must have filled list_midiInfoList and cursor_info before those modes
 * initialise. Update starts playback once, after both the MIDI-ready and audio-ready flags are
 * set; FixedUpdate also restarts AB loops and drives the metronome.
 */
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;
using DG.Tweening;

public class ModeManager : MonoBehaviour, IMsgReceiver,IMsgSender
{
    /// <summary>
    /// Set in Awake from MusicGameManager. It selects the canvas, what GameInit builds, and which
    /// branch FixedUpdate runs each step.
    /// </summary>
    public LGameMode enum_Mode;
    /// <summary>
    /// Static root that TasteMode and PromotionMode set to this transform and spin forever around
    /// X.
    /// </summary>
    public static Transform tra_Root;
    public Transform FruitCanvas;//游戏原色模式
    public Transform AnimalCanvas;//演奏模式
    public Transform ProCanvas;//打击齐模式
    public Transform AnimalWindowCavas;//演奏模式游戏窗体
    public Transform ProGameWindowCanvas;//打击齐游戏窗体
    /// <summary>
    /// Maps each mode to its root canvas. Awake fills all three keys, and only the entry for
    /// enum_Mode stays shown.
    /// </summary>
    private Dictionary<LGameMode,Transform> canvas = new Dictionary<LGameMode, Transform>();
    /// <summary>
    /// Static handle to this component, assigned in Awake.
    /// </summary>
    public static ModeManager modeManager;
    /// <summary>
    /// Score lines for the playing rows. CloneNote takes 1-based inclusive line numbers into this
    /// list, so line n is element n-1. LoadAndAnalysisMidi, LoadAndProAnalysisMidi and
    /// CirculateProAB replace it.
    /// </summary>
    static List<SortLine> list_midiInfoList;//正常的行信息
    /// <summary>
    /// Preview lines, set only by LoadAndAnalysisMidi and read only by CreatePreviewNote.
    /// </summary>
    static List<SortLine> previeweMidiInfo; //曲谱预览行信息
    /// <summary>
    /// Cursor marks holding time, pos, lineIndex and xEndPosiion, consumed in order through
    /// cursor_now.
    /// </summary>
    static List<MarkInfo> cursor_info;
    static List<BarMidiInfo> barMidiInfoList;
    Text speedDisplay;//速度显示
    Transform barlinePar;//小节线父物体
    Transform noteUp;//上排
    Transform noteMiddle;//中间
    Transform noteDown;//下排
    Transform MoveCursor;//小拍子
    /// <summary>
    /// 1-based number of the score line being played. It starts at 1, is reset by CirculateProAB
    /// and grows by one at each line change. MusicUpdate and MusicAniUpdate use it to pick the next
    /// line to clone.
    /// </summary>
    private int currentLine = 1;
    /// <summary>
    /// Last run speed seen. Awake stores the incoming speed here before forcing runSpeed to 1. If
    /// the stored speed was not 1, FixedUpdate therefore sees a change at its first playing step
    /// and restarts audio and the metronome.
    /// </summary>
    private float tempRunSpeed = 1f;
    /// <summary>
    /// Index of the next cursor mark to act on. Only NowLineChange advances it, and CirculateProAB
    /// resets it to 0.
    /// </summary>
    private int cursor_now;
    private float tempTime;
    /// <summary>
    /// Last 10-second metronome slot computed in FixedUpdate. When the slot number changes, the
    /// metronome is reset.
    /// </summary>
    private int markMetronome;
    private void Awake()
    {
        // Cleared first so Update cannot start playback until GameInit sets the flag again.
        MIDIGlobalSetting.isReadyBegin_Midi = false;
        tempRunSpeed = Singleton<GameManager>.Instance.runSpeed;
        modeManager = gameObject.GetComponent<ModeManager>();
        // Windows opens the drum device and adds keyboard input; Android opens the MIDI device
        // through the native interface. Any other platform opens no input here, and OnDisable
        // closes input per platform to match.
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            DrumSignalSource.OpenDevice();
            gameObject.AddComponent<KeyBoardClick>();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance().GetDeviceCount();
            AndroidInterface.GetInstance().OpenMidiDevice();
        }
        enum_Mode = Singleton<MusicGameManager>.Instance.MGMode;
        canvas.Add(LGameMode.TasteMode, FruitCanvas);
        canvas.Add(LGameMode.PromotionMode, AnimalCanvas);
        canvas.Add(LGameMode.DrumMode, ProCanvas);
        // The background sprite comes from the voice settings and is applied only to the child
        // "bg" of the current mode's canvas.
        string path = "Image/BG/" + Singleton<GameManager>.Instance.voiceSetInfo.bgSet;
        canvas[enum_Mode].transform.Find("bg").GetComponent<Image>().sprite = Resources.Load<Sprite>(path);
        // ShowTimeFruits adds to this shared list, so it must exist before the first FixedUpdate
        // that reveals objects.
        temp = new List<MidiGameObject>();
        // Only the canvas for enum_Mode is shown; the other two are hidden.
        foreach(var key in canvas.Keys)
        {
            if (key == enum_Mode)
            {
                canvas[key].gameObject.Show();
            }
            else
            {
                canvas[key].gameObject.Hide();
            }
        }
        // GameInit runs 0.1 s later rather than inside Awake. It looks up game windows through
        // UIManager and scene objects by name.
        GameInterface.GetInstance().DelayDo(() => {
            GameInit();
        },0.1f);
        // runSpeed is reset to 1 after its old value was saved into tempRunSpeed.
        Singleton<GameManager>.Instance.runSpeed = 1f;
        AudioManager.GetInstance().MetronomeMute();
    }
    /// <summary>
    /// Undoes Awake for the same platform and stops audio and MIDI. Setting the state to Stop makes
    /// FixedUpdate's play check fail.
    /// </summary>
    private void OnDisable()
    {
        if (Application.platform == RuntimePlatform.Android)
            AndroidInterface.GetInstance().StopSendMidi();
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
            DrumSignalSource.CloseMidiDevice();
        Time.timeScale = 1f;
        AudioManager.GetInstance().StopOrder();
        MidiPlayer.GetInstance().StopPlayMidi();
        MIDIGlobalSetting.Midi_State = EMidiState.Stop;
    }
    void GameInit()
    {
        // PromotionMode draws into two rows, noteLeft and noteRight, held in noteUp and noteDown.
        // DrumMode finds the speed text and three rows.
        if (enum_Mode == LGameMode.PromotionMode)
        {
            AnimalWindowCavas = UIManager.GetInstance().GetWindowByName(WindowName.PromotionGameWindow.ToString()).gameObject.transform; 
            noteUp = AnimalWindowCavas.Find("ProShow/noteLeft");
            noteDown = AnimalWindowCavas.Find("ProShow/noteRight");
            MoveCursor = AnimalWindowCavas.Find("ProShow/Mark");
        }
        else if(enum_Mode == LGameMode.DrumMode)
        {
            ProGameWindowCanvas = UIManager.GetInstance().GetWindowByName(WindowName.DrumGameWindow.ToString()).gameObject.transform;
            speedDisplay = ProGameWindowCanvas.Find("pro/Book/Speed/Number").GetComponent<Text>();
            noteUp = ProGameWindowCanvas.Find("pro/noteUp");
            noteMiddle = ProGameWindowCanvas.Find("pro/noteMiddle");
            noteDown = ProGameWindowCanvas.Find("pro/noteDown");
            MoveCursor = ProGameWindowCanvas.Find("pro/markPos/mark");
        }
        // Each mode sets up its own objects. TasteMode and PromotionMode also append scene start
        // points to the static MidiObj_StartPos.
        switch (enum_Mode)
        {
            case LGameMode.TasteMode://正常模式 8跳舞的水果
                tra_Root = this.transform;
                // Spins the root -720 degrees on X every 1.2 s, linearly, in endless loops,
                // updated in the late phase.
                tra_Root.DORotate(new Vector3(-720, 0, 0), 1.2f).SetEase(Ease.Linear).SetLoops(-1).SetUpdate(UpdateType.Late);
                //全部生成提前找到模拟品
                Transform pos = GameObject.Find("FruitStartPos").transform;
                // Children "0" to "8" become start points, indexed by the location that
                // DrumSignalGet.FromSignal_Note returns, and child "9" holds bar lines. For
                // example, a note at location 4 is parented under child "4".
                for (int i = 0; i < 9; i++)
                {
                    MIDIGlobalSetting.MidiObj_StartPos.Add(pos.Find(i.ToString()));
                }
                barlinePar = pos.Find("9").transform;
                break;
            case LGameMode.PromotionMode://演奏模式
                tra_Root = this.transform;
                tra_Root.DORotate(new Vector3(-720, 0, 0), 1.2f).SetEase(Ease.Linear).SetLoops(-1).SetUpdate(UpdateType.Late);
                Transform pos2 = GameObject.Find("AnimalStartPos").transform;
                for (int i = 0; i < 9; i++)
                {
                    MIDIGlobalSetting.MidiObj_StartPos.Add(pos2.Find(i.ToString()));
                }
                barlinePar = pos2.Find("9").transform;
                // The first line goes into the upper row and the second into the lower row. With
                // only one line, the lower row stays empty.
                if (list_midiInfoList.Count < 2)
                {
                    CloneNote(1, 1, noteUp);
                }
                else
                {
                    CloneNote(1, 1, noteUp);
                    CloneNote(2, 2, noteDown);
                }
                break;
            case LGameMode.DrumMode://打击齐模式
                // Shows the speed of the first bar of the first line, truncated to int.
                speedDisplay.text = ((int)list_midiInfoList[0].info[0].speed).ToString();
                if (list_midiInfoList.Count < 2)
                {
                    CloneNote(1, 1, noteUp);
                }
                else if (list_midiInfoList.Count < 3)
                {
                    CloneNote(1, 2, noteUp);
                }
                else
                {
                    CloneNote(1, 2, noteUp);
                    CloneNote(3, 3, noteDown);
                }
                // DrumMode builds no fruit objects, so it is marked ready here.
                MIDIGlobalSetting.isReadyBegin_Midi = true;
                break;
        }
        // One fruit per MIDI event is created, and its name is the event index in List_MidiData.
        // Bar lines are created only when isBarLine is on. With no start points, the method logs
        // and returns without setting the ready flag, so Update never starts playback.
        if (enum_Mode != LGameMode.DrumMode)//生成小方块
        {
            if (MIDIGlobalSetting.MidiObj_StartPos.Count != 0)
            {
                for (int i = 0; i < MIDIGlobalSetting.List_MidiData.Count; i++)
                {
                    CreateObj(MIDIGlobalSetting.List_MidiData[i], MIDIGlobalSetting.List_AllMidiObj, i);
                }
                if (Singleton<GameManager>.Instance.isBarLine)
                {
                    for (int i = 0; i < Singleton<MusicScoreAnalysis>.Instance.barLineInfoList.Count; i++)
                    {
                        CreatBarLine(Singleton<MusicScoreAnalysis>.Instance.barLineInfoList[i], MIDIGlobalSetting.List_AllBarLineObj);
                    }
                }
                MIDIGlobalSetting.isReadyBegin_Midi = true;
            }
            else
            {
                Debug.LogError("Bug! No Obj Start Pos!!");
                return;
            }
        }
        // The speed window opens only for a plain lesson: not a mission, one-more, PK or homework
        // run, and lessonId not 13.
        if (!MacroPara.isMission && !Singleton<GameManager>.Instance.isOneMore && !Singleton<GameManager>.Instance.IsPKMode && !Singleton<GameManager>.Instance.isHomework && Singleton<GameManager>.Instance.currentSongInfo.lessonId != 13)
        {
            UIManager.GetInstance().ShowUIWindow(WindowName.SpeedWindow.ToString());
        }
    }
    /// <summary>
    /// Creates one inactive bar-line object named by its bar index under barlinePar and appends its
    /// BarObject to list. ShowTimeFruits activates it later. In TasteMode and PromotionMode, layer
    /// 8 is applied to it and all its children.
    /// </summary>
    public void CreatBarLine(BarInfo data, List<BarObject> list)
    {
        string path_Qipao = "BarLine/BarLine";
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path_Qipao) as GameObject);
        go.SetActive(false);
        go.name = data.index.ToString();
        go.transform.SetParent(barlinePar);
        BarObject mgo = go.AddComponent<BarObject>();
        mgo.Init(go.transform, data,enum_Mode);
        list.Add(mgo);
        if (enum_Mode == LGameMode.TasteMode || enum_Mode == LGameMode.PromotionMode)
        {
            ChangeLayer(go.transform,8);
        }
    }
    /// <summary>
    /// Skips events whose note id maps to location -1, so object names, which are indexes, can have
    /// gaps. For example, location 3 loads "Fruit/3", parents it under start point "3" and keeps it
    /// hidden until ShowTimeFruits. The prefab path is set only for TasteMode and PromotionMode,
    /// the modes in which GameInit calls this method.
    /// </summary>
    public void CreateObj(DrumMidiData data, List<MidiGameObject> list, int get_name)//生成水果
    {
        int midiNumLoc = (int)DrumSignalGet.FromSignal_Note(data.noteId);
        if (midiNumLoc == -1)
        {
            return;
        }
        string path_Qipao = string.Empty;
        switch (enum_Mode)
        {
            case LGameMode.TasteMode:
            case LGameMode.PromotionMode:
                path_Qipao = "Fruit/"+ midiNumLoc;
                break;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path_Qipao) as GameObject);
        go.Hide();
        go.name = get_name.ToString();
        go.transform.SetParent(MIDIGlobalSetting.MidiObj_StartPos[(int)DrumSignalGet.FromSignal_Note(data.noteId)]);
        MidiGameObject mgo = go.AddComponent<MidiGameObject>();
        mgo.Init(go.transform, data, enum_Mode);
        list.Add(mgo);
        if (enum_Mode == LGameMode.TasteMode || enum_Mode == LGameMode.PromotionMode)
        {
            ChangeLayer(go.transform,8);
        }
    }
    /// <summary>
    /// Sets the layer on obj and then, depth-first, on every descendant.
    /// </summary>
    private void ChangeLayer(Transform obj,int layer)
    {
        obj.gameObject.layer = layer;
        foreach (Transform t in obj.transform)
        {
            ChangeLayer(t, layer);
        }
    }
    List<MidiGameObject> temp;
    /// <summary>
    /// Reveals objects whose time has come and removes them so each is shown once. Each list is
    /// scanned from the front, and the scan stops at the first object not yet due, so the lists
    /// must be in time order. An object is due once player time in seconds reaches its event time
    /// minus Fruit_MoveTime. For example, with an event at 5000 ms and a move time of 2, it appears
    /// at 3 s.
    /// </summary>
    void ShowTimeFruits(List<MidiGameObject> midiList,List<BarObject> barList)//生成水果的判断逻辑
    {
        if (midiList.Count > 0)
        {
            double midiTime = MidiPlayer.GetInstance().CurrentTime / 1000f;
            for (int i = 0; i < midiList.Count; i++)
            {
                if (midiTime < midiList[i]._MidiData.time / 1000d - ResoursePath.Fruit_MoveTime)
                {
                    break;
                }
                midiList[i].ShowMidiObj();
                temp.Add(midiList[i]);
            }
            // Removal happens after the scan so indexes stay stable while scanning. The shared
            // temp list is then cleared for the next call.
            for (int i = 0; i < temp.Count; i++)
            {
                midiList.Remove(temp[i]);
            }
            temp.Clear();
        }
        if (barList.Count > 0)
        {
            double barTime = MidiPlayer.GetInstance().CurrentTime / 1000f;
            // This local list hides the field of the same name and serves only the bar-line pass.
            List<BarObject> temp = new List<BarObject>();
            for (int i = 0; i < barList.Count; i++)
            {
                if (barTime < barList[i].barInfo.beginTime / 1000d - ResoursePath.Fruit_MoveTime)
                {
                    break;
                }
                if (barList[i].barInfo.index == 30)
                {
                    Debug.Log(MidiPlayer.GetInstance().CurrentTime / 1000f);
                }
                barList[i].ShowMidiObj();
                temp.Add(barList[i]);
            }
            for (int i = 0; i < temp.Count; i++)
            {
                barList.Remove(temp[i]);
            }
        }
    }
    /// <summary>
    /// Draws the whole preview score under objPar. Each preview line gets a
    /// "PrefabData/previewItem" instance named by the line index and is drawn into its child "par".
    /// The steps match CloneNote, except the bar number sits 50 units left instead of 10 and notes
    /// get no MusicProObject.
    /// </summary>
    public void CreatePreviewNote(Transform objPar)
    {
        for (int i = 0; i < previeweMidiInfo.Count; i++)
        {
            SortLine lineInfo = previeweMidiInfo[i];
            GameObject go = Resources.Load("PrefabData/previewItem") as GameObject;
            GameObject item = Instantiate(go, objPar);
            item.name = lineInfo.index.ToString();
            Transform par = item.transform.Find("par");
            CreateNumber(lineInfo.barNumber.ToString(), new Vector3(lineInfo.disPlayBarX - 50, lineInfo.lineY + 50, 0), Vector3.one / 1.5f, par);
            if (i == previeweMidiInfo.Count - 1)
            {
                CreateEndNote(lineInfo, par);
            }
            for (int j = 0; j < lineInfo.info.Count; j++)
            {
                BarMidiInfo midiInfo = lineInfo.info[j];
                CreateBarLine(midiInfo, lineInfo, par);
                // A bar with merterX other than -1 gets a time signature at its x minus 2 ×
                // lineRatio, plus 12 for the first bar of a line and 11 for the rest. For example,
                // with pos.x 100 and lineRatio 10, that is 92 for the first bar and 91 for the
                // others.
                if (midiInfo.merterX != -1)
                {
                    float pos;
                    if (j == 0)
                    {
                        pos = midiInfo.pos.x - 2 * lineInfo.lineRatio + 12;
                    }
                    else
                    {
                        pos = midiInfo.pos.x - 2 * lineInfo.lineRatio + 11;
                    }
                    CreatePatInfo(midiInfo.unitPat, midiInfo.unitNumber, new Vector3(pos, lineInfo.lineY, 0), par);
                }
                for (int k = 0; k < midiInfo.infoList.Count; k++)
                {
                    BeatMidiInfo beatInfo = midiInfo.infoList[k];
                    CreateNote(beatInfo.upInfoList, par,false);
                    CreateNote(beatInfo.downInfoList, par,false);
                    CreateRest(beatInfo.upRestInfoList, par);
                    CreateRest(beatInfo.downRestInfoList, par);
                    CreateLine(beatInfo.upLineInfo, par);
                    CreateLine(beatInfo.downLineInfo, par);
                    CreateLedatoLine(beatInfo, lineInfo, par);
                }
            }
        }
    }
    /// <summary>
    /// 克隆音符-----用于打击模式
    /// </summary>
    /// <param name="beginNumber">开始行数</param>
    /// <param name="endNumber">结束行数</param>
    /// <param name="par">父物体</param>
    public void CloneNote(int beginNumber, int endNumber, Transform par)
    {
        if(beginNumber > list_midiInfoList.Count)
        {
            if (par == noteDown)
            {
                ClearNote(par);
            }
            return;
        }
        if(endNumber > list_midiInfoList.Count)
        {
            endNumber = list_midiInfoList.Count;
        }
        // Clearing first leaves the row holding only this range.
        ClearNote(par);
        for (int i = beginNumber - 1; i < endNumber; i++)
        {
            SortLine lineInfo = list_midiInfoList[i];
            CreateNumber(lineInfo.barNumber.ToString(), new Vector3(lineInfo.disPlayBarX - 10, lineInfo.lineY + 50, 0), Vector3.one / 1.5f, par);
            // The end marker is drawn only on the last line of the whole list, not on the last
            // line of the range.
            if (i == list_midiInfoList.Count - 1)
            {
                CreateEndNote(lineInfo, par);
            }
            for (int j = 0; j < lineInfo.info.Count; j++)
            {
                BarMidiInfo midiInfo = lineInfo.info[j];
                CreateBarLine(midiInfo, lineInfo, par);
                if (midiInfo.merterX != -1)
                {
                    float pos;
                    if (j == 0)
                    {
                        pos = midiInfo.pos.x - 2 * lineInfo.lineRatio + 12;
                    }
                    else
                    {
                        pos = midiInfo.pos.x - 2 * lineInfo.lineRatio + 11;
                    }
                    CreatePatInfo(midiInfo.unitPat, midiInfo.unitNumber, new Vector3(pos, lineInfo.lineY, 0), par);
                }
                for (int k = 0; k < midiInfo.infoList.Count; k++)
                {
                    BeatMidiInfo beatInfo = midiInfo.infoList[k];
                    // The default isTrue is used here, so these notes get MusicProObject and are
                    // registered in List_AllProObj.
                    CreateNote(beatInfo.upInfoList, par);
                    CreateNote(beatInfo.downInfoList, par);
                    CreateRest(beatInfo.upRestInfoList, par);
                    CreateRest(beatInfo.downRestInfoList, par);
                    CreateLine(beatInfo.upLineInfo, par);
                    CreateLine(beatInfo.downLineInfo, par);
                    CreateLedatoLine(beatInfo, lineInfo, par);
                }
            }
        }
    }
    /// <summary>
    /// 加载打击齐的midi
    /// </summary>
    public static void LoadAndAnalysisMidi()
    {
        //左右手谱两行替换模式
        list_midiInfoList = Singleton<MusicScoreAnalysis>.Instance.HandleMidiInfo(MidiPosition.YPostionPro, MidiPosition.XStartPositionPro, MidiPosition.XEndPostionPro);
        //预览模式  全拿谱的一样的  第二个参数不用传，这个是用来判断隐藏的
        previeweMidiInfo = Singleton<MusicScoreAnalysis>.Instance.CaculateLineMidiInfo(Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList, new float[3], MidiPosition.XStartPositionPro, MidiPosition.XEndPostionPro, true);
        //隐藏模式 全拿谱需要设置两个值 开始乘以2  结束乘以3
        list_midiInfoList = Singleton<MusicScoreAnalysis>.Instance.CaculateLineMidiInfo(Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList, MidiPosition.YPostionPro, MidiPosition.XStartPositionPro, MidiPosition.XEndPostionPro, false);
        // After the calls above, list_midiInfoList holds the CaculateLineMidiInfo result built
        // with the Pro positions and the false flag. The preview uses a zeroed three-element Y
        // array and the true flag. Cursor marks and bar info are read after these calculations.
        cursor_info = Singleton<MusicScoreAnalysis>.Instance.markInfo;
        barMidiInfoList = Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList;
    }
    /// <summary>
    /// 加载演奏模式的midi
    /// </summary>
    public static void LoadAndProAnalysisMidi()
    {
        //左右手谱两行替换模式
        list_midiInfoList = Singleton<MusicScoreAnalysis>.Instance.HandleMidiInfo(MidiPosition.YPostionAni, MidiPosition.XStartPositionAni, MidiPosition.XEndPostionAni);
        // This path builds no preview lines, so CreatePreviewNote depends on an earlier
        // LoadAndAnalysisMidi.
        cursor_info = Singleton<MusicScoreAnalysis>.Instance.markInfo;
        barMidiInfoList = Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList;
    }
    /// <summary>
    /// 清理基础音符-----用于打击模式
    /// </summary>
    /// <param name="par">父物体</param>
    private void ClearNote(Transform par)
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every child is removed. Clones added later in the same frame exist alongside the old
        // children until then.
        for (int i = 0; i < par.childCount; i++)
        {
            Destroy(par.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// 生成基础音符-----用于打击模式
    /// </summary>
    /// <param name="midiInfo">信息数据</param>
    /// <param name="par">父物体</param>
    /// <param name="isTrue">是否生成音符行为的脚本   一般打击齐为true，其余为false</param>
    private void CreateNote(List<MidiInfo> midiInfo, Transform par,bool isTrue = true)
    {
        // Each note is cloned at half scale and tinted black.
        for (int i = 0; i < midiInfo.Count; i++)
        {
            Vector3 scale = Vector3.one / 2;
            GameObject item = CloneGameObject(midiInfo[i].prefabPath, midiInfo[i].Position, scale, par);
            item.GetComponent<Image>().color = Color.black;
            // When the prefab height is not 18, the height is taken from the note data and the
            // prefab width is kept.
            if (item.GetComponent<RectTransform>().sizeDelta.y != 18f)
            {
                Vector2 size = new Vector2(item.GetComponent<RectTransform>().sizeDelta.x, midiInfo[i].sizeDelta.y);
                item.GetComponent<RectTransform>().sizeDelta = size;
            }
            // Playable notes get MusicProObject and join List_AllProObj. In PromotionMode,
            // NotRecord is called before Init.
            if (isTrue)
            {
                MusicProObject mgo = item.AddComponent<MusicProObject>();
                if(enum_Mode == LGameMode.PromotionMode)
                {
                    mgo.NotRecord();  //演奏模式不进行记录
                }
                mgo.Init(item.transform, midiInfo[i]);
                MIDIGlobalSetting.List_AllProObj.Add(mgo);
            }
        }
    }
    /// <summary>
    /// 生成休止符-----用于打击模式
    /// </summary>
    /// <param name="restInfo">休止符信息</param>
    /// <param name="par">父物体</param>
    private void CreateRest(List<RestInfo> restInfo, Transform par)
    {
        // Each rest is cloned at half scale at its stored position; nothing else is attached.
        for (int i = 0; i < restInfo.Count; i++)
        {
            Vector3 scale = Vector3.one / 2;
            GameObject item = CloneGameObject(restInfo[i].prefabPath, restInfo[i].position, scale, par);
        }
    }
    /// <summary>
    /// 创建BarLine-----用于打击模式
    /// </summary>
    /// <param name="info">barline的信息</param>
    /// <param name="lineInfo">行的信息</param>
    /// <param name="par">父物体</param>
    private void CreateBarLine(BarMidiInfo info,SortLine lineInfo,Transform par)
    {
        // A barLine of -1 means the bar has no bar line. Otherwise x = disPlayBarX + barLine ×
        // lineRatio + 20. For example, 50 + 30 × 2 + 20 gives 130.
        if(info.barLine != -1)
        {
            Vector3 pos;
            pos = new Vector3();
            pos.x = lineInfo.disPlayBarX + info.barLine * lineInfo.lineRatio + 20;
            pos.y = lineInfo.lineY;
            pos.z = 0;
            string path = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/other/barLine";
            Vector3 scale = Vector3.one / 2;
            GameObject item = CloneGameObject(path,pos,scale,par);
        }
    }
    /// <summary>
    /// 生成单线-----用于打击模式
    /// </summary>
    /// <param name="info">线的信息</param>
    /// <param name="par">父物体</param>
    private void CreateLine(List<LineInfo> info, Transform par)
    {
        // Loads each line prefab directly rather than through CloneGameObject, so position is set
        // before scale.
        if (info.Count > 0)
        {
            for (int i = 0; i < info.Count; i++)
            {
                object objs = Resources.Load(info[i].linepath, typeof(GameObject));
                GameObject obj = (GameObject)GameObject.Instantiate((GameObject)objs);
                obj.transform.SetParent(par);
                obj.transform.localPosition = info[i].pos;
                //特殊判断  重复符判断
                if (info[i].linepath != Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/other/left" && info[i].linepath != Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/other/right")
                {
                    // All line prefabs except the repeat marks "left" and "right" are drawn at
                    // half scale; those two stay at full scale.
                    obj.transform.localScale = Vector3.one / 2;
                }
                else
                {
                    obj.transform.localScale = Vector3.one;
                }
                // The width becomes realWidth + 2, and the height grows by 3 over the prefab's
                // height.
                float height = obj.GetComponent<RectTransform>().sizeDelta.y + 3;
                obj.GetComponent<RectTransform>().sizeDelta = new Vector2(info[i].realWidth + 2, height);
            }
        }
    }
    /// <summary>
    /// 创建连音符号
    /// </summary>
    /// <param name="beatMidiInfo">节拍信息</param>
    /// <param name="lineInfo">行信息</param>
    /// <param name="par">父物体</param>
    private void CreateLedatoLine(BeatMidiInfo beatMidiInfo, SortLine lineInfo, Transform par)
    {
        // Only the first legato entry of a beat is drawn, as the digit prefab for legatoDigit.
        if(beatMidiInfo.legatoLineInfo.Count > 0)
        {
            LegatoLineInfo legatoLineInfo = beatMidiInfo.legatoLineInfo[0];
            Vector3 pos;
            pos = new Vector3();
            // The x offset depends on the sign of basicPos.y: a negative value adds 20.238096,
            // otherwise 28.333334 is added, on top of the beat x plus basicPos.x × lineRatio.
            if (legatoLineInfo.basicPos.y < 0)
            {
                pos.x = beatMidiInfo.Pos.x + legatoLineInfo.basicPos.x * lineInfo.lineRatio + 20.238096f;
            }
            else
            {
                pos.x = beatMidiInfo.Pos.x + legatoLineInfo.basicPos.x * lineInfo.lineRatio + 28.333334f;
            }
            // The digit sits 5 units above the line's y plus basicPos.y.
            pos.y = lineInfo.lineY + legatoLineInfo.basicPos.y + 5;
            pos.z = 0;
            string path = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/number/" + legatoLineInfo.legatoDigit;
            CloneGameObject(path, pos,new Vector3(0.5f,0.5f,1), par);
        }
    }
    /// <summary>
    /// 克隆行序数
    /// </summary>
    /// <param name="number">行序数</param>
    /// <param name="pos">位置坐标</param>
    /// <param name="par">父物体</param>
    private void CreateNumber(string number, Vector3 pos, Vector3 scale,Transform par)
    {
        // Clones the number prefab and writes the bar number into its Text component.
        string path = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/other/number";
        GameObject item = CloneGameObject(path, pos, scale, par);
        item.GetComponent<Text>().text = number;
    }
    /// <summary>
    /// 生成曲谱的拍子信息
    /// </summary>
    /// <param name="unitPat">floor（拍率）</param>
    /// <param name="unitNumber">拍子下面的数字</param>
    /// <param name="pos">拍子基础位置</param>
    /// <param name="par">父物体</param>
    private void CreatePatInfo(int unitPat,int unitNumber,Vector3 pos,Transform par)
    {
        // Draws two digit prefabs at half scale: unitPat 16 units below the base y and unitNumber
        // 16 units above it. For example, a base y of 0 gives -16 and 16.
        string path = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/number/";
        string patPath = path + unitPat;
        string numberPath = path + unitNumber;
        Vector3 patPos = new Vector3(pos.x,pos.y - 16,0);
        Vector3 numberPos = new Vector3(pos.x, pos.y + 16, 0);
        CloneGameObject(patPath, patPos, Vector3.one / 2, par);
        CloneGameObject(numberPath, numberPos, Vector3.one / 2, par);
    }
    /// <summary>
    /// 创建终点音符行为图标
    /// </summary>
    /// <param name="lineInfo">行信息</param>
    /// <param name="par">父物体</param>
    private void CreateEndNote(SortLine lineInfo,Transform par)
    {
        string path = Singleton<MusicScoreAnalysis>.Instance.ResoursePath + "note/other/end";
        // In PromotionMode the end marker sits at a fixed y of -23 and 5 units before the line
        // end. Other modes use the line's y and 19 units before the line end.
        if (enum_Mode == LGameMode.PromotionMode)
            CloneGameObject(path, new Vector3(lineInfo.lineXEndPos -5, -23, 0), Vector3.one / 2, par);
        else
            CloneGameObject(path, new Vector3(lineInfo.lineXEndPos-19, lineInfo.lineY, 0), Vector3.one / 2, par);
    }
    /// <summary>
    /// 克隆游戏对象方法
    /// </summary>
    /// <param name="path">克隆对象地址</param>
    /// <param name="pos">克隆对象坐标</param>
    /// <param name="par">父物体</param>
    private GameObject CloneGameObject(string path, Vector3 pos,Vector3 scale, Transform par)
    {
        // Loads the prefab by resource path and instantiates it.
        object objs = Resources.Load(path, typeof(GameObject));
        GameObject obj = (GameObject)GameObject.Instantiate((GameObject)objs);
        // Scale and position are set after parenting, so both are relative to par.
        obj.transform.SetParent(par);
        obj.transform.localScale = scale;
        obj.transform.localPosition = pos;
        return obj;
    }
    /// <summary>
    /// 指针运动的管理中心
    /// </summary>
    private void CursorBeginMove()
    {
        // Acts on at most one mark per call. Once player time reaches the mark's time,
        // NowLineChange handles it with a threshold of 2. Marks that are overdue are caught up one
        // per FixedUpdate step.
        if(cursor_now <= cursor_info.Count - 1)
        {
            // 换行
            if (MidiPlayer.GetInstance().CurrentTime >= cursor_info[cursor_now].time)
            {
                if (enum_Mode == LGameMode.DrumMode)
                {
                    NowLineChange(cursor_info[cursor_now], 2);
                }
                else if(enum_Mode == LGameMode.PromotionMode)
                {
                    NowLineChange(cursor_info[cursor_now], 2);
                }
            }
        }
    }
    /// <summary>
    /// 演奏模式的行变化---用于打击模式  替换行
    /// </summary>
    /// <param name="objInfo">当前标记信息</param>
    private void NowLineChange(MarkInfo objInfo,int number)
    {
        // Row refills and row slides happen only when there are more than number lines. A line
        // change is detected when this mark's lineIndex differs from the previous mark's.
        if(list_midiInfoList.Count > number)
        {
            // DrumMode advances currentLine and runs MusicUpdate 2 s later. Invoke follows scaled
            // time.
            if(enum_Mode == LGameMode.DrumMode)
            {
                if(cursor_now > 0 && cursor_info[cursor_now-1].lineIndex != cursor_info[cursor_now].lineIndex)
                {
                    currentLine++;
                    Invoke("MusicUpdate", 2f);//换行时生成下一行的基础音符
                }
            }
            else if(enum_Mode == LGameMode.PromotionMode)
            {
                if (cursor_now > 0 && cursor_info[cursor_now - 1].lineIndex != cursor_info[cursor_now].lineIndex)
                {
                    // PromotionMode slides the row just finished down before reusing it: an odd
                    // line moves the upper row 200 units, an even line moves the lower row 280
                    // units, over 1.4 s. Then MusicAniUpdate refills a row 1.5 s later.
                    if (currentLine % 2 == 1 && currentLine < list_midiInfoList.Count - 1)
                    {
                        for (int i = 0; i < noteUp.childCount; i++)
                        {
                            Vector3 pos = noteUp.GetChild(i).transform.localPosition + new Vector3(0, -200, 0);
                            noteUp.GetChild(i).DOLocalMove(pos, 1.4f).SetEase(Ease.Linear);
                        }
                    }
                    else if (currentLine % 2 == 0 && currentLine < list_midiInfoList.Count)
                    {
                        for (int i = 0; i < noteDown.childCount; i++)
                        {
                            Vector3 pos = noteDown.GetChild(i).transform.localPosition + new Vector3(0, -280, 0);
                            noteDown.GetChild(i).DOLocalMove(pos, 1.4f).SetEase(Ease.Linear);
                        }
                    }
                    currentLine++;
                    Invoke("MusicAniUpdate", 1.5f);
                }
            }
        }
        // The cursor snaps to this mark, then moves toward the next mark over the gap divided by
        // runSpeed.
        MoveCursor.localPosition = cursor_info[cursor_now].pos;
        if (cursor_now < cursor_info.Count - 1)
        {
            double totalTime = (cursor_info[cursor_now + 1].time - cursor_info[cursor_now].time) / 1000d;
            float movePos = cursor_info[cursor_now + 1].pos.x;
            // When the next mark is on another line, the cursor runs to the current line's end x
            // instead, finishing 0.05 s early. In PromotionMode this applies only when the next
            // lineIndex is odd.
            if (cursor_info[cursor_now + 1].lineIndex != cursor_info[cursor_now].lineIndex)
            {
                if(enum_Mode == LGameMode.PromotionMode)
                {
                    if (cursor_info[cursor_now + 1].lineIndex % 2 == 1)
                    {
                        movePos = cursor_info[cursor_now].xEndPosiion;
                        totalTime = totalTime - 0.05f;
                    }
                }
                else
                {
                    movePos = cursor_info[cursor_now].xEndPosiion;
                    totalTime = totalTime - 0.05f;
                }
            }
            // Running tweens are killed and the bounce image is reset to y 85 so new moves do not
            // stack.
            MoveCursor.DOKill();
            MoveCursor.Find("Image").DOKill();
            MoveCursor.Find("Image").localPosition = new Vector3(0, 85, 0);
            // For example, marks at 1000 and 2500 ms at speed 1.5 give an X move of 1.0 s and
            // bounce legs of 1.5 / 2 / 1.5 - 0.01 = 0.49 s.
            MyPingPongY(MoveCursor.Find("Image").localPosition.y, MoveCursor.Find("Image").localPosition.y + 40, (float)totalTime / 2f / Singleton<GameManager>.Instance.runSpeed -0.01f, 0);
            XMove(MoveCursor.localPosition.x, movePos, (float)totalTime / Singleton<GameManager>.Instance.runSpeed);
        }
        // Advances even after the last mark, which makes CursorBeginMove's bound check stop
        // further calls.
        cursor_now++;
    }
    //y轴循环上下运动
    private void MyPingPongY(float from,float to,float moveTime, int moveCount)
    {
        // Called with moveCount 0, it runs two linear legs, up 40 units and back, then stops.
        if(moveCount < 2)
        {
            moveCount++;
            MoveCursor.Find("Image").DOLocalMoveY(to, moveTime).SetEase(Ease.Linear).OnComplete(() => { MyPingPongY(to, from, moveTime, moveCount); });
        }
    }
    //X轴匀速运动
    private void XMove(float from, float to, float moveTime)
    {
        // Linear move to the target x. The from value is not used in the tween.
        MoveCursor.DOLocalMoveX(to, moveTime).SetEase(Ease.Linear);
    }
    /// <summary>
    /// 演奏模式的更新  生成打击齐模式的音符
    /// </summary>
    private void MusicUpdate()
    {
        if (currentLine % 3 == 1)
        {
            CloneNote(currentLine + 2, currentLine + 2, noteDown);
        }
        else if (currentLine % 3 == 2)
        {
        }
        else
        {
            CloneNote(currentLine + 1, currentLine + 2, noteUp);
        }
    }
    private void MusicAniUpdate()
    {
        if (currentLine % 2 == 1)
        {
            CloneNote(currentLine + 1, currentLine + 1, noteDown);
        }
        else if (currentLine % 2 == 0)
        {
            CloneNote(currentLine + 1, currentLine + 1, noteUp);
        }
    }
    /// <summary>
    /// 演奏模式生成新的AB点
    /// </summary>
    public void CreatProABPractice(int beginBar,int endBar,LGameMode gameMode)
    {
        // The layout follows MusicGameManager's mode, not gameMode: 1 is the two-row PromotionMode
        // layout and 2 the three-row DrumMode layout. Only PromotionMode counts loops in
        // ABDan_Count.
        int mark = 1;
        if (Singleton<MusicGameManager>.Instance.MGMode == LGameMode.PromotionMode)
        {
            mark = 1;
            MIDIGlobalSetting.ABDan_Count++;
        }
        else
        {
            mark = 2;
        }
        Debug.LogError("ABDan_Count==="+ MIDIGlobalSetting.ABDan_Count);
        GameInterface.GetInstance().SetSomething();
        // Both rows and the playable-note registry are emptied before the AB range is rebuilt and
        // cloned again.
        ClearNote(noteUp);
        ClearNote(noteDown);
        MIDIGlobalSetting.List_AllProObj.Clear();
        CirculateProAB(beginBar, endBar);
        InitDrumData(mark);
    }
    /// <summary>
    /// 循环模式计算逻辑
    /// </summary>
    private void CirculateProAB(int beginBar, int endBar)
    {
        // The line list is rebuilt only for DrumMode and PromotionMode. In TasteMode it is left
        // empty.
        list_midiInfoList.Clear();
        List<BarMidiInfo> barInfo = Singleton<MusicScoreAnalysis>.Instance.GetBarInfo(beginBar, endBar);
        switch(enum_Mode)
        {
            case LGameMode.DrumMode:
                list_midiInfoList = Singleton<MusicScoreAnalysis>.Instance.CaculateLineMidiInfo(barInfo, MidiPosition.YPostionPro, MidiPosition.XStartPositionPro, MidiPosition.XEndPostionPro,false);
                break;
            case LGameMode.PromotionMode:
                list_midiInfoList = Singleton<MusicScoreAnalysis>.Instance.CaculateLineMidiInfo(barInfo, MidiPosition.YPostionAni, MidiPosition.XStartPositionAni, MidiPosition.XEndPostionAni,false);
                break;
        }
        cursor_info = Singleton<MusicScoreAnalysis>.Instance.markInfo;
        cursor_now = 0;
        currentLine = 1;
        MoveCursor.DOKill();
        MoveCursor.Find("Image").DOKill();
        MoveCursor.Find("Image").localPosition = new Vector3(0, 85, 0);
        MoveCursor.localPosition = cursor_info[cursor_now].pos;
    }
    /// <summary>
    /// 循环模式下的打击模式数据初始化
    /// </summary>
    private void InitDrumData(int mark = 1)
    {
        if (mark == 1)
        {
            if (list_midiInfoList.Count < 2)
            {
                CloneNote(1, 1, noteUp);
            }
            else
            {
                CloneNote(1, 1, noteUp);
                CloneNote(2, 2, noteDown);
            }
        }
        else
        {
            if (list_midiInfoList.Count < 2)
            {
                CloneNote(1, 1, noteUp);
            }
            else if (list_midiInfoList.Count < 3)
            {
                CloneNote(1, 2, noteUp);
            }
            else
            {
                CloneNote(1, 2, noteUp);
                CloneNote(3, 3, noteDown);
            }
        }
    }
    private void FixedUpdate()
    {
        // Runs only during Play and once player time is past 200 ms.
        if (MIDIGlobalSetting.Midi_State == EMidiState.Play && MidiPlayer.GetInstance().CurrentTime > 200)
        {
            if (Singleton<GameManager>.Instance.isAB)
            {
                // When AB practice is on and time passes ABEndTime by more than 1000 ms, the
                // section is rebuilt. Until then, only the AB lists are revealed.
                if (MidiPlayer.GetInstance().CurrentTime > ResoursePath.ABEndTime + 1000)
                {
                    switch(enum_Mode)
                    {
                        case LGameMode.TasteMode:
                            GameInterface.GetInstance().CreatABPractice();
                            break;
                        case LGameMode.PromotionMode:
                            CreatProABPractice(ResoursePath.ABStart, ResoursePath.ABEnd, LGameMode.PromotionMode);
                            GameInterface.GetInstance().CreatABPractice();
                            break;
                        case LGameMode.DrumMode:
                            CreatProABPractice(ResoursePath.ABStart, ResoursePath.ABEnd, LGameMode.DrumMode);
                            break;
                    }
                }
                else
                {
                    switch(enum_Mode)
                    {
                        case LGameMode.TasteMode:
                            ShowTimeFruits(MIDIGlobalSetting.List_ABDanMidiObj, MIDIGlobalSetting.List_ABDanBarLineObj);
                            break;
                        case LGameMode.PromotionMode:
                            ShowTimeFruits(MIDIGlobalSetting.List_ABDanMidiObj, MIDIGlobalSetting.List_ABDanBarLineObj);
                            CursorBeginMove();
                            break;
                        case LGameMode.DrumMode:
                            CursorBeginMove();
                            break;
                    }
                }
            }
            else
            {
                // Without AB practice, the whole-song lists are revealed. The cursor moves in
                // PromotionMode and DrumMode.
                switch(enum_Mode)
                {
                    case LGameMode.TasteMode:
                        ShowTimeFruits(MIDIGlobalSetting.List_AllMidiObj, MIDIGlobalSetting.List_AllBarLineObj);
                        break;
                    case LGameMode.PromotionMode:
                        ShowTimeFruits(MIDIGlobalSetting.List_AllMidiObj, MIDIGlobalSetting.List_AllBarLineObj);
                        CursorBeginMove();
                        break;
                    case LGameMode.DrumMode:
                        CursorBeginMove();
                        break;
                }
            }
            //节拍器开启关闭播放与否
            if (tempRunSpeed != Singleton<GameManager>.Instance.runSpeed)
            {
                // On a speed change, the order audio restarts, and with isBarLine the metronome
                // starts with Tempo / 96 × runSpeed. For example, Tempo 120 at speed 1.5 gives
                // 1.875.
                tempRunSpeed = Singleton<GameManager>.Instance.runSpeed;
                AudioManager.GetInstance().PlayOrder();
                if (Singleton<GameManager>.Instance.isBarLine)
                {
                    float vol = (float)MidiPlayer.GetInstance().Tempo / 96f * Singleton<GameManager>.Instance.runSpeed;
                    AudioManager.GetInstance().PlayMetronome(vol);
                }
            }
            if (Singleton<GameManager>.Instance.isBarLine)
            {
                // 10秒计算出一个点 取钢琴
                int newMark = (int)(MidiPlayer.GetInstance().CurrentTime / 1000f / 10f * (float)MidiPlayer.GetInstance().Tempo / 96f);
                
                // The slot is player seconds / 10 × Tempo / 96, truncated. At Tempo 96 it changes
                // every 10 s, and at Tempo 192 every 5 s; each change resets the metronome with
                // the same value as above.
                if (newMark != markMetronome)
                {
                    float vol = (float)MidiPlayer.GetInstance().Tempo / 96f * Singleton<GameManager>.Instance.runSpeed;
                    markMetronome = newMark;
                    AudioManager.GetInstance().ResetMetronome(vol);
                }
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Both flags are cleared before acting, so playback starts once per pair of readiness
        // signals.
        if (MIDIGlobalSetting.isReadyBegin_Midi && MIDIGlobalSetting.isReady_Audio)
        {
            MIDIGlobalSetting.isReadyBegin_Midi = false;
            MIDIGlobalSetting.isReady_Audio = false;
            //开始倒计时
            switch (enum_Mode)
            {
                case LGameMode.TasteMode:
                    MsgDispatcher.SendEvent(this, WindowName.TasteGameWindow, "CloseLoading");
                    break;
                case LGameMode.PromotionMode:
                    MsgDispatcher.SendEvent(this, WindowName.PromotionGameWindow, "CloseLoading");
                    break;
                case LGameMode.DrumMode:
                    MsgDispatcher.SendEvent(this, WindowName.DrumGameWindow, "CloseLoading");
                    break;
            }
            // After the current mode's window is told to close its loading screen, MIDI and audio
            // start. The background heartbeat runs only when focused, logged in and sending is
            // enabled.
            GameInterface.GetInstance().PlayMidiAndAudio();
            //后台心跳
            if (Singleton<GameManager>.Instance.isFocus && Singleton<GameManager>.Instance.isLogin && Singleton<GameManager>.Instance.isSendHeart)
            {
                GameInterface.GetInstance().OnBackGround();
            }
        }
    }
}
