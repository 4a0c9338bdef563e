/*
 * Shows the songs of one homework picked in HomeworkWindow and sends the player to the start or
 * detail popup for a song. Awake caches the child objects. OnEnable fills the header from
 * GameManager.homeworkListInfo and requests the homework detail, and the reply goes to
 * PraticeSongInfo, which builds one prefab row per song. OnDisable destroys the rows and blanks
 * the header so the next visit starts empty. GameManager holds the shared state: praticeSongInfo
 * keeps the parsed songs, and praticeSong receives the song a row button picks before a popup
 * opens.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class HomeWorkSongWindow : BaseUIWindow
{
    private GameObject scrollbar, btn_back, window, grid, object_toastTip;
    private Text text_classNumber, text_teacher, text_timer, text_explain;
    private Image image_finish;

    public HomeWorkSongWindow()
    {

    }

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // Paths are relative to this window's transform, so the prefab hierarchy must keep these
        // names: a missing child makes Find return null, and the .gameObject or GetComponent call
        // after it throws.
        scrollbar = transform.Find("Window/bar").gameObject;
        window = transform.Find("Window").gameObject;
        grid = transform.Find("Window/grid").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;

        image_finish = transform.Find("Info/isFinish").GetComponent<Image>();

        text_timer = transform.Find("Info/time").GetComponent<Text>();
        text_explain = transform.Find("Info/explain").GetComponent<Text>();
        text_classNumber = transform.Find("Info/className").GetComponent<Text>();
        text_teacher = transform.Find("Info/teacher").GetComponent<Text>();
        object_toastTip = transform.Find("Toast").gameObject;
    }

    private void OnEnable()
    {
        // The previous homework's songs are cleared before the request so nothing stale stays in
        // GameManager while the reply is pending; PraticeSongInfo later replaces the list
        // outright.
        Singleton<GameManager>.Instance.praticeSongInfo.Clear();
        ShowTitleInfo();
        // The request is keyed by the homework id that HomeworkWindow stored when a row was
        // clicked.
        MidaFenGameNet.GetInstance().HomeworkDetail(Singleton<GameManager>.Instance.homeworkListInfo.homeworkId, PraticeSongInfo);
        scrollbar.GetComponent<Scrollbar>().value = 1;
    }

    private void Start()
    {
        // Going back opens HomeworkWindow; the row click there set isChange to false, so that
        // window keeps its rows and only refreshes the selected homework's completed mark.
        EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = (go) =>
       {
           OpenUIWindow(WindowName.HomeworkWindow.ToString());
       };
    }

    private void OnDisable()
    {
        // Unity defers Destroy to the end of the frame, so childCount stays constant while this
        // loop walks every row.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }

        text_classNumber.text = string.Empty;
        text_teacher.text = string.Empty;
        text_timer.text = string.Empty;
        text_explain.text = string.Empty;
        StopCoroutine("ShowTip");
    }

    private void ShowTitleInfo()
    {
        text_classNumber.text = Singleton<GameManager>.Instance.homeworkListInfo.className;
        Singleton<GameManager>.Instance.SetTextName(text_teacher, Singleton<GameManager>.Instance.homeworkListInfo.teacherName);
        text_timer.text = Singleton<GameManager>.Instance.homeworkListInfo.completedTime;
        text_explain.text = Singleton<GameManager>.Instance.homeworkListInfo.homeworkDescribe;

        // Codes 1 to 3 each pick a status sprite, and any other value keeps the sprite the image
        // already had; SetNativeSize then sizes the image to that sprite.
        switch (Singleton<GameManager>.Instance.homeworkListInfo.isCompleted)
        {
            case 1:
                image_finish.sprite = Resources.Load<Sprite>("Image/Homework/yes1");
                break;
            case 2:
                image_finish.sprite = Resources.Load<Sprite>("Image/Homework/no1");
                break;
            case 3:
                image_finish.sprite = Resources.Load<Sprite>("Image/Homework/guoqi");
                break;
        }
        image_finish.SetNativeSize();
    }

    private void PraticeSongInfo(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Both the code and the message must match; any other reply leaves the grid empty and
        // praticeSongInfo as cleared in OnEnable.
        if (code == "200" && message == "success")
        {
            JsonData serviceInfo = data["serviceInfo"];
            Singleton<GameManager>.Instance.praticeSongInfo = JsonMapper.ToObject<List<PraticeSongInfo>>(serviceInfo.ToJson());

            if (Singleton<GameManager>.Instance.praticeSongInfo.Count > 0)
            {
                for (int i = 0; i < Singleton<GameManager>.Instance.praticeSongInfo.Count; i++)
                {
                    // A per-iteration copy, so each row's button closures look up their own song
                    // instead of the loop's final i.
                    int index = i;
                    // The stored index is zero-based, while the visible number below is one-based:
                    // the first song gets index "0" and shows "1".
                    Singleton<GameManager>.Instance.praticeSongInfo[i].index = index.ToString();
                    GameObject objResource = Resources.Load<GameObject>("PrefabData/homeworkSongData");

                    // If the prefab can't be loaded, the row is skipped, but the song still stays
                    // in praticeSongInfo with its index set.
                    if (objResource != null)
                    {
                        GameObject objSpawnResource = Instantiate(objResource, grid.transform) as GameObject;
                        objSpawnResource.name = Singleton<GameManager>.Instance.praticeSongInfo[i].songName;
                        objSpawnResource.transform.Find("index").GetComponent<Text>().text = (i + 1).ToString(); ;
                        objSpawnResource.transform.Find("songName").GetComponent<Text>().text = Singleton<GameManager>.Instance.praticeSongInfo[i].songName;
                        objSpawnResource.transform.Find("speed").GetComponent<Text>().text = Singleton<GameManager>.Instance.praticeSongInfo[i].speed.ToString();
                        // Codes 1, 2 and 3 label a minimum combo count, a maximum miss count and a
                        // minimum accuracy, each followed by conditionNumber. For example,
                        // condition 3 with conditionNumber 80 reads 正确率不低于80%. Other codes leave
                        // the prefab's text.
                        switch (Singleton<GameManager>.Instance.praticeSongInfo[i].condition)
                        {
                            case 1:
                                objSpawnResource.transform.Find("condition").GetComponent<Text>().text = "连击数不少于" + Singleton<GameManager>.Instance.praticeSongInfo[i].conditionNumber;
                                break;
                            case 2:
                                objSpawnResource.transform.Find("condition").GetComponent<Text>().text = "miss数不超过" + Singleton<GameManager>.Instance.praticeSongInfo[i].conditionNumber;
                                break;
                            case 3:
                                objSpawnResource.transform.Find("condition").GetComponent<Text>().text = "正确率不低于" + Singleton<GameManager>.Instance.praticeSongInfo[i].conditionNumber + "%";
                                break;
                        }

                        // HomeworkStartWindow shows the same three mode labels; an unknown mode
                        // leaves the prefab's text.
                        switch (Singleton<GameManager>.Instance.praticeSongInfo[i].studyMode)
                        {
                            case 1:
                                objSpawnResource.transform.Find("type").GetComponent<Text>().text = "趣味模式";
                                break;
                            case 2:
                                objSpawnResource.transform.Find("type").GetComponent<Text>().text = "晋升模式";
                                break;
                            case 3:
                                objSpawnResource.transform.Find("type").GetComponent<Text>().text = "鼓谱模式";
                                break;
                        }
                        Image curImage = objSpawnResource.transform.Find("isComplete").GetComponent<Image>();
                        // isComplete 1 and 2 show the mark with their own sprite, and any other
                        // value hides it; SetNativeSize runs in every case.
                        if (Singleton<GameManager>.Instance.praticeSongInfo[i].isComplete == 1)
                        {
                            GameObject obj = curImage.gameObject;
                            obj.Show();
                            curImage.sprite = Resources.Load<Sprite>("Image/Homework/yyes");
                        }
                        else if (Singleton<GameManager>.Instance.praticeSongInfo[i].isComplete == 2)
                        {
                            GameObject obj = curImage.gameObject;
                            obj.Show();
                            curImage.sprite = Resources.Load<Sprite>("Image/Homework/xno");
                        }
                        else
                        {
                            GameObject obj = curImage.gameObject;
                            obj.Hide();
                        }
                        curImage.SetNativeSize();

                        GameObject start = objSpawnResource.transform.Find("start").gameObject;
                        EventTriggerListener.Get(start).onUp = (go) =>
                        {
                            // The homework-level status is read when the button is released, so a
                            // homework with isCompleted 3 only gets the time-limit toast and the
                            // start popup does not open.
                            if (Singleton<GameManager>.Instance.homeworkListInfo.isCompleted == 3)
                            {
                                ToastTipFunction("本次作业已经超过了规定时间");
                            }
                            else
                            {
                                // praticeSong must be set before the popup opens, because
                                // HomeworkStartWindow reads it in its OnEnable.
                                Singleton<GameManager>.Instance.praticeSong = Singleton<GameManager>.Instance.praticeSongInfo[index];
                                OpenUIWindow(WindowName.HomeworkStartWindow.ToString());
                            }
                        };

                        GameObject detail = objSpawnResource.transform.Find("detail").gameObject;
                        EventTriggerListener.Get(detail).onUp = (go) =>
                        {
                            // This button has no status check and opens the detail window whatever
                            // the homework's status.
                            Singleton<GameManager>.Instance.praticeSong = Singleton<GameManager>.Instance.praticeSongInfo[index];
                            OpenUIWindow(WindowName.HomeworkDetailWindow.ToString());
                        };
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the toast as a coroutine on this component, so it only plays while this window is
    /// active; action, if given, runs after the toast hides.
    /// </summary>
    public void ToastTipFunction(string info, Action action = null)
    {
        StartCoroutine(ShowToastTip(info, action));
    }

    private IEnumerator ShowToastTip(string info, Action action = null)
    {
        object_toastTip.Show();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        // The toast stays up for 2.5 seconds of scaled time, and then its text is blanked.
        yield return new WaitForSeconds(2.5f);
        object_toastTip.Hide();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        if (action != null)
        {
            action();
        }
    }
}
