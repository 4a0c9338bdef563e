/*
 * Builds and drives a song-library browser: style buttons, a rank and level filter, and a song
 * grid. Awake caches the child objects, wires the back and search buttons and hooks the level and
 * rank toggles. OnEnable rebuilds the style buttons when a refresh is flagged or none exist. It
 * fetches the style list from the network when GameManager.songLibrary is empty; otherwise it
 * builds from that cached list. Every toggle handler passes an id to
 * GameManager.SetCurrentSongInfo and asks HandleSongFuction to fill the song area. The string_name
 * field stops the level and rank toggles from reloading the item that is already shown.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class SongLibraryWindow : BaseUIWindow
{
	GameObject object_songLevel;
	GameObject object_childRank;
	GameObject object_content;
	GameObject scrollbar;
    GameObject object_style;
	GameObject btn_search;
	GameObject btn_back;
	Transform grid;
	Transform window;
	Transform tra_btnList;
	GameObject object_btnName;
	/// <summary>
	/// Name of the level or rank toggle whose songs were last loaded; reselecting that name does
	/// nothing until this is cleared, which OnDisable and every style-button click do.
	/// </summary>
	string string_name;
	void Awake()
    {
        // Registering DeleteData and InitData under this window's name lets other windows reach
        // them through MsgDispatcher.
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.SongLibraryWindow, "DeleteData", DeleteData);
        MsgDispatcher.RegisterEvent(this, WindowName.SongLibraryWindow, "InitData", InitData);
        // The style table must exist before any style buttons are built, because both builders
        // filter ids by its keys.
        AddSongStyleInfo();
        string_name = string.Empty;
        object_childRank = transform.Find("Window/content/Rank/ChildRank").gameObject;
        object_songLevel = transform.Find("Window/content/SongNan/Level").gameObject;
        object_content = transform.Find("Window/content").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        object_style = transform.Find("Window/content/SongStyle/Style").gameObject;
        window = transform.Find("SongWindow");
        grid = transform.Find("SongWindow/grid");
        tra_btnList = transform.Find("BtnList");
        btn_search = transform.Find("Btn_Serach").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        // The mode checks run in a fixed order, so assigning homework takes precedence over PK
        // mode, and PK mode over class mode; only the last branch clears the current selection
        // first. Each branch sets bool_reFresh so the next OnEnable rebuilds the page.
        RegisterEventClick(btn_back,
            (GameObject go) => {
                Singleton<GameManager>.Instance.bool_reFresh = true;
                if (Singleton<GameManager>.Instance.IsAssignHomework)
                {
                    MsgDispatcher.SendEvent(this, WindowName.SelectSongWindow, "ExitTip", null);
                }
                else if (Singleton<GameManager>.Instance.IsPKMode)
                {
                    OpenUIWindow(WindowName.PKNormalWindow.ToString());
                }
                else if (Singleton<GameManager>.Instance.bool_class)
                {
                    UIManager.GetInstance().CloseUIWindows(WindowName.ClassSelectWindow.ToString());
                    OpenUIWindow(WindowName.ClassMenuWindow.ToString());
                }
                else
                {
                    InitData(null);
                    OpenUIWindow(WindowName.TrainSelectWindow.ToString());
                }
            }, false);
        // Search clears the selection and style buttons, closes this window and opens the search
        // window; bool_reFresh makes the page rebuild on return.
        RegisterEventClick(btn_search,
           (GameObject go) => {
               Singleton<GameManager>.Instance.bool_reFresh = true;
               InitData(null);
               CloseUIWindow();
               OpenUIWindow(WindowName.SearchWindow.ToString());
           }, true);
        // Rank toggles are wired with type 2 and level toggles with type 1; only level toggles
        // pass their own id on to the song loader.
        InitButtonClick(object_childRank, 2);
        InitButtonClick(object_songLevel, 1);
    }

    /// <summary>
    /// Style ids that may get a button, mapped to display labels; only the keys are consulted in
    /// this class, and an id missing here is skipped even if the server sends it.
    /// </summary>
    Dictionary<int, string> songStyleDic;
    void AddSongStyleInfo()
    {
        songStyleDic = new Dictionary<int, string>();
        songStyleDic.Add(184, "抖音神曲");
        songStyleDic.Add(52, "硬核说唱");
        songStyleDic.Add(48, "流行曲目");
        songStyleDic.Add(45, "欢乐儿歌");
        songStyleDic.Add(49, "摇滚金曲");
        songStyleDic.Add(50, "动漫游戏");
        songStyleDic.Add(192, "经典老歌");
        songStyleDic.Add(95, "电子曲目");
    }
	/// <summary>
	/// 删除已经选择的曲目
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void DeleteData(object[] param)
	{
        // The shape of param[0] depends on the mode: a TeahomeworkSongInfo matched by songName
        // when assigning homework, a plain song name in PK mode. Only the first grid child with
        // that name is unchecked, and in any other mode nothing happens.
        if (Singleton<GameManager>.Instance.IsAssignHomework)
        {
            TeahomeworkSongInfo info = (TeahomeworkSongInfo)param[0];
            for (int i = 0; i < grid.childCount; i++)
            {
                if (grid.GetChild(i).gameObject.name == info.songName)
                {
                    grid.GetChild(i).GetComponent<Toggle>().isOn = false;
                    return;
                }
            }
        }
        else if (Singleton<GameManager>.Instance.IsPKMode)
        {
            string songName = (string)param[0];
            Debug.LogError(songName);
            for (int i = 0; i < grid.childCount; i++)
            {
                if (grid.GetChild(i).gameObject.name == songName)
                {
                    // Detaching the toggle from its group first means a group that forbids turning
                    // every toggle off can't force this one back on; the group is restored
                    // afterwards.
                    grid.GetChild(i).GetComponent<Toggle>().group = null;
                    grid.GetChild(i).GetComponent<Toggle>().isOn = false;
                    grid.GetChild(i).GetComponent<Toggle>().group = grid.GetComponent<ToggleGroup>();
                    return;
                }
            }
        }
	}
	void OnEnable()
    {
        // A style panel with no children means the buttons were never built or were cleared by
        // InitData, so it is rebuilt even without the refresh flag.
        int tempChildCount = object_style.transform.childCount;
        if (Singleton<GameManager>.Instance.bool_reFresh || tempChildCount == 0)
        {
            for (int i = 0; i < tra_btnList.childCount; i++)
            {
                tra_btnList.GetChild(i).Find("shadow").gameObject.Hide();
                tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
                tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
            // A value of 1 puts the scroll view back at its top.
            scrollbar.GetComponent<Scrollbar>().value = 1;
            // Remove any style buttons left from before, so the rebuild does not add a second set.
            object_style.DestroyChild();
            // DetachChildren removes the old buttons from childCount at once, so the
            // content-height sum after the rebuild counts only the new buttons.
            object_style.transform.DetachChildren();
            // An empty cache triggers a network request whose callback, MusicStyle, fills the
            // cache; later openings build straight from the cache.
            if (Singleton<GameManager>.Instance.songLibrary.Count == 0)
            {
                MidaFenGameNet.GetInstance(null).SongLibraryInfo(14, MusicStyle);
            }
            else
            {
                CreatSongStyleItem();
            }
            // Switching the first rank toggle off and then on fires its listener even if it was
            // already on, so the song list always reloads on entry.
            object_childRank.transform.GetChild(0).GetComponent<Toggle>().isOn = false;
            object_childRank.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
            // In PK and homework modes the shadow overlay is shown on every list button; in other
            // modes it is hidden and the buttons are made clickable again.
            if (Singleton<GameManager>.Instance.IsPKMode || Singleton<GameManager>.Instance.IsAssignHomework)
            {
                for (int i = 0; i < tra_btnList.transform.childCount; i++)
                {
                    tra_btnList.GetChild(i).transform.Find("shadow").gameObject.Show();
                }
            }
            else
            {
                for (int i = 0; i < tra_btnList.transform.childCount; i++)
                {
                    tra_btnList.GetChild(i).Find("shadow").gameObject.Hide();
                    tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
                }
            }
        }
        

        // This runs on every enable, not only on rebuilds, so the class-select window follows the
        // current class flag.
        if (Singleton<GameManager>.Instance.bool_class)
        {
            OpenUIWindow (WindowName.ClassSelectWindow.ToString());
        } 
        else 
        {
            UIManager.GetInstance().CloseUIWindows(WindowName.ClassSelectWindow.ToString());                
        }
		Singleton<GameManager>.Instance.ChooseWindowName = WindowName.SongLibraryWindow;
    }
    void OnDisable()
    {
        // Unchecking the list buttons and clearing string_name means the same rank or level toggle
        // will load again the next time the window opens.
        for (int i = 0; i < tra_btnList.transform.childCount; i++)
        {
            tra_btnList.transform.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        string_name = string.Empty;
    }

    /// <summary>
	/// 将控件设置为false
	/// </summary>
	/// <param name="param">Parameter.</param>
	void SetToggleFalse(GameObject param)
    {
		// Every child is assumed to carry a Toggle.
		for (int i = 0; i < param.transform.childCount; i++) 
        {
			param.transform.GetChild (i).GetComponent<Toggle> ().isOn = false;
		}
	}
	/// <summary>
	/// 初始化数据
	/// </summary>
	/// <param name="param">Parameter.</param>
	void InitData(object[] param)
    {
        SetToggleFalse (object_songLevel);
		SetToggleFalse (object_childRank);
		// Unlike ResetWindow, this also destroys the style buttons, so the next OnEnable sees zero
		// children and rebuilds them.
		object_style.DestroyChild ();
	}
	/// <summary>
	/// 初始化点击
	/// </summary>
	/// <param name="param">Parameter.</param>
	void InitButtonClick(GameObject param, int type = 1)
    {
		// Each child's name must be an integer string, since int.Parse turns it into the id sent
		// to GameManager. A name that is not a number throws when that toggle is checked.
		for (int i = 0; i < param.transform.childCount; i++)
        {
    		// A local declared inside the loop gives each listener its own object to capture.
    		GameObject tempGameObject = param.transform.GetChild(i).gameObject;
            tempGameObject.GetComponent<Toggle>().onValueChanged.AddListener //点击触发
            (
                (value)=>
                {
                    // Only the transition to checked counts, and a repeat click on the item that
                    // is already loaded is ignored.
                    if (value && string_name != tempGameObject.name)
                    {
                        object_btnName = tempGameObject;
                        if (type == 1)
                        {
                            // A level toggle passes its own id to both calls; a rank toggle passes
                            // its id to GameManager but 0 to the song loader.
                            Singleton<GameManager>.Instance.SetCurrentSongInfo(2, int.Parse(tempGameObject.name));
                            HandleSongFuction.GetInstance(null).HandleCreateSongItem(window, "songData", tra_btnList, null, int.Parse(tempGameObject.name));
                        }
                        else
                        {
                            Singleton<GameManager>.Instance.SetCurrentSongInfo(2, int.Parse(tempGameObject.name));
                            HandleSongFuction.GetInstance(null).HandleCreateSongItem(window, "songData", tra_btnList, null, 0);
                        }
                        string_name = tempGameObject.name;
    	            }
                }
            );
        }
	}
    /// <summary>
    /// 音乐风格请求回调
    /// </summary>
    /// <param name="data">Data.</param>
    public void MusicStyle(JsonData data)
    {
        // Only a reply with code "200" and message "success" is used; any other reply leaves the
        // cache, the buttons and the content height unchanged.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData jsonData = data["serviceInfo"];
            List<MusicStyleClass> musicList = JsonMapper.ToObject<List<MusicStyleClass>>(jsonData.ToJson());
            List<int> musicIdList = new List<int>();
            if (musicList.Count > 0)
            {
                MusicStyleClass info = new MusicStyleClass();
                for (int i = 0; i < musicList.Count; i++)
                {
                    info = musicList[i];
                    // Ids are kept once each, in the order first seen, while every entry,
                    // duplicates included, is appended to the shared cache that CreatSongStyleItem
                    // reads later.
                    if (!musicIdList.Contains(info.musicId))
                    {
                        musicIdList.Add(info.musicId);
                    }
                    Singleton<GameManager>.Instance.songLibrary.Add(info);
                }
                // Reversing puts the last new id first: entries 48, 48, 52, 184 give ids 48, 52,
                // 184 and buttons in the order 184, 52, 48.
                musicIdList.Reverse();
                for (int i = 0; i < musicIdList.Count; i++)
                {
                    if (songStyleDic.ContainsKey(musicIdList[i]))
                    {
                        // The button prefab is loaded by the id itself, so a style present in the
                        // table but lacking a resource is skipped silently.
                        GameObject button = ResLoadManager.GetInstance(null).LoadAssetOfResource("Button/" + musicIdList[i], false);
                        if (button != null)
                        {
                            button.transform.SetParent(object_style.transform);
                            button.transform.localScale = Vector3.one;
                            button.name = musicIdList[i].ToString();
                            ClickSongItem(button, musicIdList[i]);
                        }
                    }
                }
            }

            // Three buttons share a row, and each row adds 92 units to a 550 base. For example, 8
            // buttons give 8/3 + 0.6 = 3.27, truncated to 3, for a height of 826. 7 buttons give
            // 2.93, truncated to 2, for 734, and 0 buttons give 550.
            float temp = (int)(object_style.transform.childCount / 3.0f + 0.6f) * 92 + 550;
            object_content.GetComponent<RectTransform>().sizeDelta = new Vector2(507, temp);
        }

    }
    /// <summary>
    /// 如果内存存在音乐数据、则直接创建不需要请求使用
    /// </summary>
    void CreatSongStyleItem()
    {
        // This repeats MusicStyle's id collection, reversal, button creation and height sum over
        // the cached list, without contacting the server.
        List<MusicStyleClass> musicList = new List<MusicStyleClass>();
        List<int> musicIdList = new List<int>();
        musicList = Singleton<GameManager>.Instance.songLibrary;
        for (int i = 0; i < musicList.Count; i++)
        {
            // Only musicId is copied into the temporary object, because only the id is needed
            // here.
            MusicStyleClass info = new MusicStyleClass();
            info.musicId = musicList[i].musicId;
            if (!musicIdList.Contains(info.musicId))
            {
                musicIdList.Add(info.musicId);
            }
        }
        musicIdList.Reverse();
        for (int i = 0; i < musicIdList.Count; i++)
        {
            if (songStyleDic.ContainsKey(musicIdList[i]))
            {
                GameObject button = ResLoadManager.GetInstance(null).LoadAssetOfResource("Button/" + musicIdList[i], false);
                if (button != null)
                {
                    button.transform.SetParent(object_style.transform);
                    button.transform.localScale = Vector3.one;
                    button.name = musicIdList[i].ToString();
                    ClickSongItem(button, musicIdList[i]);
                }
            }
        }

        float temp = (int)(object_style.transform.childCount / 3.0f + 0.6f) * 92 + 550;
        object_content.GetComponent<RectTransform>().sizeDelta = new Vector2(507, temp);
    }

    /// <summary>
    /// Placing style buttons in the rank row's ToggleGroup means checking a style unchecks the rank
    /// toggles, and checking a rank toggle unchecks the style.
    /// </summary>
    void ClickSongItem(GameObject param, int param1)
    {
        if (param.GetComponent<Toggle>() == null)
        {
            param.AddComponent<Toggle>();
        }
        //设置组
        param.GetComponent<Toggle>().group = object_childRank.GetComponent<ToggleGroup>();
        param.GetComponent<Toggle>().onValueChanged.AddListener
        (
            (isOn) =>
            {
                if (isOn)
                {
                    // Clearing string_name lets a rank or level toggle that was loaded before load
                    // again after a style was chosen.
                    string_name = string.Empty;
                    int temp = param1;
                    object_btnName = param;
                    Singleton<GameManager>.Instance.SetCurrentSongInfo(2, temp);

                    // The style id goes to GameManager, while the song loader receives 0, as with
                    // rank toggles.
                    HandleSongFuction.GetInstance(null).HandleCreateSongItem(window, "songData", tra_btnList, null, 0);
                }

            }
        );
    }
    public override void ResetWindow()
    {
        // Only the toggles are cleared; the style buttons stay in place.
        SetToggleFalse(object_songLevel);
        SetToggleFalse(object_childRank);
    }
}
