/*
 * Builds a class from a paged list of students. Student pages come from MidaFenGameNet and fill
 * grid. Clicking an item moves it into selectGrid and adds the student to selectStu; the item's
 * close button moves it back. organizationStu caches every loaded student across openings of the
 * window and is dropped only on a token change, a refresh or ResetWindow, while InitData empties
 * selectStu and both grids on every OnEnable. A search by account replaces grid with one result,
 * and emptying the search box rebuilds grid from the cache.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class CreateClassWindow : BaseUIWindow
{
    private InputField searchInput;

    private InputField classNameInput;

    private InputField input_userName;

    private InputField input_account;

    private Transform window;

    private Transform selectWindow;

    private Transform grid;

    private Transform selectGrid;

    private Transform bar;

    private GameObject btn_close;

    private GameObject btn_create;

    private GameObject btn_search;

    private GameObject btn_addStudent;

    private GameObject btn_certain;

    private GameObject btn_closeAddWindow;

    /// <summary>
    /// Next page number to request; starts at 1 and goes up by one after each nonempty page reply.
    /// </summary>
    private int currentPage;

    /// <summary>
    /// Total page count from the last page reply; it is 0 until page 1 arrives, which keeps drag
    /// paging from asking for page 1 a second time.
    /// </summary>
    private int sumPage;

    private List<TeaStudentInfo> organizationStu;

    private List<TeaStudentInfo> selectStu;

    /// <summary>
    /// True while grid shows a search result; it stops drag paging from appending list pages under
    /// that result.
    /// </summary>
    private bool isSearch;

    private GameObject noWindow;

    private GameObject noSelectWindow;

    private GameObject object_toastTip;

    private GameObject addWindow;

    /// <summary>
    /// Token the cached organizationStu was loaded with; OnEnable compares it to the current one.
    /// </summary>
    private string tempToken = string.Empty;

    /// <summary>
    /// Looks up child UI by path and wires every button; each path must exist in the hierarchy, or
    /// GetComponent on the null Find result throws.
    /// </summary>
    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Fixed;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        organizationStu = new List<TeaStudentInfo>();
        selectStu = new List<TeaStudentInfo>();
        currentPage = 1;
        sumPage = 0;
        searchInput = transform.Find("searchInput").GetComponent<InputField>();
        classNameInput = transform.Find("classsNameInput").GetComponent<MyInputFiled>();
        input_userName = transform.Find("AddWindow/Input_name").GetComponent<InputField>();
        input_account = transform.Find("AddWindow/Input_account").GetComponent<InputField>();

        window = transform.Find("Window");
        selectWindow = transform.Find("SelectWindow");
        grid = transform.Find("Window/grid");
        selectGrid = transform.Find("SelectWindow/grid");
        bar = transform.Find("Window/bar");
        btn_close = transform.Find("close").gameObject;
        btn_create = transform.Find("create").gameObject;
        btn_search = transform.Find("search").gameObject;
        btn_certain = transform.Find("AddWindow/btn_certain").gameObject;
        btn_addStudent = transform.Find("addStudent").gameObject;
        btn_closeAddWindow = transform.Find("AddWindow/close").gameObject;
        noWindow = transform.Find("noWindow").gameObject;
        noSelectWindow = transform.Find("noSelectWindow").gameObject;
        object_toastTip = transform.Find("Toast").gameObject;
        addWindow = transform.Find("AddWindow").gameObject;

        EventTriggerListener.Get(btn_close).onClick = (go) =>
        {
            CloseUIWindow();
        };

        EventTriggerListener.Get(btn_closeAddWindow).onClick = (go) =>
        {
            addWindow.Hide();
        };

        EventTriggerListener.Get(btn_addStudent).onClick = (go) =>
        {
            addWindow.Show();
            input_account.text = string.Empty;
            input_userName.text = string.Empty;
        };

        EventTriggerListener.Get(btn_certain).onClick = (go) =>
        {
            // The name must be nonempty and the account 8 to 11 characters long (more than 7,
            // fewer than 12); a 7-character account gets the toast instead of a request.
            if (input_userName.text.Length > 0 && (input_account.text.Length > 7 && input_account.text.Length < 12))
            {
                MidaFenGameNet.GetInstance().AddStudent(input_userName.text, input_account.text, AddStudentInfoServe);
            }
            else
            {
                ToastTipFunction("用户名、账号不能为空且账号为8-11位！");
            }
        };

        EventTriggerListener.Get(btn_create).onClick = (go) =>
        {
            // Creation needs 1 to 10 selected students and a nonempty class name, checked in that
            // order, so only the first failing check is toasted.
            if (selectStu.Count > 0)
            {
                if (classNameInput.text.Length > 0)
                {
                    if (selectStu.Count < 11)
                    {
                        // The whole selected list is serialized and sent as one JSON string.
                        string studentInfo = JsonMapper.ToJson(selectStu);
                        string className = classNameInput.text;
                        MidaFenGameNet.GetInstance().CreateClass(className, studentInfo, CreateInfoServe);
                    }
                    else
                    {
                        ToastTipFunction("班级人数应少于等于10人！");
                    }
                }
                else
                {
                    ToastTipFunction("请输入班级名字");
                }
            }
            else
            {
                ToastTipFunction("请选择学生");
            }
        };

        EventTriggerListener.Get(btn_search).onClick = (go) =>
        {
            // Search text must be 1 to 11 characters; an account already in selectStu is refused
            // locally without a request.
            if (0 < searchInput.text.Length && searchInput.text.Length < 12)
            {
                string tempString = searchInput.text;
                if (!SelectExist(tempString))
                {
                    isSearch = true;
                    MidaFenGameNet.GetInstance().SeacherStudentInfo(tempString, SearchServe);
                }
                else
                {
                    ToastTipFunction("该学生已选择");
                }
            }
            else
            {
                ToastTipFunction("请输入正确账号");
            }
        };

        // Loads the next page when a drag ends with the scrollbar at 0, the end opposite the value
        // 1 it is reset to. With sumPage 3, pages 2 and 3 load after page 1, then currentPage
        // becomes 4 and paging stops.
        EventTriggerListener.Get(window.gameObject).my_DragEnd = delegate(GameObject go) {
            if (!isSearch && bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                // requestPage keeps the page that was asked for; if currentPage has moved on when
                // the reply comes, the reply is dropped so a page is not appended twice.
                MidaFenGameNet.GetInstance().GetStudentInfo(requestPage, data => { if (requestPage == currentPage) StudentInfoServer(data); });
            }
        };

        // Only an emptied box does anything; see SearchStudent.
        searchInput.onValueChanged.AddListener(SearchStudent);
    }

    void OnEnable()
    {
        // InitData runs first, so selections and both grids are empty before grid is refilled from
        // the cache or from page 1.
        InitData();
        // A different token means the cache was loaded under another login, so it is discarded and
        // page 1 is fetched.
        if (tempToken != Singleton<GameManager>.Instance.userInfo.token)
        {
            tempToken = Singleton<GameManager>.Instance.userInfo.token;
            organizationStu.Clear();
        }
        if (organizationStu.Count > 0)
        {
            for (int i = 0; i < organizationStu.Count; i++)
            {
                // selectStu was just cleared, so every cached student goes back into grid.
                CreatPrefab(organizationStu[i], grid);
            }
        }
        else
        {
            currentPage = 1;
            sumPage = 0;
            // The reply is applied only while currentPage is still 1, so page 1 is never appended
            // twice.
            MidaFenGameNet.GetInstance().GetStudentInfo(1, data => { if (currentPage == 1) StudentInfoServer(data); });
        }
    }

    private void RefreshData()
    {
        // Drops the cache and grid and reloads from page 1, so a newly added student shows in the
        // list; items already in selectGrid stay.
        addWindow.Hide();
        grid.gameObject.DestroyChild();
        organizationStu.Clear();
        currentPage = 1;
        sumPage = 0;
        bar.GetComponent<Scrollbar>().value = 1;
        MidaFenGameNet.GetInstance().GetStudentInfo(1, data => { if (currentPage == 1) StudentInfoServer(data); });
    }

    private void InitData()
    {
        // Resets the inputs, the selection and both grids; the organizationStu cache is left as it
        // is.
        isSearch = false;
        searchInput.text = string.Empty;
        classNameInput.text = string.Empty;
        input_account.text = string.Empty;
        input_userName.text = string.Empty;
        addWindow.Hide();
        selectStu.Clear();
        bar.GetComponent<Scrollbar>().value = 1;
        noSelectWindow.Show();
        grid.gameObject.DestroyChild();
		selectGrid.gameObject.DestroyChild();
    }

    private void SearchStudent(string str)
    {
        // An empty box restores the full list: isSearch is cleared so paging resumes, grid is
        // emptied, and each cached student not already selected (matched by account) is recreated.
        if (str.Length == 0)
        {
            isSearch = false;
            for (int i = 0; i < grid.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount stays fixed and the
                // index reaches every child.
                Destroy(grid.GetChild(i).gameObject);
            }
            for (int i = 0; i < organizationStu.Count; i++)
            {
                if (!SelectExist(organizationStu[i].account))
                {
                    CreatPrefab(organizationStu[i], grid);
                }
            }
            if (organizationStu.Count > 0)
            {
                noWindow.Hide();
            }
            else
            {
                noWindow.Show();
                noWindow.GetComponent<Text>().text = "暂无学生，赶快邀请学生注册吧";
            }
        }
    }

    private void AddStudentInfoServe(JsonData data)
    {
        // Success shows a toast and, once its 2.5 seconds are over, reloads the list through
        // RefreshData; code 400 reports an existing account; any other reply leaves the window as
        // it is.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            ToastTipFunction("用户账号创建成功！", RefreshData);
        }
        else if (code == "400")
        {
            ToastTipFunction("用户账号已存在！");
        }
    }

    private void CreateInfoServe(JsonData data)
    {
        // Success closes this window and sends ReFreesh to the window that
        // GameManager.ChooseWindowName names; code 400 reports a duplicate class name.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            CloseUIWindow();
            MsgDispatcher.SendEvent(this, Singleton<GameManager>.Instance.ChooseWindowName, "ReFreesh");
        }
        else if (code == "400")
        {
            ToastTipFunction("教室名字重复，创建失败！");
        }
    }

    /// <summary>
    /// 学生信息服务
    /// </summary>
    /// <param name="data">Data.</param>
    private void StudentInfoServer(JsonData data)
    {
        // Appends one page: it joins the cache, items are made only for students not already
        // selected (matched by token), and currentPage goes up. An empty page shows the no-student
        // notice only on page 1; later, currentPage stays put, so the next drag asks for the same
        // page.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData studenInfolist = data["serviceInfo"];
            if (studenInfolist.Count > 0)
            {
                noWindow.Hide();
                List<TeaStudentInfo> tempList = JsonMapper.ToObject<List<TeaStudentInfo>>(studenInfolist.ToJson());
                // sumPage is refreshed from every page reply and sets the drag-paging limit.
                sumPage = int.Parse(data["sumPage"].ToString());
                organizationStu.AddRange(tempList);
                for (int i = 0; i < tempList.Count; i++)
                {
                    if (!JudgeSelectStudent(tempList[i].token))
                    {
                        CreatPrefab(tempList[i], grid);
                    }
                }
                currentPage++;
            }
            else
            {
                if (currentPage == 1)
                {
                    noWindow.Show();
                    noWindow.GetComponent<Text>().text = "暂无学生，赶快邀请学生注册吧";
                }
            }

        }

    }

    /// <summary>
    /// Linear search of selectStu by token; SelectExist does the same by account.
    /// </summary>
    private bool JudgeSelectStudent(string token)
    {
        bool isJudge = false;
        for (int i = 0; i < selectStu.Count; i++)
        {
            if (selectStu[i].token == token)
            {
                isJudge = true;
                break;
            }
        }
        return isJudge;
    }

    /// <summary>
    /// Builds one student item named after its token. The same object moves between grid and
    /// selectGrid instead of being recreated, and its close button shows only while it sits in
    /// selectGrid.
    /// </summary>
    private void CreatPrefab(TeaStudentInfo tempInfo, Transform par)
    {
        GameObject objResources = Resources.Load("PrefabData/createClassEle") as GameObject;//先从文件加载
        GameObject prefab = GameObject.Instantiate<GameObject>(objResources, par);
        prefab.name = tempInfo.token;
        prefab.transform.Find("name").GetComponent<Text>().text = tempInfo.name;
        prefab.transform.Find("head").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Head/" + tempInfo.headNumber);
        // The account goes through GameManager.HideSomeString before it is shown.
        prefab.transform.Find("account").GetComponent<Text>().text = Singleton<GameManager>.Instance.HideSomeString(tempInfo.account);
        GameObject btn_close = prefab.transform.Find("close").gameObject;

        RegisterButtonClick(prefab, () =>
        {
			// The token check keeps a student from being added twice when an item already in
			// selectGrid is clicked again.
			if(!JudgeSelectStudent(tempInfo.token))
			{
				Debug.LogError("hahaha");
				selectStu.Add(tempInfo);
			}			
            // Reparenting moves the existing item, so its click handlers and tempInfo stay
            // attached.
            prefab.transform.parent = selectGrid;
            prefab.transform.SetAsFirstSibling();
            prefab.transform.Find("close").gameObject.Show();
            noSelectWindow.Hide();
        }, true);

        RegisterButtonClick(btn_close, () =>
        {
            if (JudgeSelectStudent(tempInfo.token))
            {
                selectStu.Remove(tempInfo);
            }
            prefab.transform.parent = grid;
            prefab.transform.SetAsFirstSibling();
            prefab.transform.Find("close").gameObject.Hide();
            if (selectStu.Count == 0)
            {
                noSelectWindow.Show();
            }
        }, true);
    }

    /// <summary>
    /// 学生搜索结果
    /// </summary>
    /// <param name="data">Data.</param>
    private void SearchServe(JsonData data)
    {
        // A hit replaces grid's content with one item for the returned student; code 400 empties
        // grid and shows the not-found notice. organizationStu is not touched, so emptying the
        // search box brings the list back.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            noWindow.Hide();
            JsonData studenInfo = data["serviceInfo"];
            TeaStudentInfo studentInfo = JsonMapper.ToObject<TeaStudentInfo>(studenInfo.ToJson());
            for (int i = 0; i < grid.childCount; i++)
            {
                Destroy(grid.GetChild(i).gameObject);
            }
			CreatPrefab(studentInfo, grid);
			
        }
        else if (code == "400")
        {
            for (int i = 0; i < grid.childCount; i++)
            {
                Destroy(grid.GetChild(i).gameObject);
            }
            noWindow.Show();
            noWindow.GetComponent<Text>().text = "该学生不存在，赶快邀请学生注册吧";
        }
    }


    private bool SelectExist(string account)
    {
        bool isExist = false;
        for (int i = 0; i < selectStu.Count; i++)
        {
            if (selectStu[i].account == account)
            {
                isExist = true;
                break;
            }
        }

        return isExist;
    }

    public void ToastTipFunction(string info, Action action = null)
    {
        // Shows the toast for 2.5 seconds and then runs action if one is given; callers use this
        // delay to hold back RefreshData.
        StartCoroutine(ShowToastTip(info, action));
    }

    private IEnumerator ShowToastTip(string info, Action action = null)
    {
        object_toastTip.Show();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        yield return new WaitForSeconds(2.5f);
        object_toastTip.Hide();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        if (action != null)
        {
            action();
        }
    }


    public override void ResetWindow()
    {
        // Clearing the cache makes the next OnEnable fetch page 1 again.
        organizationStu.Clear();
    }
}
