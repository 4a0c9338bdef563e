/*
 * Drives a checkout screen for one TopUpInfo product. InitData arrives through MsgDispatcher,
 * resets the screen, shows the price and asks the server how many discounts apply. The discount
 * page lists server-provided discounts as toggles in a ToggleGroup. Confirming one asks the server
 * to validate it, and only a valid answer stores its id in int_discountId and replaces the shown
 * real price. Pressing pay re-validates a stored discount, then requests payment parameters for
 * the chosen method and hands them to the Android or iOS native interface. A separate PaySuccess
 * event shows the success page, whose confirm button refreshes coin and VIP data before returning
 * to MyShopWindow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System;

public class PayWindow : BaseUIWindow
{
    private Text text_productName;
    private Text text_money;
    private Text text_discountName;
    private Text text_realMoney;

    private GameObject btn_pay;
    private GameObject btn_back;
    private GameObject btn_close;
    private GameObject btn_discount;

    private GameObject btn_ok;
    private GameObject btn_cancel;

    private GameObject page_success;
    private GameObject page_discount;

    private GameObject object_toastTip;

    private Scrollbar bar;

    private Toggle toggle_ali, toggle_weixin;
    private Transform grid;

    /// <summary>
    /// Product passed to InitData. The discount and payment requests read its productId, so
    /// InitData must run before those buttons are used.
    /// </summary>
    private TopUpInfo tempInfo;

    /// <summary>
    /// Discount currently highlighted on the discount page. It is only a candidate until
    /// DiscountStateServer accepts it, and cancel clears it.
    /// </summary>
    private DiscountInfo tempDiscount;

    /// <summary>
    /// Payment method: 1 routes to WechatPayInfo, 2 to ALiPayInfo. It is kept in step by the two
    /// toggles' listeners.
    /// </summary>
    private int int_type = 1;

    /// <summary>
    /// Id of the discount the server accepted, or -1 for none. The payment requests receive -1 when
    /// no discount is applied.
    /// </summary>
    private int int_discountId = -1;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        // These handlers run only when another window sends "InitData" or "PaySuccess" to
        // PayWindow through MsgDispatcher.
        MsgDispatcher.RegisterEvent(this, WindowName.PayWindow, "InitData", InitData);

        MsgDispatcher.RegisterEvent(this, WindowName.PayWindow, "PaySuccess", PaySuccess);

        object_toastTip = transform.Find("Toast").gameObject;

        text_productName = transform.Find("productname").GetComponent<Text>();

        text_money = transform.Find("money").GetComponent<Text>();

        text_discountName = transform.Find("discountname").GetComponent<Text>();

        text_realMoney = transform.Find("realmoney").GetComponent<Text>();

        btn_pay = transform.Find("btnList/btn_Pay").gameObject;

        btn_discount = transform.Find("btnList/discount").gameObject;

        btn_back = transform.Find("Btn_Back").gameObject;

        btn_close = transform.Find("pageSucess/confirm").gameObject;

        btn_ok = transform.Find("PageDiscount/ok").gameObject;

        btn_cancel = transform.Find("PageDiscount/cancel").gameObject;

        page_discount = transform.Find("PageDiscount").gameObject;

        grid = transform.Find("PageDiscount/window/grid");

        page_success = transform.Find("pageSucess").gameObject;

        toggle_ali = transform.Find("btnList/ali").GetComponent<Toggle>();

        toggle_weixin = transform.Find("btnList/weixin").GetComponent<Toggle>();

        bar = transform.Find("PageDiscount/Scrollbar").GetComponent<Scrollbar>();

        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.MyShopWindow.ToString());
        };

        // With an accepted discount, payment is not requested directly. The discount is checked
        // again, and DiscountState1Server issues the payment request only if it is still valid.
        EventTriggerListener.Get(btn_pay).onClick = delegate (GameObject go) {

            //检查优惠券是否可用
            if (int_discountId != -1)
            {
                MidaFenGameNet.GetInstance(null).DiscountState(int_discountId, tempInfo.productId, DiscountState1Server);
            }
            else
            {
                if(int_type == 1)
                {
                    //微信支付
                    MidaFenGameNet.GetInstance(null).WechatPayInfo(tempInfo.productId, int_discountId, WXInfoServer);
                }else
                {
                    //支付宝支付
                    MidaFenGameNet.GetInstance(null).ALiPayInfo(tempInfo.productId, int_discountId, AliInfoServer);
                }
            }
            
        };

        // Closing the success page refreshes user data; InfoServer then navigates back to the
        // shop.
        EventTriggerListener.Get(btn_close).onClick = delegate (GameObject go) {

            page_success.Hide();

            MidaFenGameNet.GetInstance(null).GetUserFeeInfo(InfoServer);
        };

        // Old items are destroyed before DiscountUse refills the grid, so reopening the page does
        // not stack entries from earlier requests.
        EventTriggerListener.Get(btn_discount).onClick = delegate (GameObject go)
        {
            grid.gameObject.DestroyChild();

            bar.value = 1;

            MidaFenGameNet.GetInstance(null).DiscountUse(tempInfo.productId, DiscountServer);
        };

        // OK does nothing until a toggle has set tempDiscount, and the server must confirm the
        // discount before it is applied.
        EventTriggerListener.Get(btn_ok).onClick = delegate (GameObject go)
        {
            if (tempDiscount != null)
            {
                MidaFenGameNet.GetInstance(null).DiscountState(tempDiscount.discountId, tempInfo.productId, DiscountStateServer);
            }

        };

        // Cancel drops only the candidate; an int_discountId accepted earlier stays in effect.
        EventTriggerListener.Get(btn_cancel).onClick = delegate (GameObject go)
        {
            page_discount.Hide();

            tempDiscount = null;
        };

        // Only a toggle turning on updates int_type, and the one turning off is ignored, so the
        // last toggle switched on decides the method.
        toggle_ali.onValueChanged.AddListener(delegate(bool isOn) {

            if (isOn)
            {
                //支付宝支付
                int_type = 2;
            }
        });

        toggle_weixin.onValueChanged.AddListener(delegate (bool isOn) {

            if (isOn)
            {
                //微信支付
                int_type = 1;
            }
        });
    }

    //初始化数据
    public void InitData(object[] param)
    {
        page_discount.Hide();

        tempDiscount = null;

        int_type = 1;

        int_discountId = -1;

        // param[0] must be a TopUpInfo; any other type throws InvalidCastException on this cast.
        tempInfo = (TopUpInfo)param[0];

        text_productName.text = tempInfo.productName;

        text_money.text = "¥" + tempInfo.money.ToString();

        text_realMoney.text = "¥" + tempInfo.money.ToString();

        text_discountName.text = string.Empty;

        // Switching off then on forces onValueChanged to fire even when the toggle was already on,
        // so the listener and toggle group see a fresh selection.
        toggle_weixin.isOn = false;

        toggle_weixin.isOn = true;

        // The wait window opened here is closed by DiscountCountServer when the count response
        // arrives.
        CommonInterface.GetInstance(null).OpenWaitWindow();

        CommonInterface.GetInstance(null).ResetWaitWindow();

        MidaFenGameNet.GetInstance(null).DiscountCount(tempInfo.productId, DiscountCountServer);
    }

    /// <summary>
    /// Fills the discount page from the server list. A response other than code 200 with message
    /// success leaves the page unchanged.
    /// </summary>
    private void DiscountServer(JsonData data)
    {
        string status = data["code"].ToString();

        string message = data["message"].ToString();

        if (status == "200" && message == "success")
        {
            var server = data["serviceInfo"];

            if (server.Count > 0)
            {
                page_discount.transform.Find("no").gameObject.Hide();

                page_discount.Show();

                // The JSON array is turned into DiscountInfo objects by serializing it back with
                // ToJson and mapping the text.
                List<DiscountInfo> disList = JsonMapper.ToObject<List<DiscountInfo>>(server.ToJson());

                for (int i = 0; i < disList.Count; i++)
                {
                    // A per-iteration local is captured, so each toggle's listener refers to its
                    // own discount rather than to the shared loop index.
                    DiscountInfo tempDisInfo = disList[i];

                    GameObject item = Resources.Load("PrefabData/discountUseItem") as GameObject;

                    GameObject discount = GameObject.Instantiate(item, grid);

                    discount.name = tempDisInfo.discountId.ToString();

                    discount.transform.Find("content").GetComponent<Text>().text = tempDisInfo.useRange;

                    discount.transform.Find("time").GetComponent<Text>().text = tempDisInfo.timeout;

                    // Type 1 writes the number into the price label and any other type into the
                    // discount label; the unused label keeps its prefab text.
                    if (disList[i].type == 1)
                    {
                        discount.transform.Find("price").GetComponent<Text>().text = disList[i].number + "元";
                    }else
                    {
                        discount.transform.Find("discount").GetComponent<Text>().text = disList[i].number + "折";
                    }

                    discount.transform.Find("residue").GetComponent<Text>().text = tempDisInfo.residuetime;

                    discount.GetComponent<Toggle>().group = grid.GetComponent<ToggleGroup>();

                    // The listener fires on every change, off as well as on, and records its own
                    // discount as the candidate.
                    discount.GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool isOn) {
                        tempDiscount = tempDisInfo;
                    });
                  }

                // Turning the first item off and then on selects it through the group and fires
                // its listener, so tempDiscount starts as the first listed discount. This runs
                // only in the non-empty branch.
                grid.GetChild(0).GetComponent<Toggle>().isOn = false;

                grid.GetChild(0).GetComponent<Toggle>().isOn = true;
            }
            else
            {
                page_discount.transform.Find("no").gameObject.Show();
            }
        }
    }

    private void DiscountCountServer(JsonData data)
    {
        // The wait window is closed before the response is checked, so it also closes on a failed
        // response.
        UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());

        string status = data["code"].ToString();

        string message = data["message"].ToString();

        if (status == "200" && message == "success")
        {
            string number = data["state"].ToString();

            // state holds the number of usable discounts, and int.Parse throws if it is not
            // integer text. A count of 0 or less hides the discount button.
            int num = int.Parse(number);

            if (num > 0)
            {
                text_discountName.text = num + "张可使用";

                btn_discount.Show();
            }else
            {
                text_discountName.text = "无可使用";

                btn_discount.Hide();
            }
        }
    }

    /// <summary>
    /// Handles validation of the candidate chosen with OK. State 1 accepts it, shows the
    /// server-computed price from number and stores its id; any other state keeps the page open and
    /// shows a toast.
    /// </summary>
    private void DiscountStateServer(JsonData data)
    {
        string status = data["code"].ToString();

        string message = data["message"].ToString();

        if (status == "200" && message == "success")
        {
            string state = data["state"].ToString();

            int num = int.Parse(state);

            if (num == 1)
            {
                string number = data["number"].ToString();

                text_realMoney.text = "¥" + number;

                //显示优惠情况
                if (tempDiscount.type == 1)
                {
                    // tempDiscount is read here, so it must still be the discount that was sent
                    // for validation. Type 1 is shown as an amount off, other types as a rate.
                    text_discountName.text = "-" + tempDiscount.number + "元";
                }else
                {
                    text_discountName.text = tempDiscount.number + "折";
                }


                int_discountId = tempDiscount.discountId;

                page_discount.Hide();
            }
            else
            {
                ToastTipFunction("当前选中优惠券不可用，请重新选择");
            }
        }
    }

    /// <summary>
    /// Re-check made just before paying. State 1 continues to the payment request for the current
    /// int_type. Otherwise the discount is dropped, the price is reset and the count is reloaded so
    /// the user can choose again.
    /// </summary>
    private void DiscountState1Server(JsonData data)
    {
        string status = data["code"].ToString();

        string message = data["message"].ToString();

        if (status == "200" && message == "success")
        {
            string state = data["state"].ToString();

            int num = int.Parse(state);

            if (num == 1)
            {
                if (int_type == 1)
                {
                    //微信支付
                    MidaFenGameNet.GetInstance(null).WechatPayInfo(tempInfo.productId, int_discountId, WXInfoServer);
                }
                else
                {
                    //支付宝支付
                    MidaFenGameNet.GetInstance(null).ALiPayInfo(tempInfo.productId, int_discountId, AliInfoServer);
                }
            }
            else
            {
                text_realMoney.text = "¥" + tempInfo.money.ToString();

                text_discountName.text = string.Empty;

                int_discountId = -1;

                MidaFenGameNet.GetInstance(null).DiscountCount(tempInfo.productId, DiscountCountServer);

                ToastTipFunction("当前选中优惠券不可用，请重新选择");
            }
        }
    }

    //支付成功列表
    private void InfoServer(JsonData data)
    {
        string status = data["code"].ToString();

        string message = data["message"].ToString();

        if (status == "200" && message == "success")
        {

            var server = data["serviceInfo"];

            // ldCoin is always copied, but the VIP fields only when vipState is 1; with another
            // state the stored vipState keeps its old value.
            int sta = int.Parse(server["vipState"].ToString());

            GameManager.Instance.userInfo.ldCoin = int.Parse(server["ldCoin"].ToString());

            if (sta == 1)
            {
                GameManager.Instance.userInfo.vipEndTime = server["vipEndTime"].ToString();

                GameManager.Instance.userInfo.vipState = sta;

                GameManager.Instance.userInfo.vipResidueTime = int.Parse(server["vipResidueTime"].ToString());
            }

            //主界面vip更改
            MsgDispatcher.SendEvent(this, WindowName.MainWindow, "VipTipsInit");

            OpenUIWindow(WindowName.MyShopWindow.ToString());
        }
    }

    private void PaySuccess(object[] param)
    {
        // Shown in response to a PaySuccess message, not from the payment request callbacks.
        page_success.Show();
    }

    //支付宝支付请求
    private void AliInfoServer(JsonData data)
    {
        string status = data["code"].ToString();

        string message = data["message"].ToString();

        if (status == "200" && message == "success")
        {
            var server = data["serviceInfo"].ToString();

            // serviceInfo goes as a string to the native AliPay call. On platforms other than
            // Android and iPhone, nothing happens after a successful response.
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidInterface.GetInstance(null).AliPay(server);

            }else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {

                IOSInterface.GetInstance(null).AliPay(server);
            }
            
        }
    }

    //微信支付请求
    private void WXInfoServer(JsonData data)
    {
        string status = data["code"].ToString();

        string message = data["message"].ToString();

        if (status == "200" && message == "success")
        {

            var server = data["serviceInfo"];

            // serviceInfo is mapped into a WechatPayInfo object for the native call, which like
            // the other handler runs only on Android or iPhone.
            WechatPayInfo payInfo = JsonMapper.ToObject<WechatPayInfo>(server.ToJson());

            if (Application.platform == RuntimePlatform.Android)
            {

                AndroidInterface.GetInstance(null).WeChatPay(payInfo);

            }else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {

                IOSInterface.GetInstance(null).WeChatPay(payInfo);
            }
        }
    }

    public void ToastTipFunction(string info, Action action = null)
    {
        // Runs as a coroutine, so the caller returns at once.
        StartCoroutine(ShowToastTip(info, action));
    }

    /// <summary>
    /// Shows the message for 2.5 seconds of scaled time, then hides and clears it before running
    /// the optional callback.
    /// </summary>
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
}
