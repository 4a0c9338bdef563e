/*
 * Lets the user type a song's initial letters on an on-screen keyboard, sends that text as a
 * shared-score search, and lists the results as toggles in a scrolling grid. Results are cached
 * per search text in GameManager.shareSearchInfo, so a repeated search rebuilds the list from
 * cache, and dragging to the scroll end fetches further pages for the current text. Picking a song
 * writes it into GameManager.currentSongInfo, and ClickSongItem enables only the level toggles
 * that song supports; those toggles call RunSave with level 1, 2 or 3. OnEnable must read
 * ChooseWindowName before overwriting it, because that value decides whether the search state is
 * reset.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 查找共享乐谱界面
/// </summary>
public class ShareSearchWindow : BaseUIWindow {

    private GameManager manager;
    private Transform tra_windowGrid;   //窗口界面的显示
    private Transform tra_inputNum;     //点击输入字母的窗口父类
    private Transform tra_btnList;      //按钮选择窗口父类
    private GameObject btn_back;        //返回按钮

    private GameObject btn_search;      //查询按钮
    private GameObject btn_taste;       //入门
    private GameObject btn_promotion;    //进阶
    private GameObject btn_drum;        //学鼓

    private GameObject object_textImage;    //输入框父类

    private GameObject noWindow;        //未找到共享朗谱

    private Text text_search;

    private Scrollbar bar;

    /// <summary>
    /// Text of the last search started; it is the cache key, it stops the same search from running
    /// twice, and it is how replies for an older search are dropped.
    /// </summary>
    private string string_search;

    // Use this for initialization
    void Awake()
    {

        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        manager = Singleton<GameManager>.Instance;

        tra_windowGrid = this.transform.Find("Window/grid");
        tra_inputNum = this.transform.Find("Num");
        tra_btnList = this.transform.Find("BtnList");

        btn_back = this.transform.Find("Btn_Back").gameObject;

        btn_search = this.transform.Find("Search").gameObject;

        btn_taste = this.transform.Find("BtnList/taste").gameObject;
        btn_promotion = this.transform.Find("BtnList/promotion").gameObject;
        btn_drum = this.transform.Find("BtnList/drum").gameObject;

        object_textImage = this.transform.Find("Text").gameObject;

        noWindow = this.transform.Find("noWindow").gameObject;

        text_search = this.transform.Find("Text/Text").GetComponent<Text>();

        bar = this.transform.Find("Window/bar").GetComponent<Scrollbar>();

        // Each child of Num is a key whose GameObject name is either a command or the text it
        // types. gb_button is declared inside the loop, so each handler captures its own key.
        for (int i = 0; i < tra_inputNum.childCount; i++) {
            //输入的字母按钮
            GameObject gb_button = tra_inputNum.GetChild(i).gameObject;

            EventTriggerListener.Get(gb_button).onClick = (GameObject go) => {
                // BACK removes the last character, e.g. "AB" becomes "A"; it does nothing on empty
                // text or on the placeholder prompt, which must not be cut.
                if (gb_button.name == "BACK") {
                    if (text_search.text != string.Empty && text_search.text != "请输入歌曲首字母：") {
                        text_search.text = text_search.text.Substring(0,text_search.text.Length -1);
                    }
                    return;
                }

                // NULL clears typed text but leaves the placeholder and its italic style in place.
                if (gb_button.name == "NULL") {
                    if (text_search.text != "请输入歌曲首字母：") {
                        text_search.text = string.Empty;
                    }
                    return;
                }

                // The first typed key replaces the placeholder and switches from the italic prompt
                // style to normal.
                if (text_search.text == "请输入歌曲首字母：") {
                    text_search.text = string.Empty;
                    text_search.color = Color.white;
                    text_search.fontStyle = FontStyle.Normal;
                }
                // Any other key appends its own name, so key objects must be named after the
                // letter they type.
                text_search.text += gb_button.name;
            };
        }
    }

    private void OnEnable() {

        // Only coming back from the library window resets the search; returning from any other
        // window keeps earlier results and selection.
        if (Singleton<GameManager>.Instance.ChooseWindowName == WindowName.ShareLibraryWindow) {
            SetSomthing();

            // Hides every level shadow and switches every level toggle off, so no level is
            // preselected for a fresh search.
            for (int i = 0; i < tra_btnList.childCount; i++) {
                tra_btnList.GetChild(i).Find("shadow").gameObject.Hide();
                tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
                tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
        }

        // When no song is picked, every level toggle is clickable again on enable. A picked song
        // keeps the toggle states set by ClickSongItem. The click handlers still require songId != "-1".
        if (manager.currentSongInfo.songId == "-1") {
            for (int i = 0; i < tra_btnList.transform.childCount; i++) {
                tra_btnList.GetChild(i).transform.Find("shadow").gameObject.Hide();
                tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
            }
        }

        // Set last, so the check above still sees the window that was open before this one.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.ShareSearchWindow;
    }

    /// <summary>
    /// OnEnable里面初始化界面右边的信息
    /// </summary>
    void SetSomthing() {

        // "-1" marks that no song is picked; the level toggle handlers and OnEnable test for it.
        manager.currentSongInfo.songId = "-1";

        // Emptying it lets the search button run even when the same text is searched again after a
        // reset.
        string_search = string.Empty;
        //初始化noWindow
        noWindow.Hide();
        //先清空，再重新创建
        for (int i = 0; i < tra_windowGrid.childCount; i++) {
            // Destroy takes effect at the end of the frame, so childCount does not change during
            // this loop.
            Destroy(tra_windowGrid.GetChild(i).gameObject);
        }
        
        // Placeholder prompt; the key handlers, the text box click and the search button compare
        // against this exact string.
        text_search.text = "请输入歌曲首字母：";
        text_search.color = Color.white;
        text_search.fontStyle = FontStyle.Italic;

        object_textImage.transform.Find("Image").gameObject.Hide();
    }

    void Start()
    {
        RegisterEventClick(btn_back, (GameObject go) =>
        {
            // Clears the picked song and sets GameManager.bool_reFresh before returning to the
            // library window.
            manager.currentSongInfo.songId = "-1";
            CloseUIWindow();
            manager.bool_reFresh = true;
            OpenUIWindow(WindowName.ShareLibraryWindow.ToString());

        }, false);
        //输入框得点击
        RegisterEventClick(object_textImage, (GameObject go) => {
            // Shows the Image under the text box and clears the placeholder; only the text is
            // cleared here and the italic style is left as it is.
            object_textImage.transform.Find("Image").gameObject.Show();
            if (text_search.text == "请输入歌曲首字母：") {
                text_search.text = string.Empty;
            }
        }, false);
        //搜索按钮
        RegisterEventClick(btn_search, (GameObject go) => {
                                                  
            // Runs only for typed text that differs from the last search, so pressing search again
            // on the same text does nothing.
            if (text_search.text != string.Empty && text_search.text != "请输入歌曲首字母：" && text_search.text != string_search) {

                //每次搜索的时候都要将上次选中的乐谱归零
                manager.currentSongInfo.songId = "-1";
                // The grid is emptied before either branch, so cached or fetched songs are not
                // appended to the old list.
                tra_windowGrid.gameObject.DestroyChild();
                //将搜索文本赋值到string_search中，若有改动则控制滚动条时会重头开始，保证数据的统一
                string_search = text_search.text;
                // A cached entry exists only after a page with at least one song arrived; it holds
                // every page loaded so far, so the list is rebuilt whole without a request.
                if (manager.shareSearchInfo.ContainsKey(string_search)) {
                    //将状态转换成Normal
                    noWindow.Hide();
                    CreatSongPrefab(manager.shareSearchInfo[string_search].songInfoList);
                } else {
                    // requestText is captured so a reply that arrives after the user searched
                    // other text is dropped instead of filling the grid with stale songs.
                    string requestText = string_search;
                    MidaFenGameNet.GetInstance().ShareSearchSong(requestText, (JsonData data) => {
                        if (requestText == string_search) {
                            SearchSongServer(data);
                        }
                    });
                }
                Singleton<GameManager>.Instance.string_searchText = string_search;
            }
        },true);

        // Paging: when a drag ends with the scrollbar at 0 and the current text has cached
        // results, the next page is requested while page <= SumPage. With SumPage 3, page is 2
        // after the first reply and 4 after the third, which stops further requests.
        EventTriggerListener.Get(tra_windowGrid.parent.gameObject).my_DragEnd = (GameObject go) => {
            if (bar.GetComponent<Scrollbar>().value == 0 && manager.shareSearchInfo.ContainsKey(string_search)) {
                ProxyShareSongInfo tempShareSongInfo = manager.shareSearchInfo[string_search];
                if (tempShareSongInfo.page <= tempShareSongInfo.SumPage) {
                    string requestText = string_search;
                    MidaFenGameNet.GetInstance().ShareSearchSong(requestText, (JsonData data) => {
                        if (requestText == string_search) {
                            SearchSongServer(data);
                        }
                    });
                }
            }
        };

        //toggle选择入门曲谱
        EventTriggerListener.Get(btn_taste).SetScaleChange(false).onClick = (GameObject go) => {
            //如果可点击、歌曲存在、可学习
            if (btn_taste.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1") {
                // Acts only when a song is picked and ClickSongItem left this level interactable;
                // the number becomes currentSongInfo.studyType.
                RunSave(1);
            }
        };

        //toggle选择进阶曲谱
        EventTriggerListener.Get(btn_promotion).SetScaleChange(false).onClick = (GameObject go) => {
            //如果可点击、歌曲存在、可学习
            if (btn_promotion.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1" ) {
                RunSave(2);
            }
        };

        //toggle选择专业曲谱
        EventTriggerListener.Get(btn_drum).SetScaleChange(false).onClick = (GameObject go) => {
            //如果可点击、歌曲存在、可学习
            if (btn_drum.GetComponent<Toggle>().interactable  && manager.currentSongInfo.songId != "-1" ) {
                RunSave(3);
            }
        };
    }
    
    /// <summary>
    /// 进入入门简易的音谱界面
    /// </summary>
    void RunSave(int studyType) {
        manager.currentSongInfo.studyType = studyType;

        // songSpeed is set to -1 together with the level before the save-start request; the class
        // request is used when GameManager.bool_class is set, and both hand their reply to
        // HandleSongFuction.SaveStartServer.
        manager.currentSongInfo.songSpeed = -1;
        if (Singleton<GameManager>.Instance.bool_class) {
            MidaFenGameNet.GetInstance().ClassSaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
        } else {
            MidaFenGameNet.GetInstance().SaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);

        }
    }

    /// <summary>
    /// Handles one page of search results. It is keyed by string_search at the moment the reply
    /// arrives; replies for text that is no longer the current search are not passed here.
    /// </summary>
    void SearchSongServer(JsonData data) {
        ProxyShareSongInfo tempShareSongInfo = new ProxyShareSongInfo();
        // Replies other than code 200 with message success are ignored, leaving the grid and
        // noWindow as they were; int.Parse throws if sumPage is not an integer.
        string state = data["code"].ToString();
        string message = data["message"].ToString();
        
        if (state == "200" && message == "success") {
            tempShareSongInfo.SumPage = int.Parse(data["sumPage"].ToString());

            JsonData jsonDataSongInfo = data["serviceInfo"];
            // serviceInfo is serialised back to JSON and mapped to a list of ShareSongInfo.
            List<ShareSongInfo> shareSongInfoList = JsonMapper.ToObject<List<ShareSongInfo>>(jsonDataSongInfo.ToJson());
            tempShareSongInfo.songInfoList = shareSongInfoList;
            //判断传过来的数据中乐谱数量是否大于0
            if (jsonDataSongInfo.Count > 0) {
                noWindow.Hide();
                // Later pages are appended to the cached list, and only the new songs are
                // instantiated below, so they add to the rows already in the grid.
                if (manager.shareSearchInfo.ContainsKey(string_search)) {
                    manager.shareSearchInfo[string_search].songInfoList.AddRange(tempShareSongInfo.songInfoList);
                } else {
                    manager.shareSearchInfo.Add(string_search, tempShareSongInfo);
                }
                // page is raised to at least 1 and then advanced, so it is 2 after the first page;
                // the drag-end paging compares it with SumPage.
                if (manager.shareSearchInfo[string_search].page < 1) {
                    manager.shareSearchInfo[string_search].page = 1;
                }
                manager.shareSearchInfo[string_search].page++;
                //根据解析struct数据在grid下创建SearchSong的预制体
                CreatSongPrefab(shareSongInfoList);
            } else {
                //没有找到符合要求的谱子时显示提示
                if (!manager.shareSearchInfo.ContainsKey(string_search)) {
                    // An empty page shows noWindow only when nothing is cached for this text, so
                    // an empty later page leaves earlier results visible.
                    noWindow.Show();
                }
            }
        }
    }

    void CreatSongPrefab(List<ShareSongInfo> songList) {
        noWindow.Hide();
        for (int i = 0; i < songList.Count; i++) {
            ShareSongInfo tempSongInfoServer = songList[i];

            //创建预制体的实例化对象
            GameObject prefab = Resources.Load("PrefabData/shareSearchItem") as GameObject;
            // One row is instantiated under the grid for each song, with the prefab loaded from
            // Resources on each pass.
            GameObject tempObj = Instantiate<GameObject>(prefab, tra_windowGrid);
            tempObj.name = tempSongInfoServer.songName;

            Text name = tempObj.transform.Find("nameMask/name").GetComponent<Text>();
            name.text = tempSongInfoServer.songName;

            Text tempAuthor = tempObj.transform.Find("author").GetComponent<Text>();
            tempAuthor.text = tempSongInfoServer.authorName;
            
            //设置预制体文本是否需要滚动,该脚本里也进行判断是否显示背景隐藏文字
            if (name.GetComponent<SongNameMove>() == null) {
                name.gameObject.AddComponent<SongNameMove>();
            }

            //根据数据约束难度
            Transform tempParent = tempObj.transform.Find("difficulty");
            // Shows the first songDifficulty markers under difficulty; songDifficulty must not
            // exceed the number of markers in the prefab.
            for (int j = 0; j < tempSongInfoServer.songDifficulty; j++) {
                tempParent.GetChild(j).gameObject.Show();
            }

            //设置togglegroup
            Toggle tempToggle = tempObj.GetComponent<Toggle>();
            // Sharing the grid's ToggleGroup keeps one row selected, so selecting a row also fires
            // the off branch of the previously selected row.
            tempToggle.group = tra_windowGrid.GetComponent<ToggleGroup>();

            //创建每一首歌曲时就把曲谱的名字显示控制和事件绑定完成
            tempToggle.onValueChanged.AddListener((isOn) => {
                if (isOn) {
                    name.color = MacroPara.SongOnColor;
                    tempAuthor.color = MacroPara.SongOnColor;
                    //将被点击的预制体的信息保存起来
                    ClickSongItem(tempObj, tempSongInfoServer);
                } else {
                    // While homework is being assigned, deselecting a row sends SelectSongWindow
                    // an InitData event with code 2 and that song's id and name.
                    if (Singleton<GameManager>.Instance.IsAssignHomework) {
                        TeahomeworkSongInfo tempHomeworkInfo = new TeahomeworkSongInfo();
                        tempHomeworkInfo.songId = tempSongInfoServer.songId;
                        tempHomeworkInfo.songName = tempSongInfoServer.songName;

                        MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(2, tempHomeworkInfo));
                    }
                    name.color = MacroPara.SongOffColor;
                    tempAuthor.color = MacroPara.SongOffColor;
                }
            });
        }
        //设置pivot
        tra_windowGrid.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1f);
    }

    /// <summary>
    /// 选择后传回所选定的Proxysongdata
    /// </summary>
    void ClickSongItem(GameObject obj, ShareSongInfo param) {
        //选中歌曲时，设置当前点击的乐谱为空
        for (int i = 0; i < tra_btnList.childCount; i++) {
            // Every level toggle is switched off before the new song's levels are decided below.
            tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
        }

        // The id gets a G prefix here, as does the file checked below; pkSongInfo and the homework
        // info take the bare id.
        manager.currentSongInfo.songId = "G" + param.songId;
        manager.currentSongInfo.songName = param.songName;
        Singleton<GameManager>.Instance.bool_barline = false;
        if (Singleton<GameManager>.Instance.mask != null) {
            // The previous row's name scroller is reset before mask is replaced with this row's
            // name further down, so only one name is tracked.
            Singleton<GameManager>.Instance.mask.GetComponent<SongNameMove>().ResetSongItem();
        }
        // In PK mode the song goes into pkSongInfo and SelectSongWindow receives InitData with no
        // arguments.
        if (Singleton<GameManager>.Instance.IsPKMode) {
            Singleton<GameManager>.Instance.pkSongInfo.songId = param.songId;
            Singleton<GameManager>.Instance.pkSongInfo.songName = param.songName;
            Singleton<GameManager>.Instance.pkSongInfo.professModeState = param.drumState;

            MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", null);
        }

        Singleton<GameManager>.Instance.mask = obj.transform.Find("nameMask/name").gameObject;
        // The tempo lookup reports through a callback; during homework assignment it sends
        // SelectSongWindow code 1 with the speed and a score of twice GetMidiCount, e.g. 150 gives
        // 300.
        CommonInterface.GetInstance().MidiTempoFunction(param.songId.ToString(), (int objSpeed) => {
            if (Singleton<GameManager>.Instance.IsAssignHomework) {
                TeahomeworkSongInfo tempInfo = new TeahomeworkSongInfo();
                tempInfo.songId = param.songId;
                tempInfo.songName = param.songName;
                tempInfo.speed = objSpeed;
                tempInfo.professModeState = param.drumState;

                tempInfo.score = UnityMidi.MidiPlayer.GetInstance().GetMidiCount() * 2;
                
                MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(1, tempInfo));
            }

        });

        // All three are enabled first; then each is disabled and shadowed unless its state flag is
        // 1, the song file exists, and neither homework assignment nor PK mode is on.
        btn_taste.GetComponent<Toggle>().interactable = true;
        btn_promotion.GetComponent<Toggle>().interactable = true;
        btn_drum.GetComponent<Toggle>().interactable = true;

        if (param.tasteState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG("G" + param.songId + ".ldmid") && !Singleton<GameManager>.Instance.IsAssignHomework && !Singleton<GameManager>.Instance.IsPKMode) {
            btn_taste.transform.Find("shadow").gameObject.Hide();
        } else {
            btn_taste.transform.Find("shadow").gameObject.Show();
            btn_taste.GetComponent<Toggle>().interactable = false;
        }

        if (param.drumState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG("G" + param.songId + ".ldmid") && !Singleton<GameManager>.Instance.IsAssignHomework && !Singleton<GameManager>.Instance.IsPKMode) {
            btn_promotion.transform.Find("shadow").gameObject.Hide();
        } else {
            btn_promotion.transform.Find("shadow").gameObject.Show();
            btn_promotion.GetComponent<Toggle>().interactable = false;
        }

        if (param.drumState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG("G" + param.songId + ".ldmid") && !Singleton<GameManager>.Instance.IsAssignHomework && !Singleton<GameManager>.Instance.IsPKMode) {
            btn_drum.transform.Find("shadow").gameObject.Hide();
            // bool_barline is true only when the drum level is available; otherwise it is false,
            // as it was set earlier in this method.
            Singleton<GameManager>.Instance.bool_barline = true;
        } else {
            btn_drum.transform.Find("shadow").gameObject.Show();
            btn_drum.GetComponent<Toggle>().interactable = false;
            Singleton<GameManager>.Instance.bool_barline = false;
        }
    }

    private void OnDisable() {

    }
}
