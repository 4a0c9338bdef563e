using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityMidi;
using System;
using UnityEngine.UI;
using UnityEngine.Networking;


public class GameModeManager : MonoBehaviour, IMsgReceiver, IMsgSender
{
    //游戏模式
    public EGameMode _Mode;
    
    //挂接点
    public static Transform _Root;
    private Transform barlinePar;

    private List<MidiGameObject> temp;

    //水果模式舞台
    public Transform FruitCanvas;
    //动物模式舞台
    public Transform AnimalCanvas;
    //专家模式舞台
    public Transform ProCanvas;
    //动物模式界面
    public Transform AnimalWindowCavas;
    //专家模式界面
    public Transform ProGameWindowCanvas;


    Dictionary<EGameMode, Transform> canvas = new Dictionary<EGameMode, Transform>();


    //打击动画
    static List<Image> List_HitDrumLightCross = new List<Image>();



    //全局GameModeManager
    public static GameModeManager gameModeManager;


    //谱面信息
    static List<SortLine> midiInfoList;
    //光标信息
    static List<MarkInfo> cursor_info;
    //barMidiInfoList
    static List<BarMidiInfo> barMidiInfoList;

    //速度显示
    Text speedDisplay;

    //上Obj
    private Transform noteUp;
    //下Obj
    private Transform noteDown;
    //光标
    private Transform MoveCursor;


    private Transform animalBg;

    //游戏结束
    static Transform end;
    //光障位置
    static Transform hitLight;
 

    //第几行
    private int nowLine=1;
    //光标第几个
    private int cursor_now = 0;

    private GameObject tempLight;
    private int tempCount;


    private void Awake()
    {
        // The flag is reset so that Update cannot start playback before GameInit has built this
        // scene's objects.
        MIDIGlobalSetting.isReadyBegin_Midi = false;
        gameModeManager = gameObject.GetComponent<GameModeManager>();


        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance().GetDeviceCount();
            AndroidInterface.GetInstance().OpenMidiDevice();
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            gameObject.AddComponent<KeyBoardClick>();
        }

        _Mode = Singleton<MusicGameManager>.Instance.MGMode;

        canvas.Add(EGameMode.FruitMode, FruitCanvas);
        canvas.Add(EGameMode.AnimalMode, AnimalCanvas);
        canvas.Add(EGameMode.ProMode, ProCanvas);

        temp = new List<MidiGameObject>();

        foreach (EGameMode item in canvas.Keys)
        {
            //实时或高级
            if (item == _Mode)
            {
                canvas[item].gameObject.Show();
            }
            else
            {
                canvas[item].gameObject.Hide();
            }
        }

