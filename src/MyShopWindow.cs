/*
 * Shop screen with four tabbed pages: top-up packages, memberships, goods and discount coupons.
 * Each tab toggle hides every page and shows its own. If that tab's cached list is empty, the
 * toggle clears the old items and asks MidaFenGameNet for data. The matching *Server callback
 * checks for code 200 and message success, then creates one prefab per entry. Goods and coupons
 * are paged: each page with entries raises a page counter, and a drag that ends at the bottom of
 * the list requests the next page until the counter passes the server's sumPage. OnEnable empties
 * all caches and resets the counters, so each opening fetches again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;

public class MyShopWindow : BaseUIWindow
{
    #region 组件
    private Transform grid;
    private Transform bar;
    private Transform tra_discountGrid;
    private Transform tra_discountBar;
    private GameObject page_topup,page_vip;
    private GameObject window;
    private GameObject page_discount;
    private GameObject discountWindow;
    private GameObject back;
    private GameObject btn_orderform;
    private Toggle toggle_topup, toggle_vip, toggle_buy,toggle_discount;
    /// <summary>
    /// Pages hidden by HideAllPage, filled once in Awake in the order top-up, VIP, goods, discount.
    /// </summary>
    private List<GameObject> pageList;
    /// <summary>
    /// Holds only the goods items made by the latest GoodsServer call, matched by index to that
    /// page's TopUpInfo list for picture loading.
    /// </summary>
    private List<GameObject> goodsGameList;
    /// <summary>
    /// topupList and vipPayList are replaced whole by one response, while goodsInfoList and
    /// discountList grow page by page; an empty list makes its tab fetch again when selected, a
    /// non-empty one makes it reuse what is shown.
    /// </summary>
    private List<TopUpInfo> topupList;
    private List<TopUpInfo> vipPayList;
    private List<TopUpInfo> goodsInfoList;
    private List<DiscountInfo> discountList;
    #endregion
    /// <summary>
    /// Next goods page to request; it starts at 1 and goes up only after a page with entries
    /// arrives. With sumPage 3, pages 1 to 3 load and currentPage ends at 4, which stops further
    /// requests.
    /// </summary>
    private int currentPage ;
    /// <summary>
    /// Total goods pages reported by the server; it stays 0 until the first page arrives, so the
    /// drag-end handler requests nothing before then.
    /// </summary>
    private int sumPage;
    /// <summary>
    /// Same scheme as currentPage and sumPage, applied to the discount list.
    /// </summary>
    private int discountPage;
    private int discountSumPage;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        currentPage = 1;
        discountPage = 1;
        sumPage = 0;
        discountSumPage = 0;
        // The lists are created here because OnEnable, which Unity calls after Awake, clears them
        // and would fail on null.
        pageList = new List<GameObject>();
        goodsGameList = new List<GameObject>();
        topupList = new List<TopUpInfo>();
        vipPayList = new List<TopUpInfo>();
        goodsInfoList = new List<TopUpInfo>();
        discountList = new List<DiscountInfo>();
        grid = transform.Find("window/grid");
        bar = transform.Find("window/bar");
        tra_discountGrid = transform.Find("PageDiscount/grid");
        tra_discountBar = transform.Find("PageDiscount/Scrollbar");
        // discountWindow and page_discount both point at PageDiscount: one takes the drag-end
        // handler, the other sits in pageList.
        discountWindow = transform.Find("PageDiscount").gameObject;
        window = transform.Find("window").gameObject;
        back = transform.Find("Btn_Back").gameObject;
        toggle_topup = transform.Find("Btn/TopUp").GetComponent<Toggle>();
        toggle_vip = transform.Find("Btn/VIP").GetComponent<Toggle>();
        toggle_buy = transform.Find("Btn/Buy").GetComponent<Toggle>();
        toggle_discount = transform.Find("Btn/Discount").GetComponent<Toggle>();
        page_vip = transform.Find("PageVIP").gameObject;
        page_topup = transform.Find("PageTopUp").gameObject;
        page_discount = transform.Find("PageDiscount").gameObject;
        btn_orderform = transform.Find("OrderForm").gameObject;
        // HideAllPage walks this list, so a page left out of it would stay visible beside the
        // others.
        pageList.Add(page_topup);
        pageList.Add(page_vip);
        pageList.Add(window);
        pageList.Add(page_discount);
        EventTriggerListener.Get(back).onClick = go =>
        {
            OpenUIWindow(WindowName.MainWindow.ToString());
        };
        EventTriggerListener.Get(btn_orderform).onClick = go =>
        {
            OpenUIWindow(WindowName.OrderformWindow.ToString());
        };
        // Each toggle acts only when switched on; its off event does nothing.
        toggle_topup.onValueChanged.AddListener((isOn) =>
        {
            if (isOn == true)
            {
                HideAllPage();
                page_topup.Show();
                // Scrollbar value 1 is the top, so the top-up list opens at its start.
                page_topup.transform.Find("Scrollbar").GetComponent<Scrollbar>().value = 1;
                if (topupList.Count == 0)
                {
                    // Old items under PageTopUp are destroyed before the request so the response's
                    // items do not pile onto an earlier set.
                    page_topup.transform.Find("PageTopUp").gameObject.DestroyChild();
                    MidaFenGameNet.GetInstance().GetTopupInfo(1, TopupServer);
                }
            }

        });
        toggle_vip.onValueChanged.AddListener((isOn) =>
        {
            if (isOn == true)
            {
                HideAllPage();
                page_vip.Show();
                if (vipPayList.Count == 0)
                {
                    // VIP items are children of page_vip itself, so everything under it is
                    // cleared.
                    page_vip.DestroyChild();
                    MidaFenGameNet.GetInstance().GetTopupInfo(2, VipPayServer);
                }
            }

        });

        toggle_buy.onValueChanged.AddListener((isOn) =>
        {
            if (isOn == true)
            {
                HideAllPage();
                window.Show();
                // Cached goods are reused and only the scroll position returns to the top;
                // otherwise the grid is emptied and page 1 requested.
                if (goodsInfoList.Count > 0)
                {
                    bar.GetComponent<Scrollbar>().value = 1;
                }
                else
                {
                    grid.gameObject.DestroyChild();
                    // The response is used only while currentPage is still 1; if another page 1
                    // reply has already advanced it, this one is dropped instead of duplicating
                    // items.
                    MidaFenGameNet.GetInstance().GetGoodsInfo(1, data => { if (currentPage == 1) GoodsServer(data); });
                }
            }

        });
        toggle_discount.onValueChanged.AddListener((isOn) =>
        {
            if (isOn == true)
            {
                HideAllPage();
                page_discount.Show();
                if (discountList.Count > 0)
                {
                    tra_discountBar.GetComponent<Scrollbar>().value = 1;
                }
                else
                {
                    tra_discountGrid.gameObject.DestroyChild();
                    MidaFenGameNet.GetInstance().DiscountInfo(1, data => { if (discountPage == 1) DiscountServer(data); });
                }
            }
        });
        //滑动到底时，加载下一页
        EventTriggerListener.Get(window).my_DragEnd = go =>
        {
            // Scrollbar value 0 means the list is at its bottom. requestPage pins the page asked
            // for: if two drags fire before a reply, both ask for the same page, the first reply
            // advances currentPage and the second no longer matches, so it is dropped.
            if (bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
            {
                int requestPage = currentPage;
                MidaFenGameNet.GetInstance().GetGoodsInfo(requestPage, data => { if (requestPage == currentPage) GoodsServer(data); });
            }
        };
        EventTriggerListener.Get(discountWindow).my_DragEnd = go =>
        {
            // Same bottom-of-list paging as the goods page, using the discount counters.
            if (tra_discountBar.GetComponent<Scrollbar>().value == 0 && discountPage <= discountSumPage)
            {
                int requestPage = discountPage;
                MidaFenGameNet.GetInstance().DiscountInfo(requestPage, data => { if (requestPage == discountPage) DiscountServer(data); });
            }
        };
    }


    void OnEnable()
    {
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.MyShopWindow;
        // Emptying the caches makes the tab selected below fetch again instead of reusing items
        // from an earlier opening.
        topupList.Clear();
        vipPayList.Clear();
        goodsInfoList.Clear();
        discountList.Clear();
        page_discount.transform.Find("no").gameObject.Hide();
        // Also empties DownloadPicture's goodsPic collection alongside the goods list.
        DownloadPicture.GetInstance().goodsPic.Clear();
        discountPage = 1;
        discountSumPage = 0;
        currentPage = 1;
        sumPage = 0;
        // On WebGL only the goods tab remains. Setting isOn to false and then true makes the
        // toggle raise its on event even if it was already on, because a Toggle does not notify
        // when set to its current value.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            toggle_topup.gameObject.Hide();
            toggle_vip.gameObject.Hide();
            toggle_discount.gameObject.Hide();
            toggle_buy.isOn = false;
            toggle_buy.isOn = true;
        }
        else
        {
            // bool_openDiscount makes the discount tab the starting page; otherwise the top-up tab
            // opens.
            if (Singleton<GameManager>.Instance.bool_openDiscount == true)
            {
                toggle_discount.isOn = false;
                toggle_discount.isOn = true;
            }
            else
            {
                toggle_topup.isOn = false;
                toggle_topup.isOn = true;
            }
        }
    }

    private void HideAllPage()
    {
        for (int i = 0; i < pageList.Count; i++)
        {
            pageList[i].Hide();
        }
    }

    /// <summary>
    /// 充值
    /// </summary>
    /// <param name="data"></param>
    void TopupServer(JsonData data)
    {
        // A reply other than code 200 with message success, or one with an empty serviceInfo,
        // leaves the page untouched. Top-up has no paging, so the list is replaced, not appended.
        string codeValue = data["code"].ToString();
        string messageValue = data["message"].ToString();
        if (codeValue == "200" && messageValue == "success")
        {
            JsonData infoData = data["serviceInfo"];
            if (infoData.Count > 0)
            {
                topupList = JsonMapper.ToObject<List<TopUpInfo>>(infoData.ToJson());
                for (int i = 0; i < topupList.Count; i++)
                {
                    GameObject prefab = Resources.Load("PrefabData/topupItem") as GameObject;
                    // Items go under the PageTopUp child, the same node the toggle clears before
                    // the request.
                    GameObject goodsItem = GameObject.Instantiate(prefab, page_topup.transform.Find("PageTopUp")) as GameObject;
                    // A message of 1 shows the item's tip marker; any other value hides it.
                    if (topupList[i].message == "1")
                    {
                        goodsItem.transform.Find("tip").gameObject.Show();
                    }
                    else
                    {
                        goodsItem.transform.Find("tip").gameObject.Hide();
                    }
                    goodsItem.transform.Find("ldCoin").GetComponent<Text>().text = topupList[i].productCount.ToString();
                    goodsItem.transform.Find("money").GetComponent<Text>().text = "¥" + topupList[i].money;
                    // tempInt copies i because a for loop shares one variable across iterations;
                    // without the copy every click handler would read the final count and index
                    // past the list.
                    int tempInt = i;
                    // On WebGL items get no click handler, so no pay window opens from them.
                    if (Application.platform != RuntimePlatform.WebGLPlayer)
                    {
                        RegisterButtonClick(goodsItem, () =>
                        {
                            OpenUIWindow(WindowName.PayWindow.ToString());
                            MsgDispatcher.SendEvent(this, WindowName.PayWindow, "InitData", topupList[tempInt]);
                        }, true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 会员支付
    /// </summary>
    /// <param name="data"></param>
    void VipPayServer(JsonData data)
    {
        string codeValue = data["code"].ToString();
        string messageValue = data["message"].ToString();
        if (codeValue == "200" && messageValue == "success")
        {
            JsonData infoData = data["serviceInfo"];
            if (infoData.Count > 0)
            {
                vipPayList = JsonMapper.ToObject<List<TopUpInfo>>(infoData.ToJson());
                for (int i = 0; i < vipPayList.Count; i++)
                {
                    GameObject prefab = Resources.Load("PrefabData/vipItem") as GameObject;
                    GameObject goodsItem = GameObject.Instantiate(prefab, page_vip.transform) as GameObject;
                    // Each item's image is loaded from Resources at Image/Shop/ followed by
                    // productPic.
                    goodsItem.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Shop/" + vipPayList[i].productPic);
                    goodsItem.transform.Find("money").GetComponent<Text>().text = "¥" + vipPayList[i].money;
                    int tempInt = i;
                    if (Application.platform != RuntimePlatform.WebGLPlayer)
                    {
                        RegisterButtonClick(goodsItem, () =>
                        {
                            OpenUIWindow(WindowName.PayWindow.ToString());
                            MsgDispatcher.SendEvent(this, WindowName.PayWindow, "InitData", vipPayList[tempInt]);
                        }, true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 商品
    /// </summary>
    /// <param name="data"></param>
    void GoodsServer(JsonData data)
    {
        string codeValue = data["code"].ToString();
        string messageValue = data["message"].ToString();
        if (codeValue == "200" && messageValue == "success")
        {
            JsonData infoData = data["serviceInfo"];
            if (infoData.Count > 0)
            {
                // Cleared on each page so LoadGoodsPic gets only this page's items, index-aligned
                // with tempInfo, while goodsInfoList keeps every page.
                goodsGameList.Clear();
                List<TopUpInfo> tempInfo = JsonMapper.ToObject<List<TopUpInfo>>(infoData.ToJson());
                goodsInfoList.AddRange(tempInfo);
                // sumPage is read from every reply, so the latest value bounds the drag-end
                // paging.
                sumPage = int.Parse(data["sumPage"].ToString());
                for (int i = 0; i < tempInfo.Count; i++)
                {
                    GameObject prefab = Resources.Load("PrefabData/goodsItem") as GameObject;
                    GameObject goodsItem = GameObject.Instantiate(prefab, grid) as GameObject;
                    goodsItem.name = tempInfo[i].productId.ToString();
                    int tempInt = i;
                    RegisterButtonClick(goodsItem, () =>
                    {
                        // A click opens the entry's productName value as a URL.
                        Application.OpenURL(tempInfo[tempInt].productName);
                    }, true);
                    goodsGameList.Add(goodsItem);
                }
                DownloadPicture.GetInstance().LoadGoodsPic(tempInfo, null, goodsGameList);
                // Raised only after a non-empty page, so an empty reply leaves the counter in
                // place and the next drag asks for the same page again.
                currentPage++;
            }
        }
    }
    /// <summary>
    /// Builds one coupon item per entry of a discount page and appends them to the grid, with the
    /// same paging rules as GoodsServer; the no-data marker shows only when the first page comes
    /// back empty.
    /// </summary>
    void DiscountServer(JsonData data)
    {
        string codeValue = data["code"].ToString();
        string messageValue = data["message"].ToString();
        if (codeValue == "200" && messageValue == "success")
        {
            JsonData infoData = data["serviceInfo"];
            if (infoData.Count > 0)
            {
                // Any arriving coupon hides the no-data marker.
                page_discount.transform.Find("no").gameObject.Hide();
                List<DiscountInfo> tempInfo = JsonMapper.ToObject<List<DiscountInfo>>(infoData.ToJson());
                discountList.AddRange(tempInfo);
                discountSumPage = int.Parse(data["sumPage"].ToString());
                for (int i = 0; i < tempInfo.Count; i++)
                {
                    GameObject prefab = Resources.Load("PrefabData/discountItem") as GameObject;
                    GameObject discountItem = GameObject.Instantiate(prefab, tra_discountGrid) as GameObject;
                    discountItem.name = tempInfo[i].discountId.ToString();
                    discountItem.transform.Find("content").GetComponent<Text>().text = tempInfo[i].useRange;
                    discountItem.transform.Find("time").GetComponent<Text>().text = tempInfo[i].timeout;
                    // type 1 writes the number into the price text with one unit suffix; any other
                    // type writes it into the discount text with the other suffix, and the unused
                    // text keeps its prefab content.
                    if (tempInfo[i].type == 1)
                    {
                        discountItem.transform.Find("price").GetComponent<Text>().text = tempInfo[i].number + "元";
                    }
                    else
                    {
                        discountItem.transform.Find("discount").GetComponent<Text>().text = tempInfo[i].number + "折";
                    }
                    // residuetime also carries the status: two fixed strings grey the item and
                    // show the timeout or use marker, and any other value is shown as the
                    // remaining time on a white item.
                    if (tempInfo[i].residuetime == "已过期")
                    {
                        discountItem.transform.Find("discount").GetComponent<Text>().color = Color.gray;
                        discountItem.transform.Find("price").GetComponent<Text>().color = Color.gray;
                        discountItem.GetComponent<Image>().color = MacroPara.ButtonColor;
                        discountItem.transform.Find("timeout").gameObject.Show();
                    }
                    else if (tempInfo[i].residuetime == "已使用")
                    {
                        discountItem.transform.Find("discount").GetComponent<Text>().color = Color.gray;
                        discountItem.transform.Find("price").GetComponent<Text>().color = Color.gray;
                        discountItem.GetComponent<Image>().color = MacroPara.ButtonColor;
                        discountItem.transform.Find("use").gameObject.Show();
                    }
                    else
                    {
                        discountItem.GetComponent<Image>().color = Color.white;
                        discountItem.transform.Find("residue").GetComponent<Text>().text = tempInfo[i].residuetime;
                    }
                }
                discountPage++;
            }
            else if (discountPage == 1)
            {
                page_discount.transform.Find("no").gameObject.Show();
            }
        }
    }

    public override void ResetWindow()
    {
        
    }
}
