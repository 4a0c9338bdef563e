/*
 * Drives the main menu screen. Awake finds each child object by hierarchy path once, wires click
 * and toggle handlers through ButtonClickInit and registers the LoginOut, VipTipsInit and
 * ReFreshUserInfo events. OnEnable then rebuilds the shown state from the shared GameManager every
 * time the screen appears. User data, VIP state and the sound, beat, background and tone-module
 * settings all live on GameManager; toggle handlers write changes there and persist them via
 * WriteSetVoiceLocal. MidaFenGameNet server callbacks drive the discount badge and a notice ticker
 * that re-requests messages after its last item, so it keeps cycling.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using LitJson;
using System;




public partial class MainWindow : BaseUIWindow
{
    private GameObject dailyTask;                  //每日任务按钮
    private GameObject shop;                       //店铺按钮
    private GameObject freetrial;                  //免费体验按钮
    private GameObject useDirect;                  // 快速使用按钮
    private GameObject teaTrain;                  // 老师培训按钮
    private GameObject myresult;                   // 我的成就按钮
    private GameObject collect;                     // 我的收藏按钮
    private GameObject myinvitation;              // 我的邀请按钮
    private GameObject benefits;                  // 学习福利按钮
                                                  //模块
    private GameObject pop;                        // 流行模块
    private GameObject course;                     // 课程模块
    private GameObject basicskill;                // 基础能力模块
    private GameObject wisdomClass;                // 智慧课堂模块
    private GameObject showPart;                // 才艺模块
                                                  //图片框架
    private GameObject btn_frame;                   //人物框
    private Text text_userName;                     //用户名
    private Text MidafenCoin;                       //绿动币
    private Text integral;                         //积分
    private Text text_level;                         //等级
    private Text text_percent;                       //进度百分比
    private Image image_process;                      //进度条
    private GameObject midafenFrame;                // 绿动币框
    private GameObject integralFrame;              // 积分框
    private GameObject levelFrame;                 // 等级进度条框
                                                   //按钮
    private GameObject btn_notice;                // 公告按钮
    private GameObject btn_set;                   // 设置按钮
    private GameObject toggle_voiceSet;             // 声音开关
    private GameObject object_bounced;               //弹框
    private GameObject btn_discount;                 // 优惠类别与折扣类型
    private GameObject btn_perform;                   // 演奏审核按钮
    private GameObject btn_vip;                       // 会员按钮
    private GameObject text_vipTime;                // 会员剩余时间
    private GameObject btn_bounced;                  // 收回弹框按钮
    private GameObject object_setBg;                  //设置界面背景
    private GameObject object_connect;               //客服界面背景
    private GameObject object_tipBg;                 //退出账户界面背景
    private GameObject object_moduleBG ;             //声音模式背景
    private GameObject object_bgSet;                 //背景设置界面背景
    private GameObject object_beatSet;               //节拍设置界面背景
    private GameObject btn_ExitAccount;              // 退出账户按钮
    private GameObject btn_module;                    // 模式按钮
    private GameObject btn_bgSet;                     // 背景设置按钮
    private GameObject btn_customer;                  // 联系客服按钮
    private GameObject btn_exit;                     // 退出游戏按钮
    private GameObject btn_beatSet;                  // 节拍设置
    private GameObject btn_bluetooth;                 // 连接蓝牙音箱
    private GameObject btn_drumSet;                 // 打击键位设置
    private GameObject btn_close;                     // 连接方式界面关闭
    private GameObject btn_sure;                      //退出账户确认按钮  
    private GameObject moduleClose;                   //  音色模式界面关闭
    private GameObject toggle_module1;                 //标准模式
    private GameObject toggle_module2;                //精准模式
    private GameObject toggle_module3;                 //高效混合模式
    private GameObject btn_define;                    //自定义模式
    private GameObject bgClose;                      // 背景设置界面关闭
    private GameObject bgParent;                     //背景父物体
    private GameObject object_correct;               //打折显示
    private GameObject beatClose;                    // 节拍设置界面关闭
    private GameObject toggle_beat1;                  //拍数1
    private GameObject toggle_beat2;                  //拍数2
    private GameObject object_mark;
    private GameObject object_tip;                   //点击绿动币和积分显示tip
    private GameObject object_coin1;                    //积分文字
    private GameObject btn_okTip;                       //tip界面确认按钮
    private Text text_mid;                                //公告1
    private Text text_up;                                 //公告2
    private Text text_down;                               //公告3
    private Text text_coin;                               //绿动币个数
    private Text text_coin1;                               //积分个数
    private Image image_headPic;                          //头像图片

    private GameManager gameManager;
    private GameObject btn_weixin;
    private GameObject btn_phone;
    private GameObject btn_closeHelp;
    private GameObject object_help;
    private GameObject btn_delaySet;
    private GameObject btn_serve;
    /// <summary>
    /// Static, so the ticker position is shared by every MainWindow instance and survives a disable
    /// and re-enable. MessageServer resets it to 0 whenever a fresh list arrives, and ShowMessage
    /// advances it by one per notice.
    /// </summary>
    static int int_indexMessage = 0;                    //公告滚动信息下标

    /// <summary>
    /// Maps numeric keys to target windows. Awake fills it with three entries, and since
    /// Dictionary.Add throws on a repeated key, those keys must stay distinct. Keys 102 and 14 are
    /// the same numbers the course and pop buttons pass to SetCurrentSongInfo.
    /// </summary>
    private Dictionary<int, WindowName> btnDic = new Dictionary<int, WindowName>();
    /// <summary>
    /// Replaced wholesale by each successful MessageServer response. While it is empty, ShowMessage
    /// shows nothing and only waits before polling again.
    /// </summary>
    private List<MessageItemInfo> tempMessageInfo = new List<MessageItemInfo>();        //和服务器请求的公告信息
    /// <summary>
    /// Highlight colour: notices whose type is "1" are painted with this, and the mark icon is
    /// shown beside them.
    /// </summary>
    Color temp1 = new Color(0.68235296f, 0.21960784f, 0, 1);
    /// <summary>
    /// Normal colour, used for every notice whose type is not "1".
    /// </summary>
    Color temp2 = new Color(1, 0.98039216f, 0.8039216f, 1);

    /// <summary>
    /// Runs once, before the first OnEnable, so every field below is filled before InitWindowData
    /// reads them. Each transform.Find path must match the prefab hierarchy exactly. If a child is
    /// renamed, Find returns null and the following .gameObject or GetComponent call throws, which
    /// stops the rest of Awake, including handler wiring.
    /// </summary>
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // The three handlers are registered under this window's name, so other windows can trigger
        // logout, a VIP badge refresh and a coin/level refresh by sending these exact event
        // strings.
        MsgDispatcher.RegisterEvent(this, WindowName.MainWindow, "LoginOut", LoginOut);
        MsgDispatcher.RegisterEvent(this, WindowName.MainWindow, "VipTipsInit", HandleVipTips);
        MsgDispatcher.RegisterEvent(this, WindowName.MainWindow, "ReFreshUserInfo", ReFreshUserInfo);
        // Cached once here; the rest of the class mostly uses this field, though a few handlers
        // still go through GameManager.Instance or Singleton<GameManager>.Instance directly.
        gameManager = GameManager.Instance;
        //参数赋值

        btn_serve = transform.Find("Title/serve").gameObject;
        object_help = transform.Find("Help").gameObject;
        btn_closeHelp = transform.Find("Help/close").gameObject;
        btn_weixin = transform.Find("Help/weixin").gameObject;
        btn_phone = transform.Find("Help/phone").gameObject;
        text_mid = transform.Find("message/messageWindow/2").GetComponent<Text>();
        text_up = transform.Find("message/messageWindow/1").GetComponent<Text>();
        text_down = transform.Find("message/messageWindow/3").GetComponent<Text>();
        object_mark = transform.Find("message/mark").gameObject;
        object_tip = transform.Find("Tip").gameObject;
        btn_okTip = transform.Find("Tip/ok").gameObject;
        object_coin1 = transform.Find("Tip/Image1").gameObject;
        text_coin = transform.Find("Tip/coin").GetComponent<Text>();
        text_coin1 = transform.Find("Tip/coin1").GetComponent<Text>();
        teaTrain = transform.Find("teatrain").gameObject;

        dailyTask = transform.Find("left/dailytask").gameObject;
        shop = transform.Find("left/shop").gameObject;
        freetrial = transform.Find("left/freetrial").gameObject;
        useDirect = transform.Find("left/usedirect").gameObject;
        myresult = transform.Find("right/myresult").gameObject;
        collect = transform.Find("right/collect").gameObject;
        myinvitation = transform.Find("right/myinvitation").gameObject;
        benefits = transform.Find("right/benefits").gameObject;
        pop = transform.Find("mode/pop").gameObject;
        course = transform.Find("mode/course").gameObject;
        basicskill = transform.Find("mode/basicskill").gameObject;
        wisdomClass = transform.Find("mode/wisdomClassRoom").gameObject;
        showPart = transform.Find("mode/athletic").gameObject;
        btn_frame = transform.Find("Title/Frame").gameObject;
        text_userName = transform.Find("Title/Frame/Name").GetComponent<Text>();
        midafenFrame = transform.Find("Title/MidafenFrame").gameObject;
        integralFrame = transform.Find("Title/IntegralFrame").gameObject;
        levelFrame = transform.Find("Title/LevelFrame").gameObject;
        MidafenCoin = transform.Find("Title/MidafenFrame/Midafen").GetComponent<Text>();
        integral = transform.Find("Title/IntegralFrame/Integral").GetComponent<Text>();
        text_level = transform.Find("Title/LevelFrame/level").GetComponent<Text>();
        image_process = transform.Find("Title/LevelFrame/process").GetComponent<Image>();
        text_percent = transform.Find("Title/LevelFrame/Percent").GetComponent<Text>();
        btn_notice = transform.Find("Title/Btn_Notice").gameObject;
        btn_set = transform.Find("Title/Btn_Set").gameObject;
        toggle_voiceSet = transform.Find("Title/Voice_Set").gameObject;
        btn_discount = transform.Find("Discount/Discount").gameObject;
        object_correct = transform.Find("Discount").gameObject;
        object_bounced = transform.Find("Title/Bounced").gameObject;
        btn_bounced = object_bounced.transform.Find("BouncedBtn").gameObject;
        btn_ExitAccount = transform.Find("Title/Bounced/SetBg/ExitAccount").gameObject;
        btn_customer = transform.Find("Title/Bounced/SetBg/Customer").gameObject;
        btn_exit = transform.Find("Title/Bounced/SetBg/Exit").gameObject;
        object_tipBg = transform.Find("Title/Bounced/Tip").gameObject;
        btn_sure = transform.Find("Title/Bounced/Tip/sure").gameObject;
        object_setBg = transform.Find("Title/Bounced/SetBg").gameObject;
        image_headPic = transform.Find("Title/Frame/Head").GetComponent<Image>();
        object_connect = transform.Find("Title/Bounced/Connect").gameObject;
        btn_close = object_connect.transform.Find("btn_close").gameObject;
        btn_module = transform.Find("Title/Bounced/SetBg/Module").gameObject;
        object_moduleBG = transform.Find("Title/Bounced/MoudleBG").gameObject;
        moduleClose = object_moduleBG.transform.Find("close").gameObject;
        toggle_module1 = object_moduleBG.transform.Find("ModleSet/1").gameObject;
        toggle_module2 = object_moduleBG.transform.Find("ModleSet/2").gameObject;
        toggle_module3 = object_moduleBG.transform.Find("ModleSet/3").gameObject;
        btn_define = object_moduleBG.transform.Find("define").gameObject;
        btn_bgSet = transform.Find("Title/Bounced/SetBg/BGSet").gameObject;
        object_bgSet = transform.Find("Title/Bounced/BGSet").gameObject;
        bgParent = transform.Find("Title/Bounced/BGSet/BGSet").gameObject;
        bgClose = transform.Find("Title/Bounced/BGSet/close").gameObject;
        btn_vip = transform.Find("Title/Vip/VipPic").gameObject;
        text_vipTime = transform.Find("Title/Vip/UserTime").gameObject;
        btn_perform = transform.Find("Title/Perform").gameObject;
        object_beatSet = transform.Find("Title/Bounced/BeatSet").gameObject;
        btn_beatSet = transform.Find("Title/Bounced/SetBg/BeatSet").gameObject;
        toggle_beat1 = object_beatSet.transform.Find("1").gameObject;
        toggle_beat2 = object_beatSet.transform.Find("2").gameObject;
        beatClose = object_beatSet.transform.Find("close").gameObject;
        btn_bluetooth = transform.Find("Title/Bounced/SetBg/BluetoothSet").gameObject;
        btn_drumSet = transform.Find("Title/Bounced/SetBg/DrumSet").gameObject;
        btn_delaySet = transform.Find("Title/Bounced/SetBg/DelaySet").gameObject;


        //添加按钮点击跳转界面
        btnDic.Add(103, WindowName.LessonWindow);
        btnDic.Add(102, WindowName.LessonWindow);
        btnDic.Add(14, WindowName.SongLibraryWindow);

        // Must run after all the lookups above, because it subscribes handlers on those objects;
        // calling it earlier would dereference null fields.
        ButtonClickInit();
        // Opens the performance window first, then sends that window InitData with argument 2.
        EventTriggerListener.Get(btn_perform).onClick = (GameObject go) =>
        {
            OpenUIWindow(WindowName.PerformWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.PerformWindow, "InitData", 2);
        };

        //调用音频播放管理脚本
        if (GameManager.Instance.setVoice == global::SetVoice.open)
        {
            // Applies the stored sound choice to the background music before PlayBGM at the end of
            // Awake starts it, so playback begins either at normal volume or muted.
            AudioManager.GetInstance().ReSetBGMVolume();
        }
        else
        {
            AudioManager.GetInstance().MuteBGMPlayer();
        }
        // This button only reveals the help panel; the panel's close and copy buttons are wired in
        // ButtonClickInit, and OnEnable hides the panel again on each entry.
        EventTriggerListener.Get(btn_serve).onClick = (go) =>
          {
              object_help.Show();
          };

        //如果是pc端关闭蓝牙
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // Hidden only in the Windows standalone player. The editor and mobile builds keep it,
            // and its handler shows a platform tip when running on anything other than Android or
            // iOS.
            btn_bluetooth.Hide();
        }

        //播放背景音乐
        AudioManager.GetInstance().PlayBGM();


    }

    //Enable时运行的内容
    void OnEnable()
    {
        // InitWindowData runs before ChooseWindowName is overwritten below, so inside it
        // ChooseWindowName still names the window the user came from. That is how it detects a
        // fresh login; swapping these lines would stop the login-only popups.
        InitWindowData();
        // Clears mode flags that other screens set, so re-entering the menu always starts from the
        // default non-class, non-discount, non-perform state.
        GameManager.Instance.bool_class = false;
        GameManager.Instance.bool_openDiscount = false;
        GameManager.Instance.bool_perform = false;
        gameManager.ChooseWindowName = WindowName.MainWindow;
        // The tip and help panels are always closed on entry, even if they were open when the
        // window was hidden.
        object_tip.Hide();
        object_help.Hide();
    }

    /// <summary>
    /// Rotates the discount button to `to` linearly over `time` seconds, then calls itself with the
    /// ends swapped, giving an endless back-and-forth; `from` is used only as the next target. The
    /// loop ends only when tweens on btn_discount.transform are killed. Example with (0,0,14),
    /// (0,0,-14) and 0.8: 0.8 s to -14, 0.8 s back to +14, and so on.
    /// </summary>
    void MyPingPongRotation(Vector3 from, Vector3 to, float time)
    {
        btn_discount.transform.DORotate(to, time).SetEase(Ease.Linear).OnComplete(() =>
        {
            MyPingPongRotation(to, from, time);
        });
    }

    public override void ResetWindow()
    {

    }

    //初始界面数据
    void InitWindowData()
    {
        // The voice toggle is inverted: it is on when sound is closed and off when sound is open,
        // matching its listener in ButtonClickInit, where isOn true mutes. If this assignment
        // changes the value, that listener fires and rewrites the settings file.
        if (gameManager.setVoice == global::SetVoice.open)
        {
            toggle_voiceSet.GetComponent<Toggle>().isOn = false;
        }
        else
        {
            toggle_voiceSet.GetComponent<Toggle>().isOn = true;
        }

        // Resets timeScale to 1. DOTween tweens and WaitForSeconds use scaled time by default, so
        // a zero scale left over here would freeze the ticker and the discount animation.
        Time.timeScale = 1;
        // The settings overlay starts closed on every entry.
        object_bounced.Hide();
        //初始化退出账户头像     
        if (gameManager.userInfo.headPic == null)
        {
            // Loaded from Resources by headNumber only once, then cached on userInfo so later
            // enables reuse it. If no sprite exists at that path, Load returns null and the image
            // shows no sprite.
            gameManager.userInfo.headPic = Resources.Load<Sprite>("Image/Head/" + gameManager.userInfo.headNumber);
            image_headPic.sprite = gameManager.userInfo.headPic;
        }
        else
        {
            image_headPic.sprite = gameManager.userInfo.headPic;
        }
        //计算等级信息
        gameManager.CalculateLevel();
        gameManager.IsPKMode = false;                               //是否是PK模式
        gameManager.bool_baseskill = false;                         //单项训练怎么退出选择
        gameManager.bool_shareSong = false;
        //标题
        gameManager.SetTextName(text_userName, gameManager.userInfo.name);
        // Passing null is fine: ReFreshUserInfo ignores its parameter, which exists only to fit
        // the event handler signature.
        ReFreshUserInfo(null);
        // Only accountType 1 and 2 set the label. Any other value leaves the label with whatever
        // text it already had.
        if (GameManager.Instance.userInfo.accountType == 1)
        {
            transform.Find("Title/Frame/UseType").GetComponent<Text>().text = "普通用户";
        }
        else if (GameManager.Instance.userInfo.accountType == 2)
        {
            transform.Find("Title/Frame/UseType").GetComponent<Text>().text = "商家用户";
        }
        // Resets the current song selection to (1, 0) on every entry. Several buttons below set
        // their own pair before opening their window.
        gameManager.SetCurrentSongInfo(1, 0);

        //主动请求一次是因为有些用户进来时已经是会员解决不能进入才艺模式问题
        if (gameManager.ChooseWindowName == WindowName.LoginWindow)
        {
            // Besides reacting to the VipTipsInit event, the VIP badge and expiry reminders are
            // checked right here after a login.
            HandleVipTips(null);
            //判断是否弹公告界面
            /*
             * 1.首先判断有没有提交资料通过是新手登录
             * 2.如果今天该账号第一次登录检测版本号或者音频素材是否有更新
             * 3.如果今天该账号不是第一次登录检测版本号和音频素材是否有更新
             */
            if (gameManager.userInfo.signState == 2)
            {
                // With signState 2 on Android, the daily task window always opens with InitData 1.
                // Otherwise, a version mismatch opens it with 2; failing that, a content-time
                // mismatch opens it with 3; if both match, nothing opens. Example: same version
                // but updateTime different from contentTime gives InitData 3.
                if (Application.platform == RuntimePlatform.Android)
                {
                    OpenUIWindow(WindowName.DailyTaskWindow.ToString());
                    MsgDispatcher.SendEvent(this, WindowName.DailyTaskWindow, "InitData", 1);
                }
                else
                {
                    if (gameManager.voiceSetInfo.version != Application.version)
                    {
                        OpenUIWindow(WindowName.DailyTaskWindow.ToString());
                        MsgDispatcher.SendEvent(this, WindowName.DailyTaskWindow, "InitData", 2);
                    }
                    else if (gameManager.voiceSetInfo.updateTime != gameManager.userInfo.contentTime)
                    {
                        OpenUIWindow(WindowName.DailyTaskWindow.ToString());
                        MsgDispatcher.SendEvent(this, WindowName.DailyTaskWindow, "InitData", 3);
                    }
                }
            }
            else
            {
                if (gameManager.voiceSetInfo.version != Application.version)
                {
                    OpenUIWindow(WindowName.DailyTaskWindow.ToString());
                    MsgDispatcher.SendEvent(this, WindowName.DailyTaskWindow, "InitData", 2);
                }
                else if (gameManager.voiceSetInfo.updateTime != gameManager.userInfo.contentTime)
                {
                    OpenUIWindow(WindowName.DailyTaskWindow.ToString());
                    MsgDispatcher.SendEvent(this, WindowName.DailyTaskWindow, "InitData", 3);
                }
            }
        }

        // Windows editor and player show teacher training and skip the discount request, so the
        // badge keeps whatever visibility it already had. Other platforms ask the server with
        // argument -1, and DiscountCountServer then shows or hides the badge.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            teaTrain.Show();
        }
        else
        {
            //判断优惠是否可换
            MidaFenGameNet.GetInstance().DiscountCount(-1, DiscountCountServer);
        }
        // Runs on every enable, because the logged-in account may differ from the previous one.
        SpecialHandle();
        ValrerelDrumNoteSignal.UpdateDrumNoteSignal();
        //初始信息滚动框
        object_mark.Hide();
        // Ticker reset: mid and up sit at the origin with empty text, and down waits 75 units
        // below. The request below restarts the cycle once its response arrives.
        text_mid.transform.localPosition = new Vector3(0, 0, 0);
        text_up.transform.localPosition = new Vector3(0, 0, 0);
        text_up.text = text_mid.text = string.Empty;
        text_down.transform.localPosition = new Vector3(0, -75, 0);
        MidaFenGameNet.GetInstance().GetMessageInfo(MessageServer);
    }

    #region 服务器数据回调
    /// <summary>
    /// 滚动信息服务器回调
    /// </summary>
    /// <param name="data"></param>
    private void MessageServer(JsonData data)
    {
        // Both code "200" and message "success" are required. Any other response leaves the ticker
        // stopped, because only this callback starts ShowMessage, and ShowMessage continues only
        // by requesting again.
        string str_code = data["code"].ToString();
        string str_message = data["message"].ToString();
        if (str_code == "200" && str_message == "success")
        {
            int_indexMessage = 0;
            JsonData serviceInfo = data["serviceInfo"];
            // serviceInfo is turned back into JSON text and mapped onto MessageItemInfo objects.
            // The index was reset to 0 just above, so the new list plays from its first item.
            tempMessageInfo = JsonMapper.ToObject<List<MessageItemInfo>>(serviceInfo.ToJson());
            StartCoroutine(ShowMessage());
        }
    }

    /// <summary>
    /// 显示滚动信息
    /// </summary>
    /// <param name="tempTime">两次滚动信息的间隔时间</param>
    /// <returns></returns>
    IEnumerator<WaitForSeconds> ShowMessage(float tempTime = 2f)
    {
        // If the index is already past the end (including an empty list), the display is skipped
        // and only the wait runs. Example: empty list, index 0, so it waits 2 s, index becomes 1,
        // 1 < 0 is false, and messages are requested again.
        if (int_indexMessage < tempMessageInfo.Count)
        {
            //下面时间显示
            if (tempMessageInfo[int_indexMessage].information.Contains(" "))
            {
                text_down.text = tempMessageInfo[int_indexMessage].information.Replace(" ", "\u00A0");
            }
            else
            {
                text_down.text = tempMessageInfo[int_indexMessage].information;
            }
            //中间显示
            text_mid.text = string.Empty;
            text_up.transform.DOLocalMoveY(75, 0.5f, false).OnComplete(() =>
            {
                text_up.transform.localPosition = Vector3.zero;
            });
            // Type "1" notices are highlighted, show the mark and stay 3.5 s. Every other type
            // uses the normal colour and stays 2 s.
            if (tempMessageInfo[int_indexMessage].type == "1")
            {
                object_mark.Show();
                text_down.color = temp1;
                tempTime = 3.5f;
            }
            else
            {
                tempTime = 2f;
                text_down.color = temp2;
                object_mark.Hide();
            }
            // This OnComplete lambda reads int_indexMessage 0.5 s later. The index only advances
            // after the tempTime wait, which is at least 2 s, so it still points at the same
            // notice.
            text_down.transform.DOLocalMoveY(0, 0.5f, false).OnComplete(() =>
            {
                //下面显示
                text_down.transform.localPosition = new Vector3(0, -75, 0);
                if (tempMessageInfo[int_indexMessage].information.Contains(" "))
                {
                    text_mid.text = tempMessageInfo[int_indexMessage].information.Replace(" ", "\u00A0");
                    text_up.text = tempMessageInfo[int_indexMessage].information.Replace(" ", "\u00A0");
                }
                else
                {
                    text_mid.text = tempMessageInfo[int_indexMessage].information;
                    text_up.text = tempMessageInfo[int_indexMessage].information;
                }
                if (tempMessageInfo[int_indexMessage].type == "1")
                {
                    text_mid.color = temp1;
                    text_up.color = temp1;
                }
                else
                {
                    text_mid.color = temp2;
                    text_up.color = temp2;
                }
            });
        }
        // The wait length chosen above sets how long this notice stays before the next one.
        yield return new WaitForSeconds(tempTime);
        int_indexMessage++;
        if (int_indexMessage < tempMessageInfo.Count)
        {
            // Each notice runs in a fresh coroutine started by the previous one. When the list is
            // used up it is requested again, and MessageServer restarts from index 0, so the
            // ticker loops as long as responses succeed.
            StartCoroutine(ShowMessage(tempTime));
        }
        else
        {
            StopCoroutine("ShowTime");
            MidaFenGameNet.GetInstance().GetMessageInfo(MessageServer);
        }
    }

    /// <summary>
    /// 优惠次数服务器回调
    /// </summary>
    /// <param name="data"></param>
    void DiscountCountServer(JsonData data)
    {
        string str_code = data["code"].ToString();
        string str_message = data["message"].ToString();
        if (str_code == "200" && str_message == "success")
        {
            // state must be an integer string; int.Parse throws on anything else, which ends this
            // callback before the badge changes. A positive count shows the badge and starts the
            // rocking; zero or negative hides it.
            string state = data["state"].ToString();
            int res = int.Parse(state);
            if (res > 0)
            {
                object_correct.Show();
                // Any running rotation is killed first so repeated callbacks, one per enable, do
                // not stack several ping-pong loops on the same button. The new loop swings
                // between +14 and -14 degrees, 0.8 s per swing.
                btn_discount.transform.DOKill();
                MyPingPongRotation(new Vector3(0, 0, 14), new Vector3(0, 0, -14), 0.8f);
            }
            else
            {
                object_correct.Hide();
            }
        }
    }
    #endregion
    /// <summary>
    /// 处理特殊账号
    /// </summary>
    private void SpecialHandle()
    {
        // One hard-coded account hides the VIP area, both currency frames, daily tasks, shop,
        // invitation and benefits. Every other account gets them shown again, which matters
        // because the same window instance is reused across logins.
        if (gameManager.userInfo.userAccount == "10000000002")
        {
            transform.Find("Title/Vip").gameObject.Hide();
            midafenFrame.Hide();
            integralFrame.Hide();
            dailyTask.Hide();
            shop.Hide();
            myinvitation.Hide();
            benefits.Hide();
        }
        else
        {
            transform.Find("Title/Vip").gameObject.Show();
            //绿动币和积分图标
            midafenFrame.Show();
            dailyTask.Show();
            shop.Show();
            myinvitation.Show();
            benefits.Show();
            integralFrame.Show();
        }
    }

    /// <summary>
    /// 刷新单个人物信息
    /// </summary>
    /// <param name="param"></param>
    void ReFreshUserInfo(object[] param)
    {
        // process is read as a 0 to 1 fraction. For example, 0.456 shows "45%" (the int cast
        // truncates) and fills the bar to 0.456.
        MidafenCoin.text = gameManager.userInfo.ldCoin.ToString();
        integral.text = gameManager.userInfo.integral.ToString();
        text_level.text = "Lv." + gameManager.userInfo.level;
        text_percent.text = "" + (int)(gameManager.userInfo.process * 100) + "%";
        image_process.fillAmount = gameManager.userInfo.process;
    }


    //---------------------点击响应
    /// <summary>
    /// 按钮响应方式初始化
    /// </summary>
    void ButtonClickInit()
    {
        #region 模式界面
        //老师培训按钮点击
        EventTriggerListener.Get(teaTrain).onClick = (go) =>
        {
            OpenUIWindow(WindowName.TeacherTrainWindow.ToString());
        };
        //每日任务按钮点击
        EventTriggerListener.Get(dailyTask).onClick = (go) =>
        {
            OpenUIWindow(WindowName.DailyTaskWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.DailyTaskWindow, "InitData", 1);
        };
        //店铺按钮点击
        EventTriggerListener.Get(shop).onClick = (go) =>
        {
            GameManager.Instance.bool_openDiscount = false;
            OpenUIWindow(WindowName.MyShopWindow.ToString());
        };
        //免费体验
        EventTriggerListener.Get(freetrial).onClick = (go) =>
        {
            // Sets song info (2, 191) before opening the free window, so that window sees this
            // selection. The other buttons below follow the same set-then-open order.
            gameManager.SetCurrentSongInfo(2, 191);
            OpenUIWindow(WindowName.FreeWindow.ToString());
        };
        //快捷使用点击
        EventTriggerListener.Get(useDirect).onClick = (go) =>
        {
            OpenUIWindow(WindowName.DirectWindow.ToString());
        };

        //我的战绩点击
        EventTriggerListener.Get(myresult).onClick = (go) =>
        {
            OpenUIWindow(WindowName.MyResultWindow.ToString());
        };

        //我的收藏点击
        EventTriggerListener.Get(collect).onClick = (go) =>
        {
            // Collection, wisdom class and talent buttons all reset the song pair to (1, 0) before
            // opening their windows.
            gameManager.SetCurrentSongInfo(1, 0);
            OpenUIWindow(WindowName.MyCollectWindow.ToString());
        };
        //我的邀请点击
        EventTriggerListener.Get(myinvitation).onClick = (go) =>
        {
            OpenUIWindow(WindowName.MyInvitationWindow.ToString());
        };
        //学习福利点击
        EventTriggerListener.Get(benefits).onClick = (go) =>
        {
            OpenUIWindow(WindowName.VideoClassWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.VideoClassWindow, "InitData", 5);
        };
        //关闭帮助
        EventTriggerListener.Get(btn_closeHelp).onClick = (go) =>
        {
            object_help.Hide();
        };
        EventTriggerListener.Get(btn_weixin).onClick = (go) =>
          {
              // Hands a fixed string to the platform bridge's CopyString. On platforms other than
              // Android and iOS, these two buttons do nothing.
              if (Application.platform == RuntimePlatform.Android)
              {
                  AndroidInterface.GetInstance().CopyString("service_account_demo");
              }
              else if (Application.platform == RuntimePlatform.IPhonePlayer)
              {
                  IOSInterface.GetInstance().CopyString("service_account_demo");
              }
          };
        EventTriggerListener.Get(btn_phone).onClick = (go) =>
          {
              if (Application.platform == RuntimePlatform.Android)
              {
                  AndroidInterface.GetInstance().CopyString("10000000001");
              }
              else if (Application.platform == RuntimePlatform.IPhonePlayer)
              {
                  IOSInterface.GetInstance().CopyString("10000000001");
              }
          };
        //流行点击
        EventTriggerListener.Get(pop).onClick = (go) =>
        {
            gameManager.SetCurrentSongInfo(1, 14);
            // Unlike the other mode buttons, pop closes this window explicitly before opening the
            // training selection window.
            CloseUIWindow();
            OpenUIWindow(WindowName.TrainSelectWindow.ToString());

        };

        //课程点击
        EventTriggerListener.Get(course).onClick = (go) =>
        {
            // Course sets (1, 102) and basic skill sets (1, 194) before opening their windows.
            gameManager.SetCurrentSongInfo(1, 102);
            OpenUIWindow(WindowName.LessonWindow.ToString());
        };

        //基础技能点击
        EventTriggerListener.Get(basicskill).onClick = (go) =>
        {
            gameManager.SetCurrentSongInfo(1, 194);                         //点击进入基础技能里的第1首课程
            OpenUIWindow(WindowName.BaseLessonWindow.ToString());
        };

        //智慧课堂点击
        EventTriggerListener.Get(wisdomClass).onClick = (go) =>
        {
            gameManager.SetCurrentSongInfo(1, 0);
            OpenUIWindow(WindowName.WisdomClassWindow.ToString());
        };

        //才艺点击
        EventTriggerListener.Get(showPart).onClick = (go) =>
        {
            gameManager.SetCurrentSongInfo(1, 0);
            OpenUIWindow(WindowName.ShowPartWindow.ToString());
        };
        #endregion

        #region 头部信息
        //人物框
        EventTriggerListener.Get(btn_frame).SetSize(0.95f).onClick = (go) =>
        {
            OpenUIWindow(WindowName.PersonalWindow.ToString());
        };

        //绿动币框
        EventTriggerListener.Get(midafenFrame).onClick = (go) =>
        {
            // The tip panel is shared by both frames. The coin frame hides the second icon and
            // count and fills the first count, while the integral frame shows the second icon and
            // fills its count. Both read userInfo at click time.
            object_tip.Show();
            object_coin1.Hide();
            text_coin1.gameObject.Hide();
            text_coin.text = gameManager.userInfo.ldCoin.ToString();
        };

        //积分框
        EventTriggerListener.Get(integralFrame).onClick = (go) =>
        {
            object_tip.Show();
            object_coin1.Show();
            text_coin1.gameObject.Show();
            text_coin1.text = gameManager.userInfo.integral.ToString();
        };

        EventTriggerListener.Get(btn_okTip).onClick = (go) =>
        {
            object_tip.Hide();
        };

        EventTriggerListener.Get(levelFrame).onClick = (go) =>
        {
            CommonInterface.GetInstance().DisplayTips(TipName.level);
        };

        // Reacts on pointer up rather than click. It opens the overlay at the top-level settings
        // menu by hiding every sub-panel, whatever was open last time.
        EventTriggerListener.Get(btn_set).onUp = (go) =>
        {
            object_bounced.Show();
            object_bgSet.Hide();
            object_connect.Hide();
            object_moduleBG.Hide();
            object_beatSet.Hide();
            object_tipBg.Hide();
            object_setBg.Show();
            object_beatSet.Hide();
        };

        #endregion

        #region 公告和优惠
        EventTriggerListener.Get(btn_notice).onClick = (go) =>
        {
            OpenUIWindow(WindowName.DailyTaskWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.DailyTaskWindow, "InitData", 3);
        };
        // Opens the same shop window as the shop button, but with bool_openDiscount true. The shop
        // button sets it false, and OnEnable clears it again.
        EventTriggerListener.Get(btn_discount).onClick = (go) =>
        {
            GameManager.Instance.bool_openDiscount = true;
            OpenUIWindow(WindowName.MyShopWindow.ToString());
        };
        #endregion

        #region 弹框上
        EventTriggerListener.Get(btn_bounced).SetScaleChange(false).onClick = (go) =>
        {
            // The backdrop closes the overlay only while the top-level menu is showing. While any
            // sub-panel (connect, logout tip, module, background, beat) is active, a tap here is
            // ignored and that panel's own close button must be used.
            if (!object_connect.activeSelf && !object_tipBg.activeSelf && !object_moduleBG.activeSelf && !object_bgSet.activeSelf && !object_beatSet.activeSelf)
            {
                object_bounced.Hide();
                object_setBg.Hide();
            }
        };
        EventTriggerListener.Get(btn_close).onClick = (go) =>
        {
            object_connect.Hide();
            object_setBg.Show();
        };
        EventTriggerListener.Get(btn_sure).onUp = (go) =>
        {
            object_tipBg.Hide();
            object_bounced.Hide();
        };
        EventTriggerListener.Get(btn_ExitAccount).onClick = (go) =>
        {
            // Clears the stored account list and writes the whole local settings object,
            // encrypted, to the user info path before logging out, so the saved file no longer
            // holds those accounts.
            gameManager.localSetInfo.userAccount.Clear();
            string str = JsonMapper.ToJson(gameManager.localSetInfo);
            FileTool.EncryptCreateFile(AliYunManager.Instance.userInfoPath, str);
            LoginOut(null);
        };
        EventTriggerListener.Get(btn_bgSet).onUp = (go) =>
        {
            // bgSet is 1-based while child indexes are 0-based, and values below 1 clamp to the
            // first child: bgSet 3 selects child 2, bgSet 0 selects child 0. bgSet must not exceed
            // the child count, or GetChild throws. Setting isOn false then true makes the Toggle
            // raise onValueChanged even if it was already on, so its listener stores and saves
            // bgSet.
            int tempBG = gameManager.voiceSetInfo.bgSet - 1;
            if (tempBG < 0)
            {
                tempBG = 0;
            }
            bgParent.transform.GetChild(tempBG).GetComponent<Toggle>().isOn = false;
            bgParent.transform.GetChild(tempBG).GetComponent<Toggle>().isOn = true;
            object_bgSet.Show();
            object_setBg.Hide();
        };
        EventTriggerListener.Get(btn_beatSet).onUp = (go) =>
        {
            // A zero or negative beatSet is normalised to 1. After that, 1 selects the first
            // toggle and any other value the second. The off-then-on assignment forces that
            // toggle's listener to run, which saves the value.
            int tempID = gameManager.voiceSetInfo.beatSet;
            if (tempID < 0 || tempID == 0)
            {
                gameManager.voiceSetInfo.beatSet = 1;
            }
            object_beatSet.Show();
            object_setBg.Hide();
            if (gameManager.voiceSetInfo.beatSet == 1)
            {
                toggle_beat1.GetComponent<Toggle>().isOn = false;
                toggle_beat1.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                toggle_beat2.GetComponent<Toggle>().isOn = false;
                toggle_beat2.GetComponent<Toggle>().isOn = true;
            }
        };
        //连接蓝牙音箱
        EventTriggerListener.Get(btn_bluetooth).onUp = (go) =>
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the MIDI player instance is fetched before Bluetooth is opened. On
                // platforms other than Android and iOS, only a tip is shown.
                UnityMidi.MidiPlayer.GetInstance();
                AndroidInterface.GetInstance().OpenBlueTooth();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IOSInterface.GetInstance().OpenBluetooth();
            }
            else
            {
                CommonInterface.GetInstance().DisplayTips(TipName.bluetoothPlatform);
            }
        };
        //打击键位设置
        EventTriggerListener.Get(btn_drumSet).onUp = (go) =>
        {
            OpenUIWindow(WindowName.DrumSetWindow.ToString());
        };
        //键盘键位延时设置
        EventTriggerListener.Get(btn_delaySet).onUp = (go) =>
        {
            OpenUIWindow(WindowName.DelaySetWindow.ToString());
        };
        EventTriggerListener.Get(btn_module).onUp = (go) =>
        {
            // Modes 2 and 3 select their own toggle; any other stored value, including 0, is
            // rewritten to 1. Unlike the beat and background panels, only isOn true is assigned
            // here, so a listener runs only when the selection actually changes.
            if (gameManager.voiceSetInfo.soundModule == 2)
            {
                toggle_module2.GetComponent<Toggle>().isOn = true;
            }
            else if (gameManager.voiceSetInfo.soundModule == 3)
            {
                toggle_module3.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                gameManager.voiceSetInfo.soundModule = 1;
                toggle_module1.GetComponent<Toggle>().isOn = true;
            }
            object_moduleBG.Show();
            object_setBg.Hide();
        };
        EventTriggerListener.Get(btn_customer).onUp = (go) =>
        {
            object_connect.Show();
            // Hides the customer button's parent, the top-level settings menu, while the contact
            // panel is shown; btn_close shows that menu again.
            btn_customer.transform.parent.gameObject.Hide();
        };
        EventTriggerListener.Get(btn_exit).onUp = (go) =>
        {
            // The Windows standalone player ends its process by name through GameManager; every
            // other platform uses Application.Quit.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                gameManager.KillProcess("MidaFenDaRen");
            }
            else
            {
                Application.Quit();
            }
        };
        #endregion

        #region 音色设置
        //音色模式设置
        EventTriggerListener.Get(btn_define).onClick = (go) =>
        {
            OpenUIWindow(WindowName.SetModulerWindow.ToString());
        };
        EventTriggerListener.Get(moduleClose).onClick = (go) =>
        {
            object_moduleBG.Hide();
            object_setBg.Show();
        };
        // Module, beat and background listeners act only when a toggle turns on; a toggle turning
        // off writes nothing.
        toggle_module1.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                gameManager.voiceSetInfo.soundModule = 1;
                WriteSetVoiceLocal();
            }
        });
        toggle_module2.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                gameManager.voiceSetInfo.soundModule = 2;
                WriteSetVoiceLocal();
            }
        });
        toggle_module3.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                // Mode 3 is still selected and saved when DrumNoteSignal is empty; the tip only
                // warns.
                if (gameManager.voiceSetInfo.DrumNoteSignal.Count == 0)
                {
                    //提示没有音色设置可能没有黑键或者键盘配置可能存在问题
                    CommonInterface.GetInstance().DisplayTips(TipName.soundTips);
                }
                gameManager.voiceSetInfo.soundModule = 3;
                WriteSetVoiceLocal();

            }
        });

        #endregion

        #region 节拍设置
        EventTriggerListener.Get(beatClose).onClick = (go) =>
        {
            object_beatSet.Hide();
            object_setBg.Show();
        };
        toggle_beat1.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                gameManager.voiceSetInfo.beatSet = 1;
                WriteSetVoiceLocal();
            }
        });
        toggle_beat2.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                gameManager.voiceSetInfo.beatSet = 2;
                WriteSetVoiceLocal();
            }
        });
        #endregion

        #region 背景设置
        //背景设置界面关闭
        EventTriggerListener.Get(bgClose).onClick = (go) =>
        {
            object_bgSet.Hide();
            object_setBg.Show();
        };
        // tempInt copies i + 1 on each pass because a C# for-loop variable is shared by all
        // closures; without the copy, every toggle would store childCount + 1. Example: child 0
        // stores bgSet 1, child 2 stores bgSet 3.
        for (int i = 0; i < bgParent.transform.childCount; i++)
        {
            GameObject bgToggle = bgParent.transform.GetChild(i).gameObject;
            int tempInt = i + 1;
            bgToggle.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    gameManager.voiceSetInfo.bgSet = tempInt;
                    WriteSetVoiceLocal();
                }
            });
        }
        // isOn true means sound off: it mutes the music and stores close. False restores the
        // volume and stores open. Both paths save, and WriteSetVoiceLocal copies setVoice into
        // voiceSetInfo.voice first.
        toggle_voiceSet.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                Singleton<GameManager>.Instance.setVoice = global::SetVoice.close;
                AudioManager.GetInstance().MuteBGMPlayer();
                WriteSetVoiceLocal();
            }
            else
            {
                Singleton<GameManager>.Instance.setVoice = global::SetVoice.open;
                AudioManager.GetInstance().ReSetBGMVolume();
                WriteSetVoiceLocal();
            }
        });
        #endregion

        #region VIP

        EventTriggerListener.Get(btn_vip).SetScaleChange(false).onClick = (go) =>
        {
            CommonInterface.GetInstance().DisplayVipTips(VipTipsName.buyVip);
        };
        #endregion
    }



    /// <summary>
    /// vip提示
    /// </summary>
    /// <param name="param"></param>
    private void HandleVipTips(object[] param)
    {
        // vipState 0 hides the whole VIP area; 2 and 3 show it with a fixed status text; any other
        // value leaves it unchanged. State 1 shows the remaining days and, at exactly 7, 3 or 1
        // days left, shows the reminder unless the user's token is already in vipUserTime.
        switch (gameManager.userInfo.vipState)
        {
            case 0:
                btn_vip.transform.parent.gameObject.Hide();
                break;
            case 1:
                btn_vip.transform.parent.gameObject.Show();
                text_vipTime.GetComponent<Text>().text = "剩余" + gameManager.userInfo.vipResidueTime + "天";
                if (gameManager.userInfo.vipResidueTime == 7)
                {
                    //如果没有有读过
                    if (!BoolExistUser(gameManager.localSetInfo.vipUserTime))
                    {
                        CommonInterface.GetInstance().DisplayVipTips(VipTipsName.remainTime);
                    }
                }
                else if (gameManager.userInfo.vipResidueTime == 3)
                {
                    if (!BoolExistUser(gameManager.localSetInfo.vipUserTime))
                    {
                        CommonInterface.GetInstance().DisplayVipTips(VipTipsName.remainTime);
                    }
                }
                else if (gameManager.userInfo.vipResidueTime == 1)
                {
                    if (!BoolExistUser(gameManager.localSetInfo.vipUserTime))
                    {
                        CommonInterface.GetInstance().DisplayVipTips(VipTipsName.remainTime);
                    }
                }
                else
                {
                    // On any other day count, a token found in vipUserTime is removed (and from
                    // vipUserPermission, if present) and the settings are saved. Example: token
                    // present at 7 days; at 6 days it is removed, so at 3 days the reminder can
                    // show again. This method only checks and removes tokens, never adds them.
                    if (BoolExistUser(gameManager.localSetInfo.vipUserTime))
                    {
                        //移除该账号
                        gameManager.localSetInfo.vipUserTime.Remove(gameManager.userInfo.token);
                        if (BoolExistUser(gameManager.localSetInfo.vipUserPermission))
                        {
                            gameManager.localSetInfo.vipUserPermission.Remove(gameManager.userInfo.token);
                        }
                        string str = JsonMapper.ToJson(gameManager.localSetInfo);
                        FileTool.EncryptCreateFile(AliYunManager.Instance.userInfoPath, str);
                    }
                }
                break;
            case 2:
                btn_vip.transform.parent.gameObject.Show();
                text_vipTime.GetComponent<Text>().text = "未开通";
                break;
            case 3:
                btn_vip.transform.parent.gameObject.Show();
                text_vipTime.GetComponent<Text>().text = "已过期";
                break;
        }
    }
    /// <summary>
    /// Linear scan comparing each entry with the current token. It returns false for an empty list,
    /// and a null list would throw on Count.
    /// </summary>
    private bool BoolExistUser(List<string> obj)
    {
        bool res = false;
        for (int i = 0; i < obj.Count; i++)
        {
            if (obj[i] == gameManager.userInfo.token)
            {
                res = true;
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// 序列化整个对象，写到本地
    /// </summary>
    private void WriteSetVoiceLocal()
    {
        // Copies the in-memory setVoice enum into voiceSetInfo as an int before serialising, so
        // the file carries the current sound choice next to the module, beat and background
        // values. The whole object is rewritten, encrypted, on every call.
        GameManager.Instance.voiceSetInfo.voice = (int)GameManager.Instance.setVoice;
        string str = JsonMapper.ToJson(GameManager.Instance.voiceSetInfo);
        FileTool.EncryptCreateFile(AliYunManager.Instance.voiceSetPath, str);
    }
    /// <summary>
    /// 退出账户处理函数
    /// </summary>
    /// <param name="obj"></param>
    public void LoginOut(object[] obj)
    {
        // The logout request is not awaited: windows close and the login window opens at once, and
        // LoginOutServer handles the reply later. This path also runs when another window sends
        // the LoginOut event registered in Awake.
        MidaFenGameNet.GetInstance().LoginOut(LoginOutServer);
        UIManager.GetInstance().CloseAllWindow();
        OpenUIWindow(WindowName.LoginWindow.ToString());
    }

    /// <summary>
    /// 退出账户服务器回调函数
    /// </summary>
    /// <param name="data"></param>
    private void LoginOutServer(JsonData data)
    {

        // Only a reply with code "200" and message "success" is read further; any other reply is
        // ignored. int.Parse throws if state is not numeric.
        string str_code = data["code"].ToString();
        string str_message = data["message"].ToString();
        if (str_code == "200" && str_message == "success")
        {
            JsonData serviceInfo = data["serviceInfo"];
            //登出状态   1成功退出2失败退出
            int state = int.Parse(serviceInfo["state"].ToString());
        }
    }

    void OnDisable()
    {
        // Kills the tweens on the discount container and the ticker texts when the window is
        // hidden, so their pending OnComplete callbacks do not run while it is inactive.
        object_correct.transform.DOKill();
        text_up.transform.DOKill();
        text_down.transform.DOKill();
        StopCoroutine("ShowTime");
    }
}
