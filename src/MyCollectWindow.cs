/*
 * A Unity window that shows the player's saved-song folders (collect classes) and, for the
 * selected folder, its songs, loading them from the server one page at a time. OnEnable clears the
 * grids and the per-folder song cache and requests the folder list. CollectClassServer builds one
 * toggle per folder and selects the first. Each folder toggle fills the song grid from
 * collectSongList or asks the server, and CollectSongServer caches the reply and builds rows
 * through CreatPrefab. One shared pop-up handles adding, renaming and deleting folders and moving
 * a song; clickMark records which panel is open so the single confirm button calls the matching
 * server request. Picking a song row copies it into GameManager and enables the three mode
 * buttons, which start a study record through RunSave.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyCollectWindow : BaseUIWindow {
    private GameObject btn_taste;
    private GameObject btn_promotion;
    private GameObject btn_drum;
    private GameObject scrollbar;
    private GameObject btn_back;
    private GameObject noWindow;
    private GameObject noMoveWindow;
    private Transform window;
    private Transform tra_btnList;
    private Transform collectGrid;
    private Transform windowGrid;
    private Transform moveWindowGrid;
    private GameObject popWindow;
    private GameObject addWindow, deleteWindow, renameWindow, moveWindow;
    private GameObject btnPage;

    private GameObject btn_addMenu, btn_renameMenu, btn_deleteMenu;
    private GameObject btn_confirm, btn_cancel;
    /// <summary>
    /// Grey with blue 0.75, below the 0.8 threshold the add, rename and delete handlers test, so
    /// giving a menu button this colour also disables it; Color.white (blue 1) enables it again.
    /// </summary>
    private Color unClickColor = new Color(0.75f, 0.75f, 0.75f, 1);
    /// <summary>
    /// Which pop-up the confirm button serves: 1 add, 2 rename, 3 delete, 4 move. ClosePopWindow
    /// resets it to 1, so openers set it after calling ClosePopWindow.
    /// </summary>
    private int clickMark = 1;

    private InputField addInputField, renameInputField;
    private Text collectTip;
    private Text collectCount;

    /// <summary>
    /// Folder selected in the main folder grid. OnEnable sets its id to 0 so the first folder
    /// chosen afterwards counts as a change and loads its songs.
    /// </summary>
    private CollectClassInfo tempCollectClass;
    /// <summary>
    /// Target folder ticked in the move pop-up; read by confirm case 4.
    /// </summary>
    private CollectClassInfo tempCollectMove;
    /// <summary>
    /// Per-folder song cache keyed by folder id, holding the songs loaded so far plus the next page
    /// to request and the total page count. A folder has no entry until a non-empty page arrives.
    /// </summary>
    private Dictionary<int, ProxySongInfo> collectSongList;
    /// <summary>
    /// Null until the first folder-list reply arrives; the duplicate-name check, the move pop-up
    /// and the add-button greying all read it.
    /// </summary>
    private List<CollectClassInfo> collectClassInfoList = null;
    /// <summary>
    /// Song whose move button was clicked last; MoveCollectServer uses its name to remove the row.
    /// </summary>
    private SongInfoServer tempCollectSong = null;

    //滚动分页
    private DateTime lastTime = DateTime.Now;

    private GameManager manager;
    private void Awake() {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // Other windows can send these two events to remove a song row or untick a PK selection
        // here.
        MsgDispatcher.RegisterEvent(this, WindowName.MyCollectWindow, "CollectDestroy", DestroyObj);
        MsgDispatcher.RegisterEvent(this, WindowName.MyCollectWindow, "DeleteData", DeleteData);
        manager = GameManager.Instance;

        tempCollectClass = new CollectClassInfo();
        tempCollectMove = new CollectClassInfo();
        collectSongList = new Dictionary<int, ProxySongInfo>();

        // Every child is found by hierarchy path, so renaming or moving an object in the prefab
        // makes the matching Find return null.
        scrollbar = transform.Find("SongWindow/bar").gameObject;
        windowGrid = transform.Find("SongWindow/grid");
        window = transform.Find("SongWindow");
        noWindow = transform.Find("NoWindow").gameObject;
        tra_btnList = transform.Find("BtnList");
        collectGrid = transform.Find("CollectWindow/grid");
        moveWindowGrid = transform.Find("popWindow/Move/CollectWindow/grid");

        btn_taste = transform.Find("BtnList/taste").gameObject;
        btn_promotion = transform.Find("BtnList/promotion").gameObject;
        btn_drum = transform.Find("BtnList/drum").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_addMenu = transform.Find("Btn/AddMenu").gameObject;
        btn_renameMenu = transform.Find("Btn/RenameMenu").gameObject;
        btn_deleteMenu = transform.Find("Btn/DeleteMenu").gameObject;

        btn_confirm = transform.Find("popWindow/confirm").gameObject;
        btn_cancel = transform.Find("popWindow/cancel").gameObject;
        btnPage = transform.Find("Btn").gameObject;

        popWindow = transform.Find("popWindow").gameObject;
        addWindow = transform.Find("popWindow/Add").gameObject;
        renameWindow = transform.Find("popWindow/Rename").gameObject;
        deleteWindow = transform.Find("popWindow/Delete").gameObject;
        moveWindow = transform.Find("popWindow/Move").gameObject;
        noMoveWindow = transform.Find("popWindow/Move/noWindow").gameObject;

        addInputField = transform.Find("popWindow/Add/InputField").GetComponent<MyInputFiled>();
        renameInputField = transform.Find("popWindow/Rename/InputField").GetComponent<MyInputFiled>();

        collectTip = transform.Find("popWindow/Tip").GetComponent<Text>();
        collectCount = transform.Find("CollectCount").GetComponent<Text>();

        //返回
        RegisterEventClick(btn_back, (go) => {
            // PK mode goes back to the PK window. Class mode closes the class selector before
            // opening the class menu. Otherwise the window returns to the main window.
            if (GameManager.Instance.IsPKMode) {
                OpenUIWindow(WindowName.PKNormalWindow.ToString());
            } else if (GameManager.Instance.bool_class) {
                UIManager.GetInstance().CloseUIWindows(WindowName.ClassSelectWindow.ToString());
                OpenUIWindow(WindowName.ClassMenuWindow.ToString());
            } else {
                OpenUIWindow(WindowName.MainWindow.ToString());
            }
        });

        //歌曲滑动获取下一页数据
        window.GetComponent<ScrollRect>().onValueChanged.AddListener((param) => {
            // Runs only when the list is dragged past its bottom: the scroll delta points down and
            // the scrollbar is already at 0.
            if (param.y < 0 && scrollbar.GetComponent<Scrollbar>().value == 0) {
                //等待协程回调，防止多次调用请求停限
                int int_num = (DateTime.Now - lastTime).Seconds;
                if (int_num > 1) {
                    lastTime = System.DateTime.Now;
                    // The current folder has no cached entry yet while its first page is still
                    // loading or came back empty, so nothing is requested then.
                    ProxySongInfo tempProxyData;
                    // page is the next page to fetch. If an entry starts with page below 1, its
                    // first reply leaves it at 2. With SumPage 3, scrolling then requests pages 2
                    // and 3 and stops once page reaches 4.
                    if (collectSongList.TryGetValue(tempCollectClass.collectClassId, out tempProxyData) && tempProxyData.page <= tempProxyData.SumPage) {
                        MidaFenGameNet.GetInstance().GetCollectSong(tempProxyData.page, CollectSongServer);
                    }
                }
            }
        });
        // 歌曲收藏列表鼠标滑动更新
        EventTriggerListener.Get(window.gameObject).my_DragEnd = (go) => {

        };

        //味道模式
        EventTriggerListener.Get(btn_taste).SetScaleChange().onClick = (go) => {
            // A mode button acts only while its toggle is interactable, which ClickSongButton
            // decides per song, and while a real song is selected (id not "-1").
            if (btn_taste.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1") {
                RunSave(1);
            }
        };

        //专业模式
        EventTriggerListener.Get(btn_promotion).SetScaleChange().onClick = (go) => {
            if (btn_promotion.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1") {
                RunSave(2);
            }
        };

        //小节线
        EventTriggerListener.Get(btn_drum).SetScaleChange().onClick = (go) => {
            if (btn_drum.GetComponent<Toggle>().interactable && manager.currentSongInfo.songId != "-1") {
                RunSave(3);
            }
        };

        //弹出添加框
        EventTriggerListener.Get(btn_addMenu).SetScaleChange().onClick = (go) => {
            // White has blue 1 and unClickColor has 0.75, so this reads whether the button is
            // currently enabled.
            if (btn_addMenu.GetComponent<Image>().color.b > 0.8f) {
                // ClosePopWindow hides every panel and clears both inputs before one panel is
                // shown; clickMark is set afterwards because ClosePopWindow resets it.
                ClosePopWindow();
                popWindow.Show();
                addWindow.Show();
                clickMark = 1;
            }
        };
        //弹出修改窗口
        EventTriggerListener.Get(btn_renameMenu).SetScaleChange().onClick = (go) => {
            if (btn_renameMenu.GetComponent<Image>().color.b > 0.8f) {
                ClosePopWindow();
                popWindow.Show();
                renameWindow.Show();
                clickMark = 2;
            }
        };
        //弹出删除窗口
        EventTriggerListener.Get(btn_deleteMenu).SetScaleChange().onClick = (go) => {
            if (btn_deleteMenu.GetComponent<Image>().color.b > 0.8f) {
                ClosePopWindow();
                popWindow.Show();
                // Copies the selected folder's name into the delete prompt so the user sees which
                // folder will go.
                transform.Find("popWindow/Delete/name").GetComponent<Text>().text = tempCollectClass.collectClassName;
                deleteWindow.Show();
                clickMark = 3;
            }
        };

        /*****************弹出提示窗口点击事件****************/
        //提示框点击确定
        EventTriggerListener.Get(btn_confirm).SetScaleChange().onClick = (go) => {
            switch (clickMark) {
                case 1:
                    // The duplicate check runs before the empty check, so any name already in
                    // collectClassInfoList is rejected first. The tip is cleared two seconds later
                    // by ClearCollectTip, which Invoke finds by its name string.
                    if (IsExistCollectClassName(addInputField.text)) {
                        collectTip.text = "该名称已存在，请重新命名";
                        Invoke("ClearCollectTip", 2f);
                    } else if (addInputField.text == string.Empty||addInputField.text==string.Empty||addInputField.text==null) {
                        collectTip.text = "内容不能为空";
                        Invoke("ClearCollectTip", 2f);
                    } else {
                        // On success AddCollectServer adds the row and closes the pop-up; on
                        // failure the pop-up stays open.
                        MidaFenGameNet.GetInstance().CollectClassAdd(addInputField.text, AddCollectServer);
                    }
                    break;
                case 2:
                    // The folder being renamed is also in the list, so keeping its current name
                    // counts as a duplicate.
                    if (IsExistCollectClassName(renameInputField.text)) {
                        collectTip.text = "该名称已存在，请重新命名";
                        Invoke("ClearCollectTip", 2f);
                    } else if (renameInputField.text == string.Empty||renameInputField.text==string.Empty||addInputField.text==null) {
                        collectTip.text = "内容不能为空";
                        Invoke("ClearCollectTip", 2f);
                    } else {
                        MidaFenGameNet.GetInstance().CollectClassRename(tempCollectClass.collectClassId, renameInputField.text, RenameCollectServer);
                    }
                    break;
                case 3:
                    MidaFenGameNet.GetInstance().CollectClassDelete(tempCollectClass.collectClassId, DeleteCollectServer);
                    break;
                case 4:
                    // With only one folder the move pop-up lists no target, so confirm just clears
                    // the target rows and closes.
                    if (collectClassInfoList.Count > 1) {
                        MidaFenGameNet.GetInstance().EditCollectSong(tempCollectMove.collectClassId, tempCollectSong.songId, MoveCollectServer);
                    } else {
                        for (int i = 0; i < moveWindowGrid.childCount; i++) {
                            Destroy(moveWindowGrid.GetChild(i).gameObject);
                        }
                        ClosePopWindow();
                    }
                    break;
            }
        };

        /*******************弹出窗口点击事件*******************/
        //点击提示弹出框的取消按钮
        EventTriggerListener.Get(btn_cancel).SetScaleChange().onClick = (go) => {
            // Removes the move-target rows before ClosePopWindow hides the panels.
            for (int i = 0; i < moveWindowGrid.childCount; i++) {
                Destroy(moveWindowGrid.GetChild(i).gameObject);
            }
            ClosePopWindow();
        };
    }

    /// <summary>
    /// 保存学习记录(1:练歌，2：挑战，3：小节线)
    /// </summary>
    private void RunSave(int studyType) {
        manager.currentSongInfo.studyType = studyType;
        manager.currentSongInfo.songSpeed = -1;
        //班级记录模式
        if (GameManager.Instance.bool_class) {
            MidaFenGameNet.GetInstance().ClassSaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
        } else {
            MidaFenGameNet.GetInstance().SaveRecordStart(HandleSongFuction.GetInstance().SaveStartServer);
        }
    }

    private void OnEnable() {
        // Each time the window is shown, its cache, text and both grids are reset, and the folder
        // list is requested again. The grids therefore always reflect the latest server data.
        GameManager.Instance.ChooseWindowName = WindowName.MyCollectWindow;
        collectSongList.Clear();
        tempCollectClass.collectClassId = 0;
        collectTip.text = string.Empty;
        collectCount.text = string.Empty;

        btnPage.Show();
        ClosePopWindow();
        // Destroy takes effect at the end of the frame, so childCount does not shrink during these
        // loops and every child is visited.
        for (int i = 0; i < windowGrid.childCount; i++) {
            Destroy(windowGrid.GetChild(i).gameObject);
        }
        for (int i = 0; i < collectGrid.childCount; i++) {
            Destroy(collectGrid.GetChild(i).gameObject);
        }
        tempCollectClass.collectClassId = 0;
        MidaFenGameNet.GetInstance().GetCollectClassInfo(CollectClassServer);
        //PK模式
        if (GameManager.Instance.IsPKMode) {
            // PK mode hides the folder add, rename and delete buttons and shades the mode buttons;
            // ClickSongButton also keeps them disabled in PK mode.
            btnPage.Hide();
            for (int i = 0; i < tra_btnList.transform.childCount; i++) {
                tra_btnList.GetChild(i).transform.Find("shadow").gameObject.Show();
            }
        } else {
            // Outside PK mode the mode buttons are unshaded and made interactable until a song
            // selection narrows them.
            for (int i = 0; i < tra_btnList.transform.childCount; i++) {
                tra_btnList.GetChild(i).transform.Find("shadow").gameObject.Hide();
                tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
            }
        }
        //班级模式
        if (GameManager.Instance.bool_class) {
            OpenUIWindow(WindowName.ClassSelectWindow.ToString());
        } else {
            UIManager.GetInstance().CloseUIWindows(WindowName.ClassSelectWindow.ToString());
        }
    }

    private void Start() {
        
    }

    private void OnDisable() {
        // Unticks the mode buttons so no mode is shown as chosen when the window reopens.
        for (int i = 0; i < tra_btnList.transform.childCount; i++) {
            tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
    }
    /// <summary>
    /// 删除收藏页面的事件
    /// </summary>
    public void DeleteData(object[] param) {
        if (GameManager.Instance.IsPKMode) {
            string name = (string)param[0];
            for (int i = 0; i < windowGrid.childCount; i++) {
                if (windowGrid.GetChild(i).gameObject.name == name) {
                    // The toggle leaves its group while being switched off, because a ToggleGroup
                    // that does not allow switching off would turn it back on; then it rejoins the
                    // group.
                    windowGrid.GetChild(i).GetComponent<Toggle>().group = null;
                    windowGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
                    windowGrid.GetChild(i).GetComponent<Toggle>().group = windowGrid.GetComponent<ToggleGroup>();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 判断重命名收藏名称的时候有无重名
    /// </summary>
    /// <param name="collectName"></param>
    /// <returns></returns>
    private bool IsExistCollectClassName(string collectName) {
        bool isExist = false;
        for (int i = 0; i < collectClassInfoList.Count; i++) {
            if (collectName == collectClassInfoList[i].collectClassName) {
                isExist = true;
                break;
            }
        }
        return isExist;
    }

    /// <summary>
    /// 清空提示文本
    /// </summary>
    private void ClearCollectTip() {
        // Called through Invoke("ClearCollectTip") two seconds after a warning, so this method
        // name must not change.
        collectTip.text = string.Empty;
    }

    /// <summary>
    /// 关闭弹出框
    /// </summary>
    private void ClosePopWindow() {
        // Resets the pop-up to its closed default: confirm mode 1, no move-target rows, every
        // panel hidden, and both inputs empty.
        clickMark = 1;
        for (int i = 0; i < moveWindowGrid.childCount; i++) {
            Destroy(moveWindowGrid.GetChild(i).gameObject);
        }
        addWindow.Hide();
        renameWindow.Hide();
        deleteWindow.Hide();
        moveWindow.Hide();
        addInputField.text = string.Empty;
        renameInputField.text = string.Empty;
        popWindow.Hide();
    }

    #region 服务器回调
    /// <summary>
    /// 查询我的收藏分类
    /// </summary>
    public void CollectClassServer(LitJson.JsonData data) {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success") {
            JsonData serviceInfo = data["serviceInfo"];
            collectClassInfoList = LitJson.JsonMapper.ToObject<List<CollectClassInfo>>(serviceInfo.ToJson());
            for (int i = 0; i < collectClassInfoList.Count; i++) {
                // Each row is built in server order, so collectGrid children and
                // collectClassInfoList start in the same order.
                ClickCollectClassButton(collectClassInfoList[i], collectGrid);
            }
            //第一次进入，默认点击第一个分类
            collectGrid.GetChild(0).GetComponent<Toggle>().isOn = true;
            //显示歌曲合集数量
            collectCount.text = collectClassInfoList.Count.ToString();
            //判断按钮是否置灰
            if (collectClassInfoList.Count == 20) {
                btn_addMenu.GetComponent<Image>().color = unClickColor;
            } else {
                btn_addMenu.GetComponent<Image>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// 点击方法
    /// </summary>
    /// <param name="tempInfo"></param>
    /// <param name="gridPar"></param>
    /// <param name="isMove">是否是移入分类用</param>
    private void ClickCollectClassButton(CollectClassInfo tempInfo, Transform gridPar, bool isMove = false) {
        GameObject tempObj = ResLoadManager.GetInstance().LoadAssetOfResource("PrefabData/collectMenu");
        if (tempObj != null) {
            // The row is named by folder id; the rename and delete replies find it by this name.
            tempObj.name = tempInfo.collectClassId.ToString();
            tempObj.transform.Find("name").GetComponent<Text>().text = tempInfo.collectClassName;
            tempObj.transform.SetParent(gridPar);
            tempObj.transform.localScale = Vector3.one;
            if (tempObj.GetComponent<Toggle>() == null) {
                tempObj.AddComponent<Toggle>();
            }
            tempObj.GetComponent<Toggle>().group = gridPar.GetComponent<ToggleGroup>();
            tempObj.GetComponent<Toggle>().onValueChanged.AddListener((isOn) => {
                // Reacts only to being switched on; the row that the group switches off does
                // nothing.
                if (isOn) {
                    if (isMove) {
                        tempCollectMove.collectClassId = tempInfo.collectClassId;
                        tempCollectMove.collectClassName = tempInfo.collectClassName;
                    } else {
                        // Re-ticking the folder already shown does nothing, so its loaded pages
                        // are not rebuilt.
                        if (tempCollectClass.collectClassId != tempInfo.collectClassId) {
                            //判断重命名和删除按钮是否置灰
                            if (tempInfo.collectClassName == "默认分类") {
                                btn_renameMenu.GetComponent<Image>().color = unClickColor;
                                btn_deleteMenu.GetComponent<Image>().color = unClickColor;
                            } else {
                                btn_renameMenu.GetComponent<Image>().color = Color.white;
                                btn_deleteMenu.GetComponent<Image>().color = Color.white;
                            }
                            for (int i = 0; i < windowGrid.childCount; i++) {
                                Destroy(windowGrid.GetChild(i).gameObject);
                            }
                            tempCollectClass.collectClassId = tempInfo.collectClassId;
                            tempCollectClass.collectClassName = tempInfo.collectClassName;
                            Debug.LogError(tempCollectClass.collectClassName);
                            GameManager.Instance.SetCurrentSongInfo(2, tempInfo.collectClassId);
                            // A cached folder is rebuilt from every song loaded so far. An
                            // uncached one requests page 1, and CollectSongServer fills the grid.
                            if (collectSongList.ContainsKey(tempCollectClass.collectClassId)) {
                                noWindow.Hide();
                                CreatPrefab(collectSongList[tempCollectClass.collectClassId].songInfoList);
                            } else {
                                MidaFenGameNet.GetInstance().GetCollectSong(1, CollectSongServer);
                            }
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// 查询我的收藏的歌曲
    /// </summary>
    private void CollectSongServer(LitJson.JsonData data) {
        ProxySongInfo tempProxySongInfo = new ProxySongInfo();
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success") {
            // SumPage is kept only when this reply creates the cache entry; later pages only
            // append their songs.
            tempProxySongInfo.SumPage = int.Parse(data["songSumPage"].ToString());
            JsonData serviceInfo = data["serviceInfo"];
            List<SongInfoServer> tempSongInfoServerList = LitJson.JsonMapper.ToObject<List<SongInfoServer>>(serviceInfo.ToJson());
            tempProxySongInfo.songInfoList = tempSongInfoServerList;
            // A non-empty page either creates the folder's entry or appends to it, then moves page
            // on by one and adds rows for just these songs.
            if (serviceInfo.Count > 0) {
                noWindow.Hide();
                //防止第一次没数据导致没有代理进而后续数据添加的时候报错的BUG
                if (collectSongList.ContainsKey(tempCollectClass.collectClassId)) {
                    collectSongList[tempCollectClass.collectClassId].songInfoList.AddRange(tempProxySongInfo.songInfoList);
                } else {
                    collectSongList.Add(tempCollectClass.collectClassId, tempProxySongInfo);
                }
                if (collectSongList[tempCollectClass.collectClassId].page < 1) {
                    collectSongList[tempCollectClass.collectClassId].page = 1;
                }
                collectSongList[tempCollectClass.collectClassId].page++;
                CreatPrefab(tempSongInfoServerList);
            } else {
                //一定要等数据为空的情况下再绘制，否则如果出现等服务器的情况会导致界面无数据
                if (!collectSongList.ContainsKey(tempCollectClass.collectClassId)) {
                    noWindow.Show();
                }
            }
        }
    }

    /// <summary>
    /// 根据服务器查询的结果生成预制件
    /// </summary>
    /// <param name="songList"></param>
    private void CreatPrefab(List<SongInfoServer> songList) {
        for (int i = 0; i < songList.Count; i++) {
            SongInfoServer tempSongInfoServer = songList[i];
            GameObject tempObj;
            // Difficulty 0 uses the course-row prefab; any other value uses the song-row prefab.
            if (tempSongInfoServer.songDifficulty == 0) {
                tempObj = Resources.Load("PrefabData/collectCourseEle") as GameObject;
            } else {
                tempObj = Resources.Load("PrefabData/collectEle") as GameObject;
            }
            GameObject tempGameObject = GameObject.Instantiate(tempObj, windowGrid);
            tempGameObject.name = tempSongInfoServer.songName;
            Text name = tempGameObject.transform.Find("nameMask/name").GetComponent<Text>();
            name.text = tempSongInfoServer.songName;
            if (name.GetComponent<SongNameMove>() == null) {
                name.gameObject.AddComponent<SongNameMove>();
            }
            Text tempLevel = tempGameObject.transform.Find("level").GetComponent<Text>();
            tempLevel.text = ("Lv." + tempSongInfoServer.songLevel);
            Transform tempTranform = tempGameObject.transform.Find("difficulty");
            // Shows the first songDifficulty children of "difficulty": a difficulty of 3 shows
            // children 0, 1 and 2.
            for (int j = 0; j < tempSongInfoServer.songDifficulty; j++) {
                tempTranform.GetChild(j).gameObject.Show();
            }
            // A song above the user's level is locked and not selectable, unless vipState is 1.
            if (tempSongInfoServer.songLevel > GameManager.Instance.userInfo.level && GameManager.Instance.userInfo.vipState != 1) {
        
                tempGameObject.GetComponent<Toggle>().interactable = false;
                tempGameObject.transform.Find("lock").gameObject.Show();
            } else {
                tempGameObject.transform.Find("lock").gameObject.Hide();
                tempGameObject.GetComponent<Toggle>().interactable = true;
            }
            //给收藏按钮添加ID，用以取消收藏
            Transform tra_collect = tempGameObject.transform.Find("collect");
            if (tra_collect.GetComponent<ClickCollect>() == null) {
                tra_collect.gameObject.AddComponent<ClickCollect>();
            }
            (tra_collect.GetComponent<ClickCollect>()).int_songId = tempSongInfoServer.songId;

            Transform tra_move = tempGameObject.transform.Find("move");
            if (tra_move.GetComponent<EventTriggerListener>() == null) {
                // tempSongInfoServer is declared inside the loop, so each row's move handler keeps
                // its own song.
                EventTriggerListener.Get(tra_move.gameObject).SetScaleChange().onClick = (go) => {
                    tempCollectSong = tempSongInfoServer;
                    ClickMove();
                };
            }
            tempGameObject.GetComponent<Toggle>().group = windowGrid.GetComponent<ToggleGroup>();
            //事先添加注册了移入和取消按钮，用以取消收藏时修改
            //保存group方便以后使用
            tempGameObject.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/red");
            // Selecting a row highlights its texts and makes it the current song; switching it off
            // only restores the normal colours.
            tempGameObject.GetComponent<Toggle>().onValueChanged.AddListener((isOn) => {
                if (isOn) {
                    tempLevel.color = MacroPara.LevelOnColor;
                    name.color = MacroPara.SongOnColor;
                    ClickSongButton(tempGameObject, tempSongInfoServer);
                } else {
                    name.color = MacroPara.SongOffColor;
                    tempLevel.color = MacroPara.LevelOffColor;
                }
            });
            //PK模式
            if (GameManager.Instance.IsPKMode) {
                // In PK mode rows cannot be removed or moved. The current PK song is ticked again,
                // which runs ClickSongButton for it.
                tra_collect.gameObject.Hide();
                tra_move.gameObject.Hide();
                if (tempSongInfoServer.songId == GameManager.Instance.pkSongInfo.songId) {
                    tempGameObject.GetComponent<Toggle>().isOn = true;
                }
            }
        }
        // A pivot on the top edge makes the grid grow downward as pages are added.
        windowGrid.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
    }

    /// <summary>
    /// 点击歌曲按钮
    /// </summary>
    /// <param name="obj"></param>
    private void ClickSongButton(GameObject obj, SongInfoServer song) {
        // A new song clears any chosen mode, so the player must choose one again for this song.
        for (int i = 0; i < tra_btnList.childCount; i++) {
            tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        manager.currentSongInfo.songId = song.songId.ToString();
        manager.currentSongInfo.songName = song.songName;
        manager.currentSongInfo.levelId = song.courseId;
        GameManager.Instance.bool_barline = false;
        // mask is the name label of the previously selected row; it is reset before being replaced
        // by this row's label.
        if (GameManager.Instance.mask != null)
            GameManager.Instance.mask.GetComponent<SongNameMove>().ResetSongItem();
        if (GameManager.Instance.IsPKMode) {
            GameManager.Instance.pkSongInfo.songId = song.songId;
            GameManager.Instance.pkSongInfo.songName = song.songName;
            GameManager.Instance.pkSongInfo.professModeState = song.drumState;
            //发送消息，修改选歌界面数据
            MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "InitData", null);
        }

        manager.currentSongInfo.songSpeed = -1;
        GameManager.Instance.mask = obj.transform.Find("nameMask/name").gameObject;

        //标记按钮可点击
        btn_taste.GetComponent<Toggle>().interactable = true;
        btn_promotion.GetComponent<Toggle>().interactable = true;
        btn_drum.GetComponent<Toggle>().interactable = true;
        ////味道模式
        if (song.tasteState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG(song.songId + ".ldmid") && !GameManager.Instance.IsPKMode) {
            (btn_taste.transform.Find("shadow")).gameObject.Hide();
        } else {
            (btn_taste.transform.Find("shadow")).gameObject.Show();
            btn_taste.GetComponent<Toggle>().interactable = false;
        }

        ////专业模式
        if (song.drumState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG(song.songId + ".ldmid") && !GameManager.Instance.IsPKMode) {
            (btn_promotion.transform.Find("shadow")).gameObject.Hide();
        } else {
            (btn_promotion.transform.Find("shadow")).gameObject.Show();
            btn_promotion.GetComponent<Toggle>().interactable = false;
        }

        //小节线
        if (song.drumState == 1 && Singleton<AliYunManager>.Instance.BoolExistOGG(song.songId + ".ldmid") && !GameManager.Instance.IsPKMode) {
            (btn_drum.transform.Find("shadow")).gameObject.Hide();
            GameManager.Instance.bool_barline = true;
        } else {
            (btn_drum.transform.Find("shadow")).gameObject.Show();
            btn_drum.GetComponent<Toggle>().interactable = false;
            GameManager.Instance.bool_barline = false;
        }
    }

    //点击移动
    private void ClickMove() {
        ClosePopWindow();
        popWindow.Show();
        moveWindow.Show();
        clickMark = 4;
        if (collectClassInfoList.Count > 1) {
            noMoveWindow.Hide();
            for (int i = 0; i < collectClassInfoList.Count; i++) {
                if (collectClassInfoList[i].collectClassId != tempCollectClass.collectClassId) {
                    CollectClassInfo tempClassInfo = collectClassInfoList[i];
                    ClickCollectClassButton(tempClassInfo, moveWindowGrid, true);
                }
            }
            moveWindowGrid.GetChild(0).GetComponent<Toggle>().isOn = true;
        } else {
            // With a single folder there is nowhere to move to, so only the notice is shown.
            noMoveWindow.Show();
        }
    }

    /// <summary>
    /// 添加收藏分类
    /// </summary>
    private void AddCollectServer(JsonData data) {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success") {
            JsonData serviceInfo = data["serviceInfo"];
            CollectClassInfo tempInfo = LitJson.JsonMapper.ToObject<CollectClassInfo>(serviceInfo.ToJson());
            ClickCollectClassButton(tempInfo, collectGrid);
            collectClassInfoList.Add(tempInfo);
            //显示歌曲合集数量
            collectCount.text = collectClassInfoList.Count.ToString();
            //判断按钮是否置灰
            if (collectClassInfoList.Count == 20) {
                btn_addMenu.GetComponent<Image>().color = unClickColor;
            } else {
                btn_addMenu.GetComponent<Image>().color = Color.white;
            }
            ClosePopWindow();
        }
    }

    /// <summary>
    /// 重命名收藏分类
    /// </summary>
    private void RenameCollectServer(JsonData data) {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success") {
            JsonData serviceInfo = data["serviceInfo"];
            CollectClassInfo tempInfo = LitJson.JsonMapper.ToObject<CollectClassInfo>(serviceInfo.ToJson());
            // Keeps the selected folder's stored name in step, so the delete prompt shows the new
            // name.
            tempCollectClass.collectClassName = tempInfo.collectClassName;
            for (int i = 0; i < collectGrid.childCount; i++) {
                if (collectGrid.GetChild(i).name == tempInfo.collectClassId.ToString()) {
                    collectGrid.GetChild(i).Find("name").GetComponent<Text>().text = tempInfo.collectClassName;
                    collectClassInfoList[i].collectClassName = tempInfo.collectClassName;
                    break;
                }
            }
            ClosePopWindow();
        }
    }

    /// <summary>
    /// 删除收藏分类
    /// </summary>
    private void DeleteCollectServer(JsonData data) {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success") {
            JsonData serviceInfo = data["serviceInfo"];
            CollectClassInfo tempInfo = LitJson.JsonMapper.ToObject<CollectClassInfo>(serviceInfo.ToJson());
            for (int i = 0; i < collectGrid.childCount; i++) {
                if (collectGrid.GetChild(i).name == tempInfo.collectClassId.ToString()) {
                    Destroy(collectGrid.GetChild(i).gameObject);
                    if (collectSongList.ContainsKey(tempInfo.collectClassId)) {
                        collectSongList.Remove(tempInfo.collectClassId);
                    }
                    collectClassInfoList.Remove(collectClassInfoList[i]);
                    break;
                }
            }
            collectCount.text = collectClassInfoList.Count.ToString();
            //判断按钮是否置灰
            if (collectClassInfoList.Count == 20) {
                btn_addMenu.GetComponent<Image>().color = unClickColor;
            } else {
                btn_addMenu.GetComponent<Image>().color = Color.white;
            }
            ClosePopWindow();
            collectGrid.GetChild(0).GetComponent<Toggle>().isOn = true;
        }
    }

    /// <summary>
    /// 移动歌曲到指定分类
    /// </summary>
    private void MoveCollectServer(JsonData data) {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success") {
            // The moved song's row disappears from the current folder. The target folder's cache
            // is dropped, so opening it next fetches a list that includes the song.
            CollectDestroy(tempCollectSong.songName);
            if (collectSongList.ContainsKey(tempCollectMove.collectClassId)) {
                collectSongList.Remove(tempCollectMove.collectClassId);
            }
            List<SongInfoServer> tempList = collectSongList[tempCollectClass.collectClassId].songInfoList;
            if (tempList.Count >= 1) {
                for (int i = 0; i < tempList.Count; i++) {
                    if (tempCollectClass.collectClassId == tempList[i].songId) {
                        tempList.Remove(tempList[i]);
                        break;
                    }
                }
            } else {
                // When the current folder's cached list is empty, its entry is dropped and the
                // empty view shown.
                collectSongList.Remove(tempCollectClass.collectClassId);
                noWindow.Show();
            }
            ClosePopWindow();
        }
    }
    #endregion

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="obj"></param>
    public void DestroyObj(object[] obj) {
        CollectDestroy((string)obj[0]);
    }

    /// <summary>
    /// 删除收藏歌曲
    /// </summary>
    /// <param name="name"></param>
    private void CollectDestroy(string name) {
        for (int i = 0; i < windowGrid.childCount; i++) {
            if (windowGrid.GetChild(i).name == name) {
                if (windowGrid.childCount == 1) {
                    noWindow.Show();
                }
                List<SongInfoServer> tempDelItemList = collectSongList[tempCollectClass.collectClassId].songInfoList;
                for (int j = 0; j < tempDelItemList.Count; j++) {
                    if (name == tempDelItemList[j].songName) {
                        tempDelItemList.Remove(tempDelItemList[j]);
                    }
                }
                Destroy(windowGrid.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Base-window hook, left empty: OnEnable already rebuilds the window each time it opens.
    /// </summary>
    public override void ResetWindow() {
        
    }
}
