/*
 * Lets the user pick a grade and shows its course items. Each child of gradeBtn is a Toggle whose
 * name parses as an int; turning one on stores that number through SetCurrentSongInfo(4, ...) and
 * has HandleSongFuction rebuild the items under the window. Coming from TrainSelectWindow forces
 * the first grade on, each enable resets the BtnList toggles, and the grade toggle named 262 is
 * hidden when userInfo.classType is "1".
 */
using UnityEngine;
using UnityEngine.UI;

public class GradeWindow : BaseUIWindow 
{


    private GameManager manager;

    private Transform tra_windowGrid;

    private Transform tra_btnList;

    private Transform tra_speedWindow;

    private Transform tra_window;

    private Transform tra_grade;

    private GameObject btn_back;//返回按钮

    private GameObject object_other;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        manager = Singleton<GameManager>.Instance;     
        tra_window = transform.Find("window");
        tra_windowGrid = transform.Find("window/grid");
        tra_btnList = transform.Find("BtnList");
        tra_grade = transform.Find("gradeBtn");
        object_other = transform.Find("gradeBtn/262").gameObject;
		tra_speedWindow = transform.Find("speed");
        btn_back=transform.Find("Btn_Back").gameObject;
        EventTriggerListener.Get(btn_back).onClick = (go) =>
        {
            OpenUIWindow(WindowName.TrainSelectWindow.ToString());
            manager.bool_reFresh = true;
        };
        for (int i = 0; i < tra_grade.childCount; i++)
        {
            // Child names must be integer strings, or int.Parse throws in Awake; tempInt is
            // declared per iteration, so each listener keeps its own grade.
            int tempInt = int.Parse(tra_grade.GetChild(i).name);
            GameObject obj = tra_grade.transform.GetChild(i).gameObject;
            obj.GetComponent<Toggle>().onValueChanged.AddListener(
                (value) =>
                {
                    // Turning a toggle off does nothing; only the newly selected one rebuilds the
                    // items.
                    if (value)
                    {
						manager.SetCurrentSongInfo (4, tempInt);
                        HandleSongFuction.GetInstance().HandleCreateSongItem(tra_window, "courseEle", tra_btnList, tra_speedWindow);       
                    }				
                }

                );
        }
    }

    void Start()
    {

    }

    void OnEnable()
    {
        manager = Singleton<GameManager>.Instance;
        if(Singleton<GameManager>.Instance.ChooseWindowName == WindowName.TrainSelectWindow)
        {
            // Setting isOn false and then true makes the toggle raise its change even if it was
            // already on, so the first grade's items are rebuilt.
            tra_grade.GetChild(0).GetComponent<Toggle>().isOn = false;
            tra_grade.GetChild(0).GetComponent<Toggle>().isOn = true;
        }
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.GradeWindow;

        InitCourseData();
    }

    private void InitCourseData()
    {
        // Returns each BtnList toggle to an unselected, clickable state without a shadow, then
        // shows the grade toggle named 262 only when classType is not "1".
        for (int i = 0; i < tra_btnList.childCount; i++)
        {
            tra_btnList.GetChild(i).Find("shadow").gameObject.Hide();
            tra_btnList.GetChild(i).GetComponent<Toggle>().interactable = true;
            tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        if (Singleton<GameManager>.Instance.userInfo.classType == "1")
        {
            object_other.Hide();
        }
        else
        {
            object_other.Show();
        }
    }

    void OnDisable()
    {
        // Turning the BtnList toggles off on disable means none is selected when the window opens
        // again.
        for (int i = 0; i < tra_btnList.childCount; i++)
        {
            tra_btnList.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
    }

    public override void ResetWindow()
    {
        
    }
}
