/*
 * Checks invitations, reward withdrawal and the shop by driving the game player through scripted
 * UI steps against a local game server, then matching the printed window trees and log lines. Each
 * Run call appends "quit", fails on any fault and returns the output, which Shown slices into the
 * block a given "show" step printed. The Android cases pass "--platform Android", so the wallet
 * and share calls print what they were handed. ShopPaymentTests instead works in-process: it
 * starts a GameServer, points the network layer's private static address at it, logs in, pays and
 * confirms, then restores all state it changed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using AndroidPlugins;
using LitJson;
using MidaFenServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Invitations and withdrawing rewards, and the shop (coupons, orders and payment), run from the start;
/// then the branches they rest on (Android share and pay, Windows pay, too little to withdraw). ShopPaymentTests
/// makes one payment in-process.
/// </summary>
public class ShopJobTests
{
    /// <summary>小刚: invited 小红 (seed), holds the seed's coupons.</summary>
    const string Inviter = "13900000004";
    /// <summary>
    /// Prepended to the Android runs: waits a second, then closes the window named Context before
    /// logging in.
    /// </summary>
    const string Agreement = "wait 1\nclick Context/close\n";

    /// <summary>Logs in and closes the sign-in window that the first log-in of the day opens.</summary>
    static string LogIn(string account) => "until Btn_Login\nclick Btn_Login\ntype InputFieldAccount " + account
        + "\ntype InputFieldPassword 123456\nclick Btn_Sure\nwait 3\nclick Btn_Back\n";

    /// <summary>
    /// Passes the script, a hook that seeds the server and the player's command-line flags to
    /// PlayerTests.RunPlayer, and fails if the output reports a fault.
    /// </summary>
    static string Run(string script, Action<GameServer> setup, params string[] flags)
    {
        // "quit" is appended with no newline, so every script must end in one; that is why each
        // string.Join below ends with an empty element.
        string output = PlayerTests.RunPlayer(script + "quit", setup, flags);
        NoFault(output);
        return output;
    }

    [Fact]
    public void RewardsAndInviteesShowAndAWithdrawalWithTheSmsCodeIsListedUnderReview()
    {
        // The first script runs up to the code request; the second is built from the SMS code the
        // server sent, so it can type a wrong code (000000) before the real one, and it quits
        // itself. The setup credits 25.5 yuan to the account this user invited.
        string output = AccountJobTests.RunWithSms(Inviter, s => s.GrantReward("13900000003", 25.5),
            LogIn(Inviter) + string.Join("\n", "click right/myinvitation", "show MyInvitationWindow(Clone)/TextList",
                "show MyInvitationWindow(Clone)/Window/grid", "click Btn/btn_two", "show MyInvitationWindow(Clone)/noWindow",
                "click Btn/btn_invitation", "show InvitationShareWindow(Clone)", "click InvitationShareWindow(Clone)/Button", "click InvitationShareWindow(Clone)/shadow",
                "click Btn/btn_ruler", "click btn_join", "click InvitationRulerWindow(Clone)/Btn_Back",
                "click Btn/btn_money", "show WithDrawWindow(Clone)/money", "click Btn_confirm", "show WithDrawWindow(Clone)/Toast", "wait 3",
                "click getCode", "show tryCode", ""),
            code => string.Join("\n", "type WithDrawWindow(Clone)/name 小刚", "type WithDrawWindow(Clone)/account " + Inviter,
                "type WithDrawWindow(Clone)/code 000000", "click Btn_confirm", "show WithDrawWindow(Clone)/Toast", "wait 3",
                "type WithDrawWindow(Clone)/code " + code, "click Btn_confirm", "show WithDrawWindow(Clone)/Toast", "wait 3",
                "show MyInvitationWindow(Clone)/TextList/totalmoney", "click Btn/btn_money", "click WithDrawWindow(Clone)/record",
                "show recordWindow/Window/grid", "quit", ""));
        // RunWithSms does not go through Run, so faults are checked here.
        NoFault(output);
        // One invitee and the 25.5 credited today make both the total and the today figures.
        Assert.Equal("TextList\n  userType \"普通用户\"\n  userName \"小刚\"\n  organization \"示范鼓校\"\n  totalldcoin \"0\"\n  todayldcoin \"0\"\n"
            + "  totalinvitation \"1\"\n  todayinvitation \"1\"\n  totalmoney \"25.5\"\n  todaymoney \"25.5\"\n", Shown(output, "MyInvitationWindow(Clone)/TextList"));
        // Newest first: the reward 小红's payment earned, then her registration.
        Assert.Matches("^grid\n  0\n    name \"小红\"\n    account \"139\\*\\*\\*\\*0003\"\n    state \"充值缴费\"\n    ldcoin \"0\"\n    money \"25.5\"\n    time \"[0-9: -]+\"\n"
            + "  1\n    name \"小红\"\n    account \"139\\*\\*\\*\\*0003\"\n    state \"注册成功\"\n    ldcoin \"0\"\n    money \"0\"\n    time \"[0-9: -]+\"\n$",
            Shown(output, "MyInvitationWindow(Clone)/Window/grid"));
        // After btn_two the list is empty, so only the noWindow placeholder text is printed.
        Assert.Equal("noWindow \"您的好友还没有邀请\"\n", Shown(output, "MyInvitationWindow(Clone)/noWindow"));
        // On Windows the share page offers saving the picture instead of WeChat.
        Assert.Equal("InvitationShareWindow(Clone)\n  shadow\n  qrCode\n    qrCode\n  Button\n", Shown(output, "InvitationShareWindow(Clone)"));
        // Its save writes the picture and opens its folder through cmd.exe (the stand-in prints it).
        Assert.Matches("\ncmd\\.exe: start would open /\\S+/Persistent/share\n", output);
        // The rules page's join button opens a web page; the player logs each Application.OpenURL
        // call.
        Assert.Contains("> click btn_join\nApplication.OpenURL: http://www.baidu.com\n", output);
        Assert.Equal("money \"25.5\"\n", Shown(output, "WithDrawWindow(Clone)/money"));
        // The first confirm, with the name, account and code still empty, is refused.
        Assert.Equal("Toast\n  Text \"请填写完整信息再提交\"\n", Shown(output, "WithDrawWindow(Clone)/Toast"));
        // Requesting a code starts a 60-second countdown on the retry button.
        Assert.Equal("tryCode\n  time \"60\"\n", Shown(output, "tryCode"));
        // Index 1 is the second "show" of this path: the wrong code 000000 is rejected.
        Assert.Equal("Toast\n  Text \"信息填写错误\"\n", Shown(output, "WithDrawWindow(Clone)/Toast", 1));
        // Index 2 is the third: with the real code the withdrawal is accepted.
        Assert.Equal("Toast\n  Text \"提交成功，审核中\"\n", Shown(output, "WithDrawWindow(Clone)/Toast", 2));
        // The whole 25.5 went into the withdrawal, leaving 0.
        Assert.Equal("totalmoney \"0\"\n", Shown(output, "MyInvitationWindow(Clone)/TextList/totalmoney"));
        Assert.Matches("^grid\n  0\n    name \"小刚\"\n    account \"13900000004\"\n    state \"审核中\"\n    money \"25.5\"\n    time \"[0-9: -]+\"\n$",
            Shown(output, "recordWindow/Window/grid"));
    }

    [Fact]
    public void AndroidInvitationShareSendsTheQrPageToWeChatChatAndMoments()
    {
        string output = Run(Agreement + LogIn(Inviter) + string.Join("\n", "click right/myinvitation", "click Btn/btn_invitation",
            "show InvitationShareWindow(Clone)", "click Btn/btn_friend", "wait 1", "click Btn/btn_online", "wait 1", ""), null, "--platform", "Android");
        Assert.Equal("InvitationShareWindow(Clone)\n  shadow\n  Btn\n    btn_friend\n    btn_online\n  qrCode\n    qrCode\n", Shown(output, "InvitationShareWindow(Clone)"));
        // Scene 0 is the chat button, scene 1 (next line) is moments; the optional "> wait 1" lets
        // the log line come before or after the wait. The capture here is portrait, 90x160.
        Assert.Matches("> click Btn/btn_friend\n(> wait 1\n)?WeChat share to scene 0: image of [1-9][0-9]* bytes, 90x160\n", output);
        Assert.Matches("> click Btn/btn_online\n(> wait 1\n)?WeChat share to scene 1: image of [1-9][0-9]* bytes, 90x160\n", output);
    }

    [Fact]
    public void WithNoInviteesTheListSaysSoAndLessThanTwentyYuanCannotBeWithdrawn()
    {
        // This account has no invitees and no reward, so getCode is clicked with 0 to withdraw.
        string output = Run(LogIn("13900000002") + string.Join("\n", "click right/myinvitation", "show MyInvitationWindow(Clone)/noWindow",
            "click Btn/btn_money", "click getCode", "show WithDrawWindow(Clone)", ""), null);
        Assert.Equal("noWindow \"还没有邀请好友记录，快去邀请吧\"\n", Shown(output, "MyInvitationWindow(Clone)/noWindow"));
        string withdraw = Shown(output, "WithDrawWindow(Clone)");
        // With 0 yuan, asking for a code only shows the 20-yuan minimum toast.
        Assert.Contains("\n  Toast\n    Text \"低于20元不能提现，继续加油哦\"\n", withdraw);
        Assert.Contains("\n  money \"0\"\n", withdraw);
        // The code button is still shown, so no countdown started.
        Assert.Contains("\n  getCode\n", withdraw);
    }

    [Fact]
    public void ShopTabsCouponsAndBothWalletsWhichDoNotPaySoTheOrdersStayUnpaid()
    {
        string output = Run(Agreement + LogIn(Inviter) + string.Join("\n",
            "show MainWindow(Clone)/Discount", "click Discount/Discount", "wait 1", "show PageDiscount/grid",
            "click Btn/TopUp", "show PageTopUp/PageTopUp", "click Btn/Buy", "show window/grid", "click window/grid/5",
            "click Btn/VIP", "show PageVIP", "click PageVIP/#0", "show PayWindow(Clone)/discountname",
            "click btnList/discount", "show PageDiscount/window/grid", "click PageDiscount/ok", "show PayWindow(Clone)/realmoney",
            "click btnList/ali", "click btnList/btn_Pay", "wait 1", "click PayWindow(Clone)/Btn_Back",
            "click MyShopWindow(Clone)/Btn_Back", "click left/shop", "click PageTopUp/PageTopUp/#0",
            "click btnList/discount", "click PageDiscount/ok", "show PayWindow(Clone)", "click btnList/btn_Pay", "wait 1", "show Fixed",
            "click PayWindow(Clone)/Btn_Back", "click OrderForm", "wait 1", "show OrderformWindow(Clone)/Window/grid",
            "click OrderformWindow(Clone)/Btn_Back", "click MyShopWindow(Clone)/Btn_Back", "show MidafenFrame", "show Vip", ""), null, "--platform", "Android");
        // Usable coupons wiggle the discount icon, which opens the shop on the coupon tab.
        Assert.Equal("Discount\n  Discount\n", Shown(output, "MainWindow(Clone)/Discount"));
        // Used for the order times in the order-list check below.
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        // Expiry dates are reckoned from today: 30 and 7 days ahead for the usable coupons,
        // yesterday for the third, which prints a timeout mark and no days left.
        Assert.Equal("grid\n  1\n    content \"充值律动币可用\"\n    time \"" + DateTime.Now.AddDays(30).ToString("yyyy-MM-dd") + "\"\n    price \"5元\"\n    residue \"剩余30天\"\n"
            + "  2\n    content \"VIP套餐可用\"\n    time \"" + DateTime.Now.AddDays(7).ToString("yyyy-MM-dd") + "\"\n    discount \"8折\"\n    residue \"剩余7天\"\n"
            + "  3\n    content \"充值律动币可用\"\n    time \"" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "\"\n    price \"10元\"\n    discount\n    timeout\n",
            Shown(output, "PageDiscount/grid"));
        // Two top-up items; only the second carries a tip.
        Assert.Equal("PageTopUp\n  topupItem(Clone)\n    ldCoin \"100\"\n    money \"¥10\"\n  topupItem(Clone)\n    tip\n    ldCoin \"600\"\n    money \"¥50\"\n",
            Shown(output, "PageTopUp/PageTopUp"));
        // The buy tab lists one item; clicking it opens its page.
        Assert.Equal("grid\n  5\n", Shown(output, "window/grid"));
        Assert.Contains("> click window/grid/5\nApplication.OpenURL: https://shop.example/goods/5\n", output);
        Assert.Equal("PageVIP\n  vipItem(Clone)\n    money \"¥30\"\n  vipItem(Clone)\n    money \"¥298\"\n", Shown(output, "PageVIP"));
        // The VIP package: one usable coupon, 8折, paid with Alipay, which does not pay.
        Assert.Equal("discountname \"1张可使用\"\n", Shown(output, "PayWindow(Clone)/discountname"));
        // Only the VIP coupon applies to the VIP package, and it comes selected.
        Assert.Equal("grid\n  2 [on]\n    content \"VIP套餐可用\"\n    time \"" + DateTime.Now.AddDays(7).ToString("yyyy-MM-dd") + "\"\n    discount \"8折\"\n    residue \"剩余7天\"\n",
            Shown(output, "PageDiscount/window/grid"));
        // The 30-yuan package at 8折: 30 × 0.8 = 24.
        Assert.Equal("realmoney \"¥24\"\n", Shown(output, "PayWindow(Clone)/realmoney"));
        Assert.Matches("Alipay: order of [1-9][0-9]* characters not paid \\(cancelled\\)\n", output);
        // 100 coins: the coupon of 5 yuan (the expired one is not offered), paid with WeChat, which does not pay either.
        string pay = Shown(output, "PayWindow(Clone)");
        // 10 yuan less the 5-yuan coupon leaves 5; the expired 10-yuan coupon is not offered.
        Assert.Contains("\n  productname \"100律动币\"\n  money \"¥10\"\n  discountname \"-5元\"\n  realmoney \"¥5\"\n", pay);
        // WeChat orders carry ids of "LD" followed by digits.
        Assert.Matches("WeChat pay: order LD[0-9]+ not paid \\(cancelled\\)\n", output);
        Assert.Equal("Fixed\n  Text \"支付宝支付失败微信取消！！！\"\n", Shown(output, "Fixed"));
        // Newest first: the coins order paid by WeChat, then the VIP order by Alipay, both unpaid
        // and at their discounted prices.
        Assert.Matches("^grid\n  LD[0-9]+\n    time \"" + today + " [0-9:]+\"\n    name \"100律动币\"\n    money \"5\"\n    state \"未支付\"\n    type \"微信\"\n"
            + "  LD[0-9]+\n    time \"" + today + " [0-9:]+\"\n    name \"月度VIP\"\n    money \"24\"\n    state \"未支付\"\n    type \"支付宝\"\n$",
            Shown(output, "OrderformWindow(Clone)/Window/grid"));
        // With nothing paid, the coin balance stays 0.
        Assert.Equal("MidafenFrame\n  Midafen \"0\"\n", Shown(output, "MidafenFrame"));
        Assert.Equal("Vip\n  VipPic\n  UserTime\n", Shown(output, "Vip"));
    }

    [Fact]
    public void OnWindowsThePayButtonMakesTheOrderButHandsItToNoWallet()
    {
        // This account holds no coupons and the run uses the default platform, so no wallet prints
        // anything.
        string output = Run(LogIn("13900000002") + string.Join("\n", "click left/shop", "click PageTopUp/PageTopUp/#0", "show PayWindow(Clone)/btnList",
            "show PayWindow(Clone)/discountname", "click btnList/btn_Pay", "wait 1", "show Fixed", "click PayWindow(Clone)/Btn_Back",
            "click OrderForm", "wait 1", "show OrderformWindow(Clone)/Window/grid", ""), null);
        // WeChat is selected by default.
        Assert.Equal("btnList\n  ali [off]\n  weixin [on]\n  btn_Pay\n", Shown(output, "PayWindow(Clone)/btnList"));
        Assert.Equal("discountname \"无可使用\"\n", Shown(output, "PayWindow(Clone)/discountname"));
        Assert.DoesNotContain("pay: order", output);
        // The toast is shown with no text.
        Assert.Equal("Fixed\n  Text\n", Shown(output, "Fixed"));
        // The order is still created at full price, 10, and left unpaid.
        Assert.Contains("\n    name \"100律动币\"\n    money \"10\"\n    state \"未支付\"\n    type \"微信\"\n", Shown(output, "OrderformWindow(Clone)/Window/grid"));
    }

}

/// <summary>A payment made: only a test may have the payment stand-in pay (SharePayUtil.PayNext), in this process.</summary>
[Collection("UI")]
public class ShopPaymentTests
{
    /// <summary>Runs frames until the server's replies (real I/O, answered at once) have been handled.</summary>
    static void Frames() => Engine.RunFor(0.5f);

    /// <summary>
    /// Finds the child at the path, fires its EventTriggerListener click with that object, then
    /// runs frames so any server reply is handled before the caller asserts.
    /// </summary>
    static void Click(Transform window, string path)
    {
        GameObject go = window.Find(path).gameObject;
        EventTriggerListener.Get(go).onClick(go);
        Frames();
    }

    [Fact]
    public void APaymentTheStandInMakesEndsInTheRefreshThatShowsWhatTheServerGranted()
    {
        GameServer server = new GameServer { Log = TextWriter.Null };
        server.Start();
        // The server address is a private static field of MidaFenGameNet, so it is set by
        // reflection; it must be set before InitAddress reads it.
        FieldInfo address = typeof(MidaFenGameNet).GetField("serverAddress", BindingFlags.NonPublic | BindingFlags.Static);
        // The platform and user are saved so the finally block can restore them for other tests.
        RuntimePlatform oldPlatform = Application.platform;
        GameManager game = GameManager.Instance;
        UserInfo oldUser = game.userInfo;
        UIManager ui = BaseUIWindowTests.StartCanvas();
        // Left null until created, so the finally block destroys it only if the try got that far.
        AndroidInterface android = null;
        try
        {
            // The Android platform routes the pay button to the wallet plug-in path.
            Application.platform = RuntimePlatform.Android;
            DeviceStandIns.Install(null);   // the Java plug-in stand-ins, as the Player installs them
            address.SetValue(null, "http://127.0.0.1:" + server.Port + "/");
            MidaFenGameNet net = MidaFenGameNet.GetInstance();
            net.InitAddress();
            // The login reply's serviceInfo becomes the current user, which the shop and the coin
            // checks read.
            net.Login("13900000002", "123456", data => game.userInfo = JsonMapper.ToObject<UserInfo>(data["serviceInfo"].ToJson()));
            Frames();
            android = AndroidInterface.GetInstance();

            // The shop's first top-up (100 coins), paid with WeChat, which the stand-in makes this once.
            ui.ShowUIWindow(WindowName.MyShopWindow.ToString());
            Frames();
            // The first top-up item, 100 coins.
            ui.GetWindowByName("MyShopWindow").transform.Find("PageTopUp/PageTopUp").GetChild(0).GetComponent<Button>().onClick.Invoke();
            Frames();
            Transform pay = ui.GetWindowByName("PayWindow").transform;
            Assert.Equal("100律动币", pay.Find("productname").GetComponent<Text>().text);
            // Hidden first, so that seeing it active later shows the payment result opened it.
            pay.Find("pageSucess").gameObject.SetActive(false);
            // Makes the next payment succeed; the assert after the click shows it is cleared once
            // used.
            SharePayUtil.PayNext = true;
            // Credited on the server before paying, so the refresh after confirming can read 100
            // back.
            server.GrantCoins("13900000002", 100);   // what the paid order gives, as the server learns of the payment
            Click(pay, "btnList/btn_Pay");
            Assert.False(SharePayUtil.PayNext);
            Assert.True(pay.Find("pageSucess").gameObject.activeSelf);
            // The local user is not updated by the payment itself; only the confirm refresh does
            // that.
            Assert.Equal(0, game.userInfo.ldCoin);

            // Confirming refreshes coins and VIP (login/userFeeInfo) and goes back to the shop.
            Click(pay, "pageSucess/confirm");
            Assert.Equal(100, game.userInfo.ldCoin);
            // A coins top-up leaves the VIP state at 0.
            Assert.Equal(0, game.userInfo.vipState);
            Assert.True(ui.GetWindowByName("MyShopWindow").gameObject.activeSelf);
            Assert.False(pay.gameObject.activeSelf);
        }
        finally
        {
            // Cleared again in case the test failed before the payment used it.
            SharePayUtil.PayNext = false;
            ui.CloseAllWindow();
            Application.platform = oldPlatform;
            game.userInfo = oldUser;
            // Destroys the AndroidInterface object the test obtained so later tests get a fresh
            // one.
            if (android != null) UnityEngine.Object.DestroyImmediate(android.gameObject);
            server.Stop();
        }
    }
}
