/*
 * Shows the logged-in user's profile, level progress and membership state, rebuilt from
 * GameManager's user info each time the window is enabled. Awake caches the child objects, builds
 * an avatar picker with one item per head image and wires the buttons. Clicking an avatar only
 * stages its number; confirm sends it to the server, and InfoServer applies it to the page and the
 * cached user info on success. A toast coroutine shows the success message for 2.5 seconds and
 * then closes the picker.
 */
using LitJson;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PersonalWindow : BaseUIWindow
{
    private Text text_name;               //昵称
    private Text text_level;              //等级
    private Text text_phone;              //电话
    private Text text_organization;       //单位
    private Text text_city;               //城市
    private Text text_integral;           //积分
    private Text text_LDCoin;             //虚拟币
    private Text text_uerType;            //会员类型
    private Text text_percent;            //进度百分比
    private Image image_head;             //头像
    private Image image_levelProcess;     //等级进度条
    private GameObject btn_back;          //返回
    private GameObject btn_changePassword;        //修改密码
    private GameObject btn_changeHead;            //修改头像

    /// <summary>
    /// Reassigned in each OnEnable, so the page always reflects GameManager's current user.
    /// </summary>
    private UserInfo userInfo;

    private GameObject object_normalState;           //正常会员时间     
    private GameObject object_notOpenState;          //未开通会员时间
    private GameObject object_timeOutState;          //到期会员时间

    GameManager gameManager;

    Transform grid;
    private Image chooseHead;
    private GameObject headPage;
    private GameObject btn_confirm;
    private GameObject btn_cancel;
    private GameObject object_toastTip;
    /// <summary>
    /// Head number waiting for confirmation; set to the current head when the picker opens and
    /// replaced by each avatar clicked.
    /// </summary>
    private string tempHeadNumber;
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        gameManager = Singleton<GameManager>.Instance;
        //昵称
        text_name = transform.Find("BG/Name").GetComponent<Text>();
        //等级
        text_level = transform.Find("BG/Level").GetComponent<Text>();
        //电话
        text_phone = transform.Find("BG/Phone").GetComponent<Text>();
        //单位
        text_organization = transform.Find("BG/Organization").GetComponent<Text>();
        //城市
        text_city = transform.Find("BG/City").GetComponent<Text>();
        //积分
        text_integral = transform.Find("BG/Integral").GetComponent<Text>();
        //虚拟币
        text_LDCoin = transform.Find("BG/LDCoin").GetComponent<Text>();
        //会员类型
        text_uerType = transform.Find("BG/userType").GetComponent<Text>();
        //百分比
        text_percent = transform.Find("BG/percent").GetComponent<Text>();
        //头像
        image_head = transform.Find("Head").GetComponent<Image>();
        //等级进度条
        image_levelProcess = transform.Find("levelProcess").GetComponent<Image>();
        //返回
        btn_back = transform.Find("Btn_Back").gameObject;
        //修改密码
        btn_changePassword = transform.Find("ChangePassWord").gameObject;
        //修改头像
        btn_changeHead = transform.Find("ChangeHead").gameObject;
        //头像切换
        headPage = transform.Find("HeadPage").gameObject;
        grid = transform.Find("HeadPage/window/grid");
        btn_cancel = transform.Find("HeadPage/close").gameObject;
        btn_confirm = transform.Find("HeadPage/confirm").gameObject;
        chooseHead = transform.Find("HeadPage/userHead").GetComponent<Image>();
        //提示窗口
        object_toastTip = transform.Find("Toast").gameObject;

        // Builds 14 avatar items for head images 1 to 14, each named by its number.
        for (int i = 1; i < 15; i++)
        {
            GameObject tempPrefab = Resources.Load("PrefabData/headItem") as GameObject;
            var temp = GameObject.Instantiate<GameObject>(tempPrefab, grid);
            temp.name = i.ToString();
            temp.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Head/" + i);
            // A copy is needed because the lambda would otherwise capture the shared loop variable
            // and every item would see its final value.
            int tempInt = i;
            RegisterButtonClick(temp, () =>
            {
                chooseHead.sprite = temp.transform.Find("Image").GetComponent<Image>().sprite;
                tempHeadNumber = tempInt.ToString();
            });
        }
        EventTriggerListener.Get(btn_changeHead).onClick = (obj) =>
        {
            // Opening the picker resets the staged head to the current one, so a cancelled choice
            // is dropped and confirming without a click resends the current number.
            chooseHead.sprite = userInfo.headPic;
            tempHeadNumber = userInfo.headNumber;
            headPage.Show();
        };
        EventTriggerListener.Get(btn_cancel).onClick = (obj) =>
        {
            headPage.Hide();
        };
        EventTriggerListener.Get(btn_confirm).onClick = (obj) =>
        {
            // The picker stays open until InfoServer handles the reply.
            MidaFenGameNet.GetInstance().ChangeHead(tempHeadNumber, InfoServer);
        };
        //返回
        EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = (obj) =>
        {
            OpenUIWindow(WindowName.MainWindow.ToString());
        };
        object_normalState = transform.Find("UserTime").gameObject;
        object_notOpenState = transform.Find("NotOpen").gameObject;
        object_timeOutState = transform.Find("TimeOut").gameObject;

        //修改密码
        EventTriggerListener.Get(btn_changePassword).onClick = (obj) =>
        {
            OpenUIWindow(WindowName.RegisterWindow.ToString());
            // The event is sent after the window opens and selects page 3 of that window.
            MsgDispatcher.SendEvent(this, WindowName.RegisterWindow, "OpenPage", 3);
        };
    }

    private void OnEnable()
    {
        //初始化数据
        //昵称
        userInfo = Singleton<GameManager>.Instance.userInfo;
        // Each text is refreshed on every enable, since the data may change while this window is
        // hidden.
        Singleton<GameManager>.Instance.SetTextName(text_name, userInfo.name);
        Singleton<GameManager>.Instance.SetTextName(text_phone, userInfo.phone);
        Singleton<GameManager>.Instance.SetTextName(text_organization, userInfo.organization);
        Singleton<GameManager>.Instance.SetTextName(text_city, userInfo.city);
        Singleton<GameManager>.Instance.SetTextName(text_LDCoin, userInfo.ldCoin.ToString());
        Singleton<GameManager>.Instance.SetTextName(text_integral, userInfo.integral.ToString());
        text_level.text = "Lv." + userInfo.level;
        image_levelProcess.fillAmount = userInfo.process;
        // The percentage is truncated, not rounded: a process of 0.737 gives (int)73.7 = 73, shown
        // as "73%".
        text_percent.text = ((int)(gameManager.userInfo.process * 100)) + "%";
        image_head.sprite = userInfo.headPic;
        // Account type 1 shows the ordinary label; any other value shows the merchant label.
        if (userInfo.accountType == 1)
            text_uerType.text = "普通用户";
        else
            text_uerType.text = "商家用户";
        // All three membership objects, the picker and the toast are hidden first, so at most one
        // membership state is visible afterwards.
        object_normalState.Hide();
        object_notOpenState.Hide();
        object_timeOutState.Hide();
        headPage.Hide();
        object_toastTip.Hide();
        // For this one account number all three membership objects stay hidden.
        if (userInfo.userAccount != "13800000000")
        {
            // State 1 shows the end date, 2 the not-opened notice and 3 the expired notice; any
            // other value shows none.
            switch (gameManager.userInfo.vipState)
            {
                case 1:
                    object_normalState.Show();
                    object_normalState.GetComponent<Text>().text = gameManager.userInfo.vipEndTime + "到期";
                    break;
                case 2:
                    object_notOpenState.Show();
                    break;
                case 3:
                    object_timeOutState.Show();
                    break;
            }
        }
    }

    /// <summary>
    /// 更换头像成功
    /// </summary>
    /// <param name="data"></param>
    private void InfoServer(JsonData data)
    {
        // Only code "200" together with message "success" counts as success; any other reply
        // changes nothing and gives no message.
        string responseCode = data["code"].ToString();
        string responseMessage = data["message"].ToString();
        if (responseCode == "200" && responseMessage == "success")
        {
            // The new head is loaded from the staged number and written back to the cached user
            // info, so later pages see it too.
            image_head.sprite = Resources.Load<Sprite>("Image/Head/" + tempHeadNumber);
            userInfo.headNumber = tempHeadNumber;
            userInfo.headPic = image_head.sprite;
            // The picker closes only after the toast has finished.
            ToastTipFunction("头像修改成功", () =>
            {
                headPage.Hide();
            });
        }
    }

    public void ToastTipFunction(string info, Action action = null)
    {
        StartCoroutine(ShowToastTip(info, action));
    }

    /// <summary>
    /// Shows the text for 2.5 seconds, then hides and clears the toast and runs the optional
    /// callback.
    /// </summary>
    IEnumerator ShowToastTip(string info, Action action = null)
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
}
