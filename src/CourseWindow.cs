/*
 * Shows a course's song list in a HideOther window. Awake registers the CollectDestroy message,
 * caches child transforms and shifts the back button for the 1080 screen ratio. OnEnable rebuilds
 * the title, mode toggles and song items only while GameManager.isReset is set. The back button
 * picks the next window from classTypeId and login state and sets isReset again. CollectDestroy
 * removes a named grid item and shows the noWindow placeholder when the grid empties.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
///  窗体模式：HideOther
/// </summary>
public class CourseWindow : BaseUIWindow
{
    private GameManager manager;
    private Transform windowGrid;
    private Transform modeBtn;
    private Transform speed;
    private Transform window;
    private GameObject back;
    private GameObject nowindow;
    private Image title;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // Messages named CollectDestroy arrive as object arrays; DestroyObj expects the item name
        // as a string in element 0.
        MsgDispatcher.RegisterEvent(this,WindowName.CourseWindow,"CollectDestroy",DestroyObj);
        manager = GameManager.Instance;
        Init();
        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= WindowManager.Instance.pos1080;
        }
    }

    public void DestroyObj(object[] obj){
        CollectDestroy((string)obj[0]);
    }

    private void Init()
    {
        window = transform.Find("window");
        windowGrid = transform.Find("window/grid");
        modeBtn = transform.Find("ModeBtn");
        speed = transform.Find("speed");
        back = transform.Find("back").gameObject;
        nowindow = window.Find("noWindow").gameObject;
        title = transform.Find("bg/title").GetComponent<Image>();
    }
		
    private void OnEnable()
    {
        GameManager.Instance.ChooseWindowName = WindowName.CourseWindow;
        if (manager.isReset)
        {
            // The list is rebuilt only when isReset is true; within this class the flag is only
            // set, in the back button handler.
            SetSomthing();
        }
    }
		
    private void SetSomthing()
    {
        GameManager.Instance.currentSongInfo.songId = "-1";
        for (int i = 0; i < modeBtn.childCount; i++)
        {
            modeBtn.GetChild(i).Find("shadow").gameObject.Hide();
            modeBtn.GetChild(i).GetComponent<Toggle>().interactable = true;
            modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
        }

        // The title sprite is replaced only when a sprite named after courseId exists under
        // Image/Title; otherwise the previous sprite stays.
        if (Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId) != null)
        {
            title.sprite = Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId);
            title.SetNativeSize();
        }

        HandleSongFuction.GetInstance().HandleCreateSongItem(window, "courseEle", modeBtn, speed, 0);
    }
    void Start()
    {
        RegisterEventClick(back,(go) =>
        {
            // Example: classTypeId 6 while logged out fails the first test and opens LoginWindow,
            // while any id other than 129 or 6 while logged in opens LessonWindow.
            if (manager.currentSongInfo.classTypeId == 129 || (manager.currentSongInfo.classTypeId == 6 && GameManager.Instance.bool_login))
            {
                OpenUIWindow(WindowName.MainWindow.ToString());
            }
            else if (!GameManager.Instance.bool_login)
            {
                CloseUIWindow();
                OpenUIWindow(WindowName.LoginWindow.ToString());
            }
            else
            {
                OpenUIWindow(WindowName.LessonWindow.ToString());
            }
            // Setting isReset makes the next OnEnable rebuild the list.
            manager.isReset = true;
        },false);
    }
		
    private void CollectDestroy(string name)
    {
        for (int i = 0; i < windowGrid.childCount; i++)
        {
            if (windowGrid.GetChild(i).name == name)
            {
                // Destroy takes effect at frame end, so childCount still includes the matched
                // item; a count of one means the grid is about to be empty.
                if (windowGrid.childCount == 1)
                {
                    nowindow.Show();
                }
                Destroy(windowGrid.GetChild(i).gameObject);
            }
        }
    }
		
    private void OnDisable()
    {
        for (int i = 0; i < modeBtn.childCount; i++)
        {
            modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
    }
		
}
