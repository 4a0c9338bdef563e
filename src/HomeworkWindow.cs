/*
 * Lists the player's homework page by page and opens the song list for the homework whose status
 * icon is clicked. GameManager.isChange decides what OnEnable does: when true, the rows are
 * destroyed and page 1 is requested again; when false, the rows stay and only the selected
 * homework's icon is refreshed. Dragging the list to its 0 end requests the next page while
 * int_page has not passed sumPage, and SeverInfo appends one prefab row per entry. homeIndex keeps
 * counting across pages, so row numbers run on from one page to the next.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class HomeworkWindow : BaseUIWindow
{
    private GameObject bar, window, grid, btn_back, noHomework;
    private int int_page, sumPage, homeIndex;

    public HomeworkWindow()
    {

    }

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        bar = transform.Find("Window/bar").gameObject;
        window = transform.Find("Window").gameObject;
        grid = transform.Find("Window/grid").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        noHomework = transform.Find("no").gameObject;

        // Row numbering starts at 1 and is reset to 1 whenever the list is rebuilt.
        homeIndex = 1;
    }

    private void OnEnable()
    {
        if (Singleton<GameManager>.Instance.isChange)
        {
            homeIndex = 1;
            int_page = 1;
            if (grid.transform.childCount > 0)
            {
                for (int i = 0; i < grid.transform.childCount; i++)
                {
                    Destroy(grid.transform.GetChild(i).gameObject);
                }
            }
            bar.GetComponent<Scrollbar>().value = 1;
            // The reply is used only while int_page is still 1, the same page check the drag
            // handler makes.
            MidaFenGameNet.GetInstance().HomeworkList(1, data => { if (int_page == 1) SeverInfo(data); });
        }
        else
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                // SeverInfo names each row by its homework id, which is how the returning window
                // finds the selected one. Only status 1 changes the icon; other statuses keep the
                // old sprite.
                if (Singleton<GameManager>.Instance.homeworkListInfo.homeworkId.ToString() == grid.transform.GetChild(i).name && Singleton<GameManager>.Instance.homeworkListInfo.isCompleted == 1)
                {
                    grid.transform.GetChild(i).Find("state").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Homework/yes");
                }
            }
        }

    }

    private void Start()
    {
        EventTriggerListener.Get(window).my_DragEnd = (go) =>
        {
            // Requests only when the scrollbar is exactly 0 and int_page has not passed sumPage.
            // With sumPage 3, pages 1 to 3 are fetched; after the third reply int_page is 4, and
            // further drags do nothing. Before the first reply sumPage is 0, so dragging does
            // nothing.
            if (bar.GetComponent<Scrollbar>().value == 0 && int_page <= sumPage)
            {
                int requestPage = int_page;
                MidaFenGameNet.GetInstance().HomeworkList(requestPage, data => { if (requestPage == int_page) SeverInfo(data); });
            }
        };

        EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = (go) =>
          {
              // Setting isChange to true makes the next visit rebuild the list from page 1.
              Singleton<GameManager>.Instance.isChange = true;
              Singleton<GameManager>.Instance.bool_homework = false;
              OpenUIWindow(WindowName.WisdomClassWindow.ToString());
          };
    }

    public void SeverInfo(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // sumPage is read from every successful reply, so the paging bound follows the latest
            // count the server sends.
            sumPage = int.Parse(data["sumPage"].ToString());
            JsonData serviceInfo = data["serviceInfo"];


            List<HomeworkListInfo> list = JsonMapper.ToObject<List<HomeworkListInfo>>(serviceInfo.ToJson());

            if (list.Count > 0)
            {
                window.Show();
                noHomework.Hide();
                for (int i = 0; i < list.Count; i++)
                {
                    int index = i;
                    GameObject objResource = Resources.Load<GameObject>("PrefabData/homeworkListData");
                    if (objResource != null)
                    {
                        GameObject objSpawnResource = Instantiate(objResource, grid.transform) as GameObject;
                        // OnEnable later matches this name against the selected homework id to
                        // update the status icon.
                        objSpawnResource.name = list[i].homeworkId.ToString();
                        objSpawnResource.transform.Find("index").GetComponent<Text>().text = homeIndex.ToString();
                        objSpawnResource.transform.Find("name").GetComponent<Text>().text = list[i].teacherName;
                        objSpawnResource.transform.Find("time").GetComponent<Text>().text = list[i].completedTime;

                        GameObject state = objSpawnResource.transform.Find("state").gameObject;
                        // Status 1 and 2 get their own icons and every other value gets the third;
                        // this icon is also the row's click target.
                        if (list[i].isCompleted == 1)
                        {
                          state.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Homework/yes");
                        }
                        else if (list[i].isCompleted == 2)
                        {
                          state.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Homework/no");
                        }
                        else
                        {
                         state.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Homework/qi");
                        }

                        EventTriggerListener.Get(state).onUp = (go) =>
                        {
                            Singleton<GameManager>.Instance.isChange = false;
                            Singleton<GameManager>.Instance.bool_homework = true;
                            // The per-iteration index hands each row its own entry; isChange false
                            // keeps these rows when this window is shown again.
                            Singleton<GameManager>.Instance.homeworkListInfo = list[index];
                            OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());
                        };
                    }
                    // homeIndex advances even when the prefab fails to load, so the numbers stay
                    // in step with the list positions.
                    homeIndex++;
                }
            }
            else
            {
                // An empty page after the first only advances int_page; the no-homework view
                // appears only when page 1 is empty.
                if (int_page == 1)
                {
                    window.Hide();
                    noHomework.Show();
                }
            }
            // Advanced on every successful response, including an empty one; a second reply for the
            // same page arrives after this and is dropped by the page check at the request.
            int_page++;
        }
    }
}
