/*
 * Lists the player's play records page by page. Each enable resets to page 1 and requests it, and
 * a drag that ends with the scrollbar at 0 requests the current page while it does not exceed the
 * total page count. Every successful reply adds one row per record to the grid, showing the
 * number, song name, date, score, miss count and a result icon, and then moves the page counter
 * on. The back button destroys the rows and returns to the confirm window; nothing else in this
 * window clears the grid.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using JSONData;

public class ConfirmRecordWindow : BaseUIWindow
{
    private GameObject scrollbar;
    private GameObject window;
    private GameObject btn_back;
    private GameObject record_data;
    private GameObject grid;//卷轴父物体
    private GameObject norecord;
    private int page;
    private int sumPage;

    private void Awake()
    {

        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        page = 1;
        scrollbar = transform.Find("Scrollbar").gameObject;
        window = transform.Find("Window").gameObject;
        // The grid is taken as the first child of Window by index, so the order of children in the
        // hierarchy matters.
        grid = window.transform.GetChild(0).gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        norecord = transform.Find("NoRecord").gameObject;

        // Both handlers are registered once, from Awake.
        BackButton();
        DrupRecord();

        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition -= WindowManager.Instance.pos1080;
        }
    }

    private void OnEnable()
    {
        page = 1;
        // Unlike the prize list, there is no stale-reply check here, so every successful reply
        // adds rows and moves the page counter on.
        MidaFenGameNet.GetInstance().GetRecordInfo(page, StudyRecordServer);
    }

    private void DrupRecord()
    {
        EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = (go) =>
              {
                  if (scrollbar.GetComponent<Scrollbar>().value == 0)
                  {
                      // sumPage is 0 until the first reply, so no drag request is made before
                      // then.
                      if (page <= sumPage)
                      {
                          MidaFenGameNet.GetInstance().GetRecordInfo(page, StudyRecordServer);
                      }
                  }
              };
    }


    void BackButton()
    {
        RegisterEventClick("Btn_Back",
        (go) =>
        {
            scrollbar.GetComponent<Scrollbar>().value = 1;
            // Destroy is deferred to the end of the frame, so the child count stays fixed while
            // this loop runs.
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
            UIManager.GetInstance().ShowUIWindow(WindowName.ConfirmWindow.ToString());
        });

    }

    /// <summary>
    /// 关卡记录，临时记录
    /// </summary>
    /// <param name="data"></param>
    public void StudyRecordServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message.Equals("success"))
        {
            JsonData recordData = data["recordInfo"];
            // sumPage is parsed before the list is read and throws if the value is not numeric.
            sumPage = int.Parse(data["sumPage"].ToString());
            var list = JsonMapper.ToObject<List<ConfirmRecordInfo>>(recordData.ToJson());
            if (list.Count > 0)
            {
                window.SetActive(true);
                norecord.SetActive(false);
                for (int i = 0; i < list.Count; i++)
                {
                    record_data = (GameObject)Resources.Load("Ele/ConfirmRecordData");
                    GameObject newData = Instantiate(record_data, grid.transform);
                    newData.name = list[i].recordName;
                    newData.transform.Find("num").GetComponent<Text>().text = list[i].recordNum.ToString();
                    newData.transform.Find("songName").GetComponent<Text>().text = list[i].recordName;
                    newData.transform.Find("time").GetComponent<Text>().text = list[i].recordDate;
                    newData.transform.Find("score").GetComponent<Text>().text = list[i].recordScore.ToString();
                    newData.transform.Find("miss").GetComponent<Text>().text = list[i].miss.ToString();
                    newData.transform.Find("combo").GetComponent<Text>().text = list[i].perfect.ToString();
                    MacroMethod.CheckNameCount(newData.transform.Find("songName").GetComponent<Text>(), list[i].recordName);
                    // bool.Parse ignores case, so "true" and "True" both count as a pass, while
                    // any other text throws a FormatException.
                    bool isPass = bool.Parse(list[i].isPass);
                    if (isPass)
                    {
                        newData.transform.Find("reult").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/1");
                    }
                    else
                    {
                        newData.transform.Find("reult").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/2");
                    }
                }
            }
            else
            {
                // Only an empty first page hides the list and shows the no-record panel; empty
                // later pages keep the rows already shown.
                if (page == 1)
                {
                    window.SetActive(false);
                    norecord.SetActive(true);
                }
            }
            // The page counter moves on after every successful reply, even an empty one.
            page++;
        }
    }
}
