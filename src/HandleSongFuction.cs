/*
 * Builds a scrolling song list for a level or a difficulty, lets the player pick a song and a
 * practice speed, and asks the server to start one of three study modes. HandleCreateSongItem must
 * run first: it stores the window, grid, button list and optional speed panel, attaches listeners,
 * then fills the grid from GameManager's songInfo cache or requests a first page. The two response
 * handlers append rows to that cache, keyed by level id or by difficulty, and advance its page
 * counter. Dragging past the list's bottom requests further pages. Selecting a row writes into
 * manager.currentSongInfo and enables the mode buttons, whose save request is answered in
 * SaveStartServer.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;

/// <summary>
/// The static instance is set only through GetInstance; a copy of this component added any other
/// way is not tracked by it.
/// </summary>
public class HandleSongFuction : MonoBehaviour, IMsgReceiver, IMsgSender
{
    private GameManager manager;
    private Transform tra_grid;
    private Transform tra_speedPage;
    private Transform tra_btnList;
    private Transform tra_window;
    private string string_path;
    private Scrollbar bar;
    private GameObject btn_add;
    private GameObject btn_add10;
    private GameObject btn_down;
    private GameObject btn_down10;
    private GameObject speedShadow;
    private GameObject btn_taste;
    private GameObject btn_promotion;
    private GameObject btn_drum;
    private GameObject noWindow;
    private Text text_speed;
    /// <summary>
    /// Practice speed. The buttons keep it between 30 and 300, InitSpeedButton resets it to 80, and
    /// a song's tempo replaces it on selection; RunSave copies it into currentSongInfo and
    /// SaveStartServer passes it to LoadSongFile.
    /// </summary>
    private int int_speed;
    /// <summary>
    /// Time of the last paging request, used to throttle the scroll listener.
    /// </summary>
    private DateTime lastTime = DateTime.Now;
    /// <summary>
    /// 0 means a level list keyed by manager.currentSongInfo.levelId; any other value is used both
    /// as the cache key and as the request parameter.
    /// </summary>
    private int int_difficulty;
    /// <summary>
    /// One-shot callback: SaveVideoStart invokes it after a successful reply and then clears it.
    /// </summary>
    public Action saveComplete;
    private static HandleSongFuction instance;

    /// <summary>
    /// Creates the holder object only on the first call, so par is applied only then and is ignored
    /// on later calls.
    /// </summary>
    public static HandleSongFuction GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            var obj = new GameObject("HandleSongFuction");
            instance = obj.AddComponent<HandleSongFuction>();
            if (par != null)
            {
                obj.transform.parent = par;
            }
        }
        return instance;
    }

    /// <summary>
    /// Runs during AddComponent in GetInstance, so manager is already set before
    /// HandleCreateSongItem can be called.
    /// </summary>
    private void Awake()
    {
        manager = Singleton<GameManager>.Instance;
    }

    /// <summary>
    /// Fields are stored before the Init calls because those read tra_speedPage, tra_btnList and
    /// tra_window. RequestSongInfo comes last because it needs tra_grid and bar. The window must
    /// have children named "grid" and "bar".
    /// </summary>
    public void HandleCreateSongItem(Transform currentWindow, string objPath, Transform btnListPar, Transform tra_speed = null,int tempDifficulty = 0)
    {
        tra_window = currentWindow;
        tra_grid = currentWindow.Find("grid");
        string_path = objPath;
        tra_btnList = btnListPar;
        tra_speedPage = tra_speed;
        int_difficulty = tempDifficulty;
        bar = currentWindow.Find("bar").GetComponent<Scrollbar>();
        // noWindow is looked up only when the window has more than these two children.
        if (currentWindow.childCount > 2)
        {
            noWindow = currentWindow.Find("noWindow").gameObject;
            noWindow.Hide();
        }
        InitSpeedButton();
        InitButtonClick();
        RequestSongInfo();
    }

    /// <summary>
    /// Listeners are attached only while the target has no EventTriggerListener. They read fields
    /// when they fire, not when they are attached, so a later HandleCreateSongItem call with
    /// another difficulty changes what an existing scroll listener requests.
    /// </summary>
    private void InitButtonClick()
    {
        btn_taste = tra_btnList.Find("taste").gameObject;
        btn_promotion = tra_btnList.Find("promotion").gameObject;
        btn_drum = tra_btnList.Find("drum").gameObject;
        if (tra_window.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(tra_window.gameObject).my_DragEnd = (go) =>
            {
                return;
            };
            tra_window.GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 param) =>
            {
                // normalizedPosition.y below 0 while the scrollbar is at 0 means the content is
                // pulled beyond its bottom edge.
                if (param.y < 0 && bar.GetComponent<Scrollbar>().value == 0)
                {
                    // The whole seconds are truncated before the comparison, so at least two
                    // seconds must pass. For example, 1.9 s becomes 1, which is not greater than
                    // 1, so no request is sent.
                    int tempTime = (int)(DateTime.Now - lastTime).TotalSeconds;
                    if (tempTime > 1)
                    {
                        lastTime = DateTime.Now;
                        int tempId = -1;
                        if (int_difficulty == 0)
                        {
                            tempId = manager.currentSongInfo.levelId;
                        }
                        else
                        {
                            tempId = int_difficulty;
                        }
                        // Nothing is paged if no page has been stored yet for this id. A first
                        // response with an empty list never creates the entry.
                        ProxySongInfo proxy;
                        manager.songInfo.TryGetValue(tempId, out proxy);
                        // After the first stored page, page is 2. With SumPage 3, requests go out
                        // at page 2 and 3 and stop once page reaches 4.
                        if (proxy != null && proxy.page <= proxy.SumPage)//正常关卡数据
                        {
                            if (int_difficulty == 0)
                            {
                                // The reply is dropped if the player has switched to another level
                                // while it was pending.
                                MidaFenGameNet.GetInstance().GetSongInfo(data => { if (tempId == manager.currentSongInfo.levelId) NormalSongServer(data); });
                            }
                            else//难度关卡数据
                            {
                                MidaFenGameNet.GetInstance().DifficultySongInfo(int_difficulty, DSongServer);
                            }
                        }
                    }
                }
                return;
            });
        }
        if (btn_taste.GetComponent<EventTriggerListener>() == null)
        {
            // The three mode buttons differ only in studyType: 1, 2 and 3. InitSongButtonClick
            // decides whether each one is interactable for the chosen song.
            EventTriggerListener.Get(btn_taste).SetScaleChange(false).onClick = (go) =>
            {
                if (btn_taste.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1")
                {
                    RunSave(1);
                }
                return;
            };
        }
        if (btn_promotion.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_promotion).SetScaleChange(false).onClick = (go) =>
            {
                if (btn_promotion.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1")
                {
                    RunSave(2);
                }
                return;
            };
        }
        if (btn_drum.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_drum).SetScaleChange(false).onClick = (go) =>
            {
                if (btn_drum.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1")
                {
                    RunSave(3);
                }
                return;
            };
        }
    }

    /// <summary>
    /// studyType and speed are written before the request so that SaveStartServer, running later on
    /// the reply, can read them from currentSongInfo. Class mode uses a separate save call with the
    /// same handler.
    /// </summary>
    private void RunSave(int studyType)
    {
        manager.currentSongInfo.studyType = studyType;
        manager.currentSongInfo.songSpeed = int_speed;
        if (Singleton<GameManager>.Instance.bool_class)
        {
            MidaFenGameNet.GetInstance().ClassSaveRecordStart(SaveStartServer);
        }
        else
        {
            MidaFenGameNet.GetInstance().SaveRecordStart(SaveStartServer);
        }
    }

    //关于速度的控制按钮
    private void InitSpeedButton()
    {
        if (tra_speedPage != null)
        {
            btn_add = tra_speedPage.Find("add").gameObject;
            btn_down = tra_speedPage.Find("down").gameObject;
            btn_add10 = tra_speedPage.Find("add10").gameObject;
            btn_down10 = tra_speedPage.Find("down10").gameObject;
            speedShadow = tra_speedPage.Find("shadow").gameObject;
            text_speed = tra_speedPage.Find("speedText").GetComponent<Text>();
            if (btn_add.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_add).onDown = (go) =>
                {
                    // Example bounds: at 295 the +10 button does nothing because 295 is not below
                    // 290, so only +1 can reach 300. At 41 the −10 button gives 31 and −1 then
                    // gives 30.
                    if (int_speed < 300)
                    {
                        int_speed++;
                        text_speed.text = string.Empty + int_speed;
                    }
                    return;
                };
                EventTriggerListener.Get(btn_add).onPress = (go) =>
                {
                    if (int_speed < 300)
                    {
                        int_speed++;
                        text_speed.text = string.Empty + int_speed;
                    }
                    return;
                };
            }
            if (btn_down.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_down).onDown = (go) =>
                {
                    if (int_speed > 30)
                    {
                        int_speed--;
                        text_speed.text = string.Empty + int_speed;
                    }
                    return;
                };
                EventTriggerListener.Get(btn_down).onPress = (go) =>
                {
                    if (int_speed > 30)
                    {
                        int_speed--;
                        text_speed.text = string.Empty + int_speed;
                    }
                    return;
                };
            }
            if (btn_add10.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_add10).onDown = (go) =>
                {
                    if (int_speed < 290)
                    {
                        int_speed += 10;
                        text_speed.text = string.Empty + int_speed;
                    }
                    return;
                };
                EventTriggerListener.Get(btn_add10).onPress = (go) =>
                {
                    if (int_speed < 290)
                    {
                        int_speed += 10;
                        text_speed.text = string.Empty + int_speed;
                    }
                    return;
                };
            }
            if (btn_down10.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_down10).onDown = (go) =>
                {
                    if (int_speed > 40)
                    {
                        int_speed -= 10;
                        text_speed.text = string.Empty + int_speed;
                    }
                    return;
                };
                EventTriggerListener.Get(btn_down10).onPress = (go) =>
                {
                    if (int_speed > 40)
                    {
                        int_speed -= 10;
                        text_speed.text = string.Empty + int_speed;
                    }
                    return;
                };
            }
            int_speed = 80;
            text_speed.text = "80";
        }
    }
    /// <summary>
    /// Scrolls to the top (value 1) and clears the old rows. A cached list is rebuilt locally with
    /// no request; otherwise only the first page is fetched.
    /// </summary>
    private void RequestSongInfo()
    {
        bar.value = 1;
        GameObjectExtension.DestroyChild(tra_grid.gameObject);
        // No row is chosen in the new list: "-1" keeps the mode buttons from starting a song.
        manager.currentSongInfo.songId = "-1";
        int tempId = -1;
        if (int_difficulty == 0)
        {
            tempId = manager.currentSongInfo.levelId;
        }
        else
        {
            tempId = int_difficulty;
        }
        if (manager.songInfo.ContainsKey(tempId))
        {
            List<SongInfoServer> list = manager.songInfo[tempId].songInfoList;
            CreatSongPrefab(list);
        }
        else
        {
            if (int_difficulty == 0)
            {
                MidaFenGameNet.GetInstance().GetSongInfo(data => { if (tempId == manager.currentSongInfo.levelId) NormalSongServer(data); });
            }
            else
            {
                MidaFenGameNet.GetInstance().DifficultySongInfo(int_difficulty, DSongServer);
            }
        }
    }

    /// <summary>
    /// Ignores any reply that is not code "200" with message "success". The key is read from
    /// currentSongInfo.levelId at reply time; the request callback has already discarded replies
    /// for another level.
    /// </summary>
    private void NormalSongServer(JsonData data)
    {
        ProxySongInfo proxy = new ProxySongInfo();
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            proxy.SumPage = int.Parse(data["sumPage"].ToString());
            JsonData js = data["serviceInfo"];
            List<SongInfoServer> songInfoServerList = JsonMapper.ToObject<List<SongInfoServer>>(js.ToJson());
            proxy.songInfoList = songInfoServerList;
            if (js.Count > 0)
            {
                // When an entry already exists, only the new rows are appended and the stored
                // SumPage is kept; this reply's SumPage is discarded with proxy.
                if (manager.songInfo.ContainsKey(manager.currentSongInfo.levelId))
                {
                    manager.songInfo[manager.currentSongInfo.levelId].songInfoList.AddRange(proxy.songInfoList);
                }
                else
                {
                    manager.songInfo.Add(manager.currentSongInfo.levelId, proxy);
                }
                // Raising page to at least 1 and then adding 1 makes the first stored page leave
                // the counter at 2.
                if (manager.songInfo[manager.currentSongInfo.levelId].page < 1)
                {
                    manager.songInfo[manager.currentSongInfo.levelId].page = 1;
                }
                manager.songInfo[manager.currentSongInfo.levelId].page += 1;
                // Only the new rows are built, and CreatSongPrefab adds them to the existing grid,
                // so paging extends the list instead of rebuilding it.
                CreatSongPrefab(songInfoServerList);
            }
            else
            {
                // The empty-list notice appears only when nothing is cached for this level; an
                // empty later page changes nothing.
                if (!manager.songInfo.ContainsKey(manager.currentSongInfo.levelId))
                {
                    noWindow.Show();
                }
            }
        }
    }
    /// <summary>
    /// Same flow as NormalSongServer but keyed by int_difficulty read at reply time. It has no
    /// stale-reply check and shows no empty-list notice.
    /// </summary>
    private void DSongServer(JsonData data)
    {
        ProxySongInfo proxy = new ProxySongInfo();
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            proxy.SumPage = int.Parse(data["sumPage"].ToString());
            JsonData js = data["serviceInfo"];
            List<SongInfoServer> songInfoServerList = JsonMapper.ToObject<List<SongInfoServer>>(js.ToJson());
            proxy.songInfoList = songInfoServerList;
            if (js.Count > 0)
            {
                if (manager.songInfo.ContainsKey(int_difficulty))
                {
                    manager.songInfo[int_difficulty].songInfoList.AddRange(proxy.songInfoList);
                }
                else
                {
                    manager.songInfo.Add(int_difficulty, proxy);
                }
                if (manager.songInfo[int_difficulty].page < 1)
                {
                    manager.songInfo[int_difficulty].page = 1;
                }
                manager.songInfo[int_difficulty].page += 1;
                CreatSongPrefab(songInfoServerList);
            }
        }
    }

    /// <summary>
    /// Instantiates one row per song from Resources under "PrefabData/" plus string_path, parented
    /// to the grid.
    /// </summary>
    private void CreatSongPrefab(List<SongInfoServer> param)
    {
        for (int i = 0; i < param.Count; i++)
        {
            SongInfoServer currentSong = param[i];
            var obj = Resources.Load("PrefabData/" + string_path) as GameObject;
            GameObject tempObj = GameObject.Instantiate(obj, tra_grid);
            tempObj.name = currentSong.songName;
            Text text_name = tempObj.transform.Find("nameMask/name").GetComponent<Text>();
            text_name.text = currentSong.songName;
            if (text_name.GetComponent<SongNameMove>() == null)
            {
                text_name.gameObject.AddComponent<SongNameMove>();
            }
            Transform tra_collect = tempObj.transform.Find("collect");
            Text text_level = tempObj.transform.Find("level").GetComponent<Text>();
            text_level.text = "Lv." + currentSong.songLevel;
            Transform tra_difficulty = tempObj.transform.Find("difficulty");
            // Shows the first songDifficulty children of "difficulty", so the prefab needs at
            // least that many.
            for (int j = 0; j < currentSong.songDifficulty; j++)
            {
                tra_difficulty.GetChild(j).gameObject.Show();
            }
            // A song above the user's level is locked unless vipState is 1.
            if (currentSong.songLevel > Singleton<GameManager>.Instance.userInfo.level && Singleton<GameManager>.Instance.userInfo.vipState != 1)
            {
                tempObj.GetComponent<Toggle>().interactable = false;
                tempObj.transform.Find("lock").gameObject.Show();
            }
            else
            {
                tempObj.transform.Find("lock").gameObject.Hide();
                tempObj.GetComponent<Toggle>().interactable = true;
            }
            // In homework mode rows are not put in the ToggleGroup, so several can be on at once.
            // Songs already in teaSongInfoList are greyed and disabled.
            if (manager.IsAssignHomework)
            {
                tra_collect.gameObject.Hide();
                if (Singleton<GameManager>.Instance.IsExistSong(Singleton<GameManager>.Instance.teaSongInfoList, currentSong.songId))//数据匹配
                {
                    tempObj.GetComponent<Toggle>().interactable = false;
                    text_name.color = new Color(114 / 255f, 105 / 255f, 77 / 255f, 1f);
                }
                else
                {
                    SelectSongWindow window = (SelectSongWindow)(UIManager.GetInstance().GetWindowByName(WindowName.SelectSongWindow.ToString()));
                    if (window != null)
                    {
                        if (Singleton<GameManager>.Instance.IsExistSong(window.tempSongInfo, currentSong.songId))
                        {
                            // This isOn is set before the onValueChanged listener below is added,
                            // so pre-selecting a row here does not run InitSongButtonClick.
                            tempObj.GetComponent<Toggle>().isOn = true;
                            text_name.color = MacroPara.SongOnColor;
                        }
                    }
                }
            }
            else
            {
                if (tra_collect.GetComponent<ClickCollect>() == null)
                {
                    tra_collect.gameObject.AddComponent<ClickCollect>();
                }
                // Outside homework mode the group allows one selected row at a time.
                tempObj.GetComponent<Toggle>().group = tra_grid.GetComponent<ToggleGroup>();
            }
            // bool.Parse accepts only "true" or "false" text, in any letter case.
            if (bool.Parse(currentSong.boolCollect))
            {
                tempObj.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/red");
            }
            else
            {
                tempObj.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/white");
            }
            tempObj.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    text_name.color = MacroPara.SongOnColor;
                    text_level.color = MacroPara.LevelOnColor;
                    InitSongButtonClick(tempObj, currentSong);
                }
                else
                {
                    // In homework mode, deselecting a row sends InitData with code 2. Selecting
                    // one sends code 1 from the tempo callback in InitSongButtonClick.
                    if (Singleton<GameManager>.Instance.IsAssignHomework)
                    {
                        TeahomeworkSongInfo songInfoHW = new TeahomeworkSongInfo();
                        songInfoHW.songId = currentSong.songId;
                        songInfoHW.songName = currentSong.songName;
                        MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(2, songInfoHW));
                    }
                    text_level.color = MacroPara.LevelOffColor;
                    text_name.color = MacroPara.SongOffColor;
                }
                return;
            });
            // This listener is already attached, so turning the PK song's row on here runs
            // InitSongButtonClick and selects it.
            if (Singleton<GameManager>.Instance.IsPKMode)
            {
                tra_collect.gameObject.Hide();
                if (currentSong.songId == Singleton<GameManager>.Instance.pkSongInfo.songId)
                {
                    tempObj.GetComponent<Toggle>().isOn = true;
                }
            }
        }
        // A top pivot keeps the first rows in place as the grid grows downward.
        tra_grid.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
    }

    /// <summary>
    /// Turns off all mode toggles, then records the chosen song. The previous row's scrolling name
    /// is reset before mask is pointed at the new row's name.
    /// </summary>
    private void InitSongButtonClick(GameObject param, SongInfoServer param1)
    {
        for (int i = 0; i < tra_btnList.childCount; i++)
        {
            tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        manager.currentSongInfo.songId = param1.songId.ToString();
        manager.currentSongInfo.songName = param1.songName;
        if (Singleton<GameManager>.Instance.mask != null)
        {
            Singleton<GameManager>.Instance.mask.GetComponent<SongNameMove>().ResetSongItem();
            Singleton<GameManager>.Instance.mask = null;
        }
        Singleton<GameManager>.Instance.mask = param.transform.Find("nameMask/name").gameObject;
        if (Singleton<GameManager>.Instance.IsPKMode)
        {
            Singleton<GameManager>.Instance.pkSongInfo.songId = param1.songId;
            Singleton<GameManager>.Instance.pkSongInfo.songName = param1.songName;
            Singleton<GameManager>.Instance.pkSongInfo.professModeState = param1.drumState;
            MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", null);
        }
        // The tempo arrives through a callback and overwrites int_speed even when the speed panel
        // is shaded, so a locked speed is the song's own tempo.
        CommonInterface.GetInstance().MidiTempoFunction(param1.songId.ToString(), (objSpeed) =>
        {
            int_speed = objSpeed;
            if (Singleton<GameManager>.Instance.IsAssignHomework)
            {
                TeahomeworkSongInfo songInfoList = new TeahomeworkSongInfo();
                songInfoList.songId = param1.songId;
                songInfoList.songName = param1.songName;
                songInfoList.speed = objSpeed;
                songInfoList.professModeState = param1.drumState;
                // The homework score is twice the count returned by GetMidiCount at the moment the
                // callback runs.
                songInfoList.score = MidiPlayer.GetInstance().GetMidiCount() * 2;
                MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(1, songInfoList));
            }
            if (tra_speedPage != null)//练习速度相关
            {
                // The panel is shaded when CheckSpeedState is true for the song or in homework
                // mode. Only otherwise is the tempo shown in text_speed.
                if (manager.CheckSpeedState(manager.currentSongInfo.songId.ToString()) || Singleton<GameManager>.Instance.IsAssignHomework)
                {
                    speedShadow.Show();
                }
                else
                {
                    text_speed.text = objSpeed.ToString();
                    speedShadow.Hide();
                }
            }
            return;
        });
        // All three buttons are enabled first; each check below then disables the ones the song
        // cannot use.
        btn_taste.GetComponent<Toggle>().interactable = true;
        btn_promotion.GetComponent<Toggle>().interactable = true;
        btn_drum.GetComponent<Toggle>().interactable = true;
        //品尝module相关
        if (param1.tasteState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG(param1.songId + ".ldmid") && !Singleton<GameManager>.Instance.IsAssignHomework && !Singleton<GameManager>.Instance.IsPKMode)
        {
            btn_taste.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_taste.transform.Find("shadow").gameObject.Show();
            btn_taste.GetComponent<Toggle>().interactable = false;
        }
        //提升module相关
        if (param1.drumState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG(param1.songId + ".ldmid") && !Singleton<GameManager>.Instance.IsAssignHomework && !Singleton<GameManager>.Instance.IsPKMode)
        {
            btn_promotion.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_promotion.transform.Find("shadow").gameObject.Show();
            btn_promotion.GetComponent<Toggle>().interactable = false;
        }
        //single module相关
        if (param1.drumState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG(param1.songId + ".ldmid") && !Singleton<GameManager>.Instance.IsAssignHomework && !Singleton<GameManager>.Instance.IsPKMode)
        {
            btn_drum.transform.Find("shadow").gameObject.Hide();
            // bool_barline follows the drum button's availability.
            Singleton<GameManager>.Instance.bool_barline = true;
        }
        else
        {
            btn_drum.transform.Find("shadow").gameObject.Show();
            btn_drum.GetComponent<Toggle>().interactable = false;
            Singleton<GameManager>.Instance.bool_barline = false;
        }
    }

    /// <summary>
    /// Non-success replies are ignored with no message.
    /// </summary>
    public void SaveStartServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            //剩余班币
            int ldCoin = int.Parse(data["ldCoin"].ToString());
            int state = int.Parse(data["state"].ToString());
            // A negative coin balance is clamped to 0 before it is stored. For example, state 1
            // with ldCoin −5 becomes 0, which fails the check below unless the user is VIP.
            if(ldCoin < 0)
            {
                ldCoin = 0;
            }
            manager.userInfo.ldCoin = ldCoin;
            // The song loads for state 1 with coins left, for state 2, or for a VIP. Otherwise the
            // low-balance tip is shown.
            if ((state == 1 && ldCoin > 0) || state == 2 || manager.userInfo.vipState == 1)
            {
                CommonInterface.GetInstance().LoadSongFile(manager.currentSongInfo.songName, manager.currentSongInfo.songId, int_speed, (LGameMode)manager.currentSongInfo.studyType);
                // studyRecordId is stored only after LoadSongFile has been called.
                manager.currentSongInfo.studyRecordId = data["serviceInfo"].ToString();
            }
            else
            {
                CommonInterface.GetInstance().DisplayTips(TipName.lessMoney);
            }
        }
    }

    /// <summary>
    /// Uses the same coin and state check as SaveStartServer but loads no song. On success it
    /// stores the record id and runs saveComplete once.
    /// </summary>
    public void SaveVideoStart(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            //剩余班币
            int ldCoin = int.Parse(data["ldCoin"].ToString());
            int state = int.Parse(data["state"].ToString());
            if (ldCoin < 0)
            {
                ldCoin = 0;
            }
            manager.userInfo.ldCoin = ldCoin;
            if ((state == 1 && ldCoin > 0) || state == 2 || manager.userInfo.vipState == 1)
            {
                manager.currentSongInfo.studyRecordId = data["serviceInfo"].ToString();
                if (saveComplete != null)
                {
                    saveComplete.Invoke();
                    saveComplete = null;
                }
            }
            else
            {
                CommonInterface.GetInstance().DisplayTips(TipName.lessMoney);
            }
        }
    }
}
