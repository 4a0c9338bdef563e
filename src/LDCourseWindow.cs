/*
 * Shows the items of one course, chosen by manager.currentSongInfo.courseId, as a grid of toggles,
 * and rebuilds the song list under "window" whenever the selected item or category toggle changes.
 * OnEnable uses the course data cached in manager.ldCourseInfo or, on a cache miss, requests it,
 * with CourseNameListServer caching the reply. InitCourseData then resets the toggles so
 * ChangeCourseInfo runs for the first item. ChangeCourseInfo takes the item id from baseInfo or
 * songInfo, sets the current song info and asks HandleSongFuction to rebuild the items. The back
 * button and ResetWindow turn every toggle off so the next opening starts from a clean selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using System;

public class LDCourseWindow:BaseUIWindow {

    private GameManager manager;
    private Transform tra_change;
    private Transform tra_courseGrid;
    private Transform tra_windowGrid;
    private Transform tra_btnList;
    private Transform tra_speedWindow;
    private Transform tra_window;

    private Scrollbar courseBar;
    private GameObject btn_back;
    private Image image_title;

    // Use this for initialization
    void Awake () {

        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // Registered under this window's name so another window can send "DeleteData" to untoggle
        // one song item by name.
        MsgDispatcher.RegisterEvent(this, WindowName.LDCourseWindow, "DeleteData",DeleteData);
        manager = GameManager.Instance;
        tra_change = transform.Find("baseAndsong");
        tra_courseGrid = transform.Find("grade/grid");
        tra_window = transform.Find("window");
        tra_windowGrid = transform.Find("window/grid");
        tra_btnList = transform.Find("BtnList");
        tra_speedWindow = transform.Find("speed");
        courseBar = transform.Find("grade/bar").GetComponent<Scrollbar>();
        image_title = transform.Find("title").GetComponent<Image>();
        btn_back = transform.Find("back").gameObject;


        // Only a category toggle turning on rebuilds the list; turning off does nothing, so a
        // switch inside a group rebuilds once, for the newly selected toggle.
        for (int i = 0; i < tra_change.childCount; i++)
        {
            tra_change.GetChild(i).GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) => {
                if (isOn)
                {
                    ChangeCourseInfo();
                }
            });

        }

        for (int i = 0; i < tra_courseGrid.childCount; i++)
        {
            // A copy is needed because the lambdas would otherwise all capture the shared loop
            // variable and see its final value, childCount.
            int tempInt = i;
            tra_courseGrid.GetChild(tempInt).GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) => {
                if (isOn)
                {
                    ChangeCourseInfo();
                    // The selected item's label turns white and a deselected one goes back to
                    // brown (94, 40, 0).
                    tra_courseGrid.GetChild(tempInt).Find("name").GetComponent<Text>().color=new Color(1f ,1f, 1f, 1f);
                }
                else
                {
                    tra_courseGrid.GetChild(tempInt).Find("name").GetComponent<Text>().color = new Color(94f / 255f, 40f / 255f, 0, 1f);
                }
            });
        }
    }
    void Start()
    {
        // Besides returning to LessonWindow, clears every item and category toggle so stale
        // selections don't fire when this window opens again.
        RegisterEventClick(btn_back, (go) => {
            OpenUIWindow(WindowName.LessonWindow.ToString());
            for (int i = 0; i < tra_courseGrid.childCount; i++)
            {
                tra_courseGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
            for (int i = 0; i < tra_change.childCount; i++)
            {
                tra_change.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
            //关闭班级选曲
            if (GameManager.Instance.bool_class) {
                UIManager.GetInstance().CloseUIWindows(WindowName.ClassSelectWindow.ToString());
            }
            manager.bool_reFresh = true;
        },false);
    }
    /// <summary>
    /// param[0] must be a TeahomeworkSongInfo; the first child of the window grid named exactly
    /// like its songName is untoggled, and with no match nothing changes.
    /// </summary>
    public void DeleteData(object[] param)
    {
        TeahomeworkSongInfo teahomeworkSongInfo = (TeahomeworkSongInfo)param[0];
        for (int i = 0; i < tra_windowGrid.childCount; i++)
        {
            if (tra_windowGrid.GetChild(i).gameObject.name == teahomeworkSongInfo.songName)
            {
                tra_windowGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
                break;
            }
        }
    }
    void OnEnable () {
        manager = GameManager.Instance;
        // The title sprite only changes when one exists for this course id; otherwise the previous
        // title stays.
        if (Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId)!=null)
        {
            image_title.sprite = Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId);
        }
        if (GameManager.Instance.IsAssignHomework)
        {
            OpenUIWindow(WindowName.SelectSongWindow.ToString());
        }
		// Cached data is reapplied only when arriving from LessonWindow or while assigning
		// homework; any other re-enable keeps the selection shown before.
		if (manager.ldCourseInfo.ContainsKey(manager.currentSongInfo.courseId))
        {
            if (GameManager.Instance.ChooseWindowName == WindowName.LessonWindow || GameManager.Instance.IsAssignHomework)
            {
                InitCourseData();
            }
            
        }
        else
        {
            // On a cache miss the reply handler both fills the cache and initializes the window.
            MidaFenGameNet.GetInstance().LDCouseName(manager.currentSongInfo.courseId, CourseNameListServer);
        }


        // PK and homework modes show the shadow over every button; otherwise shadows are hidden
        // and buttons made clickable again.
        if (GameManager.Instance.IsPKMode || GameManager.Instance.IsAssignHomework)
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
                tra_btnList.GetChild(i).transform.Find("shadow").gameObject.Hide();
                tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
            }
        }

        if (GameManager.Instance.bool_class) {
            OpenUIWindow(WindowName.ClassSelectWindow.ToString());

            
        } else {
            UIManager.GetInstance().CloseUIWindows(WindowName.ClassSelectWindow.ToString());
        }
        // Set after the check above, so re-enabling straight from another window skips
        // InitCourseData until LessonWindow's OnEnable sets ChooseWindowName again.
        GameManager.Instance.ChooseWindowName = WindowName.LDCourseWindow;




    }

    /// <summary>
    /// Reads the "serviceInfo" array and keeps the entries whose courseName exactly matches one of
    /// the two fixed names, the first going to baseInfo and the second to songInfo. A later
    /// duplicate name overwrites an earlier one and an absent name leaves that field null.
    /// </summary>
    void CourseNameListServer(JsonData data)
    {

        ProxyLDCourse proxyLDCourse = new ProxyLDCourse();
        JsonData jsonData = data["serviceInfo"];
        List<LDCourseInfo> ldCourseInfo = JsonMapper.ToObject<List<LDCourseInfo>>(jsonData.ToJson());
        for (int i = 0; i < ldCourseInfo.Count; i++)
        {
            if (ldCourseInfo[i].courseName == "基本功")
            {
                proxyLDCourse.baseInfo = ldCourseInfo[i];
            }
            if (ldCourseInfo[i].courseName == "随堂练习")
            {
                proxyLDCourse.songInfo = ldCourseInfo[i];
            }
        }
        // Dictionary.Add needs the id to be absent, which OnEnable checked before sending the
        // request.
        manager.ldCourseInfo.Add(manager.currentSongInfo.courseId, proxyLDCourse);

        InitCourseData();
    }

    void InitCourseData()
    {
        for (int i = 0; i < tra_btnList.childCount; i++)
        {
            tra_btnList.GetChild(i).Find("shadow").gameObject.SetActive(GameManager.Instance.IsPKMode || GameManager.Instance.IsAssignHomework);
            tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
            tra_btnList.GetChild(i).GetComponent<Toggle>().isOn=false;

        }
        // Setting false then true makes the first toggle raise onValueChanged(true) even if it was
        // already on, so ChangeCourseInfo is certain to run; the same is done for the first
        // category.
        tra_courseGrid.GetChild(0).GetComponent<Toggle>().isOn = false;
        tra_courseGrid.GetChild(0).GetComponent<Toggle>().isOn = true;
        tra_change.GetChild(0).GetComponent<Toggle>().isOn = false;
        tra_change.GetChild(0).GetComponent<Toggle>().isOn = true;

        // Requires baseInfo to be present; its item names label the grid.
        List<LDCourseItem> courseInfo = manager.ldCourseInfo[manager.currentSongInfo.courseId].baseInfo.courseInfo;
        for (int i = 0; i < tra_courseGrid.childCount; i++)
        {
            // Only the first courseInfo.Count children are relabeled: with 5 children and 3 items,
            // children 3 and 4 keep their old text.
            if (i < courseInfo.Count)
            {
                tra_courseGrid.GetChild(i).Find("name").GetComponent<Text>().text = courseInfo[i].itemName;
            }
        }

        courseBar.value = 1f;
        if (Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId) != null)
        {
            image_title.sprite = Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId);
        }
    }

    /// <summary>
    /// For each item toggle that is on, finds the first category toggle that is on. Category 0
    /// reads baseInfo and any later category reads songInfo, both indexed by the item's position:
    /// item 2 with category 1 uses songInfo.courseInfo[2].itemId. An out-of-range index or missing
    /// data skips the rebuild silently.
    /// </summary>
    void ChangeCourseInfo()
    {
        for (int i = 0; i < tra_courseGrid.childCount; i++)
        {
            for (int j = 0; j < tra_change.childCount; j++)
            {
                if (tra_courseGrid.GetChild(i).GetComponent<Toggle>().isOn && tra_change.GetChild(j).GetComponent<Toggle>().isOn)
                {
                    if (j > 0)
                    {
                        if (manager.ldCourseInfo.ContainsKey(manager.currentSongInfo.courseId) && manager.ldCourseInfo[manager.currentSongInfo.courseId].songInfo != null && i < manager.ldCourseInfo[manager.currentSongInfo.courseId].songInfo.courseInfo.Count)
                        {
                            int itemId = manager.ldCourseInfo[manager.currentSongInfo.courseId].songInfo.courseInfo[i].itemId;
                            manager.SetCurrentSongInfo(4, itemId);
                            HandleSongFuction.GetInstance().HandleCreateSongItem(tra_window, "courseEle", tra_btnList, tra_speedWindow, 0);
                        }
                    }
                    else
                    {
                        if (manager.ldCourseInfo.ContainsKey(manager.currentSongInfo.courseId) && i < manager.ldCourseInfo[manager.currentSongInfo.courseId].baseInfo.courseInfo.Count)
                        {
                            int itemId = manager.ldCourseInfo[manager.currentSongInfo.courseId].baseInfo.courseInfo[i].itemId;
                            manager.SetCurrentSongInfo(4, itemId);
                            HandleSongFuction.GetInstance().HandleCreateSongItem(tra_window, "courseEle", tra_btnList, tra_speedWindow, 0);
                        }
                    }
                    // Stops after the first active category, so each active item triggers at most
                    // one rebuild.
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Clears the button list toggles whenever the window is hidden, so no button stays selected
    /// across openings.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < tra_btnList.childCount; i++)
        {
            tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
    }

    /// <summary>
    /// Turning the item toggles off also fires their listeners, which restore the brown label
    /// color; category toggles turning off trigger nothing.
    /// </summary>
    public override void ResetWindow()
    {
        for (int i = 0; i < tra_courseGrid.childCount; i++)
        {
            tra_courseGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        for (int i = 0; i < tra_change.childCount; i++)
        {
            tra_change.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
    }


}
