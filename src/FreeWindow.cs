/*
 * Shows the free-play song list for the current level and lets the player pick a song and one of
 * three play modes. Song pages come from MidaFenGameNet.GetSongInfo and pass through
 * GetSongServer, which caches them per level in GameManager.songInfo; CreatSongPrefab then turns
 * them into toggles. Dragging to the bottom of the list asks for the next page. Selecting a toggle
 * runs ClickSongButton, which stores the song in GameManager.currentSongInfo and enables or shades
 * the mode buttons. A mode button then sets studyType and starts the record save, but only once a
 * song id has replaced the "-1" that OnEnable writes.
 */
using LitJson; //使用插件解析JSON
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FreeWindow : BaseUIWindow 
{
    //部件
    private GameObject btn_taste;
    private GameObject btn_promotion;
    private GameObject btn_drum;
    private GameObject scrollbar;
    private GameObject btn_back;
    private GameObject noWindow;

    private Transform window;
    private Transform btnList;
    private Transform tra_grid;
    //缓存最终选择的曲子对象
    ProxySongInfo tempSongList;

    /// <summary>
    /// GameManager singleton cached in Awake; its songInfo dictionary (level id to a paged song
    /// list) and its currentSongInfo are the shared state this window reads and writes.
    /// </summary>
    GameManager manager;

    #region UI Event

    /// <summary>
    /// Runs once and finds every part by a fixed hierarchy path, so each path must exist in the
    /// prefab, or Find returns null and the following .gameObject throws.
    /// </summary>
    private void Awake()
    {
        /*****和界面打开方式相关，其他的都不要动*******/
        this.CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        this.manager = Singleton<GameManager>.Instance;
        this.tempSongList = new ProxySongInfo();

        //初始化部件信息
        this.scrollbar = this.transform.Find("SongWindow/bar").gameObject;
        this.tra_grid = this.transform.Find("SongWindow/grid");
        this.window = this.transform.Find("SongWindow");
        this.noWindow = this.transform.Find("NoWindow").gameObject;

        this.btnList = this.transform.Find("BtnList");

        this.btn_taste = this.transform.Find("BtnList/taste").gameObject;
        this.btn_promotion = this.transform.Find("BtnList/promotion").gameObject;
        this.btn_drum = this.transform.Find("BtnList/drum").gameObject;

        this.btn_back = this.transform.Find("Btn_Back").gameObject;

        //给按钮添加监听方法
        base.RegisterEventClick(this.btn_back, o => OpenUIWindow(WindowName.MainWindow.ToString()),false);

        //滚动条拖动
        EventTriggerListener.Get(this.window.gameObject).my_DragEnd = (go) => { 
            //滚动条值越小 说明越向下拖动
            if (this.scrollbar.GetComponent<Scrollbar>().value == 0)
            {
                // Nothing is requested while the current level has no catalogue entry yet (no page
                // loaded, or the first page was empty).
                ProxySongInfo curTrain;
                //当前页小于总页数
                if (manager.songInfo.TryGetValue(manager.currentSongInfo.levelId, out curTrain) && curTrain.page <= curTrain.SumPage)
                {
                    // Two quick drags still request the same page twice, but only a reply for the
                    // still-current page is appended.
                    int requestPage = curTrain.page;
                    // The page counter only advances in GetSongServer. With sumPage 3 the first
                    // stored reply leaves page at 2, so bottom drags fetch while page is 2 and
                    // then 3. After the third page is stored, page is 4, and 4 > 3 stops further
                    // requests.
                    MidaFenGameNet.GetInstance().GetSongInfo(data => { if (requestPage == curTrain.page) GetSongServer(data); });
                }
            }
        };

        // The three mode handlers differ only in studyType (1, 2 or 3). ClickSongButton makes a
        // button non-interactable when the selected song lacks that mode, so this check ignores
        // taps on shaded buttons.
        EventTriggerListener.Get(this.btn_taste).SetScaleChange(false).onClick = o =>
        {
            if (this.btn_taste.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId!="-1")
            {
                //保存记录开始
                manager.currentSongInfo.studyType = 1;
                manager.currentSongInfo.songSpeed = -1;
                // The save request gets HandleSongFuction's SaveStartServer as its reply callback,
                // so whatever follows the mode choice happens there once the server answers.
                MidaFenGameNet.GetInstance().SaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
            }
        };
        EventTriggerListener.Get(this.btn_promotion).SetScaleChange(false).onClick = o => {
            if (this.btn_promotion.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId!="-1")
            {
                //保存记录开始
                manager.currentSongInfo.studyType = 2;
                manager.currentSongInfo.songSpeed = -1;
                MidaFenGameNet.GetInstance().SaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
            }
        };
        EventTriggerListener.Get(this.btn_drum).SetScaleChange(false).onClick = o => {
            if (this.btn_drum.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId!="-1")
            {
                //保存记录开始
                manager.currentSongInfo.studyType = 3;
                manager.currentSongInfo.songSpeed = -1;
                MidaFenGameNet.GetInstance().SaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
            }
        };
    }
    private void OnEnable()
    {
        // GameOverWindow's back button opens the window named in ChooseWindowName, so recording it
        // here makes the result screen return to this list.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.FreeWindow;
        // No song is chosen yet: "-1" keeps the mode buttons from starting one.
        manager.currentSongInfo.songId = "-1";
        //清空内部曲子
        for (int i = 0; i < tra_grid.childCount; i++)
        {
            // Destroy only removes objects at the end of the frame, so childCount stays fixed
            // during this loop and every old item is removed.
            Destroy(tra_grid.GetChild(i).gameObject);
        }
        //曲子列表回滚到起始位置
        this.scrollbar.GetComponent<Scrollbar>().value = 1;

        // If the level is already cached, the list is rebuilt from every page loaded so far, with
        // no request. Otherwise a request is made, and its callback only stores the reply if the
        // level still has no entry, so a reply arriving after another load for the same level is
        // dropped rather than appended.
        if (manager.songInfo.ContainsKey(manager.currentSongInfo.levelId))
        {
            List<SongInfoServer> songList = manager.songInfo[manager.currentSongInfo.levelId].songInfoList;
            CreatSongPrefab(songList);
        }
        else
        {
            //联网获取新的曲子信息
            MidaFenGameNet.GetInstance().GetSongInfo(data => { if (!manager.songInfo.ContainsKey(manager.currentSongInfo.levelId)) GetSongServer(data); });
        }
    }
    private void OnDisable()
    {
        // Clears the mode toggles so the next visit starts with none selected.
        for (int i = 0; i < btnList.transform.childCount; i++)
        {
            //重置按钮状态
            btnList.transform.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
    }

    #endregion

    /// <summary>
    /// 联网获得曲子列表
    /// </summary>
    private void GetSongServer(JsonData data)
    {
        // Any reply other than code "200" with message "success" is ignored: no cache change, no
        // new items and no empty-state panel.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            ProxySongInfo songList = new ProxySongInfo();
            songList.SumPage = int.Parse(data["sumPage"].ToString());
            //取得服务器返回的json对象
            JsonData jsonData_song = data["serviceInfo"];
            List<SongInfoServer> list = JsonMapper.ToObject<List<SongInfoServer>>(jsonData_song.ToJson());
            songList.songInfoList = list;
            // An empty page leaves the cache untouched and shows NoWindow instead. A non-empty
            // page is appended to an existing entry or becomes a new one, and only the new page's
            // items are built, so they go below the items already in the grid.
            if (jsonData_song.Count > 0)
            {
                //当前关卡有曲子
                if (manager.songInfo.ContainsKey(manager.currentSongInfo.levelId))
                {
                    //更新多页曲子的信息
                    manager.songInfo[manager.currentSongInfo.levelId].songInfoList.AddRange(songList.songInfoList);
                }
                else
                {
                    //将曲子添加到字典中
                    manager.songInfo.Add(manager.currentSongInfo.levelId, songList);
                }
                // A page value below 1 is raised to 1 before the increment, so after the first
                // stored page it is 2 and each later page adds one; the drag handler compares it
                // with SumPage.
                if (manager.songInfo[manager.currentSongInfo.levelId].page < 1)
                {
                    manager.songInfo[manager.currentSongInfo.levelId].page = 1;
                }

                //设置曲子最新的页数
                manager.songInfo[manager.currentSongInfo.levelId].page++;

                //更新列表
                CreatSongPrefab(list);
            }
            else
            {
                noWindow.Show();
            }
        }
    }

    /// <summary>
    /// 确认后传入曲子数据创建列表
    /// </summary>
    /// <param name="songList">曲子数据列表</param>
    private void CreatSongPrefab(List<SongInfoServer> songList)
    {
        // Adds one toggle per entry after the items already in the grid, so this method serves
        // both a full rebuild after OnEnable empties the grid and the append of a newly loaded
        // page.
        for (int i = 0; i < songList.Count; i++)
        {
            //储存临时数据
            SongInfoServer tempSongInfoServer = songList[i];
            GameObject temp_songPrefab;
            // songDifficulty 0 selects the courseEle prefab and any other value the songData
            // prefab; both are searched for nameMask/name, level, difficulty and collect below.
            if (tempSongInfoServer.songDifficulty != 0)
            {
                temp_songPrefab=Resources.Load("PrefabData/songData") as GameObject;
            }
            else
            {
                temp_songPrefab=Resources.Load("PrefabData/courseEle") as GameObject;
            }
            GameObject tempObj = Instantiate(temp_songPrefab, tra_grid);
            tempObj.name = tempSongInfoServer.songName;

            //赋值曲子名字
            Text name = tempObj.transform.Find("nameMask/name").GetComponent<Text>();
            name.text = tempSongInfoServer.songName;
            // SongNameMove is added only when the prefab lacks it, so each name ends up with
            // exactly one.
            if (name.GetComponent<SongNameMove>() == null)
            {
                name.gameObject.AddComponent<SongNameMove>();
            }

            //赋值曲子关卡
            Text tempLevel=tempObj.transform.Find("level").GetComponent<Text>();
            tempLevel.text="Lv."+tempSongInfoServer.songLevel;

            //创建曲子难度 第一个是很简单 不计算在此列中 不会显示
            Transform difficulty = tempObj.transform.Find("difficulty");
            // Shows the first songDifficulty children, so a value of 3 shows children 0, 1 and 2;
            // a value above the child count makes GetChild throw.
            for (int j = 0; j < tempSongInfoServer.songDifficulty; j++)
            {
                difficulty.GetChild(j).gameObject.Show();
            }

            //会员显示
            Transform collect = tempObj.transform.Find("collect");
            collect.gameObject.Hide();

            Toggle toggle = tempObj.GetComponent<Toggle>();
            // Every item joins the grid's ToggleGroup, so turning one on turns the previous one
            // off, and that item's false branch restores its off colours.
            toggle.group = tra_grid.GetComponent<ToggleGroup>();
            // tempObj, tempSongInfoServer, name and tempLevel are declared inside the loop body,
            // so each listener captures its own item rather than the last one.
            toggle.onValueChanged.AddListener(delegate(bool isOn)
            {
                if (isOn)
                {
                    //关卡数字变色
                    tempLevel.color = MacroPara.LevelOnColor;
                    //设置字体颜色
                    name.color = MacroPara.SongOnColor;
                    ClickSongButton(tempObj, tempSongInfoServer);
                }
                else
                {
                    //设置字体颜色
                    name.color = MacroPara.SongOffColor;
                    //关卡数字变色
                    tempLevel.color = MacroPara.LevelOffColor;
                }
            });
        }
        
        //设置锚点位置 为了让列表在竖直方向惯性拖动后 自动调整位置
        tra_grid.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
    }

    /// <summary>
    /// 每个曲子按钮事件
    /// </summary>
    private void ClickSongButton(GameObject param, SongInfoServer param1)
    {
        // Mode toggles are cleared on every song change so that a mode picked for the previous
        // song does not stay selected.
        for (int i = 0; i < btnList.childCount; i++)
        {
            btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        //更新选择的曲子信息
        manager.currentSongInfo.songId = param1.songId.ToString();
        manager.currentSongInfo.songName = param1.songName;
        Singleton<GameManager>.Instance.bool_barline = false;

        // mask holds the name object of the previous selection, whose scrolling is reset before
        // mask is pointed at the new item's name below.
        if (Singleton<GameManager>.Instance.mask != null)
        {
            Singleton<GameManager>.Instance.mask.GetComponent<SongNameMove>().ResetSongItem();
        }

        // In PK mode the choice is also copied to pkSongInfo, and SelectSongWindow receives an
        // InitData event.
        if (Singleton<GameManager>.Instance.IsPKMode)
        {
            Singleton<GameManager>.Instance.pkSongInfo.songId = param1.songId;
            Singleton<GameManager>.Instance.pkSongInfo.songName = param1.songName;
            MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", null);
        }
        //如果跳转曲子 则移除曲子移动
        Singleton<GameManager>.Instance.mask = param.transform.Find("nameMask/name").gameObject;

        //重设按钮状态
        this.btn_taste.GetComponent<Toggle>().interactable = true;
        this.btn_promotion.GetComponent<Toggle>().interactable = true;
        // All three buttons are made interactable first; each check below then shades and disables
        // its own button when the condition fails.
        this.btn_drum.GetComponent<Toggle>().interactable = true;

        //鉴赏是否开放
        if (param1.tasteState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG(param1.songId + ".ldmid"))
        {
            // Taste opens only when tasteState is 1 and AliYunManager reports the song's .ldmid
            // file; for example, songId 42 checks "42.ldmid".
            this.btn_taste.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            this.btn_taste.transform.Find("shadow").gameObject.Show();
            this.btn_taste.GetComponent<Toggle>().interactable = false;
        }

        //进阶是否开放
        if (param1.drumState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG(param1.songId + ".ldmid"))
        {
            // Promotion is gated on drumState and the same file check.
            this.btn_promotion.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            this.btn_promotion.transform.Find("shadow").gameObject.Show();
            this.btn_promotion.GetComponent<Toggle>().interactable = false;
        }

        //鼓机是否开放
        if (param1.drumState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG(param1.songId + ".ldmid"))
        {
            // bool_barline ends up true only when drum mode is open for the song; GameOverWindow
            // reads it to grey out and block its correction button.
            this.btn_drum.transform.Find("shadow").gameObject.Hide();
            Singleton<GameManager>.Instance.bool_barline = true;
        }
        else
        {
            this.btn_drum.transform.Find("shadow").gameObject.Show();
            this.btn_drum.GetComponent<Toggle>().interactable = false;
            //不能闯关的话，不显示节拍器开关
            Singleton<GameManager>.Instance.bool_barline = false;
        }
    }

    public override void ResetWindow()
    {
        
    }
}
