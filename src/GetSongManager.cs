/*
 * Lists songs in a scrollable grid, caches the fetched pages in GameManager.songInfo, and starts a
 * study session once a song and a play mode are chosen. GetSong must run first: it binds the
 * window, resets the speed controls, wires the drag and mode-button handlers, then fills the grid
 * from the cache or from a request. Server callbacks append each page to the cache under the level
 * id (difficulty 0) or the difficulty, and build rows with CreatPrefab. Selecting a row runs
 * ClickCtrl, which records the current song, fetches its tempo and enables the allowed modes. A
 * mode click then saves a study-record start, and SaveStartServer loads the game if coins or
 * status permit.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;

public class GetSongManager : MonoBehaviour, IMsgReceiver, IMsgSender
{
    #region 对外接口
    static GetSongManager instance = null;
    /// <summary>
    /// Lazily creates one hidden-named GameObject carrying the component and keeps it for every
    /// later call; par only sets the parent on that first creation and is ignored afterwards.
    /// </summary>
    public static GetSongManager GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject temp = new GameObject("GetSongManager");
            instance = temp.AddComponent<GetSongManager>();
            if (par != null)
            {
                temp.transform.parent = par;
            }
        }
        return instance;
    }
    #endregion

    #region 初始化
    GameManager manager = null;
    void Awake()
    {
        // Cached once so every callback below reads the same GameManager instead of looking it up
        // each time.
        manager = GameManager.Instance;
    }
    //界面 当前模式 mode按钮
    Transform windowGrid = null;
    Transform speedWindow = null;
    Transform modeBtn = null;
    Transform window = null;
    string prefabName = string.Empty;
    Scrollbar windowBar = null;
    GameObject btn_add = null;
    GameObject btn_down = null;
    GameObject speedShadow = null;
    GameObject btn_fruit = null;
    GameObject btn_animal = null;
    GameObject btn_pro = null;
    GameObject noWindow = null;
    Text text_speed = null;
    /// <summary>
    /// Playback speed shown in text_speed, kept between 30 and 300 by the add/down handlers and
    /// overwritten by a song's tempo in ClickCtrl.
    /// </summary>
    int speed = 0;
    /// <summary>
    /// Zero means songs are keyed and requested by the current level id; any other value is used
    /// both as the cache key and as the difficulty sent with the request.
    /// </summary>
    int difficulty = 0;
    /// <summary>
    /// Entry point for each screen that shows songs; it overwrites all bound fields, so the same
    /// instance serves whichever window called it last.
    /// </summary>
    public void GetSong(Transform _window, string _name, Transform _modeBtn, Transform _speed = null,int _difficulty = 0)
    {
        window = _window;
        windowGrid = _window.Find("grid");
        windowBar = _window.Find("bar").GetComponent<Scrollbar>();
        // The "noWindow" child is looked up only when the window has more than two children, so
        // windows with just grid and bar leave noWindow unset.
        if (_window.childCount > 2)
        {
            noWindow = _window.Find("noWindow").gameObject;
            noWindow.Hide();
        }
        prefabName = _name;
        modeBtn = _modeBtn;
        speedWindow = _speed;
        difficulty = _difficulty;
        AboutSpeed();//速度初始化
        AboutClickBtn();//界面绑定点击
        AboutGetSong();//短曲数据的获取
    }
    void AboutSpeed()
    {//模式对应速度的两个按钮
        if (speedWindow != null)
        {
            btn_add = speedWindow.Find("add").gameObject;
            btn_down = speedWindow.Find("down").gameObject;
            speedShadow = speedWindow.Find("shadow").gameObject;
            text_speed = speedWindow.Find("speedText").GetComponent<Text>();
            // Handlers are bound only while the button has no EventTriggerListener yet, so repeat
            // calls for the same button do not stack increments; the handlers read the instance
            // fields, which later GetSong calls update.
            if (btn_add.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_add).onDown = delegate (GameObject go)
                {
                    // Both the first touch and the held press step by one; at 300 further presses
                    // are ignored, e.g. 299 becomes 300 and then stays.
                    if (speed < 300)
                    {
                        speed++;
                        text_speed.text = "" + speed;
                    }
                };
                EventTriggerListener.Get(btn_add).onPress = delegate (GameObject go)
                {
                    if (speed < 300)
                    {
                        speed++;
                        text_speed.text = "" + speed;
                    }
                };
            }
            if (btn_down.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_down).onDown = delegate (GameObject go)
                {
                    // Lower bound is 30: at 31 one press gives 30, and further presses do nothing.
                    if (speed > 30)
                    {
                        speed--;
                        text_speed.text = "" + speed;
                    }
                };
                EventTriggerListener.Get(btn_down).onPress = delegate (GameObject go)
                {
                    if (speed > 30)
                    {
                        speed--;
                        text_speed.text = "" + speed;
                    }
                };
            }
            // Runs on every GetSong, after the binding, so a newly opened mode always starts at 80
            // rather than the value left by the previous screen.
            speed = 80;//确保不同模式不共用速度
            text_speed.text = "80";
        }
    }
    void AboutClickBtn()
    {
        if (window.GetComponent<EventTriggerListener>() == null)
        {
            // On drag end at the far end of the list (scrollbar value 0, the opposite of the value
            // 1 set when the list opens) the next page is requested.
            EventTriggerListener.Get(window.gameObject).my_DragEnd = delegate (GameObject go)
            {
                if (windowBar.GetComponent<Scrollbar>().value == 0)
                {
                    int type = -1;
                    if (difficulty == 0)
                    {
                        type = manager.currentSongInfo.levelId;
                    }
                    else
                    {
                        type = difficulty;
                    }

                    // Paging check: after the first page the cached page is 2, and each later page
                    // adds one; with SumPage 3, requests go out at page 2 and 3, and at page 4 the
                    // check fails and nothing more is requested.
                    var current = manager.songInfo[type];
                    if (current.page <= current.SumPage)
                    {//已请求过该难度的全部曲目时，不再请求
                        if (difficulty == 0)
                        {
                            MidaFenGameNet.GetInstance(null).GetSongInfo(GetSongServer);
                        }
                        else
                        {
                            MidaFenGameNet.GetInstance(null).GetDifficultySongInfo(difficulty, GetDifficultySongServer);
                        }
                    }
                }
            };
        }
        btn_fruit = modeBtn.Find("fruit").gameObject;
        btn_animal = modeBtn.Find("animal").gameObject;
        btn_pro = modeBtn.Find("pro").gameObject;
        if (btn_fruit.GetComponent<EventTriggerListener>() == null)
        {
            // Each mode button runs only if its Toggle is interactable (set in ClickCtrl) and a
            // song has been picked (songId not -1); it stores the mode number 1, 2 or 3 and the
            // current speed before asking the server to open a study record.
            EventTriggerListener.Get(btn_fruit).SetScaleChange(false).onClick = delegate (GameObject go)
            {//记录开始记录（获取songRecordId、获取记录歌曲ogg文件）
                if (btn_fruit.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != -1)
                {
                    manager.currentSongInfo.studyType = 1;
                    manager.currentSongInfo.songSpeed = speed;
                    MidaFenGameNet.GetInstance(null).SaveStudyRecordStart(SaveStartServer);
                }
            };
        }
        if (btn_animal.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_animal).SetScaleChange(false).onClick = delegate (GameObject go)
            {
                if (btn_animal.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != -1)
                {
                    manager.currentSongInfo.studyType = 2;
                    manager.currentSongInfo.songSpeed = speed;
                    MidaFenGameNet.GetInstance(null).SaveStudyRecordStart(SaveStartServer);
                }
            };
        }
        if (btn_pro.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_pro).SetScaleChange(false).onClick = delegate (GameObject go)
            {
                if (btn_pro.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != -1)
                {
                    manager.currentSongInfo.studyType = 3;
                    manager.currentSongInfo.songSpeed = speed;
                    MidaFenGameNet.GetInstance(null).SaveStudyRecordStart(SaveStartServer);
                }
            };
        }
        // All three mode toggles start off each time a song list opens, so no mode stays selected
        // from a previous screen.
        btn_fruit.GetComponent<Toggle>().isOn = false;
        btn_animal.GetComponent<Toggle>().isOn = false;
        btn_pro.GetComponent<Toggle>().isOn = false;
    }
    void AboutGetSong()
    {
        windowBar.value = 1;//拉条滚动到顶端
        // Destroy is deferred until the end of the frame, so childCount stays the same during the
        // loop and every old row is removed.
        for (int i = 0; i < windowGrid.childCount; i++)//先销毁已有Prefab
        {
            Destroy(windowGrid.GetChild(i).gameObject);
        }
        int type = -1;
        if (difficulty == 0)
        {
            type = manager.currentSongInfo.levelId;
        }
        else
        {
            type = difficulty;
        }

        // Kept as a field so the request matching the current mode (level or difficulty) can be
        // issued without repeating the branch.
        songUseAction = () =>
        {
            if (difficulty == 0)
            {
                MidaFenGameNet.GetInstance(null).GetSongInfo(GetSongServer);
            }
            else
            {
                MidaFenGameNet.GetInstance(null).GetDifficultySongInfo(difficulty, GetDifficultySongServer);
            }
        };
        // A cache hit rebuilds the grid from all pages fetched so far, not just the first one.
        if (manager.songInfo.ContainsKey(type))
        {//数据已有，创建界面
            List<SongInfoNet> songList = manager.songInfo[type].songInfoList;
            CreatPrefab(songList);
        }
        else
        {//数据没有，进行请求
            // Cache key 6 has no server data; its list is read from a file in StreamingAssets
            // instead.
            if (type == 6)//引导没有数据，需要本地导入
            {
                try
                {
                    StartCoroutine(LoadData());
                }
                catch (Exception error)
                {
                    // Only exceptions raised while starting the coroutine reach this catch; errors
                    // after its first yield happen later, outside this call.
                    ConnectCAndUnity.GetInstance(null).DisPlay(error.ToString());
                }
            }
            else
            {
                songUseAction();
            } 
        }//第一次进来时获取的数据 保存在manager的SongInfo中
    }
    #endregion

    IEnumerator LoadData()
    {
        // Loads through WWW because StreamingAssets may not be a plain file path on every
        // platform.
        string filePath = Application.streamingAssetsPath + "/Experience.txt";
        WWW www = new WWW(filePath);
        yield return www;
        JsonData expInfo = null;
        byte[] tempByte = www.bytes;
        // Decoding starts at byte 3, so the file must begin with three bytes that are not JSON,
        // such as a UTF-8 byte order mark.
        string tempString = Encoding.UTF8.GetString(www.bytes, 3, www.bytes.Length - 3);
        expInfo = JsonMapper.ToObject(tempString);
        if (expInfo != null)
        {
            // The local data goes through the same handler as a server reply, so it must carry the
            // same code, message, sumPage and songInfo fields.
            GetSongServer(expInfo);
        }
    }

    System.Action songUseAction = null;
    public System.Action saveComplete;
    /// <summary>
    /// Stores the page under the current level id: the first page creates the cache entry with its
    /// SumPage, and later pages are appended to that entry's list while its SumPage stays as first
    /// received.
    /// </summary>
    void GetSongServer(JsonData data)
    {//在请求成功后的回调函数中，将请求所对应的数据保存在manager中
        ProxySongInfo temp = new ProxySongInfo();
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Both the code "200" and the message "success" must match; any other reply is dropped
        // with no cache change and no rows.
        if (code == "200" && message == "success")
        {
            temp.SumPage = int.Parse(data["sumPage"].ToString());//Pages
            JsonData songInfo = data["songInfo"];
            List<SongInfoNet> songInfoList = JsonMapper.ToObject<List<SongInfoNet>>(songInfo.ToJson());
            temp.songInfoList = songInfoList;
            if (songInfo.Count > 0)
            {
                if (manager.songInfo.ContainsKey(manager.currentSongInfo.levelId))
                {
                    manager.songInfo[manager.currentSongInfo.levelId].songInfoList.AddRange(temp.songInfoList);
                }
                else
                {
                    manager.songInfo.Add(manager.currentSongInfo.levelId, temp);
                }
                // A new entry's page is raised to 1 before the increment, so after the first page
                // it reads 2, and each further page adds one.
                if (manager.songInfo[manager.currentSongInfo.levelId].page < 1)
                {
                    manager.songInfo[manager.currentSongInfo.levelId].page = 1;
                }
                manager.songInfo[manager.currentSongInfo.levelId].page++;
                // Only the rows of the newly received page are built, appended below the rows
                // already in the grid.
                CreatPrefab(songInfoList);
            }
            else
            {//如果是节奏界面没有曲目的情况
                // An empty reply leaves page unchanged, so a later drag to the end asks again; for
                // level 129 with nothing cached, the empty-list panel is shown.
                if (manager.currentSongInfo.levelId == 129 && !manager.songInfo.ContainsKey(manager.currentSongInfo.levelId))
                    noWindow.Show();
            }
        }
    }
    /// <summary>
    /// Same flow as GetSongServer but keyed by the difficulty field and without the empty-list
    /// panel.
    /// </summary>
    void GetDifficultySongServer(JsonData data)
    {
        ProxySongInfo temp = new ProxySongInfo();
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            temp.SumPage = int.Parse(data["sumPage"].ToString());//Pages
            JsonData songInfo = data["songInfo"];
            List<SongInfoNet> songInfoList = JsonMapper.ToObject<List<SongInfoNet>>(songInfo.ToJson());
            temp.songInfoList = songInfoList;
            if (songInfo.Count > 0)
            {
                if (manager.songInfo.ContainsKey(difficulty))
                {
                    manager.songInfo[difficulty].songInfoList.AddRange(temp.songInfoList);
                }
                else
                {
                    manager.songInfo.Add(difficulty, temp);
                }
                if (manager.songInfo[difficulty].page < 1)
                {
                    manager.songInfo[difficulty].page = 1;
                }
                manager.songInfo[difficulty].page++;
                CreatPrefab(songInfoList);
            }
        }
    }
    void CreatPrefab(List<SongInfoNet> songList)
    {//按照服务器请求指定的songList创建界面上的prefab
        for (int i = 0; i < songList.Count; i++)
        {
            SongInfoNet song = songList[i];
            string path = AliYunDownload.Instance.midiFilePathLocal + song.songId + ".mid";
            // The row prefab is loaded from Resources/Ele by the name given to GetSong and
            // parented to the grid, so rows appear in list order.
            GameObject assetBundle = Resources.Load("Ele/" + prefabName) as GameObject;
            GameObject prefab = Instantiate(assetBundle, windowGrid);
            prefab.name = song.songName;
            Text name = prefab.transform.Find("nameMask/name").GetComponent<Text>();
            name.text = song.songName;
            if (name.GetComponent<SongClickMove>() == null)
            {
                name.gameObject.AddComponent<SongClickMove>();
            }

            Transform collect = prefab.transform.Find("collect");
            Text tempLevel = prefab.transform.Find("level").GetComponent<Text>();
            tempLevel.text = "Lv." + song.songLevel;
            Transform difficulty = prefab.transform.Find("difficulty");
            // Shows the first songDifficulty children as markers, e.g. a difficulty of 3 shows
            // children 0, 1 and 2; the prefab needs at least that many children.
            for (int j = 0; j < song.songDifficulty; j++)
            {
                difficulty.GetChild(j).gameObject.Show();
            }

            // Locking example: user level 5, song level 7 and vipState 0 disables the Toggle and
            // shows the lock; a vipState of 1 unlocks any level.
            if (song.songLevel > GameManager.Instance.userInfo.level && GameManager.Instance.userInfo.vipState != 1)
            {//该曲目大于用户等级,并且不是VIP
                prefab.GetComponent<Toggle>().enabled = false;
                prefab.transform.Find("lock").gameObject.Show();
            }
            else
            {
                prefab.transform.Find("lock").gameObject.Hide();
                prefab.GetComponent<Toggle>().enabled = true;
            }

            // In homework mode rows are not put in a ToggleGroup, so several songs can be on at
            // once; songs already in the teacher's list are greyed and not selectable.
            if (manager.IsAssignHomework)
            {
                collect.gameObject.Hide();
                if (GameManager.Instance.IsExistSong(GameManager.Instance.teaSongInfoList, song.songId))
                {//老师曲库里已存在的歌曲不需要添加
                    prefab.GetComponent<Toggle>().interactable = false;
                    name.color = new Color(114f / 255, 105f / 255, 77f / 255, 255f / 255);
                }
                else
                {
                    SelectSongWindow window = (SelectSongWindow)UIManager.GetInstance().GetWindowByName(WindowName.SelectSongWindow.ToString());

                    if (window != null && GameManager.Instance.IsExistSong(window.tempSongInfo, song.songId))
                    {
                        // Set before the listener below is added, so pre-selecting a song already
                        // in the SelectSongWindow selection does not call ClickCtrl or send an
                        // event.
                        prefab.GetComponent<Toggle>().isOn = true;
                        name.color = new Color(180f / 255, 77f / 255, 76f / 255, 255f / 255);                        
                    }
                }
            }
            else
            {
                if (collect.GetComponent<CollectClick>() == null)
                {
                    collect.gameObject.AddComponent<CollectClick>();
                }

                // Outside homework mode the grid's ToggleGroup keeps at most one song selected, so
                // choosing a song switches the previous one off.
                prefab.GetComponent<Toggle>().group = windowGrid.GetComponent<ToggleGroup>();
            }

            // bool.Parse accepts only "true" or "false", in any letter case; any other isCollect
            // text throws and stops building the rest of the list.
            if (bool.Parse(song.isCollect))
            {
                prefab.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/red");
            }
            else
            {
                prefab.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/white");
            }
            //以上是歌曲的简单UI界面数据的显示
            prefab.GetComponent<Toggle>().onValueChanged.AddListener(
                (bool isOn) =>
                {
                    // Turning a row on highlights it and selects the song through ClickCtrl;
                    // turning it off restores the normal colours and, in homework mode, sends the
                    // song to SelectSongWindow with a first argument of 2 rather than the 1 sent
                    // on selection.
                    if (isOn)
                    {
                        name.color = new Color(180f / 255, 77f / 255, 76f / 255, 255f / 255);
                        tempLevel.color = new Color(214f / 255, 91f / 255, 0f / 255, 255f / 255);
                        ClickCtrl(prefab, song);
                    }
                    else
                    {
                        if (GameManager.Instance.IsAssignHomework)
                        {
                            TeahomeworkSongInfo info = new TeahomeworkSongInfo();
                            info.songId = song.songId;
                            info.songName = song.songName;
                            MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(2, info));

                        }
                        tempLevel.color = new Color(104f / 255, 47f / 255, 141f / 255, 255f / 255);
                        name.color = new Color(236f / 255, 218f / 255, 167f / 255, 255f / 255);
                    }
                }
                );//绑定事件

            // This runs after the listener is added, so pre-selecting the current PK song also
            // runs ClickCtrl and refreshes the mode buttons.
            if (GameManager.Instance.IsPKMode)
            {
                collect.gameObject.Hide();//pk收藏按钮 
                if (song.songId == GameManager.Instance.pkSongInfo.songId)
                {
                    prefab.GetComponent<Toggle>().isOn = true;
                }
            }
        }

        // A top-centre pivot anchors the grid at its top edge, so added rows extend it downward.
        windowGrid.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
    }
    void ClickCtrl(GameObject obj, SongInfoNet song)
    {
        // Every mode toggle is cleared first, so a mode chosen for the previous song is not
        // carried over.
        for (int j = 0; j < modeBtn.childCount; j++)
        {
            modeBtn.GetChild(j).GetComponent<Toggle>().isOn = false;
        }
        manager.currentSongInfo.songId = song.songId;
        manager.currentSongInfo.songName = song.songName;

        // The previously selected name label is reset through its SongClickMove before this row's
        // label becomes the one tracked in GameManager.mask.
        if (GameManager.Instance.mask != null)
        {
            GameManager.Instance.mask.GetComponent<SongClickMove>().ResetSongEle();
            GameManager.Instance.mask = null;
        }//当前一个songName Mask恢复原状
        GameManager.Instance.mask = obj.transform.Find("nameMask/name").gameObject;//副歌词mask物体赋值
        if (GameManager.Instance.IsPKMode)
        {
            GameManager.Instance.pkSongInfo.songId = song.songId;
            GameManager.Instance.pkSongInfo.songName = song.songName;
            GameManager.Instance.pkSongInfo.professModeState = song.professModeState;
            MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", null);
        }

        // The callback overwrites speed with the song's tempo, replacing any value set with the
        // add/down buttons; in homework mode it also sends the song with its tempo and score to
        // SelectSongWindow.
        GameInterface.GetInstance(null).GetSongTempo(song.songId.ToString(), (int objSpeed) =>
        {
            speed = objSpeed;
            if (GameManager.Instance.IsAssignHomework)
            {
                TeahomeworkSongInfo info = new TeahomeworkSongInfo();
                info.songId = song.songId;
                info.songName = song.songName;
                info.speed = objSpeed;
                info.professModeState = song.professModeState;
                info.score = UnityMidi.MidiPlayer.GetInstance().GetSongScore();

                MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(1, info));
            }
            if (speedWindow != null)
            {
                // The speed panel is covered by its shadow when CheckSpeedState returns true for
                // the song or in homework mode; only otherwise does the text show the tempo.
                if (manager.CheckSpeedState(manager.currentSongInfo.songId.ToString()) || GameManager.Instance.IsAssignHomework)
                {
                    speedShadow.Show();
                }
                else
                {
                    text_speed.text = objSpeed.ToString();
                    speedShadow.Hide();
                }
            }//普通模式可操作速度
        });

        // All three are enabled first and then disabled one by one below, so each new song is
        // judged on its own flags.
        btn_fruit.GetComponent<Toggle>().interactable = true;
        btn_animal.GetComponent<Toggle>().interactable = true;
        btn_pro.GetComponent<Toggle>().interactable = true;

        // Quick mode needs fruitModeState 1, a local file found under songId + ".mid", and neither
        // homework nor PK mode; otherwise the button is shaded and made non-interactable.
        if (song.fruitModeState == 1 && AliYunDownload.Instance.isExistOGG(song.songId + ".mid") && !GameManager.Instance.IsAssignHomework && !GameManager.Instance.IsPKMode)
        {
            btn_fruit.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_fruit.transform.Find("shadow").gameObject.Show();
            btn_fruit.GetComponent<Toggle>().interactable = false;
        }//快速模式当前曲目是否可操作

        if (song.professModeState == 1 && AliYunDownload.Instance.isExistOGG(song.songId + ".mid") && !GameManager.Instance.IsAssignHomework && !GameManager.Instance.IsPKMode)
        {
            btn_animal.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_animal.transform.Find("shadow").gameObject.Show();
            btn_animal.GetComponent<Toggle>().interactable = false;
        }

        // Uses the same test as the animal button, and also sets GameManager.isBarLine to match.
        if (song.professModeState == 1 && AliYunDownload.Instance.isExistOGG(song.songId + ".mid") && !GameManager.Instance.IsAssignHomework && !GameManager.Instance.IsPKMode)
        {
            btn_pro.transform.Find("shadow").gameObject.Hide();
            GameManager.Instance.isBarLine = true;
        }
        else
        {
            btn_pro.transform.Find("shadow").gameObject.Show();
            btn_pro.GetComponent<Toggle>().interactable = false;
            GameManager.Instance.isBarLine = false;
        }
    }

    public void SaveStartServer(JsonData data)
    {//开始学习，成功后回调
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // A negative sum is stored as 0 coins, e.g. -3 becomes 0.
            int hasCoin = int.Parse(data["sum"].ToString());
            int state = int.Parse(data["state"].ToString());
            if (hasCoin < 0)
            {
                hasCoin = 0;
            }
            manager.userInfo.goldCoin = hasCoin;
            // The game loads when state is 1 with coins left, when state is 2, for class type 6,
            // or for a VIP user; e.g. state 1 with 0 coins and no VIP shows the low-money tip
            // instead.
            if ((state == 1 && hasCoin > 0) || state == 2 || manager.currentSongInfo.classTypeId == 6 || manager.userInfo.vipState == 1)
            {
                manager.currentSongInfo.studyRecordId = data["studyRecordInfo"].ToString();
                // Uses the speed field as it stands when the reply arrives and casts the stored
                // mode number 1 to 3 to EGameMode.
                GameInterface.GetInstance(null).LoadGameFile(manager.currentSongInfo.songName, manager.currentSongInfo.songId.ToString(), speed, (EGameMode)manager.currentSongInfo.studyType);
            }
            else
            {
                GameInterface.GetInstance(null).OpenTips(TipName.lessMoney, null, null, null);
                //提示信息
            }
        }
    }

    public delegate void ProcessingDataOne(JsonData data);
}
