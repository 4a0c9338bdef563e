/*
 * Paged order history list. Each enable empties the grid, resets paging and requests page 1.
 * InfoServer turns each order in a reply into an orderItem prefab and raises currentPage, and a
 * drag that ends with the scrollbar at the bottom asks for the next page while currentPage is no
 * more than sumPage. An empty first page shows noWindow instead.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System.Collections.Generic;

public class OrderformWindow : BaseUIWindow
{
    private Transform window;
    private Transform grid;
    private Transform bar;
    private GameObject btn_back;
    private GameObject noWindow;
    /// <summary>
    /// Next page to request, starting at 1; sumPage stays 0 until the first reply, so no drag
    /// request goes out before then.
    /// </summary>
    private int currentPage;
    private int sumPage;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        currentPage = 1;
        sumPage = 0;
        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        btn_back = transform.Find("Btn_Back").gameObject;
        noWindow = transform.Find("noWindow").gameObject;
        EventTriggerListener.Get(btn_back).onClick = go =>
        {
            OpenUIWindow(WindowName.MyShopWindow.ToString());
        };
        EventTriggerListener.Get(window.gameObject).my_DragEnd = go =>
        {
            // requestPage pins the page asked for; if two drags send the same page, only the first
            // reply matches currentPage and the other is dropped.
            if (bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
            {
                Debug.LogError(currentPage + "##" + sumPage);
                int requestPage = currentPage;
                MidaFenGameNet.GetInstance().GetOrderformInfo(requestPage, data => { if (requestPage == currentPage) InfoServer(data); });
            }
        };
    }

    void OnEnable()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during this loop
        // and indexing by i reaches every child.
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        currentPage = 1;
        sumPage = 0;
        bar.GetComponent<Scrollbar>().value = 1f;
        // The reply is accepted only while currentPage is still 1, so a late page 1 reply is not
        // appended twice.
        MidaFenGameNet.GetInstance().GetOrderformInfo(1, data => { if (currentPage == 1) InfoServer(data); });
    }

    void InfoServer(JsonData data)
    {
        string codeValue = data["code"].ToString();
        string messageValue = data["message"].ToString();
        if (codeValue == "200" && messageValue == "success")
        {
            JsonData infoData = data["serviceInfo"];
            if (infoData.Count > 0)
            {
                noWindow.Hide();
                List<OrderformInfo> tempInfo = JsonMapper.ToObject<List<OrderformInfo>>(infoData.ToJson());
                sumPage =int.Parse( data["sumPage"].ToString());
                for (int i = 0; i < tempInfo.Count; i++)
                {
                    CreatPrefab(tempInfo[i], grid);
                }
                currentPage++;
            }
            else if (currentPage == 1)
            {
                // An empty page after the first leaves the list as it is; noWindow marks only an
                // empty first page.
                noWindow.Show();
            }
        }
    }

    void CreatPrefab(OrderformInfo tempInfo, Transform par)
    {
        GameObject prefab = Resources.Load("PrefabData/orderItem") as GameObject;
        GameObject item = GameObject.Instantiate(prefab, par) as GameObject;
        item.name = tempInfo.orderformId.ToString();
        item.transform.Find("time").GetComponent<Text>().text = tempInfo.orderTime;
        item.transform.Find("name").GetComponent<Text>().text = tempInfo.name;
        item.transform.Find("money").GetComponent<Text>().text = tempInfo.money.ToString();
        // States 1 to 3 map to fixed labels; any other state leaves the prefab's text.
        switch (tempInfo.state)
        {
            case 1:
                item.transform.Find("state").GetComponent<Text>().text = "已支付";
                break;
            case 2:
                item.transform.Find("state").GetComponent<Text>().text = "未支付";
                break;
            case 3:
                item.transform.Find("state").GetComponent<Text>().text = "已过期";
                break;
        }
        // payType 1 gets one payment label and every other value gets the second.
        if (tempInfo.payType == 1)
        {
            item.transform.Find("type").GetComponent<Text>().text = "支付宝";
        }
        else
        {
            item.transform.Find("type").GetComponent<Text>().text = "微信";
        }
    }
}
