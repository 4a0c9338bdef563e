/*
 * Fills a scrolling song list and wires the speed and mode controls around it. GetSong stores the
 * window, prefab name, mode buttons, optional speed panel and difficulty, then sets up speed,
 * click and list handling in that order. The list is read from GameManager.songInfo, keyed by
 * level id or difficulty, or fetched when that key is absent. Each server page is appended to the
 * cache, and its rows are created as toggles; finishing a drag at scrollbar value 0 fetches the
 * next page. Selecting a row records the song, fetches its tempo and sets which mode buttons are
 * usable. A mode click starts a study record, and SaveStartServer loads the game when coins, state
 * or VIP allow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityMidi;
using LitJson;

public class SongManager : MonoBehaviour, IMsgReceiver, IMsgSender
{    
    /// <summary>
    /// Set only by GetInstance, which creates the carrier object on first use.
    /// </summary>
    private static SongManager instance;
    private GameManager manager;
    private Transform windowGrid;
    private Transform speedWindow;
    private Transform modeBtn;
    private Transform window;
    private string prefabName;
    private Scrollbar windowBar;
    private GameObject btn_add;
    private GameObject btn_down;
    private GameObject speedShadow;
    private GameObject btn_fruit;
    private GameObject btn_animal;
    private GameObject btn_pro;
    private GameObject noWindow;
    private Text text_speed;
    /// <summary>
    /// Tempo shown in the speed panel: the buttons keep it within 30 to 300, AboutSpeed resets it
    /// to 80, and a selected song's tempo overwrites it.
    /// </summary>
    private int speed;
    /// <summary>
    /// 0 makes the list follow currentSongInfo.levelId; any other value is used directly as the
    /// cache key and passed to the difficulty query.
    /// </summary>
    private int difficulty;
    private Action songUseAction;
    public Action saveComplete;//保存录像成功之后进行Search的

    public delegate void ProcessingDataOne(JsonData data);

    /// <summary>
    /// par is applied only when the instance is first created; later calls return the existing
    /// instance and ignore it.
    /// </summary>
    public static SongManager GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("SongManager");
            instance = go.AddComponent<SongManager>();
            if (par != null)
            {
                go.transform.parent = par;
            }
        }
        return instance;
    }

    void Awake()
    {
        manager = GameManager.Instance;
    }

    public void GetSong(Transform _window, string _name, Transform _modeBtn, Transform _speed = null, int _difficulty = 0)
    {
        window = _window;
        windowGrid = _window.Find("grid");
        windowBar = _window.Find("bar").GetComponent<Scrollbar>();
        // The empty-list placeholder is looked up only when the window has more than two children,
        // and it starts hidden.
        if (_window.childCount > 2)
        {
            noWindow = _window.Find("noWindow").gameObject;
            noWindow.Hide();
        }
        prefabName = _name;
        modeBtn = _modeBtn;
        speedWindow = _speed;
        difficulty = _difficulty;
        AboutSpeed();
        AboutClickBtn();
        AboutGetSong();
    }

    private void AboutSpeed()
    {
        // Without a speed panel nothing here runs and speed keeps its previous value.
        if (speedWindow != null)
        {
            btn_add = speedWindow.Find("add").gameObject;
            btn_down = speedWindow.Find("down").gameObject;
            speedShadow = speedWindow.Find("shadow").gameObject;
            text_speed = speedWindow.Find("speedText").GetComponent<Text>();
            // Handlers are attached only while the button has no EventTriggerListener, so repeated
            // GetSong calls do not stack them.
            if (btn_add.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_add).onDown = (GameObject go) =>
                {
                    // Both onDown and onPress add one, capped so that from 299 one step gives 300
                    // and further steps do nothing.
                    if (speed < 300)
                    {
                        speed += 1;
                        text_speed.text = string.Empty + speed;
                    }
                };

                EventTriggerListener.Get(btn_add).onPress = (GameObject go) =>
                {
                    if (speed < 300)
                    {
                        speed += 1;
                        text_speed.text = string.Empty + speed;
                    }
                };
            }
            if (btn_down.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_down).onDown = (GameObject go) =>
                {
                    // Lower bound: from 31 one step gives 30, after which presses do nothing.
                    if (speed > 30)
                    {
                        speed -= 1;
                        text_speed.text = string.Empty + speed;
                    }
                };

                EventTriggerListener.Get(btn_down).onPress = (GameObject go) =>
                {
                    if (speed > 30)
                    {
                        speed -= 1;
                        text_speed.text = string.Empty + speed;
                    }
                };
            }
            // Reset to 80 on every GetSong that has a speed panel, even when the handlers already
            // existed.
            speed = 80;
            text_speed.text = "80";
        }
    }

    private void AboutClickBtn()
    {
        // Added once per window object; a drag ending with the scrollbar at 0, the end opposite
        // the value 1 set on refill, requests the next page.
        if (window.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(window.gameObject).my_DragEnd = go =>{
                if (windowBar.GetComponent<Scrollbar>().value == 0)
                {
                    int levelId = -1;
                    if (difficulty == 0)
                    {
                        levelId = manager.currentSongInfo.levelId;
                    }
                    else
                    {
                        levelId = difficulty;
                    }
                    // Nothing is paged if this key was never cached, for example when the first
                    // fetch came back empty.
                    ProxySongInfo proTemp;
                    manager.songInfo.TryGetValue(levelId, out proTemp);
                    // The first stored page leaves page at 2, so with SumPage 3 requests continue
                    // while page is 2 or 3.
                    if (proTemp != null && proTemp.page <= proTemp.SumPage)
                    {
                        if (difficulty == 0)
                        {
                            // levelId is captured when the drag ends, and the reply is used only
                            // if the current level still matches it.
                            MidaFenGameNet.GetInstance().GetSongInfo(data => { if (levelId == manager.currentSongInfo.levelId) GetSongServer(data); });
                        }
                        else
                        {
                            // This path has no such check; GetDifficultySongServer keys by
                            // whatever difficulty holds when the reply arrives.
                            MidaFenGameNet.GetInstance().GetDifficultySongInfo(difficulty, GetDifficultySongServer);
                        }
                    }
                }
            };
        }

        // Each mode click needs an interactable toggle and a selected song (songId not -1), then
        // stores studyType 1, 2 or 3 and the current speed before starting the record.
        btn_fruit = modeBtn.Find("fruit").gameObject;
        btn_animal = modeBtn.Find("animal").gameObject;
        btn_pro = modeBtn.Find("pro").gameObject;
        if (btn_fruit.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_fruit).SetScaleChange(false).onClick = go =>
            {
                if (btn_fruit.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != -1)
                {
                    // studyType is cast to LGameMode in SaveStartServer, so 1, 2 and 3 must match
                    // that enum's values.
                    manager.currentSongInfo.studyType = 1;
                    manager.currentSongInfo.songSpeed = speed;
                     MidaFenGameNet.GetInstance().SaveStudyRecordStart(SaveStartServer);
                }
            };
        }
        if (btn_animal.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_animal).SetScaleChange(false).onClick = go =>
            {
                if (btn_animal.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != -1)
                {
                    manager.currentSongInfo.studyType = 2;
                    manager.currentSongInfo.songSpeed = speed;
                     MidaFenGameNet.GetInstance().SaveStudyRecordStart(SaveStartServer);
                }
            };
        }
        if (btn_pro.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_pro).SetScaleChange(false).onClick = go =>
            {
                if (btn_pro.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != -1)
                {
                    manager.currentSongInfo.studyType = 3;
                    manager.currentSongInfo.songSpeed = speed;
                    MidaFenGameNet.GetInstance().SaveStudyRecordStart(SaveStartServer);
                }
            };
        }
    }

    private void AboutGetSong()
    {
        // The list is rebuilt from scratch; Destroy takes effect after the frame, so childCount
        // stays constant while the loop runs.
        windowBar.value = 1;
        for (int i = 0; i < windowGrid.childCount; i++)
        {
             UnityEngine.Object.Destroy(windowGrid.GetChild(i).gameObject);
        }

        int levelId = -1;
        if (difficulty == 0)
        {
            levelId = manager.currentSongInfo.levelId;
        }
        else
        {
            levelId = difficulty;
        }
        // A cached key is rebuilt from memory with no request; only an uncached key triggers a
        // fetch.
        if (manager.songInfo.ContainsKey(levelId))
        {
            List<SongInfoNet> _tempSongList = manager.songInfo[levelId].songInfoList;
            CreatPrefab(_tempSongList);
        }
        else
        {
            if (difficulty == 0)
            {
                MidaFenGameNet.GetInstance().GetSongInfo(data => { if (levelId == manager.currentSongInfo.levelId) GetSongServer(data); });
            }
            else
            {
                MidaFenGameNet.GetInstance().GetDifficultySongInfo(difficulty, GetDifficultySongServer);
            }
        }
    }

    /// <summary>
    /// Handles one page of the level list. Results are always filed under currentSongInfo.levelId;
    /// callers drop replies that arrive after a level change.
    /// </summary>
    private void GetSongServer(JsonData data)
    {
        // proTemp is stored only when the key is new; for an existing key its rows are appended
        // and its SumPage is discarded.
        ProxySongInfo proTemp = new ProxySongInfo();
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Any reply other than code "200" with message "success" leaves the cache and list
        // unchanged.
        if (code == "200" && message == "success")
        {
			proTemp.SumPage = int.Parse(data["sumPage"].ToString());
			JsonData data1 = data["songInfo"];
            List<SongInfoNet> _tempSongList = JsonMapper.ToObject<List<SongInfoNet>>(data1.ToJson());
            proTemp.songInfoList = _tempSongList;
            if (data1.Count > 0)
            {
                if (manager.songInfo.ContainsKey(manager.currentSongInfo.levelId))
                {
                    manager.songInfo[manager.currentSongInfo.levelId].songInfoList.AddRange(proTemp.songInfoList);
                }
                else
                {
                    manager.songInfo.Add(manager.currentSongInfo.levelId, proTemp);
                }
                // A fresh entry is raised to 1 first, so after the first page page reads 2, and
                // each later page adds one.
                if (manager.songInfo[manager.currentSongInfo.levelId].page < 1)
                {
                    manager.songInfo[manager.currentSongInfo.levelId].page = 1;
                }
                manager.songInfo[manager.currentSongInfo.levelId].page += 1;
                // Only the new page's rows are created; earlier rows stay in the grid, below which
                // these are added.
                CreatPrefab(_tempSongList);
            }
            else
            {
                // An empty page caches nothing; the placeholder appears only for level 129 when
                // that level has no cache entry yet.
                if (manager.currentSongInfo.levelId == 129 && !manager.songInfo.ContainsKey(manager.currentSongInfo.levelId))
                {
                    noWindow.Show();
                }
            }
        }
    }

    /// <summary>
    /// Mirrors GetSongServer but keys the cache by difficulty and has no empty-list placeholder.
    /// </summary>
    private void GetDifficultySongServer(JsonData data)
    {
        ProxySongInfo proTemp = new ProxySongInfo();
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            proTemp.SumPage = int.Parse(data["sumPage"].ToString());
            JsonData data1 = data["songInfo"];
            List<SongInfoNet> _tempSongList = JsonMapper.ToObject<List<SongInfoNet>>(data1.ToJson());
            proTemp.songInfoList = _tempSongList;
            if (data1.Count > 0)
            {
                if (manager.songInfo.ContainsKey(difficulty))
                {
                    manager.songInfo[difficulty].songInfoList.AddRange(proTemp.songInfoList);
                }
                else
                {
                    manager.songInfo.Add(difficulty, proTemp);
                }
                if (manager.songInfo[difficulty].page < 1)
                {
                    manager.songInfo[difficulty].page = 1;
                }
                manager.songInfo[difficulty].page += 1;
                CreatPrefab(_tempSongList);
            }
        }
    }

    private void CreatPrefab(List<SongInfoNet> tempSongList)
    {
        // Each row comes from Resources "Ele/" + prefabName and needs the children nameMask/name,
        // collect, level, difficulty and lock.
        for (int i = 0; i < tempSongList.Count; i++)
        {
            SongInfoNet song = tempSongList[i];
            GameObject obj;
            string midPath = Singleton<AliYunManager>.Instance.midiFilePathLocal + song.songId + ".ldmid";
            GameObject prefab = Resources.Load("Ele/" + prefabName) as GameObject;
            obj = UnityEngine.Object.Instantiate(prefab, windowGrid);
            obj.name = song.songName;
            Text name = obj.transform.Find("nameMask/name").GetComponent<Text>();
            name.text = song.songName;
            if (name.GetComponent<SongClickMove>() == null)
            {
                name.gameObject.AddComponent<SongClickMove>();
            }

            Transform collect = obj.transform.Find("collect");
            Text tempLevel = obj.transform.Find("level").GetComponent<Text>();
            tempLevel.text = "Lv." + song.songLevel;
            Transform tempDifficulty = obj.transform.Find("difficulty");
            // Shows the first songDifficulty children, e.g. 3 shows children 0 to 2; the prefab
            // needs at least that many.
            for (int j = 0; j < song.songDifficulty; j++)
            {
                tempDifficulty.GetChild(j).gameObject.Show();
            }

            // A row is locked only when the song's level exceeds the user's and the user is not
            // VIP (vipState 1).
            if (song.songLevel > GameManager.Instance.userInfo.level && GameManager.Instance.userInfo.vipState != 1)
            {
                obj.GetComponent<Toggle>().interactable = false;
                obj.transform.Find("lock").gameObject.Show();
            }
            else
            {
                obj.transform.Find("lock").gameObject.Hide();
                obj.GetComponent<Toggle>().interactable = true;
            }

            // In homework mode rows stay out of the ToggleGroup, so several can be on.
            // Already-assigned songs are disabled and greyed out, and songs already in
            // SelectSongWindow's list start switched on.
            if (manager.IsAssignHomework)
            {
                collect.gameObject.Hide();
                //如果已经布置过，则不让其选中
                if (GameManager.Instance.IsExistSong(GameManager.Instance.teaSongInfoList, song.songId))
                {
                    obj.GetComponent<Toggle>().interactable = false;
                    name.color = new Color(0x72 / 255f, 0x69 / 255f, 0x4d / 255f, 0xff / 255f);
                }
                else
                {
                    SelectSongWindow window = (SelectSongWindow)UIManager.GetInstance().GetWindowByName(WindowName.SelectSongWindow.ToString());
                    if (window != null)
                    {
                        if (GameManager.Instance.IsExistSong(window.tempSongInfo, song.songId))
                        {
                            // This isOn is set before the listener below is added, so preselected
                            // homework rows do not run ClickCtrl.
                            obj.GetComponent<Toggle>().isOn = true;
                            name.color = MacroPara.SongOnColor;
                        }
                    }
                }
            }
            else
            {
                if (collect.GetComponent<CollectClick>() == null)
                {
                    collect.gameObject.AddComponent<CollectClick>();
                }

                // Outside homework mode, rows share the grid's ToggleGroup, so only one song is
                // selected at a time.
                obj.GetComponent<Toggle>().group = windowGrid.GetComponent<ToggleGroup>();
            }

            // bool.Parse accepts only "true" or "false" text, in any letter case.
            if (bool.Parse(song.isCollect))
            {
                obj.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/red");
            }
            else
            {
                obj.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/white");
            }

            // On selection the row is highlighted and ClickCtrl runs. On deselection in homework
            // mode, SelectSongWindow receives code 2 with the song; code 1 comes from ClickCtrl's
            // tempo callback.
            obj.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    name.color = MacroPara.SongOnColor;
                    tempLevel.color = MacroPara.LevelOnColor;
                    ClickCtrl(obj, song);
                }
                else
                {
                    if (GameManager.Instance.IsAssignHomework)
                    {
                        TeahomeworkSongInfo tea = new TeahomeworkSongInfo();
                        tea.songId = song.songId;
                        tea.songName = song.songName;
                        MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(2, tea));
                    }
                    tempLevel.color = MacroPara.LevelOffColor;
                    name.color = MacroPara.SongOffColor;
                }
            });
            // PK mode sets isOn after the listener exists, so the row matching pkSongInfo runs
            // ClickCtrl at once, as if clicked.
            if (GameManager.Instance.IsPKMode)
            {
                collect.gameObject.Hide();
                if (song.songId == GameManager.Instance.pkSongInfo.songId)
                {
                    obj.GetComponent<Toggle>().isOn = true;
                }
            }
        }
        // Pivot at top centre, so size changes of the grid extend downward from its top edge.
        windowGrid.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
    }

    private void ClickCtrl(GameObject obj, SongInfoNet song)
    {
        // Every mode toggle is switched off, so a new song always starts with no mode chosen.
        for (int i = 0; i < modeBtn.childCount; i++)
        {
            modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
        }

        manager.currentSongInfo.songId = song.songId;
        manager.currentSongInfo.songName = song.songName;
        // Only one name holds the mask: the previous holder's SongClickMove is reset before the
        // new name is stored.
        if (GameManager.Instance.mask != null)
        {
            GameManager.Instance.mask.GetComponent<SongClickMove>().ResetSongEle();
            GameManager.Instance.mask = null;
        }
        GameManager.Instance.mask = obj.transform.Find("nameMask/name").gameObject;
		if (GameManager.Instance.IsPKMode)
		{
			GameManager.Instance.pkSongInfo.songId = song.songId;
			GameManager.Instance.pkSongInfo.songName = song.songName;
			GameManager.Instance.pkSongInfo.professModeState = song.professModeState;
			MsgDispatcher.SendEvent (this, WindowName.SelectSongWindow, "InitData", null);
		}
		// speed becomes the song's tempo when the callback runs. The speed panel is greyed when
		// CheckSpeedState holds or in homework mode; otherwise it shows the tempo.
		GameInterface.GetInstance().GetSongTempo(song.songId.ToString(), (int objSpeed) =>
			{
				speed = objSpeed;
				if (GameManager.Instance.IsAssignHomework)
				{
					TeahomeworkSongInfo tea = new TeahomeworkSongInfo();
					tea.songId = song.songId;
					tea.songName = song.songName;
                    tea.speed = objSpeed;
                    tea.professModeState = song.professModeState;
					// Score is twice GetMidiCount(), e.g. 150 gives 300.
					tea.score = (int)(MidiPlayer.GetInstance().GetMidiCount() * 2);
					MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(1, tea));
				}
				if (speedWindow != null)
				{
					if (manager.CheckSpeedState(manager.currentSongInfo.songId.ToString()) || GameManager.Instance.IsAssignHomework)
					{
						speedShadow.Show();
					}
					else
					{
						text_speed.text = objSpeed.ToString();
						speedShadow.Hide();
					}
				}
			});
        // All three buttons are enabled first. Each is then disabled, with its shadow shown,
        // unless the song supports it, its local .ldmid check passes and neither homework nor PK
        // mode is on.
        btn_fruit.GetComponent<Toggle>().interactable = true;
        btn_animal.GetComponent<Toggle>().interactable = true;
        btn_pro.GetComponent<Toggle>().interactable = true;
        if (song.fruitModeState == 1 && Singleton<AliYunManager>.Instance.isExistOGG(song.songId + ".ldmid") && !GameManager.Instance.IsAssignHomework && !GameManager.Instance.IsPKMode)
        {
            btn_fruit.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_fruit.transform.Find("shadow").gameObject.Show();
            btn_fruit.GetComponent<Toggle>().interactable = false;
        }
        // Animal and pro both test professModeState; fruit alone tests fruitModeState.
        if (song.professModeState == 1 && Singleton<AliYunManager>.Instance.isExistOGG(song.songId + ".ldmid") && !GameManager.Instance.IsAssignHomework && !GameManager.Instance.IsPKMode)
        {
            btn_animal.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_animal.transform.Find("shadow").gameObject.Show();
            btn_animal.GetComponent<Toggle>().interactable = false;
        }
        if (song.professModeState == 1 && Singleton<AliYunManager>.Instance.isExistOGG(song.songId + ".ldmid") && !GameManager.Instance.IsAssignHomework && !GameManager.Instance.IsPKMode)
        {
            btn_pro.transform.Find("shadow").gameObject.Hide();
            // isBarLine follows pro-mode availability.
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
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // A negative sum is clamped to 0 before it is stored as the user's gold.
            int sum = int.Parse(data["sum"].ToString());
            int state = int.Parse(data["state"].ToString());
            //玩一次要消耗金币，金币不够不能玩
            if (sum < 0)
            {
                sum = 0;
            }
            manager.userInfo.goldCoin = sum;
            // The game loads for state 1 with coins left, for state 2, or for any VIP. For
            // example, state 1 with sum 0 shows the low-money tip unless the user is VIP, while
            // state 2 with sum 0 still loads.
            if ((state == 1 && sum > 0) ||( state == 2 || manager.userInfo.vipState == 1))
            {
                manager.currentSongInfo.studyRecordId = data["studyRecordInfo"].ToString();
                // Loading uses the stored song, the current speed and studyType cast to LGameMode,
                // after the record id has been saved.
                GameInterface.GetInstance().LoadGameFile(manager.currentSongInfo.songName, manager.currentSongInfo.songId.ToString(), speed, (LGameMode)manager.currentSongInfo.studyType);
            }
            else
            {
                GameInterface.GetInstance().OpenTips(TipName.lessMoney, null);
            }
        }
    }
    /// <summary>
    /// Uses the same gate as SaveStartServer, but on success it runs saveComplete instead of
    /// loading a game.
    /// </summary>
    public void SaveVideoStart(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            int sum = int.Parse(data["sum"].ToString());
            int state = int.Parse(data["state"].ToString());
            //玩一次要消耗金币，金币不够不能玩
            if (sum < 0)
            {
                sum = 0;
            }
            manager.userInfo.goldCoin = sum;
            if ((state == 1 && sum > 0) || (state == 2 || manager.userInfo.vipState == 1))
            {
                manager.currentSongInfo.studyRecordId = data["studyRecordInfo"].ToString();
                if (saveComplete != null)
                {
                    saveComplete();
                    // Cleared after one call, so a later successful reply does not run the same
                    // continuation again.
                    saveComplete = null;
                }
            }
            else
            {
                GameInterface.GetInstance().OpenTips(TipName.lessMoney, null);
            }
        }
    }
}