        // Initialisation is delayed by 0.1 s, which gives the game windows time to exist before
        // GetWindowByName is called.
        GameInterface.GetInstance().DelayDo(() =>
        {
            GameInit();
        }, 0.1f);

    }


    void OnDisable()
    {
        if (Application.platform == RuntimePlatform.Android)
            AndroidInterface.GetInstance().StopSendMidi();
        // The time scale is restored so a pause left active here does not freeze the next scene.
        Time.timeScale = 1;
        AudioManager.GetInstance().StopOrder();
        MidiPlayer.GetInstance().StopPlayMidi();
        MIDIGlobalSetting.Midi_State = EMidiState.Stop;
    }

    /// <summary>
    /// 实时游戏初始化
    /// </summary>
    void GameInit()
    {
        if (_Mode == EGameMode.AnimalMode)
        {
            AnimalWindowCavas = UIManager.GetInstance().GetWindowByName(WindowName.AnimalGameWindow.ToString()).gameObject.transform;
            noteUp = AnimalWindowCavas.Find("ProShow/noteLeft");
            noteDown = AnimalWindowCavas.Find("ProShow/noteRight");
            MoveCursor = AnimalWindowCavas.Find("ProShow/Mark");
        }
        else if (_Mode == EGameMode.ProMode)
        {
            ProGameWindowCanvas= UIManager.GetInstance().GetWindowByName(WindowName.ProGameWindow.ToString()).gameObject.transform;
            speedDisplay = ProGameWindowCanvas.Find("pro/Book/Speed/Number").GetComponent<Text>();
            noteUp = ProGameWindowCanvas.Find("pro/noteUp");
            noteDown = ProGameWindowCanvas.Find("pro/noteDown");
            MoveCursor = ProGameWindowCanvas.Find("pro/markPos/mark");
        }



        //创建水果基准件
        switch (_Mode)
        {
            case EGameMode.FruitMode:
                //挂点
                _Root = transform;
                //转动
                transform.DORotate(new Vector3(-720f, 0f, 0f), 1.2f, RotateMode.Fast).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
                
                //播放点
                Transform fruitFruitPos = GameObject.Find("FruitStartPos").transform;
                // Start points 0 to 8 are indexed by drum signal, and child "9" holds the bar
                // lines. CreateObj relies on this layout.
                for (int i = 0; i < 9; i++)
                {
                    MIDIGlobalSetting.MidiObj_StartPos.Add(fruitFruitPos.Find(i.ToString()));
                }

                barlinePar = fruitFruitPos.Find("9").transform;

                break;
            case EGameMode.AnimalMode:
                //挂点
                _Root = transform;
                //转动
                transform.DORotate(new Vector3(-720f, 0f, 0f), 1.2f, RotateMode.Fast).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
                //播放点
                Transform animalPos = GameObject.Find("AnimalStartPos").transform;
                for ( int i=0;i<9;i++)
                {
                    MIDIGlobalSetting.MidiObj_StartPos.Add(animalPos.Find(i.ToString()));
                }
                barlinePar = animalPos.Find("9").transform;

                // midiInfoList must already be filled by LoadAndAnalysisMidi before this runs.
                // Otherwise it is null here.
                if (midiInfoList.Count < 2)
                {
                    CloneNote(1, 1, noteUp);
                }
                else
                {
                    CloneNote(1, 1, noteUp);
                    CloneNote(2, 2, noteDown);
                }

                break;
            case EGameMode.ProMode:
                speedDisplay.text = ((int)midiInfoList[0].info[0].speed).ToString();
                if (midiInfoList.Count < 2)
                {
                    CloneNote(1, 1, noteUp);
                }
                else
                {
                    CloneNote(1, 1, noteUp);
                    CloneNote(2, 2, noteDown);
                }

                // Pro mode has no falling objects, so it is ready as soon as the staff is drawn.
                MIDIGlobalSetting.isReadyBegin_Midi = true;
                break;
        }



        if (_Mode != EGameMode.ProMode)
        {
            // Objects are created only when the start points were found, because CreateObj indexes
            // into MidiObj_StartPos.
            if (MIDIGlobalSetting.MidiObj_StartPos.Count != 0)
            {
                //创建水果
                for (int i = 0; i < MIDIGlobalSetting.List_MidiData.Count; i++)
                {
                    CreateObj(MIDIGlobalSetting.List_MidiData[i], MIDIGlobalSetting.List_AllMidiObj, i);
                }

                //创建小节线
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
            }
        }

    }


    /// <summary>
    /// 创建小节线
    /// </summary>
    /// <param name="data">单个小节线数据</param>
    /// <param name="list">小节线list</param>
    public void CreatBarLine(BarInfo data, List<BarObject> list)
    {
        string _resBarLinePath = "BarLine/BarLine";
        GameObject go = Instantiate(Resources.Load(_resBarLinePath) as GameObject);
        go.SetActive(false);
        go.name = data.index.ToString();
        go.transform.SetParent(barlinePar);
        //========添加脚本
        BarObject _scrip = go.AddComponent<BarObject>();
        _scrip.Init(go.transform, data, _Mode);
        list.Add(_scrip);


        //层级
        if (_Mode == EGameMode.FruitMode || _Mode == EGameMode.AnimalMode)
        {
            // Layer 8 is applied to the whole hierarchy, because changing the layer on the root
            // alone would not reach its children.
            ChangeLayer(go.transform, 8);
        }
    }

    /// <summary>
    /// 每个打击块接口
    /// </summary>
    /// <param name="data">单个音块数据</param>
    /// <param name="list">音块list</param>
    /// <param name="get_name">命名</param>
    public void CreateObj(DrumMidiData data, List<MidiGameObject> list, int get_name)
    {
        //获取鼓号
        int _drumSignal = (int)DrumSignalGet.FromSignal_Note(data.noteId);

        // Notes whose drum signal is -1 have no lane and are skipped, so no object is made for
        // them.
        if (_drumSignal == -1)
        {
            return;
        }

        string Res_Path = string.Empty;

        switch (_Mode)
        {
            case EGameMode.FruitMode:
                Res_Path = "Fruit/" + _drumSignal;
                break;
            case EGameMode.AnimalMode:
                Res_Path = "Fruit/" + _drumSignal;
                break;
        }

        GameObject go = Instantiate(Resources.Load(Res_Path) as GameObject);
        go.Hide();
        go.name = get_name.ToString();
        go.transform.SetParent(MIDIGlobalSetting.MidiObj_StartPos[(int)DrumSignalGet.FromSignal_Note(data.noteId)]);
        //========添加脚本
        MidiGameObject _scrip = go.AddComponent<MidiGameObject>();
        _scrip.Init(go.transform, data, _Mode);
        list.Add(_scrip);

        //层级
        if (_Mode == EGameMode.FruitMode || _Mode == EGameMode.AnimalMode)
        {
            ChangeLayer(go.transform, 8);
        }
    }

    void ChangeLayer(Transform obj, int layer)
    {
        obj.gameObject.layer = layer;
        foreach (Transform child in obj.transform)
        {
            ChangeLayer(child, layer);
        }
    }

    void ShowTimeFruits(List<MidiGameObject> midiList,List<BarObject> barList)
    {
        //========加载音块
        if (midiList.Count > 0)
        {
            double _tempTime = MidiPlayer.GetInstance().CurrentTime / 1000f;
            //根据时间显示音块
            for (int i = 0; i < midiList.Count; i++)
            {
                // The lists are in time order, so the loop stops at the first object not yet due.
                // An object is shown Fruit_MoveTime seconds before its MIDI time so that it
                // reaches the hit point on the beat. For example, with a note at 3000 ms and a
                // move time of 2, it appears once the clock passes 1.0 s.
                if (_tempTime < (midiList[i]._MidiData.time) / 1000f - ResPath.Fruit_MoveTime)
                    break;
                midiList[i].ShowMidiObj();
                temp.Add(midiList[i]);
            }
            //移除已显示的
            for (int i = 0; i < temp.Count; i++)
            {
                midiList.Remove(temp[i]);
            }
            temp.Clear();
        }
        
        //========加载小节线
        if (barList.Count > 0)
        {
            double _tempTime = MidiPlayer.GetInstance().CurrentTime / 1000f;
            //根据时间显示小节线
            List<BarObject> tempbar = new List<BarObject>();
            for (int i = 0; i < barList.Count; i++)
            {
                
                // Bar lines use the same lead time as notes, measured from the bar's begin time.
                if (_tempTime < (barList[i].barInfo.beginTime) / 1000f - ResPath.Fruit_MoveTime)
                    break;
                if (barList[i].barInfo.index == 30)
                {
                    Debug.Log(MidiPlayer.GetInstance().CurrentTime / 1000f);
                }
                barList[i].ShowMidiObj();
                tempbar.Add(barList[i]);
                
            }
            //移除已显示的
            for (int i = 0; i < tempbar.Count; i++)
            {
                barList.Remove(tempbar[i]);
            }
        }
    }

    public static void HitDrumAnime(int signal)
    {
        hitLight.GetChild(signal).gameObject.Show();
        

        // The running fade is killed first, so that a quick second hit restarts the flash from
        // transparent.
        List_HitDrumLightCross[signal].DOKill();
        List_HitDrumLightCross[signal].color = new Color(1f, 1f, 1f, 0f);
        List_HitDrumLightCross[signal].DOFade(1f, 0.15f).SetUpdate(UpdateType.Fixed).OnComplete(()=> {
            hitLight.GetChild(signal).gameObject.Hide();
        });
    }

    //============================音谱


    /// <summary>
    /// 用前端信息即时生成谱子
    /// </summary>
    /// <param name="beginNumber">开始行数(1~)</param>
    /// <param name="endNumber">结束行数(1~)</param>
    /// <param name="par">父节点</param>
    public void CloneNote(int beginNumber, int endNumber, Transform par)
    {
        //条件锁
        if (beginNumber > midiInfoList.Count)
        {
            if (par == noteDown)
            {
                ClearNote(par);
            }
            return;
        }



        // An end past the last line is clamped, so a request for two lines near the end draws
        // whatever remains.
        if (endNumber > midiInfoList.Count)
        {
            endNumber = midiInfoList.Count;
        }
        ClearNote(par);
        //创建音谱所需东西
        for (int i = beginNumber - 1; i < endNumber; i++)
        {
            SortLine tLineInfo = midiInfoList[i];
            //Part1:行序号
            CreateNumber(tLineInfo.barNumber.ToString(), new Vector3(tLineInfo.disPlayBarX - (float)50, tLineInfo.lineY + 50, 0), Vector3.one / 1.5f, par);
            //Part2：结束线
            if (i == midiInfoList.Count - 1)
                CreateEndNote(tLineInfo, par);

            //Part3：信息(音符和小节线)
            for (int j = 0; j < tLineInfo.info.Count; j++)
            {
                BarMidiInfo barInfo = tLineInfo.info[j];

                //小节线
                CreateBarLine(barInfo, tLineInfo, par);

                //unit小节
                if (barInfo.merterX != -1)
                {
                    // The first bar of a line uses an x offset one unit wider than the other bars.
                    float tempX = j == 0 ? barInfo.pos.x - 2 * tLineInfo.lineRatio + 12 : barInfo.pos.x - 2 * tLineInfo.lineRatio + 11;
                    CreatePatInfo(barInfo.unitPat, barInfo.unitNumber, new Vector3(tempX, tLineInfo.lineY, 0), par);
                }

                //音符合集
                for (int k = 0; k < barInfo.infoList.Count; k++)
                {
                    BeatMidiInfo beatMidiInfo = barInfo.infoList[k];
                    //上行音符
                    CreateNote(beatMidiInfo.upInfoList, par);

                    //下行音符
                    CreateNote(beatMidiInfo.downInfoList, par);

                    //上行缺字
                    CreateRest(beatMidiInfo.upRestInfoList, par);

                    //下行缺字
                    CreateRest(beatMidiInfo.downRestInfoList, par);

                    //上行线
                    CreateLine(beatMidiInfo.upLineInfo, par);

                    //下行线
                    CreateLine(beatMidiInfo.downLineInfo, par);

                    //括号线
                    CreateLedatoLine(beatMidiInfo, tLineInfo, par);


                }
            }
        }
    }

    /// <summary>
    /// 分析midiInfo,获取谱面、光标和小节信息
    /// </summary>
    public static void LoadAndAnalysisMidi()
    {
        //获取所有的播放信息
        midiInfoList = Singleton<MusicScoreAnalysis>.Instance.HandleMidiInfo(MidiPosition.YPostionPro, MidiPosition.XStartPositionPro, MidiPosition.XEndPostionPro);
        cursor_info = Singleton<MusicScoreAnalysis>.Instance.markInfo;
        barMidiInfoList = Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList;
    }
    public static void LoadAndProAnalysisMidi()
    {
        //获取所有的播放信息
        midiInfoList = Singleton<MusicScoreAnalysis>.Instance.HandleMidiInfo(MidiPosition.YPostionAni, MidiPosition.XStartPositionAni, MidiPosition.XEndPostionPAni);
        cursor_info = Singleton<MusicScoreAnalysis>.Instance.markInfo;
        barMidiInfoList = Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList;
    }

    /// <summary>
    /// 清空一行上所有障碍物
    /// </summary>
    /// <param name="par"></param>
    void ClearNote(Transform par)
    {
        // Destroy is deferred until the end of the frame, so childCount stays the same through
        // this loop and every child is visited.
        for (int i = 0; i < par.childCount; i++)
        {
            Destroy(par.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 创建上行或下行音符
    /// </summary>
    /// <param name="midiInfo">上行或下行集合体</param>
    /// <param name="par"></param>
    void CreateNote(List<MidiInfo> midiInfo, Transform par)
    {
        for (int i = 0; i < midiInfo.Count; i++)
        {
            //Obj初始大小
            Vector3 tempScale = Vector3.one / 2;
            GameObject go = CloneGameObject(midiInfo[i].prefabPath, midiInfo[i].Position, tempScale, par);
            go.GetComponent<Image>().color = Color.black;
            // Heads with a prefab height of 18 keep it. Any other height takes its value from the
            // note data, which lets stems stretch.
            if (go.GetComponent<RectTransform>().sizeDelta.y != 18)
            {
                Vector2 size = new Vector2(go.GetComponent<RectTransform>().sizeDelta.x, midiInfo[i].sizeDelta.y);
                go.GetComponent<RectTransform>().sizeDelta = size;
            }
            MusicProObject proObject = go.AddComponent<MusicProObject>();

            // Notes drawn in animal mode are marked as not recorded.
            if (_Mode == EGameMode.AnimalMode)
            {
                proObject.NotRecord();
            }

            proObject.Init(go.transform, midiInfo[i]);
            MIDIGlobalSetting.List_AllProObj.Add(proObject);
        }
    }



    /// <summary>
    /// 创建上行或下行的空白音
    /// </summary>
    /// <param name="restInfo">上行或下行的信息</param>
    /// <param name="par"></param>
    void CreateRest(List<RestInfo> restInfo, Transform par)
    {
        for (int i = 0; i < restInfo.Count; i++)
        {
            //Obj初始大小
            Vector3 tempScale = Vector3.one / 2;
            CloneGameObject(restInfo[i].prefabPath, restInfo[i].position, tempScale, par);
        }
    }

    /// <summary>
    /// 创建小节线
    /// </summary>
    /// <param name="info">小节信息</param>
    /// <param name="par"></param>
    void CreateBarLine(BarMidiInfo info, SortLine lineInfo, Transform par)
    {
        if (info.barLine != -1)
        {
            Vector3 pos;
            pos = new Vector3();
            pos.x = lineInfo.disPlayBarX + info.barLine * lineInfo.lineRatio;
            pos.y = lineInfo.lineY;
            pos.z = 0;

            //预制
            string path = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/barLine";
            Vector3 initScale = Vector3.one / 2;
            GameObject go = CloneGameObject(path, pos, initScale, par);
        }
    }

    /// <summary>
    /// 生成上下线
    /// </summary>
    /// <param name="info">线段信息</param>
    /// <param name="par">父节点</param>
    void CreateLine(List<LineInfo> info, Transform par)
    {
        if (info.Count > 0)
        {
            for (int i = 0; i < info.Count; i++)
            {
                object temp = Resources.Load(info[i].linepath, typeof(GameObject));
                GameObject go = Instantiate((GameObject)temp);
                go.transform.SetParent(par);
                go.transform.localPosition = info[i].pos;
                // The left and right bracket pieces stay at full scale, while all other line
                // pieces are halved like the rest of the staff.
                if (info[i].linepath != Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/left" && info[i].linepath != Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/right")
                    go.transform.localScale = Vector3.one / 2;
                else
                    go.transform.localScale = Vector3.one;

                // The height is padded by 3 and the width by 2, so neighbouring segments overlap
                // rather than leave gaps.
                float y = go.GetComponent<RectTransform>().sizeDelta.y + 3;
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(info[i].realWidth + 2, y);
            }
        }
    }

    /// <summary>
    /// 创建连音线
    /// </summary>
    /// <param name="beatMidiInfo">连音线</param>
    /// <param name="par">父节点</param>
    void CreateLedatoLine(BeatMidiInfo beatMidiInfo, SortLine lineInfo, Transform par)
    {
        if (beatMidiInfo.legatoLineInfo.Count > 0)
        {
            LegatoLineInfo legatoLineInfo = beatMidiInfo.legatoLineInfo[0];
            Vector3 pos;
            pos = new Vector3();
            // The x offset depends on whether the tuplet digit sits below or above the line, with
            // a negative y meaning below.
            if (legatoLineInfo.basicPos.y < 0)
            {
                pos.x = beatMidiInfo.Pos.x + legatoLineInfo.basicPos.x * lineInfo.lineRatio + 20.238095238095237f;
            }
            else
            {
                pos.x = beatMidiInfo.Pos.x + legatoLineInfo.basicPos.x * lineInfo.lineRatio + 28.333333333333336f;
            }

            pos.y = lineInfo.lineY + legatoLineInfo.basicPos.y + 5;
            pos.z = 0;
            string res = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/number/" + legatoLineInfo.legatoDigit;
            CloneGameObject(res, pos, new Vector3(0.5f, 0.5f, 1), par);
        }
    }

    /// <summary>
    /// 创建行序数
    /// </summary>
    /// <param name="number">行数</param>
    void CreateNumber(string number, Vector3 pos, Vector3 scale, Transform par)
    {
        string path = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/number";
        GameObject go = CloneGameObject(path, pos, scale, par);
        go.GetComponent<Text>().text = number;
    }

    /// <summary>
    /// 创建小节unit数值
    /// </summary>
    /// <param name="unitPat">第几拍</param>
    /// <param name="unitNumber">拍数</param>
    /// <param name="pos">位置</param>
    void CreatePatInfo(int unitPat, int unitNumber, Vector3 pos, Transform par)
    {
        string prePath = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/number/";
        string v = prePath + unitPat;
        string w = prePath + unitNumber;
        // The two numbers are stacked 16 units below and 16 units above the line's y.
        Vector3 v_pos = new Vector3(pos.x, pos.y - 16, 0);
        Vector3 w_pos = new Vector3(pos.x, pos.y + 16, 0);
        CloneGameObject(v, v_pos, Vector3.one / 2, par);
        CloneGameObject(w, w_pos, Vector3.one / 2, par);
    }

    /// <summary>
    /// 创建结束线
    /// </summary>
    /// <param name="lineInfo">信息</param>
    /// <param name="par">父节点</param>
    void CreateEndNote(SortLine lineInfo, Transform par)
    {
        string path = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/end";
        // In animal mode the end mark sits at a fixed y, not the line's y.
        if (_Mode != EGameMode.AnimalMode)
            CloneGameObject(path, new Vector3(lineInfo.lineXEndPos - 19, lineInfo.lineY, 0), Vector3.one / 2, par);
        else
            CloneGameObject(path, new Vector3(lineInfo.lineXEndPos - 5, -23, 0), Vector3.one / 2, par);
    }

    /// <summary>
    /// 克隆游戏对象
    /// </summary>
    /// <param name="path">对应路径</param>
    /// <param name="pos">位置</param>
    /// <param name="par">父节点</param>
    /// <returns>初始化好的游戏对象</returns>
    GameObject CloneGameObject(string path, Vector3 pos, Vector3 scale, Transform par)
    {
        object temp = Resources.Load(path, typeof(GameObject));
        GameObject go = Instantiate((GameObject)temp);
        go.transform.SetParent(par);
        go.transform.localScale = scale;
        go.transform.localPosition = pos;
        return go;
    }

    //光标开始走动
    void CursorBeginMove()
    {
        // This runs at most one cursor step per fixed update. cursor_now only moves forward, and
        // the Count - 1 bound stops indexing once the last mark is reached.
        if (cursor_now <= cursor_info.Count - 1 && MidiPlayer.GetInstance().CurrentTime >= cursor_info[cursor_now].time)
        {
            //开始平移
            if (_Mode == EGameMode.ProMode)
                NowLineChange(cursor_info[cursor_now], 2);
            else if (_Mode == EGameMode.AnimalMode)
                NowLineChange(cursor_info[cursor_now], 2);
        }
    }

    //判断是否换行
    void NowLineChange(MarkInfo objInfo, int number)
    {
        //条件锁：当小于两行时，无需平移
        if (midiInfoList.Count > number)
        {
            if (_Mode == EGameMode.ProMode)
            {
                // A new line begins when the line index of this mark differs from that of the
                // previous mark. The first mark can never trigger this.
                if (cursor_now > 0 && (cursor_info[cursor_now - 1].lineIndex != cursor_info[cursor_now].lineIndex))
                {
                    nowLine++;
                    //换谱
                    Invoke("MusicUpdate", 2f);
                }
            }
            else if (_Mode == EGameMode.AnimalMode)
            {
                if (cursor_now > 0 && (cursor_info[cursor_now - 1].lineIndex != cursor_info[cursor_now].lineIndex))
                {
                    // Animal mode moves the old row off screen before refilling it. An odd nowLine
                    // means the upper row has just finished, and an even one means the lower row
                    // has.
                    if (nowLine % 2 == 1 && nowLine < midiInfoList.Count - 1)
                    {
                        for (int i = 0; i < noteUp.childCount; i++)
                        {
                            noteUp.GetChild(i).DOLocalMove(new Vector3(-1200f, -150, 0f), 1.5f).SetEase(Ease.Linear);
                        }
                    }
                    else if (nowLine % 2 == 0 && nowLine < midiInfoList.Count)
                    {
                        for (int i = 0; i < noteDown.childCount; i++)
                        {
                            noteDown.GetChild(i).DOLocalMove(new Vector3(1200f, -150, 0f), 1.5f).SetEase(Ease.Linear);
                        }
                    }

                    //游戏逻辑
                    nowLine++;
                    //换谱
                    Invoke("MusicAniUpdate", 1.5f);
                }
            }
        }
        MoveCursor.localPosition = cursor_info[cursor_now].pos;
        if (cursor_now < cursor_info.Count - 1)
        {
            double time = (cursor_info[cursor_now + 1].time - cursor_info[cursor_now].time) / 1000.0f;
            float v = cursor_info[cursor_now + 1].pos.x;
            // When the next mark sits on another line, the cursor runs to the end of the current
            // line rather than jumping to the next mark's x. It arrives 50 ms early so the snap to
            // the new line does not overlap the tween.
            if (cursor_info[cursor_now + 1].lineIndex != cursor_info[cursor_now].lineIndex)
            {
                if (_Mode == EGameMode.AnimalMode)
                {
                    // In animal mode only marks on odd lines use the end-of-line target; the
                    // others slide straight toward the next mark's x.
                    if (cursor_info[cursor_now + 1].lineIndex % 2 == 1)
                    {
                        v = cursor_info[cursor_now].xEndPosiion;
                        time -= (0.05f);
                    }
                }
                else
                {
                    v = cursor_info[cursor_now].xEndPosiion;
                    time -= (0.05f);
                }
            }

            // Earlier tweens are killed before new ones start, so that a late step cannot fight
            // the current one.
            MoveCursor.DOKill();
            MoveCursor.Find("Image").DOKill();
            MoveCursor.Find("Image").localPosition = new Vector3(0, 85f, 0);
            // The bounce splits the step time into a rise and a fall, less 10 ms so it ends before
            // the next step. For example, a 1 s step gives two legs of 0.49 s each.
            MyPingPongY(MoveCursor.Find("Image").localPosition.y, MoveCursor.Find("Image").localPosition.y + 40f, (float)time / 2f - 0.01f, 0);
            XMove(MoveCursor.localPosition.x, v, (float)time);

        }
        cursor_now++;
    }
    //y仿Ping - Pong
    void MyPingPongY(float from, float to, float moveTime, int moveCount)
    {
        // The count is limited to two legs, one up and one back, so the bounce stops on its own
        // instead of looping.
        if (moveCount < 2)
        {
            moveCount++;
            MoveCursor.Find("Image").DOLocalMoveY(to, moveTime, false).SetEase(Ease.Linear).OnComplete(() =>
            {
                MyPingPongY(to, from, moveTime, moveCount);
            });
        }
    }

    void XMove(float from, float to, float moveTime)
    {
        MoveCursor.DOLocalMoveX(to, moveTime, false).SetEase(Ease.Linear);
    }

    /// <summary>
    /// 换谱子
    /// </summary>
    private void MusicUpdate()
    {
        //更新上下
        if (nowLine % 2 == 1)
        {
            CloneNote(nowLine + 1, nowLine + 1, noteDown);
        }
        else if (nowLine % 2 == 0)
        {
            CloneNote(nowLine + 1, nowLine + 1, noteUp);
        }

    }
    private void MusicAniUpdate()
    {
        //更新上下
        if (nowLine % 2 == 1)
        {
            CloneNote(nowLine + 1, nowLine + 1, noteDown);
        }
        else if (nowLine % 2 == 0)
        {
            CloneNote(nowLine + 1, nowLine + 1, noteUp);
        }

    }

    /// <summary>
    /// 游戏重置
    /// </summary>
    /// <param name="beginBar">开始小节</param>
    /// <param name="endBar">结束小节</param>
    public void CreatProABPractice(int beginBar, int endBar, EGameMode gameMode)
    {
        // Only animal mode counts AB restarts here.
        if (Singleton<MusicGameManager>.Instance.MGMode == EGameMode.AnimalMode)
        {
            MIDIGlobalSetting.ABDan_Count++;
        }
        Debug.LogError("ABDan_Count==="+MIDIGlobalSetting.ABDan_Count);
        //初始化标签
        GameInterface.GetInstance().SetSomething();
        //清除谱面信息
        ClearNote(noteUp);
        ClearNote(noteDown);

        //清除之前的信息
        MIDIGlobalSetting.List_AllProObj.Clear();
        //轮回AB模式
        CirculateProAB(beginBar, endBar);
        InitDrumData();
    }

    /// <summary>
    /// 轮回AB随便练
    /// </summary>
    /// <param name="beginBar">起始小节</param>
    /// <param name="endBar">结束小节</param>
    void CirculateProAB(int beginBar, int endBar)
    {
        //清除引用
        midiInfoList.Clear();

        // This local list hides the static barMidiInfoList, so that field is left as it was.
        List<BarMidiInfo> barMidiInfoList = Singleton<MusicScoreAnalysis>.Instance.GetBarInfo(beginBar, endBar);
        switch (_Mode)
        {
            case EGameMode.ProMode:
                midiInfoList = Singleton<MusicScoreAnalysis>.Instance.CaculateLineMidiInfo(barMidiInfoList, MidiPosition.YPostionPro, MidiPosition.XStartPositionPro, MidiPosition.XEndPostionPro);
                break;
            case EGameMode.AnimalMode:
                midiInfoList = Singleton<MusicScoreAnalysis>.Instance.CaculateLineMidiInfo(barMidiInfoList, MidiPosition.YPostionAni, MidiPosition.XStartPositionAni, MidiPosition.XEndPostionPAni);
                break;
        }
        cursor_info = Singleton<MusicScoreAnalysis>.Instance.markInfo;

        //重置
        cursor_now = 0;
        nowLine = 1;
        MoveCursor.DOKill();
        MoveCursor.Find("Image").DOKill();
        MoveCursor.Find("Image").localPosition = new Vector3(0, 85f, 0);
        // The cursor is reset to the first mark of the new section. An empty section would throw
        // at this index.
        MoveCursor.localPosition = cursor_info[cursor_now].pos;
    }

    void InitDrumData()
    {
        if (midiInfoList.Count < 2)
        {
            CloneNote(1, 1, noteUp);
        }
        else
        {
            CloneNote(1, 1, noteUp);
            CloneNote(2, 2, noteDown);
        }
    }




    void FixedUpdate()
    {
        // Both modes wait until the MIDI clock passes 200 ms before spawning or moving anything,
        // so the first frames after playback starts do nothing here.
        if (MIDIGlobalSetting.Midi_State == EMidiState.Play && MidiPlayer.GetInstance().CurrentTime > 200)
        {
            //需要AB
            if (Singleton<GameManager>.Instance.isAB)
            {
                //AB
                if (MidiPlayer.GetInstance().CurrentTime > ResPath.ABEndTime + 1000)
                {
                    switch (_Mode)
                    {
                        case EGameMode.FruitMode:
                            GameInterface.GetInstance().CreatABPractice();
                            break;
                        case EGameMode.AnimalMode:
                            // Animal mode needs both the staff rebuild here and the falling-object
                            // rebuild in GameInterface, because it shows a staff and fruit objects
                            // at once.
                            CreatProABPractice(ResPath.ABStart, ResPath.ABEnd, EGameMode.AnimalMode);
                            GameInterface.GetInstance().CreatABPractice();
                            break;
                        case EGameMode.ProMode:
                            CreatProABPractice(ResPath.ABStart, ResPath.ABEnd, EGameMode.ProMode);
                            break;
                    }
                    
                }
                else
                {
                    switch (_Mode)
                    {
                        case EGameMode.FruitMode:
                            //加载
                            ShowTimeFruits(MIDIGlobalSetting.List_ABDanMidiObj, MIDIGlobalSetting.List_ABDanBarLineObj);
                            break;
                        case EGameMode.AnimalMode:
                            //加载
                            ShowTimeFruits(MIDIGlobalSetting.List_ABDanMidiObj, MIDIGlobalSetting.List_ABDanBarLineObj);
                            CursorBeginMove();
                            break;
                        case EGameMode.ProMode:
                            CursorBeginMove();
                            break;
                    }
                }
            }
            //不需要AB
            else 
            {
                switch (_Mode)
                {
                    case EGameMode.FruitMode:
                        //加载
                        ShowTimeFruits(MIDIGlobalSetting.List_AllMidiObj, MIDIGlobalSetting.List_AllBarLineObj);
                        break;
                    case EGameMode.AnimalMode:
                        //加载
                        ShowTimeFruits(MIDIGlobalSetting.List_AllMidiObj, MIDIGlobalSetting.List_AllBarLineObj);
                        CursorBeginMove();
                        break;
                    case EGameMode.ProMode:
                        CursorBeginMove();
                        break;
                }
            }   
        }  
    }

    void Update()
    {
        //===========开始游戏
        if (MIDIGlobalSetting.isReadyBegin_Midi && MIDIGlobalSetting.isReady_Audio)
        {
            // Both flags are cleared at once so the start block runs only once per load.
            MIDIGlobalSetting.isReadyBegin_Midi = false;
            MIDIGlobalSetting.isReady_Audio = false;
            //关闭load窗口
            switch (_Mode)
            {
                case EGameMode.FruitMode:
                    MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "CloseLoading", null);
                    break;
                case EGameMode.AnimalMode:
                    MsgDispatcher.SendEvent(this, WindowName.AnimalGameWindow, "CloseLoading", null);
                    break;
                case EGameMode.ProMode:
                    MsgDispatcher.SendEvent(this, WindowName.ProGameWindow, "CloseLoading", null);
                    break;
            }
            //游戏即将开始
            GameInterface.GetInstance().PlayMidiAndAudio();
            //prepare
            if (Singleton<GameManager>.Instance.isFocus && Singleton<GameManager>.Instance.isLogin && Singleton<GameManager>.Instance.isSendHeart)
            {
                GameInterface.GetInstance().OnBackGround();
            }

            // In the one-more case, playback starts and is then paused at once, and the ready
            // message follows half a second later.
            if (Singleton<GameManager>.Instance.isOneMore)
            {
                GameInterface.GetInstance().PauseMidi();
                GameInterface.GetInstance().DelayDo(() => { SendPrepare(); }, 0.5f);
            }

        }

        //======================
        tempTime += Time.deltaTime;
        // Every five seconds the MIDI device is reopened on Android, which picks up a drum
        // connected during play.
        if (tempTime > 5)
        {
            tempTime = 0;
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidInterface.GetInstance().OpenMidiDevice();
            }
        }


    }






    float tempTime;

    void SendPrepare()
    {
        // The ready message is sent only if the game is still paused at that moment.
        if (MIDIGlobalSetting.Midi_State == EMidiState.Pause)
            SocketUnity.GetInstance().SendMsg(SendMgsEnum.prepareOk, Singleton<GameManager>.Instance.socketClassInfo);
    }
}
