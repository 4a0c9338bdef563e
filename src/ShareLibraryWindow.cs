/*
 * Shows a paged list of publicly shared songs and, under a second tab, the player's own songs
 * grouped by server-supplied categories. From either list the player can pick a song, start one of
 * three practice modes for it, or publish an own song. Tab and category toggles clear a grid and
 * request page 1 from MidaFenGameNet; the response handlers parse the JSON, build list items with
 * CreatSongPrefab and advance page counters, so dragging past the end of a list fetches the next
 * page. Own-song pages are cached per category in GameManager.Instance.shareSongDic and categories
 * in shareClassifyList, so revisiting a category rebuilds from memory instead of the network.
 * Selecting an item goes through ClickSongButton, which fills GameManager.Instance.currentSongInfo
 * and decides which mode buttons are usable; RunSave then starts the chosen mode.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ShareLibraryWindow : BaseUIWindow
{
    private Toggle toggle_public;
    private Toggle toggle_self;

    private GameObject object_WindowPublic;
    private GameObject object_WindowSelf;
    private GameObject object_PageSelf;

    private GameObject object_noPulic;
    private GameObject object_noSelf;

    private GameObject btn_search;
    private GameObject btn_back;
    private GameObject btn_video;
    private GameObject object_shareTip;
    private GameObject btn_okShare;
    private GameObject btn_cancelShare;

    private Transform tra_gridPublic;
    private Transform tra_gridClassify;
    private Transform tra_gridSelf;

    private Scrollbar bar_public;
    private Scrollbar bar_classify;
    private Scrollbar bar_self;

    private Transform tra_btnList;
    private GameObject btn_taste;
    private GameObject btn_promotion;
    private GameObject btn_drum;

    /// <summary>
    /// Total page count from the most recent successful public or own-song reply; the public scroll
    /// listener stops requesting once int_currentPage exceeds it.
    /// </summary>
    private int int_sumPage = 0;
    /// <summary>
    /// Next public page to request. It is reset to 1 when the public tab reloads and is incremented
    /// only after a reply that contains songs, so an empty or failed reply leaves it unchanged and
    /// the same page is requested on the next pull.
    /// </summary>
    private int int_currentPage = 1;
    /// <summary>
    /// Which list is shown: -1 for the public tab, a category id for an own-song category, and -2
    /// as a reset value that no tab or category matches, so the next selection always reloads.
    /// Callbacks compare against it to drop replies for a list the player has since left.
    /// </summary>
    private int int_lastClickId = -2;
    /// <summary>
    /// Song id picked by an item's share button, held until the confirmation dialog's OK button
    /// sends it.
    /// </summary>
    private int int_tempShareId = 0;
    /// <summary>
    /// Throttle time shared by both scroll listeners, so a pull on one list also delays the other.
    /// </summary>
    DateTime lastTime = DateTime.Now;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        toggle_public = transform.Find("toggle/togglePublic").GetComponent<Toggle>();
        toggle_self = transform.Find("toggle/toggleSelf").GetComponent<Toggle>();

        object_WindowPublic = transform.Find("WindowPublic").gameObject;
        object_noPulic = transform.Find("WindowPublic/noWindow").gameObject;

        object_WindowSelf = transform.Find("PageSelf/WindowSelf").gameObject;
        object_PageSelf = transform.Find("PageSelf").gameObject;
        object_noSelf = transform.Find("PageSelf/WindowSelf/noWindow").gameObject;

        tra_gridPublic = transform.Find("WindowPublic/grid");
        tra_gridClassify = transform.Find("PageSelf/ClassWindow/grid");
        tra_gridSelf = transform.Find("PageSelf/WindowSelf/grid");
        tra_btnList = transform.Find("BtnList");

        bar_public = transform.Find("WindowPublic/bar").GetComponent<Scrollbar>();
        bar_classify = transform.Find("PageSelf/ClassWindow/bar").GetComponent<Scrollbar>();
        bar_self = transform.Find("PageSelf/WindowSelf/bar").GetComponent<Scrollbar>();

        btn_search = transform.Find("Btn_Serach").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;

        btn_taste = transform.Find("BtnList/taste").gameObject;
        btn_promotion = transform.Find("BtnList/promotion").gameObject;
        btn_drum = transform.Find("BtnList/drum").gameObject;
        btn_video = transform.Find("Btn_video").gameObject;

        object_shareTip = transform.Find("ShareTip").gameObject;
        btn_okShare = transform.Find("ShareTip/ok").gameObject;
        btn_cancelShare = transform.Find("ShareTip/cancel").gameObject;

        // Leaving for the training selection clears bool_shareSong, which OnEnable sets again when
        // this window is next shown.
        RegisterEventClick(btn_back, delegate
        {
            GameManager.Instance.bool_reFresh = true;
            GameManager.Instance.bool_shareSong = false;
            OpenUIWindow(WindowName.TrainSelectWindow.ToString());
        }, false);

        RegisterEventClick(btn_search, delegate
        {
            GameManager.Instance.bool_reFresh = true;
            CloseUIWindow();
            OpenUIWindow(WindowName.ShareSearchWindow.ToString());
        }, true);


        // The OK button only sends the request; the dialog is hidden and the item updated in
        // ShareSongServer once the server accepts.
        EventTriggerListener.Get(btn_okShare).SetScaleChange(false).onClick = delegate
        {
            MidaFenGameNet.GetInstance(null).ShareSongToPublic(int_tempShareId, ShareSongServer);
        };

        EventTriggerListener.Get(btn_cancelShare).SetScaleChange(false).onClick = delegate
        {
            object_shareTip.Hide();
        };

        // The reload happens only when switching in from another list; if the toggle fires while
        // the public list is already shown (int_lastClickId == -1), the loaded pages and scroll
        // position are kept.
        toggle_public.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
            {
                btn_search.Show();
                if (int_lastClickId != -1)
                {
                    int_lastClickId = -1;
                    object_PageSelf.Hide();
                    object_WindowPublic.Show();
                    int_currentPage = 1;
                    tra_gridPublic.gameObject.DestroyChild();
                    bar_public.value = 1;
                    // Page 1 is requested directly; SharePublicServer then moves int_currentPage
                    // to 2 if that page had songs.
                    MidaFenGameNet.GetInstance(null).SharePublicSong(1, SharePublicServer);
                }
            }
        });

        toggle_self.onValueChanged.AddListener((isOn) =>
        {
            if (isOn == true)
            {
                btn_search.Hide();
                object_PageSelf.Show();
                object_WindowPublic.Hide();
                bar_classify.value = 1;

                // Categories are fetched once and kept in GameManager; when they are already
                // present, the first category toggle is switched off and on so its listener runs
                // and shows that category.
                if (GameManager.Instance.shareClassifyList.Count == 0)
                {
                    tra_gridClassify.gameObject.DestroyChild();
                    MidaFenGameNet.GetInstance(null).ShareClassifyInfo(ShareClassifyServer);
                }
                else
                {
                    tra_gridClassify.GetChild(0).GetComponent<Toggle>().isOn = false;
                    tra_gridClassify.GetChild(0).GetComponent<Toggle>().isOn = true;
                }
            }
        });

        EventTriggerListener.Get(btn_video).SetScaleChange(false).onClick = delegate
        {
            CloseUIWindow();
            OpenUIWindow(WindowName.UploadVideoWindow.ToString());
        };

        // The songId check keeps a mode from starting before any song is picked, since OnEnable
        // sets it to "-1"; interactable is what ClickSongButton clears for modes the song does not
        // support.
        EventTriggerListener.Get(btn_taste).SetScaleChange(false).onClick = delegate
        {
            if (btn_taste.GetComponent<Toggle>().interactable && GameManager.Instance.currentSongInfo.songId != "-1")
            {
                RunSave((int)GameData.TrainType.Foretaste);
            }
        };

        EventTriggerListener.Get(btn_promotion).SetScaleChange(false).onClick = delegate
        {
            if (btn_promotion.GetComponent<Toggle>().interactable && GameManager.Instance.currentSongInfo.songId != "-1")
            {
                RunSave((int)GameData.TrainType.Promotion);
            }
        };

        EventTriggerListener.Get(btn_drum).SetScaleChange(false).onClick = delegate
        {
            if (btn_drum.GetComponent<Toggle>().interactable && GameManager.Instance.currentSongInfo.songId != "-1")
            {
                RunSave((int)GameData.TrainType.Drum);
            }
        };

        // Loads the next public page when the list is pulled beyond its end, that is, the
        // normalized position is below 0 while the scrollbar already reads 0.
        object_WindowPublic.GetComponent<ScrollRect>().onValueChanged.AddListener((param) =>
        {
            if (param.y < 0 && bar_public.value == 0)
            {
                // Whole seconds are truncated: 1.9 s since the last request casts to 1 and fails
                // the > 1 test, so at least two seconds must pass between requests.
                int seconds = (int)(DateTime.Now - lastTime).TotalSeconds;
                if (seconds > 1)
                {
                    lastTime = DateTime.Now;
                    if (int_currentPage <= int_sumPage)
                    {
                        MidaFenGameNet.GetInstance(null).SharePublicSong(int_currentPage, SharePublicServer);
                    }
                }
            }
        });

        // Same pull-to-load rule as the public list, but the paging state comes from the
        // category's cache entry instead of int_currentPage.
        object_WindowSelf.GetComponent<ScrollRect>().onValueChanged.AddListener((param) =>
        {
            if (param.y < 0 && bar_self.value == 0)
            {
                int seconds = (int)(DateTime.Now - lastTime).TotalSeconds;
                if (seconds > 1)
                {
                    lastTime = DateTime.Now;
                    int songId = GameManager.Instance.currentSongInfo.levelId;
                    // A category has no entry until its first response contains at least one song,
                    // and then there is nothing to page.
                    ProxyShareSongInfo porxy = GameManager.Instance.shareSongDic.ContainsKey(songId) ? GameManager.Instance.shareSongDic[songId] : null;
                    if (porxy != null && porxy.page <= porxy.SumPage)
                    {
                        // The category is checked against int_lastClickId inside the callback, so
                        // a page that arrives after the player switched categories is discarded.
                        MidaFenGameNet.GetInstance(null).ShareSelfSong(porxy.page, songId, (selfData) =>
                        {
                            if (int_lastClickId == songId)
                            {
                                ShareSelfServer(selfData);
                            }
                        });
                    }
                }
            }
        });
    }

    void OnEnable()
    {
        GameManager.Instance.bool_shareSong = true;

        // ChooseWindowName still holds the previous window here, because it is overwritten at the
        // end of this method. The list is reset only when arriving from the training selection;
        // arriving from any other window keeps the current list.
        if (GameManager.Instance.ChooseWindowName == WindowName.TrainSelectWindow)
        {
            // "-1" blocks the mode buttons until a song is chosen. -2 lets the public toggle's
            // guard pass, and the off/on pair makes that toggle fire even if it is already on, so
            // page 1 is reloaded.
            GameManager.Instance.currentSongInfo.songId = "-1";
            int_lastClickId = -2;
            toggle_public.isOn = false;
            toggle_public.isOn = true;
            object_shareTip.Hide();
        }

        // Every mode button starts enabled and without its shadow; ClickSongButton narrows them
        // per song.
        for (int i = 0; i < tra_btnList.transform.childCount; i++)
        {
            tra_btnList.GetChild(i).transform.Find("shadow").gameObject.Hide();
            tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
        }

        GameManager.Instance.ChooseWindowName = WindowName.ShareLibraryWindow;
    }
    /// <summary>
    /// Records the chosen mode in currentSongInfo and asks the server to start a practice record.
    /// songSpeed is set to -1 here as in ClickSongButton, and the reply goes to HandleSongFuction's
    /// SaveStartServer.
    /// </summary>
    void RunSave(int studyType)
    {
        GameManager.Instance.currentSongInfo.studyType = studyType;
        GameManager.Instance.currentSongInfo.songSpeed = -1;
        MidaFenGameNet.GetInstance(null).SaveRecordStart(HandleSongFuction.GetInstance(null).SaveStartServer);
    }

    void OnDisable()
    {

    }

    /// <summary>
    /// Handles a public page reply; only code "200" together with message "success" is acted on,
    /// and any other reply changes nothing. The empty-list view appears only when page 1 is empty,
    /// so an empty later page just ends loading.
    /// </summary>
    void SharePublicServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // Example: sumPage 3 lets pages 1, 2 and 3 load; after the third, int_currentPage is 4
            // and the scroll listener stops requesting.
            int_sumPage = int.Parse(data["sumPage"].ToString());
            JsonData dataNew = data["serviceInfo"];
            List<ShareSongInfo> songList = JsonMapper.ToObject<List<ShareSongInfo>>(dataNew.ToJson());
            if (songList.Count > 0)
            {
                object_noPulic.Hide();
                CreatSongPrefab(songList, 1);
                int_currentPage++;
            }
            else
            {
                if (int_currentPage == 1)
                {
                    object_noPulic.Show();
                }
            }
        }
    }

    /// <summary>
    /// Builds one toggle per category under tra_gridClassify, each named by its classifyId, and
    /// stores the list so later visits to the tab skip this request.
    /// </summary>
    void ShareClassifyServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData dataNew = data["serviceInfo"];
            GameManager.Instance.shareClassifyList = JsonMapper.ToObject<List<ShareClassifyInfo>>(dataNew.ToJson());
            for (int i = 0; i < GameManager.Instance.shareClassifyList.Count; i++)
            {
                ShareClassifyInfo classData = GameManager.Instance.shareClassifyList[i];
                var item = Resources.Load("PrefabData/shareClassItem") as GameObject;
                var tempGameObject = Instantiate(item, tra_gridClassify);
                tempGameObject.name = classData.classifyId.ToString();
                tempGameObject.transform.Find("name").GetComponent<Text>().text = classData.classifyName;

                // Copied into a local on each iteration so every listener keeps its own category
                // id.
                int int_classifyId = classData.classifyId;
                tempGameObject.GetComponent<Toggle>().group = tra_gridClassify.GetComponent<ToggleGroup>();
                tempGameObject.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
                {
                    if (isOn == true)
                    {
                        // Selecting the category already shown does nothing. Otherwise the
                        // own-song grid is cleared and refilled from the cache if the category has
                        // an entry; if not, page 1 is requested.
                        if (int_lastClickId != int_classifyId)
                        {
                            int_lastClickId = int_classifyId;
                            tra_gridSelf.gameObject.DestroyChild();
                            bar_self.value = 1;
                            tempGameObject.transform.Find("name").GetComponent<Text>().color = Color.white;
                            GameManager.Instance.SetCurrentSongInfo((int)GameData.RecordType.Self, int_classifyId);

                            if (GameManager.Instance.shareSongDic.ContainsKey(int_classifyId))
                            {
                                ProxyShareSongInfo porxy = GameManager.Instance.shareSongDic[int_classifyId];
                                CreatSongPrefab(porxy.songInfoList, 2);
                            }
                            else
                            {
                                MidaFenGameNet.GetInstance(null).ShareSelfSong(1, int_classifyId, (selfData) =>
                                {
                                    if (int_lastClickId == int_classifyId)
                                    {
                                        ShareSelfServer(selfData);
                                    }
                                });
                            }
                        }
                    }
                    else
                    {
                        tempGameObject.transform.Find("name").GetComponent<Text>().color = new Color(149f / 255, 71f / 255, 0, 1);
                    }
                });
            }

            // Switching off and then on forces the first category's listener to run, so that
            // category is shown as soon as the list arrives.
            tra_gridClassify.GetChild(0).GetComponent<Toggle>().isOn = false;
            tra_gridClassify.GetChild(0).GetComponent<Toggle>().isOn = true;
        }
    }

    /// <summary>
    /// Handles an own-song page reply and files its songs under currentSongInfo.levelId. The first
    /// non-empty reply creates the cache entry with the server's page count, and later ones only
    /// append songs, so SumPage keeps the first reply's value. The entry's page is advanced after
    /// each non-empty reply so the scroll listener asks for the next one.
    /// </summary>
    void ShareSelfServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            int_sumPage = int.Parse(data["sumPage"].ToString());
            JsonData dataNew = data["serviceInfo"];
            List<ShareSongInfo> songList = JsonMapper.ToObject<List<ShareSongInfo>>(dataNew.ToJson());

            int songId = GameManager.Instance.currentSongInfo.levelId;
            if (songList.Count > 0)
            {
                object_noSelf.Hide();
                if (!GameManager.Instance.shareSongDic.ContainsKey(songId))
                {
                    ProxyShareSongInfo porxy = new ProxyShareSongInfo();
                    porxy.SumPage = int_sumPage;
                    porxy.songInfoList.AddRange(songList);
                    GameManager.Instance.shareSongDic.Add(songId, porxy);
                }
                else
                {
                    ProxyShareSongInfo porxy = GameManager.Instance.shareSongDic[songId];
                    porxy.songInfoList.AddRange(songList);
                }

                CreatSongPrefab(songList, 2);
                GameManager.Instance.shareSongDic[songId].page++;
            }
            else
            {
                // The empty-list view appears only when the category has nothing cached, so an
                // empty later page leaves the existing list visible.
                if (!GameManager.Instance.shareSongDic.ContainsKey(songId))
                {
                    object_noSelf.Show();
                }
            }
        }
    }

    /// <summary>
    /// Instantiates one item per song. Type 1 builds public items with an author line in
    /// tra_gridPublic; any other value builds own-song items with an optional share button in
    /// tra_gridSelf. Each item is named by its songId, which ShareSongServer relies on to find the
    /// share button.
    /// </summary>
    void CreatSongPrefab(List<ShareSongInfo> songList, int type = 1)
    {
        for (int i = 0; i < songList.Count; i++)
        {
            ShareSongInfo tempSongInfoServer = songList[i];
            GameObject item;
            Transform tempTransform;
            if (type == 1)
            {
                object_noPulic.Hide();
                tempTransform = tra_gridPublic;
                item = Resources.Load("PrefabData/sharePublicItem") as GameObject;
            }
            else
            {
                object_noSelf.Hide();
                tempTransform = tra_gridSelf;
                item = Resources.Load("PrefabData/shareSelfItem") as GameObject;
            }
            var tempGameObject = Instantiate(item, tempTransform);
            tempGameObject.name = tempSongInfoServer.songId.ToString();
            Text name = tempGameObject.transform.Find("nameMask/name").GetComponent<Text>();
            name.text = tempSongInfoServer.songName;

            if (type == 1)
            {
                // A name wider than its mask is pinned to the mask's left edge through pivot and
                // inset, so it starts visible from the left; SongNameMove is attached to every
                // name regardless.
                if (name.preferredWidth > name.transform.parent.GetComponent<RectTransform>().sizeDelta.x)
                {
                    name.transform.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
                    name.transform.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, 0);
                }
                tempGameObject.transform.Find("authorName").GetComponent<Text>().text = tempSongInfoServer.authorName;
            }
            else
            {
                var btn_share = tempGameObject.transform.Find("share").gameObject;
                // Only state 2 shows the share button; ShareSongServer sets state 1 after a
                // successful share and hides it.
                if (tempSongInfoServer.state == 2)
                {
                    btn_share.Show();
                    EventTriggerListener.Get(btn_share).SetScaleChange(false).onClick = delegate
                    {
                        object_shareTip.Show();
                        int_tempShareId = tempSongInfoServer.songId;
                    };
                }
                else
                {
                    btn_share.Hide();
                }
            }

            if (name.GetComponent<SongNameMove>() == null)
            {
                name.gameObject.AddComponent<SongNameMove>();
            }
            Transform tempDifficulty = tempGameObject.transform.Find("difficulty");
            // Shows the first songDifficulty children of "difficulty": a value of 3 shows children
            // 0, 1 and 2, so the prefab needs at least that many children.
            for (int j = 0; j < tempSongInfoServer.songDifficulty; j++)
            {
                tempDifficulty.GetChild(j).gameObject.Show();
            }


            // Items join their grid's ToggleGroup, so selecting one switches the previous one off,
            // which restores its colors through the else branch.
            tempGameObject.GetComponent<Toggle>().group = tempTransform.GetComponent<ToggleGroup>();
            // tempType and tempSongInfoServer are declared inside the loop body, so each listener
            // captures the values of its own iteration.
            int tempType = type;
            tempGameObject.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
            {
                if (isOn == true)
                {
                    if (tempType == 1)
                    {
                        name.color = Color.white;
                        tempGameObject.transform.Find("authorName").GetComponent<Text>().color = Color.white;
                    }
                    else
                    {
                        name.color = MacroPara.SongOnColor;
                    }

                    ClickSongButton(tempGameObject, tempSongInfoServer);
                }
                else
                {
                    if (tempType == 1)
                    {
                        name.color = new Color(255f / 255, 131f / 255, 51f / 255, 1);
                        tempGameObject.transform.Find("authorName").GetComponent<Text>().color = new Color(184f / 255, 166f / 255, 137f / 255, 1);
                    }
                    else
                    {
                        name.color = MacroPara.SongOffColor;
                    }
                }
            });
        }
    }

    /// <summary>
    /// Handles the publish reply. On success the song matching songId in the cached list for
    /// levelId gets state 1, and its item's share button is hidden, found by the item name
    /// CreatSongPrefab assigned.
    /// </summary>
    void ShareSongServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            int songId = int.Parse(data["songId"].ToString());
            int levelId = int.Parse(data["levelId"].ToString());

            object_shareTip.Hide();
            if (GameManager.Instance.shareSongDic.ContainsKey(levelId))
            {

                ProxyShareSongInfo porxy = GameManager.Instance.shareSongDic[levelId];
                for (int i = 0; i < porxy.songInfoList.Count; i++)
                {
                    if (porxy.songInfoList[i].songId == songId)
                    {
                        porxy.songInfoList[i].state = 1;
                        tra_gridSelf.transform.Find(songId + "/share").gameObject.Hide();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes song the current selection: the id is prefixed with "G", so id 57 becomes "G57". The
    /// previously selected name's SongNameMove is reset before mask is replaced, and the mode
    /// buttons are first all enabled and then disabled one by one.
    /// </summary>
    private void ClickSongButton(GameObject obj, ShareSongInfo song)
    {
        GameManager.Instance.currentSongInfo.songId = "G" + song.songId;
        GameManager.Instance.currentSongInfo.songName = song.songName;
        GameManager.Instance.bool_barline = false;

        if (GameManager.Instance.mask != null)
        {
            GameManager.Instance.mask.GetComponent<SongNameMove>().ResetSongItem();
        }

        GameManager.Instance.currentSongInfo.songSpeed = -1;
        GameManager.Instance.mask = obj.transform.Find("nameMask/name").gameObject;

        btn_taste.GetComponent<Toggle>().interactable = true;
        btn_promotion.GetComponent<Toggle>().interactable = true;
        btn_drum.GetComponent<Toggle>().interactable = true;

        // A mode stays usable only when the song's flag is 1, AliYunManager reports the
        // "G<id>.ldmid" file present, and PK mode is off. Otherwise its shadow shows and the
        // toggle turns non-interactable, which the click handlers in Awake check.
        if (song.tasteState == 1 && AliYunManager.Instance.BoolExistOGG("G" + song.songId + ".ldmid") && !GameManager.Instance.IsPKMode)
        {
            btn_taste.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_taste.transform.Find("shadow").gameObject.Show();
            btn_taste.GetComponent<Toggle>().interactable = false;
        }

        if (song.drumState == 1 && AliYunManager.Instance.BoolExistOGG("G" + song.songId + ".ldmid") && !GameManager.Instance.IsPKMode)
        {
            btn_promotion.transform.Find("shadow").gameObject.Hide();
        }
        else
        {
            btn_promotion.transform.Find("shadow").gameObject.Show();
            btn_promotion.GetComponent<Toggle>().interactable = false;
        }

        // bool_barline follows the drum button: it is true only when drum mode is usable.
        if (song.drumState == 1 && AliYunManager.Instance.BoolExistOGG("G" + song.songId + ".ldmid") && !GameManager.Instance.IsPKMode)
        {
            btn_drum.transform.Find("shadow").gameObject.Hide();
            GameManager.Instance.bool_barline = true;
        }
        else
        {
            btn_drum.transform.Find("shadow").gameObject.Show();
            btn_drum.GetComponent<Toggle>().interactable = false;
            GameManager.Instance.bool_barline = false;
        }
    }
}
