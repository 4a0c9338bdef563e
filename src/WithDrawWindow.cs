/*
 * Runs a withdrawal form and a paged history of past withdrawals. InitData, delivered through
 * MsgDispatcher, sets the balance and clears the form. Getting a verification code starts a
 * 60-second countdown, and confirming sends balance, name, account and code to MidaFenGameNet;
 * both actions are refused below 20. The record panel loads page 1 on open and later pages when a
 * drag ends with the scrollbar at 0, checking currentPage so late or duplicate replies are
 * dropped. Toasts last 2.5 s and can run a follow-up action.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System.Collections.Generic;

public class WithDrawWindow : BaseUIWindow
{

    Transform window;
    Transform grid;
    Transform bar;
    GameObject btn_back;
    GameObject btn_confirm;
    GameObject btn_getCode;
    GameObject btn_record;
    GameObject btn_closeRecord;

    GameObject recordWindow;

    GameObject againGet;

    GameObject noWindow;
    GameObject object_toastTip;
    InputField input_Name;
    InputField input_account;
    InputField input_code;
    Text text_money;

    /// <summary>
    /// currentPage is the next history page to request. It starts at 1 and advances only when a
    /// page with items arrives. sumPage is the server's page count, which stays 0 until the first
    /// non-empty reply.
    /// </summary>
    int currentPage;
    int sumPage;
    double tempUserMoney;
    /// <summary>
    /// Seconds left on the code-request countdown, which ShowBtnCode counts down to 0.
    /// </summary>
    int tempTime = 60;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // InitData is invoked by message, so the sender must put the balance in param[0] as a
        // boxed double; any other boxed type fails the cast.
        MsgDispatcher.RegisterEvent(this, WindowName.WithDrawWindow, "InitData", InitData);
        window = transform.Find("recordWindow/Window");
        grid = transform.Find("recordWindow/Window/grid");
        bar = transform.Find("recordWindow/Window/bar");
        btn_closeRecord = transform.Find("recordWindow/Btn_Back").gameObject;
        recordWindow = transform.Find("recordWindow").gameObject;
        object_toastTip = transform.Find("Toast").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_confirm = transform.Find("Btn_confirm").gameObject;
        btn_getCode = transform.Find("getCode").gameObject;
        btn_record = transform.Find("record").gameObject;
        input_Name = transform.Find("name").GetComponent<InputField>();
        input_account = transform.Find("account").GetComponent<InputField>();
        input_code = transform.Find("code").GetComponent<InputField>();
        text_money = transform.Find("money").GetComponent<Text>();
        againGet = transform.Find("tryCode").gameObject;
        noWindow = transform.Find("recordWindow/noWindow").gameObject;
        EventTriggerListener.Get(btn_back).onClick = (go) =>
        {
            OpenUIWindow(WindowName.MyInvitationWindow.ToString());
        };
        EventTriggerListener.Get(btn_confirm).onClick = (go) =>
        {
            // The balance is checked before the inputs. tempUserMoney itself is the amount
            // submitted, so the whole balance is always requested.
            if (tempUserMoney<20)
            {
                ToastTipFunction("低于20元不能提现，继续加油哦");
                return;
            }
            // Lengths are minimums only: at least 2 characters of name and 3 each of account and
            // code.
            if (input_Name.text.Length > 1 && input_account.text.Length > 2 && input_code.text.Length > 2)
            {
                MidaFenGameNet.GetInstance().WithdrawInfo(tempUserMoney, input_Name.text, input_account.text, input_code.text, InfoServer);
            }
            else
            {
                ToastTipFunction("请填写完整信息再提交");
            }
        };
        EventTriggerListener.Get(btn_record).onClick = (go) =>
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed while this
            // loop walks every child.
            for (int i = 0; i < grid.childCount; i++)
            {
                Destroy(grid.GetChild(i).gameObject);
            }
            currentPage = 1;
            sumPage = 0;
            recordWindow.Show();
            // The reply is applied only while currentPage is still 1, so a late reply that arrives
            // after a later page has loaded is dropped.
            MidaFenGameNet.GetInstance().WithdrawRecord(1, data => { if (currentPage == 1) InfoRecordServer(data); });
        };
        EventTriggerListener.Get(btn_closeRecord).onClick = (go) =>
        {
            for (int i = 0; i < grid.childCount; i++)
            {
                Destroy(grid.GetChild(i).gameObject);
            }
            recordWindow.Hide();
            againGet.Hide();
            btn_getCode.gameObject.Show();
            againGet.transform.Find("time").GetComponent<Text>().text = string.Empty;
        };
        EventTriggerListener.Get(window.gameObject).my_DragEnd = (go) =>
        {
            // The page number is captured when the request is sent. With sumPage 3 and currentPage
            // 2, two quick drags both ask for page 2. The first reply appends the page and moves
            // currentPage to 3, so the second no longer matches and is dropped. After page 3
            // loads, currentPage is 4 and requests stop.
            if (bar.GetComponent<Scrollbar>().value == 0&&currentPage<=sumPage)
            {
                int requestPage = currentPage;
                MidaFenGameNet.GetInstance().WithdrawRecord(requestPage, data => { if (requestPage == currentPage) InfoRecordServer(data); });
            }
        };
        EventTriggerListener.Get(btn_getCode).onClick = (go) =>
        {
            // The countdown is reset even when the balance check then refuses the request.
            tempTime = 60;
            if (tempUserMoney < 20)
            {
                ToastTipFunction("低于20元不能提现，继续加油哦");
                return;
            }
            MidaFenGameNet.GetInstance().GetCode(GameManager.Instance.userInfo.userAccount, 2, GetCodeServer);
        };
    }
    void InitData(object[] param)
    {
        double money = (double)param[0];
        tempUserMoney = money;
        text_money.text = tempUserMoney.ToString();
        //更新信息
        againGet.Hide();
        // Restores the code button and clears the inputs, so each InitData starts with an empty
        // form.
        btn_getCode.gameObject.Show();
        againGet.transform.Find("time").GetComponent<Text>().text = string.Empty;
        input_Name.text = string.Empty;
        input_account.text = string.Empty;
        input_code.text = string.Empty;
    }
    void InfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Success needs both code "200" and message "success". Code "400" shows an error toast,
        // and any other reply is ignored. On success, the return to MyInvitationWindow waits until
        // the toast has finished.
        if (code == "200" && message == "success")
        {
            ToastTipFunction("提交成功，审核中", () =>
            {
                OpenUIWindow(WindowName.MyInvitationWindow.ToString());
            });
        }
        else if (code == "400")
        {
            ToastTipFunction("信息填写错误");
        }
        
    }
    void InfoRecordServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData serviceInfo = data["serviceInfo"];
            // An empty page leaves currentPage and sumPage unchanged and shows the empty-state
            // panel only when nothing has loaded yet.
            if (serviceInfo.Count > 0)
            {
                noWindow.Hide();
                List<WithdrawRecord> tempInfoList = JsonMapper.ToObject<List<WithdrawRecord>>(serviceInfo.ToJson());
                CreatPrefab(tempInfoList);
                sumPage = int.Parse(data["sumPage"].ToString());
                currentPage++;
            }
            else
            {
                if (currentPage == 1)
                {
                    noWindow.Show();
                }
            }
        }
    }
    void GetCodeServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // The countdown starts only after the server confirms the code request. On code 400
            // the message is only logged.
            tempTime = 60;
            btn_getCode.gameObject.Hide();
            StartCoroutine(ShowBtnCode());
        }
        else if (code == "400")
        {
            Debug.LogError(message);
        }
    }
    
    IEnumerator<WaitForSeconds> ShowBtnCode()
    {
        // Runs 61 one-second ticks showing 60 down to 0. At 0 it hides the countdown and brings
        // back the code button, and the decrement to -1 then ends the loop.
        while (tempTime >= 0)
        {
            againGet.Show();
            againGet.transform.Find("time").GetComponent<Text>().text = tempTime.ToString();
            if (tempTime == 0)
            {
                againGet.Hide();
                btn_getCode.gameObject.Show();
                againGet.transform.Find("time").GetComponent<Text>().text = string.Empty;
            }
            yield return new WaitForSeconds(1.0f);
            tempTime--;
        }
    }
    void CreatPrefab(List<WithdrawRecord> tempInfoList)
    {
        for (int i = 0; i < tempInfoList.Count; i++)
        {
            WithdrawRecord tempData = tempInfoList[i];
            // Item names are the index within this page, so they restart from 0 on every appended
            // page.
            Object tempObj = Resources.Load("PrefabData/withdrawInfoItem");
            GameObject temppre = Instantiate(tempObj, grid) as GameObject;
            temppre.name = i.ToString();
            temppre.transform.Find("name").GetComponent<Text>().text = tempData.name;
            temppre.transform.Find("account").GetComponent<Text>().text = tempData.account;
            // States other than 1, 2 and 3 leave the prefab's own state text in place.
            switch (tempData.state)
            {
                case 1:
                    temppre.transform.Find("state").GetComponent<Text>().text = "审核中";
                    break;
                case 2:
                    temppre.transform.Find("state").GetComponent<Text>().text = "拒绝申请";
                    break;
                case 3:
                    temppre.transform.Find("state").GetComponent<Text>().text = "提现成功";
                    break;
                default:
                    break;
            }
            temppre.transform.Find("money").GetComponent<Text>().text = tempData.money.ToString();
            temppre.transform.Find("time").GetComponent<Text>().text = tempData.time;
        }
    }
    public void ToastTipFunction(string info, System.Action action = null)
    {
        // Toasts are not queued. Each call starts its own coroutine on the same Toast object, so
        // an earlier call's 2.5 s timer can hide and clear a later toast.
        StartCoroutine(ShowToastTip(info, action));
    }

    private IEnumerator<WaitForSeconds> ShowToastTip(string info, System.Action action = null)
    {
        object_toastTip.Show();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        yield return new WaitForSeconds(2.5f);
        object_toastTip.Hide();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        // The follow-up action runs only after the toast is hidden and its text cleared.
        if (action != null)
        {
            action();
        }
    }
}
