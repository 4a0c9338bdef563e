/*
 * Lists the player's game roles in a toggle grid, lets the player pick one to use, and lets them
 * buy a locked one. OnEnable clears the per-visit lists and asks the server for roles.
 * GetGameRoleServer builds one row per role and passes each row to RoleClick, which wires its
 * toggle and buy controls. Buying goes through a shared popup (bounced) whose sure button acts on
 * the fields clickObj, id and isBuy set by the last exchange click; PurchaseRoleServer then
 * updates the player's coins and ShowSuccess flashes the success panel. Rows are destroyed in
 * OnDisable, so each opening rebuilds the grid from a fresh server reply.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfirmRoleWindow : BaseUIWindow
{
    private GameObject grid;
    private GameObject bounced;
    private GameObject btn_sure;
    private GameObject btn_dis;
    private GameObject success;
    private Sprite[] CostCoins;
    private Image n0;
    private Image n1;
    private Image n2;
    private Image n3;
    private Image n4;
    private Image n5;
    private Image tips;

    /// <summary>
    /// roleInfo and roleObj stay index-aligned, one entry per built row, and are handed together to
    /// DownloadPicture.
    /// </summary>
    private List<ConfirmRoleInfo> roleInfo = new List<ConfirmRoleInfo>();
    private List<GameObject> roleObj = new List<GameObject>();
    /// <summary>
    /// isBuy decides what the popup's sure button does: true sends a purchase, false only closes
    /// the popup.
    /// </summary>
    private bool isBuy;
    /// <summary>
    /// id and clickObj hold the role last clicked through its exchange button; the sure button acts
    /// on them, and id is -1 until such a click.
    /// </summary>
    private int id = -1;
    private GameObject clickObj;
    /// <summary>
    /// Looks up the grid and popup parts by fixed child paths, so renaming those children in the
    /// prefab breaks this window. On 1080 ratio screens the back button is shifted by the shared
    /// pos1080 offset.
    /// </summary>
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        grid = transform.Find("Window/grid").gameObject;
        bounced = transform.Find("Bunced").gameObject;
        btn_dis = transform.Find("Bunced/btn_dis").gameObject;
        btn_sure = transform.Find("Bunced/btn_sure").gameObject;
        success = transform.Find("Success").gameObject;
        tips = transform.Find("Bunced/bg/content").GetComponent<Image>();
        isBuy = false;
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
            transform.Find("Btn_Back").localPosition -= Singleton<WindowManager>.Instance.pos1080;
    }
    private void OnEnable()
    {
        // The lists are cleared before each request so their indexes match only the rows built
        // from this reply.
        roleInfo.Clear();
        roleObj.Clear();
        MidaFenGameNet.GetInstance(null).GetGameRole(GetGameRoleServer);
    }

    void Start()
    {
        RegisterEventClick("Btn_Back", delegate (GameObject go) { OpenUIWindow(WindowName.ConfirmWindow.ToString()); }, false);
    }
    private void OnDisable()
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink during the
        // loop and every row is removed.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
    }
    //角色信息
    private void GetGameRoleServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Both code "200" and message "success" are required; any other reply leaves the grid
        // empty.
        if (code == "200" && message == "success")
        {
            JsonData temp1 = data["gameRole"];
            List<ConfirmRoleInfo> gameRoleMsg = JsonMapper.ToObject<List<ConfirmRoleInfo>>(temp1.ToJson());
            if (gameRoleMsg.Count > 0)
            {
                GameObject tempObj = null;
                for (int i = 0; i < gameRoleMsg.Count; i++)
                {
                    ConfirmRoleInfo info = new ConfirmRoleInfo();
                    info = gameRoleMsg[i];
                    // Paths are built from the role id, e.g. id 7 gives 7.png for photo and 7w.png
                    // for photoDisplay; each field is set only when its local file exists and
                    // otherwise keeps the value mapped from the reply.
                    string url = "file:///" + Singleton<AliYunDownload>.Instance.RolePicPath + info.id + ".png";
                    string urlLight = "file:///" + Singleton<AliYunDownload>.Instance.RolePicPath + info.id + "w.png";
                    if (FileTool.IsExistFile(Singleton<AliYunDownload>.Instance.RolePicPath + info.id + ".png"))
                        info.photo = url;
                    if (FileTool.IsExistFile(Singleton<AliYunDownload>.Instance.RolePicPath + info.id + "w.png"))
                        info.photoDisplay = urlLight;

                    GameObject prefab = Resources.Load("Ele/RoleData") as GameObject;
                    GameObject obj = Instantiate(prefab, grid.transform);
                    obj.name = gameRoleMsg[i].name;
                    roleInfo.Add(info);
                    roleObj.Add(obj);
                    // type picks the price badges: 0 shows cost with coin, 1 shows cost with gold,
                    // and any other value shows only free.
                    if (info.type == 0)
                    {
                        obj.transform.Find("gold").gameObject.SetActive(false);
                        obj.transform.Find("free").gameObject.SetActive(false);
                        obj.transform.Find("cost").gameObject.SetActive(true);
                        obj.transform.Find("coin").gameObject.SetActive(true);

                    }
                    else if (info.type == 1)
                    {
                        obj.transform.Find("gold").gameObject.SetActive(true);
                        obj.transform.Find("free").gameObject.SetActive(false);
                        obj.transform.Find("cost").gameObject.SetActive(true);
                        obj.transform.Find("coin").gameObject.SetActive(false);
                    }
                    else
                    {
                        obj.transform.Find("gold").gameObject.SetActive(false);
                        obj.transform.Find("free").gameObject.SetActive(true);
                        obj.transform.Find("cost").gameObject.SetActive(false);
                        obj.transform.Find("coin").gameObject.SetActive(false);
                    }
                    // Digit images are listed from num5 down to num0 before SetSpriteNumber draws
                    // costMoney with the RoleNum sprites; costMoney must parse as an int or
                    // int.Parse throws.
                    List<Image> CostList = new List<Image>();
                    n0 = obj.transform.Find("cost/num0").GetComponent<Image>();
                    n1 = obj.transform.Find("cost/num1").GetComponent<Image>();
                    n2 = obj.transform.Find("cost/num2").GetComponent<Image>();
                    n3 = obj.transform.Find("cost/num3").GetComponent<Image>();
                    n4 = obj.transform.Find("cost/num4").GetComponent<Image>();
                    n5 = obj.transform.Find("cost/num5").GetComponent<Image>();
                    CostList.Add(n5);
                    CostList.Add(n4);
                    CostList.Add(n3);
                    CostList.Add(n2);
                    CostList.Add(n1);
                    CostList.Add(n0);
                    MacroMethod.SetSpriteNumber(int.Parse(info.costMoney), CostList, Singleton<MusicGameManager>.Instance.RoleNum);
                    RoleClick(obj, info);
                    // The row whose statues is 1 is remembered for selection; if several rows have
                    // it, the last one wins.
                    if (info.statues == 1)
                    {
                        tempObj = obj;
                    }
                }
                // Picture loading runs as two chained calls, and only after both finish is the
                // remembered row's toggle turned on, which fires the listener set in RoleClick
                // (for an owned role this sends RoleUse).
                DownloadPicture.GetInstance(null).LoadLocalRolePic(roleInfo, roleObj, () =>
                {
                    DownloadPicture.GetInstance(null).LoadLocalRolePic(roleInfo, () =>
                    {
                        if (tempObj != null)
                        {
                            tempObj.GetComponent<Toggle>().isOn = true;
                        }
                    }, null);
                });
            }
        }
    }
    //点击按钮
    private void RoleClick(GameObject obj, ConfirmRoleInfo info)
    {
        // Adds a Toggle only when the prefab lacks one, then joins the grid's ToggleGroup, so
        // turning one row on turns the previous one off and runs its off branch.
        if (obj.GetComponent<Toggle>() == null)
            obj.AddComponent<Toggle>();
        obj.GetComponent<Toggle>().group = grid.GetComponent<ToggleGroup>();
        GameObject Trade = obj.transform.Find("exchange").gameObject;
        // isLock 0 means the role is owned: the row shows get, and selecting it shows light and
        // use and tells the server to use the role.
        if (info.isLock == 0)
        {
            Trade.SetActive(false);
            obj.transform.Find("get").gameObject.SetActive(true);
            obj.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    obj.transform.Find("light").gameObject.SetActive(true);
                    obj.transform.Find("use").gameObject.SetActive(true);
                    MidaFenGameNet.GetInstance(null).RoleUse(info.id, RoleUseServer);
                }
                else
                {
                    obj.transform.Find("light").gameObject.SetActive(false);
                    obj.transform.Find("use").gameObject.SetActive(false);
                }
            });
        }
        else
        {
            Trade.gameObject.SetActive(true);
            obj.transform.Find("get").gameObject.SetActive(false);
            obj.transform.Find("use").gameObject.SetActive(false);
            // Selecting a locked row does not use it; it opens the popup with the use tip and a
            // single centred sure button, and isBuy false makes that button just close the popup.
            obj.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    bounced.SetActive(true);
                    btn_dis.SetActive(false);
                    ShowTip("roleTip/use");
                    btn_sure.transform.localPosition = new Vector3(0, -209);
                    isBuy = false;
                }
            });
            // The exchange button opens the popup and compares gameCoin with costMoney. For
            // example, 500 coins against a cost of 300 shows the confirm tip with both buttons,
            // moves sure to x 184 and sets isBuy; 200 coins shows the coin or gold tip with only
            // sure. For type 2 without enough coins no tip sprite is chosen, and types outside 0
            // to 2 leave the tip and isBuy unchanged.
            EventTriggerListener.Get(Trade).onClick = (GameObject go) =>
            {
                bounced.SetActive(true);
                if (info.type == 0 || info.type == 1 || info.type == 2)
                {
                    if (Singleton<GameManager>.Instance.userInfo.gameCoin >= int.Parse(info.costMoney))
                    {
                        ShowTip("roleTip/dui");
                        btn_dis.SetActive(true);
                        btn_sure.transform.localPosition = new Vector3(184, -209);
                        isBuy = true;
                    }
                    else
                    {
                        if (info.type == 0)
                        {
                            ShowTip("roleTip/coin");
                        }
                        else if (info.type==1)
                        {
                            ShowTip("roleTip/gold");
                        }
                        btn_dis.SetActive(false);
                        btn_sure.transform.localPosition = new Vector3(0, -209);
                        isBuy = false;
                    }
                }
                // Stored in fields because the sure button handler is shared by all locked rows.
                clickObj = obj;
                id = info.id;
            };
            // Assigning onClick replaces any earlier handler, so only the one from the last locked
            // row stays; it still serves every row because it reads clickObj and id rather than
            // its own closure.
            EventTriggerListener.Get(btn_sure).onClick = (GameObject go) =>
            {
                if (isBuy)
                {
                    // On purchase the row switches to get at once, before the server replies, and
                    // its toggle listeners are replaced with the owned-role behaviour.
                    clickObj.transform.Find("exchange").gameObject.SetActive(false);
                    clickObj.transform.Find("get").gameObject.SetActive(true);
                    MidaFenGameNet.GetInstance(null).PurchaseRole(id, PurchaseRoleServer);
                    clickObj.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                    // Copies the fields into locals so the new listener keeps this row and id
                    // after a later exchange click changes clickObj and id.
                    GameObject boughtObj = clickObj;
                    int boughtId = id;
                    clickObj.GetComponent<Toggle>().onValueChanged.AddListener((value2) =>
                    {
                        if (value2)
                        {
                            boughtObj.transform.Find("light").gameObject.SetActive(true);
                            boughtObj.transform.Find("use").gameObject.SetActive(true);
                            MidaFenGameNet.GetInstance(null).RoleUse(boughtId, RoleUseServer);
                        }
                        else
                        {
                            boughtObj.transform.Find("light").gameObject.SetActive(false);
                            boughtObj.transform.Find("use").gameObject.SetActive(false);
                        }
                    });
                }
                else
                {
                    // When not buying, the sure button only closes the popup and clears the tip.
                    GameObjectExtension.Hide(bounced);
                    tips.sprite = null;
                    isBuy = true;

                }
            };
            EventTriggerListener.Get(btn_dis).onClick = (GameObject go) =>
            {
                GameObjectExtension.Hide(bounced);
                tips.sprite = null;
            };
        }
    }
    //展示tip
    private void ShowTip(string tipname)
    {
        // Loads the tip from Resources under Image/, e.g. roleTip/coin loads Image/roleTip/coin,
        // and resizes the image to the sprite.
        tips.sprite = Resources.Load<Sprite>("Image/" + tipname);
        tips.SetNativeSize();
    }
    //隐藏tip
    private void HidTip()
    {
        // Swaps the popup for the success panel and clears the tip sprite.
        GameObjectExtension.Hide(bounced);
        GameObjectExtension.Show(success);
        tips.sprite = null;
    }

    //购买角色
    private void PurchaseRoleServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // Balances come from the reply: gameCoin is taken as is, and sum becomes goldCoin,
            // clamped so that e.g. -5 is stored as 0.
            Singleton<GameManager>.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            int goldCoin = int.Parse(data["sum"].ToString());
            if (goldCoin < 0)
                goldCoin = 0;
            Singleton<GameManager>.Instance.userInfo.goldCoin = goldCoin;
            StartCoroutine(ShowSuccess());
        }
    }
    IEnumerator ShowSuccess()
    {
        HidTip();
        // WaitForSeconds counts scaled time, so the success panel stays up for one second of game
        // time.
        yield return new WaitForSeconds(1);
        GameObjectExtension.Hide(success);

    }
    //使用角色
    private void RoleUseServer(JsonData data)
    {
        // The reply is checked but changes nothing on success or failure; the row's light and use
        // marks were already set when its toggle turned on.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
        }
    }
}
