/*
 * Lets the user type song initials on an on-screen keypad, search songs by that text, and list the
 * results as toggle items in a scrolling grid. Results come from a per-text cache in
 * GameManager.searchInfo, or from the server through SearchSongServer, which also fills that
 * cache. Picking an item runs ClickSongItem, which writes the song into
 * GameManager.currentSongInfo and enables or shades the three study-mode buttons; those buttons
 * then call RunSave. GameManager holds the shared state: the cache, currentSongInfo (songId "-1"
 * means nothing is picked), and the homework, PK and class flags that change how items behave.
 * Awake finds the references that OnEnable and Start rely on.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.IO;using UnityMidi;


public class SearchWindow : BaseUIWindow
{
    GameManager manager;
    Transform tra_windowGrid;
    Transform tra_inputNum;
    Transform tra_btnList;
    GameObject btn_back;
    GameObject btn_search;
    GameObject btn_taste;
    GameObject btn_promotion;
    GameObject btn_drum;
    GameObject object_textImage;
    /// <summary>
    /// Shown only when a server search returns no rows and nothing is cached for that text.
    /// </summary>
    GameObject noWindow;
    Text text_search;
    Scrollbar bar;
    /// <summary>
    /// The last text actually searched; it is the key into manager.searchInfo and is compared
    /// against late server replies.
    /// </summary>
    string string_search;
    private void Awake()
    {
        // HideOther mode makes the UI manager hide other windows while this one is shown.
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // Lets other windows untoggle a listed song by name through the "DeleteData" event, which
        // is handled by DeleteData.
        MsgDispatcher.RegisterEvent(this, WindowName.SearchWindow, "DeleteData", DeleteData);

        manager = Singleton<GameManager>.Instance;
        tra_windowGrid = transform.Find("Window/grid");
        tra_inputNum = transform.Find("Num");
        tra_btnList = transform.Find("BtnList");
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_search = transform.Find("Search").gameObject;
        btn_taste = transform.Find("BtnList/taste").gameObject;
        btn_promotion = transform.Find("BtnList/promotion").gameObject;
        btn_drum = transform.Find("BtnList/drum").gameObject;
        object_textImage = transform.Find("Text").gameObject;
        noWindow = transform.Find("noWindow").gameObject;
        text_search = transform.Find("Text/Text").GetComponent<Text>();
        bar = transform.Find("Window/bar").GetComponent<Scrollbar>();
        // Each child of Num is a key whose GameObject name is its action: "BACK" deletes the last
        // character, "NULL" clears the text, and any other name is appended as typed text.
        for (int i = 0; i < tra_inputNum.childCount; i++)
        {
            GameObject button = tra_inputNum.GetChild(i).gameObject;

            EventTriggerListener.Get(button).onClick = (go) =>
            {
                if (button.name == "BACK")
                {
                    // Backspace does nothing while the field is empty or still shows the
                    // placeholder prompt.
                    if (text_search.text != string.Empty && text_search.text != "请输入歌曲首字母：")
                    {
                        text_search.text = text_search.text.Substring(0, text_search.text.Length - 1);
                    }
                }
                else if (button.name == "NULL")
                {
                    // Clear leaves the placeholder prompt in place rather than blanking it.
                    if (text_search.text != "请输入歌曲首字母：")
                    {
                        text_search.text = string.Empty;
                    }
                }
                else
                {
                    // The first key pressed replaces the italic prompt with normal white text; for
                    // example, pressing A and then B gives "AB".
                    if (text_search.text == "请输入歌曲首字母：")
                    {
                        text_search.text = string.Empty;
                        text_search.color = Color.white;
                        text_search.fontStyle = FontStyle.Normal;
                    }
                    text_search.text += button.name;
                }
            };

        }

    }



    private void OnEnable()
    {
        // Arriving from the song library, or while assigning homework, resets the search:
        // SetSomthing clears the grid and the prompt, and each mode toggle is unshaded, enabled
        // and switched off.
        if (Singleton<GameManager>.Instance.ChooseWindowName == WindowName.SongLibraryWindow || Singleton<GameManager>.Instance.IsAssignHomework)
        {
            SetSomthing();
            for (int i = 0; i < tra_btnList.childCount; i++)
            {
                tra_btnList.GetChild(i).Find("shadow").gameObject.Hide();
                tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
                tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
        }
        // In PK or homework mode all mode buttons stay shaded; ClickSongItem also keeps them
        // disabled there.
        if (Singleton<GameManager>.Instance.IsPKMode || Singleton<GameManager>.Instance.IsAssignHomework)
        {
            for (int i = 0; i < tra_btnList.transform.childCount; i++)
            {
                tra_btnList.GetChild(i).transform.Find("shadow").gameObject.Show();
            }
        }
        // A song still picked on return from a game keeps the toggle states set when it was picked.
        else if (manager.currentSongInfo.songId == "-1")
        {
            for (int i = 0; i < tra_btnList.transform.childCount; i++)
            {
                tra_btnList.GetChild(i).transform.Find("shadow").gameObject.Hide();
                tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
            }
        }
        // The class selector window is opened next to this one only in class mode; otherwise any
        // open one is closed.
        if (Singleton<GameManager>.Instance.bool_class)
        {
            OpenUIWindow(WindowName.ClassSelectWindow.ToString());
        }
        else
        {
            UIManager.GetInstance().CloseUIWindows(WindowName.ClassSelectWindow.ToString());
        }
        // Marks this window as the last one chosen, so a later OnEnable does not repeat the reset
        // unless homework mode is set.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.SearchWindow;
    }

    /// <summary>
    /// param[0] is a TeahomeworkSongInfo in homework mode and a plain song-name string in PK mode.
    /// Items are matched by GameObject name, which CreatSongPrefab sets to the song name, and only
    /// the first match is untoggled.
    /// </summary>
    public void DeleteData(object[] param)
    {
        if (Singleton<GameManager>.Instance.IsAssignHomework)
        {
            TeahomeworkSongInfo tea_info = (TeahomeworkSongInfo)param[0];
            for (int i = 0; i < tra_windowGrid.childCount; i++)
            {
                if (tra_windowGrid.GetChild(i).gameObject.name == tea_info.songName)
                {
                    tra_windowGrid.GetChild(i).GetComponent<Toggle>().isOn = false;

                    break;
                }
            }
        }
        else if (Singleton<GameManager>.Instance.IsPKMode)
        {
            string name = (string)param[0];
            Debug.LogError(name);
            for (int i = 0; i < tra_windowGrid.childCount; i++)
            {
                if (tra_windowGrid.GetChild(i).gameObject.name == name)
                {
                    // The toggle leaves its group before being switched off, so a group that does
                    // not allow all toggles off cannot turn it back on. It rejoins the group
                    // afterwards.
                    tra_windowGrid.GetChild(i).GetComponent<Toggle>().group = null;
                    tra_windowGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
                    tra_windowGrid.GetChild(i).GetComponent<Toggle>().group = tra_windowGrid.GetComponent<ToggleGroup>();
                    break;
                }
            }

        }
    }

    /// <summary>
    /// Clears the picked song and forgets the last search text so the same text can be searched
    /// again. It then destroys every listed item, restores the italic prompt and hides the text box
    /// Image.
    /// </summary>
    void SetSomthing()
    {
        manager.currentSongInfo.songId = "-1";
        string_search = string.Empty;
        noWindow.Hide();
        for (int i = 0; i < tra_windowGrid.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed while this
            // index loop runs.
            Destroy(tra_windowGrid.GetChild(i).gameObject);
        }
        text_search.text = "请输入歌曲首字母：";
        text_search.color = Color.white;
        text_search.fontStyle = FontStyle.Italic;

        object_textImage.transform.Find("Image").gameObject.Hide();
    }


    void Start()
    {
        // Back clears the selection and sets bool_reFresh before reopening the song library.
        RegisterEventClick(btn_back, (go) =>
        {
            manager.currentSongInfo.songId = "-1";
            CloseUIWindow();
            manager.bool_reFresh = true;
            OpenUIWindow(WindowName.SongLibraryWindow.ToString());
        },false);
        // Tapping the text box shows its Image and clears the prompt, so the next keys append to
        // empty text.
        RegisterEventClick(object_textImage, (go) =>
        {
            object_textImage.transform.Find("Image").gameObject.Show();
            if (text_search.text == "请输入歌曲首字母：")
            {
                text_search.text = string.Empty;
            }
        },false);

        RegisterEventClick(btn_search, (go) =>
        {
            // Searches only for real text that differs from the last search; pressing search twice
            // on "AB" does nothing the second time.
            if (text_search.text != string.Empty && text_search.text != "请输入歌曲首字母：" && text_search.text != string_search)
            {
                manager.currentSongInfo.songId = "-1";
                // The old results are removed and the selection is cleared before either source
                // fills the grid.
                tra_windowGrid.gameObject.DestroyChild();
                string_search = text_search.text;
                // A cached text shows all of its stored pages at once, with no request.
                if (manager.searchInfo.ContainsKey(string_search))
                {
                    noWindow.Hide();
                    CreatSongPrefab(manager.searchInfo[string_search].songInfoList);
                }
                else
                {
                    // The captured text lets a reply for an older search be dropped if the user
                    // has searched again since.
                    string requestText = string_search;
                    MidaFenGameNet.GetInstance().SearchSong(requestText, (data) =>
                    {
                        // A reply is applied only if its text is still the current search.
                        if (requestText == string_search)
                        {
                            SearchSongServer(data);
                        }
                    });
                }
                Singleton<GameManager>.Instance.string_searchText = string_search;
            }

        }, true);

        // When a drag ends with the scrollbar at 0 and the text has cached results, the next page
        // is requested while page has not passed SumPage. SearchSongServer appends the reply and
        // advances page.
        EventTriggerListener.Get(tra_windowGrid.parent.gameObject).my_DragEnd = (go) =>
        {
            if (bar.GetComponent<Scrollbar>().value == 0 && manager.searchInfo.ContainsKey(string_search))
            {
                ProxySongInfo tempInfo = manager.searchInfo[string_search];
                if (tempInfo.page <= tempInfo.SumPage)
                {
                    string requestText = string_search;
                    MidaFenGameNet.GetInstance().SearchSong(requestText, (data) =>
                    {
                        if (requestText == string_search)
                        {
                            SearchSongServer(data);
                        }
                    });
                }
            }
        };


        // Each mode button acts only while its toggle is enabled and a song is picked; taste,
        // promotion and drum pass studyType 1, 2 and 3.
        EventTriggerListener.Get(btn_taste).SetScaleChange(false).onClick = (go) =>
        {
            if (btn_taste.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1")
            {
                RunSave(1);
            }
        };
        EventTriggerListener.Get(btn_promotion).SetScaleChange(false).onClick = (go) =>
        {
            if (btn_promotion.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1")
            {
                RunSave(2);
            }
        };
        EventTriggerListener.Get(btn_drum).SetScaleChange(false).onClick = (go) =>
        {
            if (btn_drum.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1")
            {
                RunSave(3);
            }
        };
    }

    /// <summary>
    /// Stores the chosen mode and sets songSpeed to -1 on currentSongInfo. It then sends the
    /// start-record request through the class or the normal endpoint, and
    /// HandleSongFuction.SaveStartServer handles the reply either way.
    /// </summary>
    void RunSave(int studyType)
    {
        manager.currentSongInfo.studyType = studyType;
        manager.currentSongInfo.songSpeed = -1;

        if (Singleton<GameManager>.Instance.bool_class)
        {
            MidaFenGameNet.GetInstance().ClassSaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
        }
        else
        {
            MidaFenGameNet.GetInstance().SaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
        }
    }

    /// <summary>
    /// Acts only when code is "200" and message is "success"; any other reply changes nothing.
    /// sumPage must parse as an int.
    /// </summary>
    void SearchSongServer(JsonData data)
    {
        ProxySongInfo tempSongInfo = new ProxySongInfo();
        string err = data["code"].ToString();
        string msg = data["message"].ToString();
        if (err == "200" && msg == "success")
        {
            tempSongInfo.SumPage = int.Parse(data["sumPage"].ToString());
            JsonData serviceInfo = data["serviceInfo"];

            // The whole serviceInfo array is mapped to SongInfoServer objects by LitJson.
            List<SongInfoServer> tempinfoList = JsonMapper.ToObject<List<SongInfoServer>>(serviceInfo.ToJson());
            tempSongInfo.songInfoList = tempinfoList;
            if (serviceInfo.Count > 0)
            {
                noWindow.Hide();
                // The first page for a text creates its cache entry, and later pages are appended
                // to that entry's list.
                if (manager.searchInfo.ContainsKey(string_search))
                {
                    manager.searchInfo[string_search].songInfoList.AddRange(tempSongInfo.songInfoList);
                }
                else
                {
                    manager.searchInfo.Add(string_search, tempSongInfo);
                }
                // A page below 1 is raised to 1 and then incremented, so an entry whose page
                // starts at 0 ends at 2 after its first reply.
                if (manager.searchInfo[string_search].page < 1)
                {
                    manager.searchInfo[string_search].page = 1;
                }
                manager.searchInfo[string_search].page++;
                // Only the new rows are instantiated, so a later page adds items below the ones
                // already listed.
                CreatSongPrefab(tempinfoList);

            }
            else
            {
                // An empty reply shows noWindow only when nothing is cached for the text; an empty
                // later page leaves the list as it is.
                if (!manager.searchInfo.ContainsKey(string_search))
                {
                    noWindow.Show();
                }
            }
        }
    }


    /// <summary>
    /// Builds one grid item from the songData prefab for each song, sets its lock, collect and
    /// selection state for the current mode, and wires its toggle to ClickSongItem.
    /// </summary>
    void CreatSongPrefab(List<SongInfoServer> songList)
    {
        for (int i = 0; i < songList.Count; i++)
        {
            SongInfoServer tempSongInfoServer = songList[i];
            string tempUserOGGFilePath = Singleton<AliYunManager>.Instance.midiFilePathLocal + tempSongInfoServer.songId +
                ".ldmid"; 

            GameObject tempprefab = Resources.Load("PrefabData/songData") as GameObject;
            GameObject tempObj = Instantiate(tempprefab, tra_windowGrid);
            // The GameObject is named after the song so DeleteData can find the item.
            tempObj.name = tempSongInfoServer.songName;
            Text name = tempObj.transform.Find("nameMask/name").GetComponent<Text>();
            name.text = tempSongInfoServer.songName;
            if (name.GetComponent<SongNameMove>() == null)
            {
                name.gameObject.AddComponent<SongNameMove>();
            }

            Text tempLevel = tempObj.transform.Find("level").GetComponent<Text>();
            tempLevel.text = "Lv."+tempSongInfoServer.songLevel;
            Transform imgParent = tempObj.transform.Find("difficulty");
            // Shows the first songDifficulty images under "difficulty"; for example, 3 shows three
            // of them.
            for (int k = 0; k < tempSongInfoServer.songDifficulty; k++)
            {
                imgParent.GetChild(k).gameObject.Show();
            }
            // Songs above the user's level are locked unless vipState is 1; a level 5 song is
            // locked for a non-VIP user at level 3.
            if (tempSongInfoServer.songLevel > Singleton<GameManager>.Instance.userInfo.level && Singleton<GameManager>.Instance.userInfo.vipState != 1)
            {
                tempObj.GetComponent<Toggle>().interactable = false;
                tempObj.transform.Find("lock").gameObject.Show();
            }
            else
            {
                tempObj.transform.Find("lock").gameObject.Hide();
                tempObj.GetComponent<Toggle>().interactable = true;
            }
            Transform collect = tempObj.transform.Find("collect");
            // In homework mode items have no toggle group, so several can be on. A song already in
            // teaSongInfoList is disabled and tinted, and one already held by SelectSongWindow's
            // tempSongInfo starts selected.
            if (manager.IsAssignHomework)
            {
                collect.gameObject.Hide();
                if (Singleton<GameManager>.Instance.IsExistSong(Singleton<GameManager>.Instance.teaSongInfoList, tempSongInfoServer.songId))
                {
                    tempObj.GetComponent<Toggle>().interactable = false;
                    name.color = new Color(114 / 255f, 105 / 255f, 77f / 255f, 1);

                }
                else
                {
                    SelectSongWindow tempSectWindow = (SelectSongWindow)UIManager.GetInstance().GetWindowByName(WindowName.SelectSongWindow.ToString());
                    if (tempSectWindow != null)
                    {
                        List<TeahomeworkSongInfo> tempList = tempSectWindow.tempSongInfo;
                        if (Singleton<GameManager>.Instance.IsExistSong(tempList, tempSongInfoServer.songId))
                        {
                            // isOn is set here before the listener is added below, so restoring a
                            // selection does not run ClickSongItem.
                            tempObj.GetComponent<Toggle>().isOn = true;
                            name.color = MacroPara.SongOnColor;

                        }
                    }
                }

            }
            else
            {
                if (collect.GetComponent<ClickCollect>() == null)
                {
                    collect.gameObject.AddComponent<ClickCollect>();
                }
                // Outside homework mode items share the grid's ToggleGroup, so only one song is on
                // at a time.
                tempObj.GetComponent<Toggle>().group = tra_windowGrid.GetComponent<ToggleGroup>();

            }

            // boolCollect is a string holding "true" or "false"; it picks the red or white collect
            // sprite.
            if (bool.Parse(tempSongInfoServer.boolCollect))
            {
                tempObj.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/red");
            }
            else
            {
                tempObj.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/white");
            }


            // Switching an item on highlights it and runs ClickSongItem. Switching it off restores
            // the colours and, in homework mode, sends the song to SelectSongWindow tagged 2,
            // while ClickSongItem sends tag 1 when a song is picked.
            tempObj.GetComponent<Toggle>().onValueChanged.AddListener((isOn =>
            {
                if (isOn)
                {
                    name.color = MacroPara.SongOnColor;
                    tempLevel.color = MacroPara.LevelOnColor;
                    ClickSongItem(tempObj, tempSongInfoServer);
                }
                else
                {
                    if (Singleton<GameManager>.Instance.IsAssignHomework)
                    {
                        TeahomeworkSongInfo tempInfo = new TeahomeworkSongInfo();
                        tempInfo.songId = tempSongInfoServer.songId;
                        tempInfo.songName = tempSongInfoServer.songName;
                        MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(2, tempInfo));

                    }

                    name.color = MacroPara.SongOffColor;
                    tempLevel.color = MacroPara.LevelOffColor;

                }
            }));
            // In PK mode the current PK song is switched on after the listener exists, so
            // ClickSongItem runs for it.
            if (Singleton<GameManager>.Instance.IsPKMode)
            {
                collect.gameObject.Hide();
                if (tempSongInfoServer.songId == Singleton<GameManager>.Instance.pkSongInfo.songId)
                {
                    tempObj.GetComponent<Toggle>().isOn = true;

                }

            }

        }
        // A top pivot makes the grid grow downward as items are added.
        tra_windowGrid.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
    }



    /// <summary>
    /// Clears the mode toggles and records the song in currentSongInfo. It resets the scroll of the
    /// previous name mask before storing the new one, and in PK mode updates pkSongInfo and
    /// notifies SelectSongWindow.
    /// </summary>
    void ClickSongItem(GameObject obj, SongInfoServer param)
    {
        for (int i = 0; i < tra_btnList.childCount; i++)
        {
            tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
        }

        manager.currentSongInfo.songId = param.songId.ToString();
        manager.currentSongInfo.songName = param.songName;
        Singleton<GameManager>.Instance.bool_barline = false;
        if (Singleton<GameManager>.Instance.mask !=null)
        {
            Singleton<GameManager>.Instance.mask.GetComponent<SongNameMove>().ResetSongItem();
        }
        if (Singleton<GameManager>.Instance.IsPKMode)
        {
            Singleton<GameManager>.Instance.pkSongInfo.songId = param.songId;
            Singleton<GameManager>.Instance.pkSongInfo.songName = param.songName;
            Singleton<GameManager>.Instance.pkSongInfo.professModeState = param.drumState;
            MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", null);
        }
        Singleton<GameManager>.Instance.mask = obj.transform.Find("nameMask/name").gameObject;
        // The homework entry is sent only once the tempo is known. Its score is twice the MIDI
        // count, so 300 gives 600.
        CommonInterface.GetInstance().MidiTempoFunction(param.songId.ToString(), (objSpeed) =>
        {
            if (Singleton<GameManager>.Instance.IsAssignHomework)
            {
                TeahomeworkSongInfo tempInfo = new TeahomeworkSongInfo();
                tempInfo.songId = param.songId;
                tempInfo.songName = param.songName;
                tempInfo.speed = objSpeed;
                tempInfo.professModeState = param.drumState;
                tempInfo.score = MidiPlayer.GetInstance().GetMidiCount() * 2;
                MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", SystemTool.GetObjectAry(1, tempInfo));

            }

        });

        // All three are re-enabled first, then each is shaded and disabled unless its state flag
        // is 1, the song's .ldmid file exists locally, and neither homework nor PK mode is set.
        btn_taste.GetComponent<Toggle>().interactable = true;
        btn_promotion.GetComponent<Toggle>().interactable = true;
        btn_drum.GetComponent<Toggle>().interactable = true;
        if (param.tasteState == 1 &&
            Singleton<AliYunManager>.Instance.BoolExistOGG(param.songId + ".ldmid")
            && !Singleton<GameManager>.Instance.IsAssignHomework
            && !Singleton<GameManager>.Instance.IsPKMode)
        {
            btn_taste.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_taste.transform.Find("shadow").gameObject.Show();
            btn_taste.GetComponent<Toggle>().interactable = false;
        }
        if (param.drumState == 1 &&
            Singleton<AliYunManager>.Instance.BoolExistOGG(param.songId + ".ldmid")
            && !Singleton<GameManager>.Instance.IsAssignHomework
            && !Singleton<GameManager>.Instance.IsPKMode)
        {
            btn_promotion.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_promotion.transform.Find("shadow").gameObject.Show();
            btn_promotion.GetComponent<Toggle>().interactable = false;
        }
        if (param.drumState == 1 &&
            Singleton<AliYunManager>.Instance.BoolExistOGG(param.songId + ".ldmid")
            && !Singleton<GameManager>.Instance.IsAssignHomework
            && !Singleton<GameManager>.Instance.IsPKMode)
        {
            btn_drum.transform.Find("shadow").gameObject.Hide();
            // bool_barline follows drum availability; it was cleared earlier so a song without
            // drum leaves it false.
            Singleton<GameManager>.Instance.bool_barline = true;
        }
        else
        {
            btn_drum.transform.Find("shadow").gameObject.Show();
            btn_drum.GetComponent<Toggle>().interactable = false;
            Singleton<GameManager>.Instance.bool_barline = false;
        }

    }

    private void OnDisable()
    {
    }



}
