/*
 * Lists students page by page in a scrolling grid, filtered by the trimmed name and account text.
 * Search, reset and arrival from WisdomClassWindow each clear the grid and request page 1.
 * Dragging the list to scrollbar value 0 requests currentPage. ClassInfoServer adds one item per
 * returned record and advances currentPage only when records arrive, so after an empty page the
 * next drag asks for the same page again. Each item's check button opens StudyRecordWindow and
 * passes it that student's token.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;

public class CorrectStudentWindow : BaseUIWindow
{
    Transform window, grid, bar;
    InputField input_name,input_account;
    GameObject btn_back, noWindow, btn_search, btn_reset;

    /// <summary>
    /// currentPage is the next page to request, not the last page shown. sumPage comes from the
    /// server and stays 0 until a non-empty reply arrives.
    /// </summary>
    int currentPage, sumPage;
    /// <summary>
    /// These hold the filters of the last search, so later pages loaded by a drag use the same
    /// query even if the input fields have been edited since.
    /// </summary>
    string currentName=string.Empty, currentAccount=string.Empty;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        input_name = transform.Find("name").GetComponent<InputField>();
        input_account = transform.Find("account").GetComponent<InputField>();
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_search = transform.Find("search").gameObject;
        btn_reset = transform.Find("reset").gameObject;
        noWindow = transform.Find("noWindow").gameObject;

        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.WisdomClassWindow.ToString());
        };

        EventTriggerListener.Get(btn_search).onClick = delegate (GameObject go)
        {
            grid.gameObject.DestroyChild();
            string tempName = input_name.text.Trim();
            string tempAccount = input_account.text.Trim();
            // With both fields blank, the grid has already been cleared but no request is sent, so
            // the list stays empty.
            if (tempName.Length > 0 || tempAccount.Length > 0)
            {
                // Moves the scrollbar to 1, away from the value 0 that the drag handler waits for.
                bar.GetComponent<Scrollbar>().value = 1;

                currentAccount = tempAccount;
                currentName = tempName;
                currentPage = 1;
                // The reply is dropped if currentPage has already moved past 1 when it arrives,
                // for example because an earlier reply already added page 1.
                MidaFenGameNet.GetInstance(null).CorrectStudentInfo(1, currentName, currentAccount, data => { if (currentPage == 1) ClassInfoServer(data); });
            }
        };
        EventTriggerListener.Get(btn_reset).onClick = delegate (GameObject go)
        {
            grid.gameObject.DestroyChild();
            bar.GetComponent<Scrollbar>().value = 1;
            input_name.text = string.Empty;
            input_account.text = string.Empty;
            currentAccount = string.Empty;
            currentName = string.Empty;
            currentPage = 1;
            MidaFenGameNet.GetInstance(null).CorrectStudentInfo(1, currentName, currentAccount, data => { if (currentPage == 1) ClassInfoServer(data); });
        };

        EventTriggerListener.Get(window.gameObject).my_DragEnd = delegate (GameObject go)
        {
            // Loads more only when the scrollbar sits at 0 and pages may remain. For example, with
            // sumPage 3, pages 2 and 3 load on later drags; after page 3, currentPage is 4 and
            // drags stop requesting.
            if (bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                // requestPage captures the page at send time. If another reply advanced
                // currentPage first, this reply is ignored, so the same page is not added twice.
                MidaFenGameNet.GetInstance(null).CorrectStudentInfo(requestPage, currentName, currentAccount, data => { if (requestPage == currentPage) ClassInfoServer(data); });
            }
        };
    }

    private void OnEnable()
    {
        // The list is reset and fetched again only when arriving from WisdomClassWindow. Coming
        // back from any other window keeps the current items and scroll position.
        if (GameManager.Instance.ChooseWindowName == WindowName.WisdomClassWindow)
        {
            grid.gameObject.DestroyChild();
            input_name.text = string.Empty;
            input_account.text = string.Empty;
            currentPage = 1;
            sumPage = 0;
            currentAccount = string.Empty;
            currentName = string.Empty;
            bar.GetComponent<Scrollbar>().value = 1;
            MidaFenGameNet.GetInstance(null).CorrectStudentInfo(1, currentAccount, currentAccount, data => { if (currentPage == 1) ClassInfoServer(data); });
        }
        // Records this window as the last one chosen, for the next check of ChooseWindowName.
        GameManager.Instance.ChooseWindowName = WindowName.CorrectStudentWindow;
    }
    private void ClassInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Any reply other than code "200" with message "success" is ignored and leaves the grid
        // and page counter unchanged.
        if (code == "200" && message == "success")
        {
            JsonData temparray = data["serviceInfo"];

            if (temparray.Count > 0)
            {
                noWindow.Hide();
                List<CorrectionStudent> CorrectionStudentInfoData = JsonMapper.ToObject<List<CorrectionStudent>>(temparray.ToJson());
                sumPage = int.Parse(data["sumPage"].ToString());
                for (int i = 0; i < CorrectionStudentInfoData.Count; i++)
                {
                    CreatPrefab(CorrectionStudentInfoData[i]);
                }
                currentPage++;
            }
            else if (currentPage == 1)
            {
                // Reached only when the first page has no rows. An empty later page leaves the
                // existing list as it is.
                noWindow.Show();
            }
        }
    }
    private void CreatPrefab(CorrectionStudent tempInfo)
    {
        GameObject bg = Resources.Load("PrefabData/correctStudentItem") as GameObject;
        GameObject bgPrefab = Instantiate(bg, grid);
        // The item is named by the server's index, while the shown number is index + 1, so index 0
        // displays as 1.
        bgPrefab.name = tempInfo.index.ToString();
        bgPrefab.transform.Find("index").GetComponent<Text>().text = (tempInfo.index + 1).ToString();
        bgPrefab.transform.Find("name").GetComponent<Text>().text = tempInfo.name;
        bgPrefab.transform.Find("time").GetComponent<Text>().text = tempInfo.time;
        bgPrefab.transform.Find("account").GetComponent<Text>().text = GameManager.Instance.HideSomeString(tempInfo.account);
        GameObject StudyRecord = bgPrefab.transform.Find("check").gameObject;

        // The click closure captures this local, so each item's button sends its own student's
        // token.
        string tempToken = tempInfo.token;

        RegisterButtonClick(StudyRecord, () => { 
            OpenUIWindow(WindowName.StudyRecordWindow.ToString());
            // The token is sent through the InitData event of StudyRecordWindow after that window
            // is opened.
            MsgDispatcher.SendEvent(this, WindowName.StudyRecordWindow, "InitData", SystemTool.GetObjectAry(2, tempToken));
        }, true);
    }
}
