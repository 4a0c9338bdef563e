/*
 * Wraps the game client's HTTP calls to its backend in one Unity component. InitAddress picks the
 * server base address, builds every endpoint URL from it and fills two URL sets that control the
 * shared wait window. Each public request method fills a WWWForm and starts the GetInfo coroutine;
 * most forms carry the logged-in token plus values read from GameManager's current song, level,
 * PK, homework or class state. GetInfo posts the form, opens and closes the wait window around the
 * call, parses the reply with LitJson and hands it to the caller's success or failure delegate.
 * The bool_close flag is shared by GetInfo, several save methods and SetIsClose, and it decides
 * whether the wait window closes after a success callback. InitAddress has to run before any
 * request, because the URLs and the wait-path sets stay null until it does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

using LitJson;

using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Reached through GetInstance. Request methods read state that InitAddress sets, and they expect
/// GameManager to already hold the token and the current song, level or class data they post.
/// </summary>
public class MidaFenGameNet : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Only GetInstance assigns this. Awake does not set it, so a component added to a scene any
    /// other way is never returned by GetInstance.
    /// </summary>
    private static MidaFenGameNet instance;

    /// <summary>
    /// Cached GameManager singleton, assigned in InitAddress. Methods that read gameManager throw a
    /// null reference if called before that. Methods that read
    /// Singleton&lt;GameManager&gt;.Instance directly do not depend on this field.
    /// </summary>
    private GameManager gameManager;

    #region Path

    //课程状态
    private string path_courseState;
    //书籍课程
    private string path_videoClass;
    //应用更新
    private string path_apkVesion;
    //内容更新
    private string path_contentUpdate;
    //登陆
    private string path_login;
    //用户的钱包和积分
    private string path_userFeeInfo;
    //课程名称
    private string path_courseName;
    //乐谱库
    private string path_songLibrary;
    //曲目信息
    private string path_songInfo;
    //学习记录
    private string path_studyRecord;
    //报告卡
    private string path_studyCard;
    //曲目的打分的相关信息
    private string path_saveStudy;
    //曲目排行榜
    private string path_songRank;
    //曲目搜索
    private string path_searchSong;
    //退出登录
    private string path_loginOut;

    //修改头像
    private string path_changeHead;
    //心博包
    private string path_heartBeat;
    //闯关模式
    private string path_levelModeInfo;
    //闯关模式的排行榜
    private string path_levelModeRank;
    /// <summary>
    /// Endpoint for the level-mode record list requested by LevelModeRecord with page and pageSize.
    /// </summary>
    private string path_levelModeRecord;
    //闯关模式的解锁条件
    private string path_levelCondition;
    //闯关模式的保存学习的信息
    private string path_levelSaveStudy;
    //获取难度秘笈
    private string path_songDifficuty;
    //获取用户的爱心和秘笈的信息
    private string path_feeInfo;
    //注册
    private string path_register;
    //重置密码
    private string path_resetPassword;
    //验证码
    private string path_code;
    ///教师与班级
    //学生课程进度
    private string path_ClassStudentInfo;
    //机构内学生列表
    private string path_StudentInfo;
    //查看班级列表
    private string path_ClassInfoList;
    //搜索学生
    private string path_SearchStudent;
    //创建班级
    private string path_CreateClass;
    //添加学生
    private string path_AddStudent;
    //解散班级
    private string path_CancelClassRoom;
    //布置作业
    private string path_AssignHomework;
    //教师获取作业列表
    private string path_TeaHomeworkList;
    //查看批改作业
    private string path_TeaCheckHomework;
    //查看单个作业的批改详情
    private string path_TeaCheckHomeworkDetail;
    ///学生的作业
    //学生获取作业列表
    private string path_homeworkList;
    //作业详情
    private string path_homeworkDetail;
    //查看点击单个Item获取详情
    private string path_stuCheckDetail;
    ////保存作业内容
    private string path_saveHomework;

    ///收藏夹相关接口
    private string path_collect;
    //获取收藏夹目录
    private string path_collectClass;
    //添加或删除收藏夹目录
    private string path_collectAddDelete;
    //获取当前收藏分类下的曲目列表接口
    private string path_collectSong;
    //修改已收藏的曲目
    private string path_collectEdit;
    //获取到支付宝的充值卡密相关信息
    private string path_AliPayInfo;
    //获取到微信的充值卡密相关信息
    private string path_WechatPayInfo;
    //邀请奖励列表接口
    private string path_invitation;
    //邀请奖励明细
    private string path_invitationDetail;
    //提现接口
    private string path_withdraw;
    //提现的最近提现记录
    private string path_withDrawRecord;

    //已购列表的接口
    private string path_topup;
    //已购订单列表的接口
    private string path_orderform;
    //商品信息的接口
    private string path_goodsInfo;


    //用户PK信息
    private string path_userPKInfo;
    //用户PK学习记录
    private string path_pkRecordInfo;
    //保存用户的PK记录
    private string path_savePKRecord;
    //pk前十名的数据
    private string path_pkRankInfo;
    //取消Pk
    private string path_cancelPk;
    //签到的相关接口
    private string path_signAwardInfo;
    //签到
    private string path_userSign;

    #region 班级练习

    /// <summary>
    /// Class practice endpoints: beginClassStudy marks a session, classSaveRecord stores the start
    /// and end of a normal class practice, and classABSave stores the end of an AB class practice.
    /// </summary>
    private string path_beginClassStudy;
    private string path_classSaveRecord;
    private string path_classABSave;

    /// <summary>
    /// Class practice history list and its per-record detail, both paged with tempPageSize by
    /// ClassRoomRecord and ClassRoomRecordDetail.
    /// </summary>
    private string path_classRecord;
    private string path_classRecordDetail;
    //班级练习的排行榜接口
    private string path_classRankInfo;
    //AB歌曲保存的接口
    private string path_saveAB;

    #endregion
    //友课纠错记录
    private string path_correctInfo;
    //学生纠错列表
    private string path_correctStudent;
    //优惠券

    //可用优惠券列表
    private string path_discountInfo;
    //使用优惠券
    private string path_discountUse;
    //查看优惠券状态
    private string path_discountState;
    //可用优惠券数量
    private string path_discountCount;
    //消息推送的接口
    private string path_messageInfo;

    //分享歌曲列表
    private string path_sharePublic;
    //分享歌曲分类
    private string path_shareClassify;
    //我的分享
    private string path_shareSelf;
    //搜索分享歌曲
    private string path_shareSearch;
    //分享个人歌曲
    private string path_shareSong;

    #endregion

    /// <summary>
    /// Creates a GameObject carrying this component on the first call and returns the same instance
    /// afterwards. par is applied only on that first call, and later calls ignore it. The new
    /// component has not run InitAddress, so a caller still has to call it before sending any
    /// request.
    /// </summary>
    public static MidaFenGameNet GetInstance(Transform par = null)
    {
        if (instance == null)
        {

            var g = new GameObject("MidaFenGameNet");
            instance = g.AddComponent<MidaFenGameNet>();
            if (par != null)
            {
                // If par is destroyed later, Unity's overloaded null check makes instance compare
                // equal to null. The next GetInstance call then builds a fresh component, and
                // InitAddress has not run on it.
                g.transform.parent = par;
            }
        }
        return instance;
    }

    /// <summary>
    /// Default base URL, replaced in InitAddress when an ip.txt override exists. Every path_ field
    /// is built by appending a relative path to this value, so it must end with a slash. Because it
    /// is static, the value read from the file is kept for later InitAddress calls.
    /// </summary>
    private static string serverAddress = "http://203.0.113.10:8099/";

    /// <summary>
    /// Does no setup. The URLs, the cached GameManager and the wait-path sets are created only when
    /// InitAddress is called.
    /// </summary>
    void Awake()
    {
    }

    #endregion

    #region 获取mac地址
    /// <summary>
    /// Set by InitAddress to the hashed MAC only in the Windows editor and player. On other
    /// platforms it keeps whatever value it had before.
    /// </summary>
    public string deviceUniqueIdentifier;

    /// <summary>
    /// Returns a 32-character lowercase hex MD5 hash of the first Ethernet adapter's MAC, falling
    /// back to the first Wi-Fi adapter. When neither kind of adapter exists, it returns the fixed
    /// marker error2020 instead of a hash.
    /// </summary>
    public string GetMACAddress()
    {
        // Sentinel value checked twice below to tell whether any adapter supplied an address.
        string macAddress = "123";
        NetworkInterface[] networkInterface = NetworkInterface.GetAllNetworkInterfaces();
        foreach (NetworkInterface net in networkInterface)
        {
            // Only the first Ethernet adapter in enumeration order is used. Its operational status
            // is not checked, so an adapter that is down still supplies the MAC.
            if (net.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
            {
                macAddress = net.GetPhysicalAddress().ToString();
                break;
            }
        }
        if (macAddress == "123")
        {
            foreach (NetworkInterface net in networkInterface)
            {
                if (net.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    macAddress = net.GetPhysicalAddress().ToString();
                    break;
                }
            }
        }
        // PhysicalAddress.ToString gives the MAC as hex digits with no separators. A 6-byte
        // address therefore becomes a 12-character string, and that string is encoded as UTF-8
        // before hashing.
        var b = Encoding.GetEncoding("UTF-8").GetBytes(macAddress);
        //实例化System.Security.Cryptography

        System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        //计算基于byte的散列值
        byte[] sNewValues = md5.ComputeHash(b);
        string str = string.Empty;
        //计算基于stirng的散列值
        for (int i = 0; i < sNewValues.Length; i++)
        {
            // The x2 format writes each of the 16 hash bytes as two lowercase hex digits and pads
            // small values, so byte 10 becomes 0a and the result is always 32 characters.
            str += sNewValues[i].ToString("x2");
        }
        // When no adapter was found, the hash of the sentinel is discarded. Callers can then
        // recognise the no-adapter case by the fixed marker.
        if (macAddress == "123")
        {
            str = "error2020";
        }
        return str.ToLower();
    }

    #endregion

    #region 获取IP地址

    /// <summary>
    /// Local IPv4 address sent with Login. It is filled once by InitAddress and stays an empty
    /// string on platforms GetLocalIp does not handle, such as Android.
    /// </summary>
    public string addressIP;

    /// <summary>
    /// Picks a local IPv4 address by platform. On Windows it resolves the host name. On the macOS
    /// editor and iOS it walks the network adapters. Every other platform gets an empty string. In
    /// both loops the last matching address wins, not the first.
    /// </summary>
    public string GetLocalIp()
    {
        string hostIp = string.Empty;
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            IPAddress[] addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (IPAddress ip in addressList)
            {
                // Comparing the enum's name text is the same as checking for
                // AddressFamily.InterNetwork, so IPv6 entries in the host entry are skipped.
                if (ip.AddressFamily.ToString() == "InterNetwork")
                {
                    // There is no break, so with several IPv4 entries the final one in AddressList
                    // is kept.
                    hostIp = ip.ToString();
                }
            }
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in adapters)
            {
                // Adapters are not filtered by status or type, so loopback or inactive adapters
                // with an IPv4 unicast address can also supply the result.
                if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    UnicastIPAddressInformationCollection uniCast = adapter.GetIPProperties().UnicastAddresses;
                    if (uniCast.Count > 0)
                    {
                        foreach (UnicastIPAddressInformation ip in uniCast)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                // Each later IPv4 unicast address overwrites this one, so the last
                                // adapter in enumeration order decides the result.
                                hostIp = ip.Address.ToString();
                            }
                        }
                    }
                }
            }
        }

        // An empty string here means either no IPv4 address was found or the platform is not one
        // of those handled above.
        return hostIp;
    }

    #endregion

    /// <summary>
    /// Must be called before any request method. It resolves the server base address, caches
    /// GameManager, reads the local IP, builds every endpoint URL, and creates the two wait-window
    /// path sets that GetInfo consults. Calling it again rebuilds all of this from the current
    /// serverAddress.
    /// </summary>
    public void InitAddress()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // The hashed MAC is computed only on Windows. Other platforms leave
            // deviceUniqueIdentifier untouched.
            deviceUniqueIdentifier = GetMACAddress();
            // An ip.txt file inside the data folder overrides the built-in address, and only its
            // first line is used. An empty file gives an empty array, so lines[0] throws
            // IndexOutOfRangeException and the rest of the setup does not run.
            string filepath = Application.dataPath + "/ip.txt";
            if (File.Exists(filepath))
            {
                var lines = File.ReadAllLines(filepath);
                serverAddress = lines[0];
            }
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // On Android, the override file sits under AliYunManager's rootPath. The text
            // FileTool.LoadFile returns is used without trimming as the base of every URL.
            string filepath = Singleton<AliYunManager>.Instance.rootPath + "/ip.txt";
            if (FileTool.BoolExistFile(filepath))
            {
                serverAddress = FileTool.LoadFile(filepath);
            }
        }

        // Cached here rather than in Awake, so gameManager stays null until this method runs.
        gameManager = Singleton<GameManager>.Instance;

        #region 接口路径赋值

        //获取ip地址
        addressIP = GetLocalIp();

        // Each endpoint is serverAddress followed by a fixed relative path. For example, a base
        // ending in :8099/ plus midafen/login/login.htmls yields a URL ending in
        // :8099/midafen/login/login.htmls.
        path_videoClass = serverAddress + "midafen/video/videoClassInfo.htmls";

        path_courseState = serverAddress + "midafen/video/videoCatalog.htmls";

        path_apkVesion = serverAddress + "midafen/notice/apkVersionInfo.htmls";

        path_contentUpdate = serverAddress + "midafen/notice/contentUpdateInfo.htmls";

        path_messageInfo = serverAddress + "midafen/notice/messageInfo.htmls";

        path_changeHead = serverAddress + "midafen/login/changeHead.htmls";

        path_loginOut = serverAddress + "midafen/login/loginOut.htmls";

        path_login = serverAddress + "midafen/login/login.htmls";

        path_userFeeInfo = serverAddress + "midafen/login/userFeeInfo.htmls";

        path_register = serverAddress + "midafen/login/registerUser.htmls";

        path_resetPassword = serverAddress + "midafen/login/resetPassword.htmls";

        path_code = serverAddress + "midafen/login/code.htmls";

        path_courseName = serverAddress + "midafen/course/ldCourseName.htmls";

        path_songLibrary = serverAddress + "midafen/course/musicStyle.htmls";

        path_feeInfo = serverAddress + "midafen/records/fee.htmls";

        path_studyRecord = serverAddress + "midafen/records/recordsInfo.htmls";

        path_studyCard = serverAddress + "midafen/records/reportCard.htmls";

        path_saveStudy = serverAddress + "midafen/records/saveRecord.htmls";

        path_songInfo = serverAddress + "midafen/song/getSong.htmls";

        path_songRank = serverAddress + "midafen/song/songRank.htmls";

        path_searchSong = serverAddress + "midafen/song/searchSong.htmls";

        path_songDifficuty = serverAddress + "midafen/song/songDifficulty.htmls";

        path_collect = serverAddress + "midafen/collect/getCollectInfo.htmls";

        path_collectClass = serverAddress + "midafen/collect/collectClassInfo.htmls";

        path_collectAddDelete = serverAddress + "midafen/collect/addOrDeleteCollectClass.htmls";

        path_collectSong = serverAddress + "midafen/collect/collectSongInfo.htmls";

        path_collectEdit = serverAddress + "midafen/collect/editSongCollectClassInfo.htmls";

        path_heartBeat = serverAddress + "midafen/heartBeat/heartBeat.htmls";

        path_levelModeInfo = serverAddress + "midafen/levelMode/levelMode.htmls";

        path_levelModeRank = serverAddress + "midafen/levelMode/levelModeRank.htmls";

        path_levelModeRecord = serverAddress + "midafen/levelMode/levelModeRecord.htmls";

        path_levelCondition = serverAddress + "midafen/levelMode/levelModeCondition.htmls";

        path_levelSaveStudy = serverAddress + "midafen/levelMode/saveLevelMode.htmls";


        path_homeworkList = serverAddress + "midafen/stuHomework/homeworkList.htmls";

        path_homeworkDetail = serverAddress + "midafen/stuHomework/homeworkDetail.htmls";

        path_stuCheckDetail = serverAddress + "midafen/stuHomework/checkWorkDetail.htmls";

        path_saveHomework = serverAddress + "midafen/stuHomework/saveHomework.htmls";

        path_saveAB = serverAddress + "midafen/abDan/saveAB.htmls";


        path_ClassStudentInfo = serverAddress + "midafen/homework/classStudentInfo.htmls";

        path_StudentInfo = serverAddress + "midafen/school/getStudentInfo.htmls";

        path_ClassInfoList = serverAddress + "midafen/homework/classInfoList.htmls";

        path_SearchStudent = serverAddress + "midafen/school/searchStudentInfo.htmls";

        path_CreateClass = serverAddress + "midafen/homework/createClass.htmls";

        path_AddStudent = serverAddress + "midafen/homework/addStudent.htmls";

        path_CancelClassRoom = serverAddress + "midafen/homework/cancelClassRoom.htmls";

        path_AssignHomework = serverAddress + "midafen/homework/setHomework.htmls";

        path_TeaHomeworkList = serverAddress + "midafen/homework/homeworkList.htmls";

        path_TeaCheckHomework = serverAddress + "midafen/homework/checkHomework.htmls";

        path_TeaCheckHomeworkDetail = serverAddress + "midafen/homework/checkWorkDetail.htmls";

        path_AliPayInfo = serverAddress + "midafen/appOrder/rechargeOrder.htmls";

        path_WechatPayInfo = serverAddress + "midafen/appOrder/wxRechargeOrder.htmls";

        path_invitation = serverAddress + "midafen/appOrder/invitationAwardInfo.htmls";

        path_invitationDetail = serverAddress + "midafen/appOrder/invitationAwardDetail.htmls";

        path_withdraw = serverAddress + "midafen/appOrder/withdraw.htmls";

        path_withDrawRecord = serverAddress + "midafen/appOrder/withdrawRecord.htmls";

        path_topup = serverAddress + "midafen/appOrder/topUpInfo.htmls";

        path_orderform = serverAddress + "midafen/appOrder/orderformInfo.htmls";

        path_goodsInfo = serverAddress + "midafen/appOrder/ldGoodsInfo.htmls";

        path_discountInfo = serverAddress + "midafen/appOrder/discountInfo.htmls";

        path_discountUse = serverAddress + "midafen/appOrder/useDiscount.htmls";

        path_discountState = serverAddress + "midafen/appOrder/discountState.htmls";

        path_discountCount = serverAddress + "midafen/appOrder/discountCount.htmls";




        path_userPKInfo = serverAddress + "midafen/pk/userPKInfo.htmls";

        path_pkRecordInfo = serverAddress + "midafen/pk/pkRecord.htmls";

        path_savePKRecord = serverAddress + "midafen/pk/savePKRecord.htmls";

        path_pkRankInfo = serverAddress + "midafen/pk/pkRankInfo.htmls";

        path_cancelPk = serverAddress + "midafen/pk/cancelPK.htmls";




        path_signAwardInfo = serverAddress + "midafen/sign/signAwardInfo.htmls";

        path_userSign = serverAddress + "midafen/sign/userSign.htmls";


        path_classRecord = serverAddress + "midafen/classRoom/classRoomRecord.htmls";

        path_classRecordDetail = serverAddress + "midafen/classRoom/classRoomRecordDetail.htmls";

        path_classRankInfo = serverAddress + "midafen/classRoom/classRoomRankInfo.htmls";

        path_classSaveRecord = serverAddress + "midafen/classRoom/classSaveRecord.htmls";

        path_classABSave = serverAddress + "midafen/classRoom/classABSave.htmls";


        path_beginClassStudy = serverAddress + "midafen/classRoom/beginClassStudy.htmls";


        path_correctInfo = serverAddress + "midafen/records/errorCorrection.htmls";

        path_correctStudent = serverAddress + "midafen/records/studentInfo.htmls";


        path_sharePublic = serverAddress + "midafen/shareSong/songPublic.htmls";

        path_shareClassify = serverAddress + "midafen/shareSong/songClassify.htmls";

        path_shareSelf = serverAddress + "midafen/shareSong/songSelf.htmls";

        path_shareSearch = serverAddress + "midafen/shareSong/songSearch.htmls";

        path_shareSong = serverAddress + "midafen/shareSong/songShare.htmls";

        #endregion

        // URLs listed here skip opening the wait window in GetInfo, and GetInfo leaves bool_close
        // as the caller set it for them. GetInfo reads only the keys; the string values are never
        // read.
        NotOpenWaitPath = new Dictionary<string, string>();

        NotOpenWaitPath.Add(path_discountCount, "notOpen");

        NotOpenWaitPath.Add(path_messageInfo, "notOpen");

        NotOpenWaitPath.Add(path_collect, "notOpen");

        NotOpenWaitPath.Add(path_apkVesion, "notOpen");

        NotOpenWaitPath.Add(path_heartBeat, "notOpen");

        NotOpenWaitPath.Add(path_userFeeInfo, "notOpen");

        // URLs listed here never close the wait window after a successful callback. path_collect,
        // path_apkVesion and path_heartBeat are in both sets, so their requests neither open nor
        // close it. path_correctInfo and path_songLibrary open the window and leave it open after
        // success.
        NotCloseWaitPath = new Dictionary<string, string>();

        NotCloseWaitPath.Add(path_collect, "notClose");

        NotCloseWaitPath.Add(path_correctInfo, "notClose");

        NotCloseWaitPath.Add(path_apkVesion, "notClose");

        NotCloseWaitPath.Add(path_heartBeat, "notClose");

        NotCloseWaitPath.Add(path_songLibrary, "notClose");
    }


    /// <summary>
    /// Default page size for paged requests. Some methods send their own size instead, such as 20,
    /// 30, 50 or 80.
    /// </summary>
    private const int tempPageSize = 10;

    #region 返回的数据

    /// <summary>
    /// Callback type used for both success and failure. Success receives the parsed response body.
    /// Failure receives an object with only a code field, built inside GetInfo.
    /// </summary>
    public delegate void HandleJsonData(JsonData data);


    #endregion

    //网络请求是否执行完逻辑处理完
    private bool bool_close;

    /// <summary>
    /// Keyed by full URL. GetInfo's lookup matches only when a request uses exactly the string that
    /// InitAddress built for that endpoint.
    /// </summary>
    private Dictionary<string, string> NotOpenWaitPath;

    /// <summary>
    /// Keyed by full URL like NotOpenWaitPath. A hit stops GetInfo from closing the wait window
    /// after a successful callback.
    /// </summary>
    private Dictionary<string, string> NotCloseWaitPath;

    /// <summary>
    /// Sets the flag GetInfo reads right after a success callback: true closes the wait window and
    /// false leaves it open. GetInfo sets the flag to true just before the callback. A callback can
    /// therefore keep the window open by calling SetIsClose(false), or by starting another request
    /// whose URL is not in NotOpenWaitPath, since that request's GetInfo clears the flag when it
    /// opens the window.
    /// </summary>
    public void SetIsClose(bool value)
    {
        bool_close = value;
    }

    //接口的请求的统一存放
    #region 接口


    //获取应用更新的相关消息
    public void GetAPKVersionInfo(HandleJsonData action, HandleJsonData exp)
    {
        // Sends no token, only a fixed field pair, so it can run before login. Its path is in both
        // wait sets, so the version check never touches the wait window. Apart from HeartBeat, it
        // is the only request here that passes a failure callback.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("midafen", "lvdongdaren");
        StartCoroutine(GetInfo(path_apkVesion, tempForm, action, exp));
    }
    //获取到最近学到的内容
    public void GetContentInfo(HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();
        // Needs a logged-in gameManager.userInfo. No failure callback is passed, so on a network
        // or HTTP error the caller is never notified; GetInfo only logs the error and closes the
        // wait window.
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_contentUpdate, tempForm, action));
    }

    //获取消息推送相关内容
    public void GetMessageInfo(HandleJsonData action)
    {
        // path_messageInfo is in NotOpenWaitPath, so this request opens no wait window. It is not
        // in NotCloseWaitPath, though, so a successful reply still closes any wait window another
        // request has open.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_messageInfo, tempForm, action));
    }

    //登陆的相关接口
    public void Login(string userAccount, string passWord, HandleJsonData action)
    {
        // Sends the account, the password and the local IP read in InitAddress, and no token.
        // addressIP is an empty string on platforms GetLocalIp does not cover, and it is sent that
        // way.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("addressIp", addressIP);
        tempForm.AddField("userAccount", userAccount);
        tempForm.AddField("passWord", passWord);
        StartCoroutine(GetInfo(path_login, tempForm, action));
    }

    //获取到钱包的和积分的信息
    public void GetUserFeeInfo(HandleJsonData action)
    {
        // path_userFeeInfo is in NotOpenWaitPath only. Like GetMessageInfo, it opens no window but
        // closes an open one on success.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_userFeeInfo, tempForm, action));
    }

    //退出登录
    public void LoginOut(HandleJsonData action)
    {
        // Uses the current token. The token held in userInfo is not cleared here, whatever the
        // reply.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_loginOut, tempForm, action));
    }

    //修改头像
    public void ChangeHead(string headNumber, HandleJsonData action)
    {
        // headNumber is posted as given, next to the current token.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("headNumber", headNumber);
        StartCoroutine(GetInfo(path_changeHead, tempForm, action));
    }

    //注册
    public void GetRegisterUser(string name, string phone, string password, string number, HandleJsonData action)
    {
        // Sent without a token, so registration can run before login. The fields are posted
        // exactly as passed.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("name", name);
        tempForm.AddField("phone", phone);
        tempForm.AddField("password", password);
        tempForm.AddField("number", number);
        StartCoroutine(GetInfo(path_register, tempForm, action));
    }
    //设置账号密码
    public void ResettUserPassword(int handleType, string phone, string password, string number, HandleJsonData action)
    {
        // Only handleType 3 adds the token. For example, handleType 1 posts only phone, password
        // and number.
        WWWForm tempForm = new WWWForm();
        if (handleType == 3)
        {
            tempForm.AddField("token", gameManager.userInfo.token);
        }
        tempForm.AddField("phone", phone);
        tempForm.AddField("password", password);
        tempForm.AddField("number", number);
        StartCoroutine(GetInfo(path_resetPassword, tempForm, action));
    }
    //获取验证码
    public void GetCode(string phone, int type, HandleJsonData action)
    {
        // Sent without a token. type is posted unchanged.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("phone", phone);
        tempForm.AddField("type", type);
        StartCoroutine(GetInfo(path_code, tempForm, action));
    }
    //获取课程名
    public void LDCouseName(int courseId, HandleJsonData action)
    {
        // Pairs the course id with the current token. No failure callback is passed.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("courseId", courseId);
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_courseName, tempForm, action));
    }
    //获取乐谱库
    public void SongLibraryInfo(int courseId, HandleJsonData action)
    {
        // path_songLibrary is in NotCloseWaitPath. The wait window this request opens therefore
        // stays up after success until some other code closes it.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("courseId", courseId);
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_songLibrary, tempForm, action));
    }
    //获取歌曲信息
    public void GetSongInfo(HandleJsonData action)
    {
        // Requests a page of the current course's songs. The page comes from GameManager's cached
        // songInfo entry for currentSongInfo.levelId, and defaults to 1 when that level has no
        // cache entry yet.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("courseId", gameManager.currentSongInfo.levelId);

        tempForm.AddField("token", gameManager.userInfo.token);
        int tempPage = 1;
        if (gameManager.songInfo.ContainsKey(gameManager.currentSongInfo.levelId))
        {
            tempPage = gameManager.songInfo[gameManager.currentSongInfo.levelId].page;
        }
        tempForm.AddField("page", tempPage);
        tempForm.AddField("pageSize", tempPageSize);
        //类型，1：课程，2：收藏夹，3：搜索
        tempForm.AddField("type", 1);
        int tempSongState;
        // Maps a few special level ids to a songState. For example, levelId 191 sends songState 3,
        // and any id not listed, such as 1, sends 0.
        switch (gameManager.currentSongInfo.levelId)
        {
            case 193:
                tempSongState = 4;
                break;
            case 191:
                tempSongState = 3;
                break;
            case 130:
                tempSongState = 2;
                break;
            case 131:
                tempSongState = 1;
                break;
            default:
                tempSongState = 0;
                break;
        }
        tempForm.AddField("songState", tempSongState);

        StartCoroutine(GetInfo(path_songInfo, tempForm, action));
    }
    //获取课程状态
    public void CourseStateInfo(HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_courseState, tempForm, action));
    }
    /// <summary>
    /// Fetches the video class list for a course id with the current token. No failure callback is
    /// passed.
    /// </summary>
    public void VideoClassInfo(int courseId, HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("courseId", courseId);
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_videoClass, tempForm, action));
    }
    //获取学习记录
    public void GetUserStudyInfo(int page, string token, HandleJsonData action)
    {
        // Takes the token as a parameter instead of reading userInfo. The type is fixed at 1, and
        // paging uses the caller's page with tempPageSize.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", token);
        //1表示生产模式，100表示主动模式,含有5.199等为自建模式
        tempForm.AddField("type", 1);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_studyRecord, tempForm, action));
    }

    //获取报告卡的信息
    public void GetReportCardInfo(HandleJsonData action)
    {
        // Report card request for the logged-in user. Only the token is sent.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_studyCard, tempForm, action));
    }

    //开始练习保存学习信息
    public void SaveRecordStart(HandleJsonData action)
    {
        // Opens a study record for the current song on path_saveStudy. SaveRecordEnd later posts
        // to the same endpoint with currentSongInfo.studyRecordId and a closing state. That end
        // call therefore relies on the id being set once this start call has answered.
        WWWForm tempForm = new WWWForm();
        string songId = gameManager.currentSongInfo.songId;

        if (gameManager.bool_shareSong)
        {
            // Every G is removed from a shared song's id before it is posted. For example, G512 is
            // sent as 512.
            songId = songId.Replace("G", string.Empty);
        }

        tempForm.AddField("songId", songId);
        tempForm.AddField("studyType", gameManager.currentSongInfo.studyType);
        tempForm.AddField("songSpeed", gameManager.currentSongInfo.songSpeed);
        tempForm.AddField("token", gameManager.userInfo.token);

        //当前是那个类型，用于分辨是哪个课程（公开课程）的
        int tempLevelId = gameManager.currentSongInfo.levelId;

        //分享的歌曲不会传值给上层
        if (!gameManager.bool_shareSong)
        {
            // For course levels 1 to 5 outside video mode, upLevelId becomes the courseId of the
            // matching song in GameManager's cached list for that level. The dictionary indexer
            // throws if that level was never loaded. With duplicate song ids, the last match wins.
            // For example, levelId 2 with song 57 listed under courseId 40 sends upLevelId 40.
            if (tempLevelId == 1 || tempLevelId == 2 || tempLevelId == 3 || tempLevelId == 4 || tempLevelId == 5)
            {
                if (!gameManager.isVideo)
                {
                    List<SongInfoServer> list = gameManager.songInfo[tempLevelId].songInfoList;
                    //循环目录的从数据进行判断
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].songId.ToString() == gameManager.currentSongInfo.songId)
                        {
                            tempLevelId = list[i].courseId;
                        }
                    }
                }

            }
        }

        // Level 191 starts with state 3 and every other level with 0. The check uses the id left
        // after the substitution above.
        int tempState = 0;

        //表示练习
        if (tempLevelId == 191)
        {
            tempState = 3;
        }
        tempForm.AddField("upLevelId", tempLevelId);

        // The share flag is added only for shared songs. A normal song sends no share field at
        // all.
        if (gameManager.bool_shareSong)
        {
            tempForm.AddField("share", 1);
        }

        tempForm.AddField("state", tempState);

        // path_saveStudy is not in NotOpenWaitPath, so GetInfo sets bool_close to false again when
        // it opens the wait window.
        bool_close = false;

        StartCoroutine(GetInfo(path_saveStudy, tempForm, action));
    }
    //结束练习的保存学习信息
    public void SaveRecordEnd(HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();

        // Copies the finished game's counters from GameManager into currentSongInfo before
        // building the form. The stored song info reflects this run even if the request fails.
        gameManager.currentSongInfo.songScore = Singleton<GameManager>.Instance.int_gameScore;
        gameManager.currentSongInfo.missCount = Singleton<GameManager>.Instance.int_miss;
        gameManager.currentSongInfo.comboCount = Singleton<GameManager>.Instance.int_maxCombo;
        // The maximum score is two points per MIDI entry. For example, 150 entries in
        // midiFileDataList give totleScore 300.
        gameManager.currentSongInfo.totleScore = Singleton<GameManager>.Instance.midiFileDataList.Count * 2;
        gameManager.currentSongInfo.perfectCount = Singleton<GameManager>.Instance.int_perfect;
        gameManager.currentSongInfo.goodCount = Singleton<GameManager>.Instance.int_good;
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("songScore", gameManager.currentSongInfo.songScore);
        tempForm.AddField("studyRecordId", gameManager.currentSongInfo.studyRecordId);
        tempForm.AddField("perfectCount", gameManager.currentSongInfo.perfectCount);
        tempForm.AddField("goodCount", gameManager.currentSongInfo.goodCount);
        tempForm.AddField("missCount", gameManager.currentSongInfo.missCount);
        tempForm.AddField("comboCount", gameManager.currentSongInfo.comboCount);
        tempForm.AddField("totleScore", gameManager.currentSongInfo.totleScore);
        string jsonRequestCoins = string.Empty;
        // Correction data is serialized to JSON only in bar-line mode. Otherwise an empty string
        // is posted under correct.
        if (Singleton<GameManager>.Instance.bool_barline)
        {
            jsonRequestCoins = JsonMapper.ToJson(Singleton<GameManager>.Instance.correctionInfoList);
        }
        tempForm.AddField("correct", jsonRequestCoins);
        // State 1 closes a normal record and 4 closes a level-191 practice. These pair with the 0
        // and 3 that SaveRecordStart sends.
        int tempState = 1;
        //表示为练习
        if (gameManager.currentSongInfo.levelId == 191)
        {
            tempState = 4;
        }
        tempForm.AddField("state", tempState);

        bool_close = true;

        StartCoroutine(GetInfo(path_saveStudy, tempForm, action));
    }
    //开始表演的保存学习信息
    public void SaveVideoStart(int studyType, int songId, HandleJsonData action)
    {
        // Starts a record for a performance. Speed, upLevelId and state are fixed at 0, and the
        // song id and study type come from the caller rather than from currentSongInfo.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("songId", songId);
        tempForm.AddField("studyType", studyType);
        tempForm.AddField("songSpeed", 0);
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("upLevelId", 0);
        tempForm.AddField("state", 0);
        bool_close = false;
        StartCoroutine(GetInfo(path_saveStudy, tempForm, action));
    }
    //结束表演的保存学习的信息
    public void SaveVideoEnd(HandleJsonData action)
    {
        // Closes the performance record with every score field at zero and state 1. It uses
        // currentSongInfo.studyRecordId, so that id must belong to the record opened by
        // SaveVideoStart.
        WWWForm tempForm = new WWWForm();

        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("songScore", 0);
        tempForm.AddField("studyRecordId", gameManager.currentSongInfo.studyRecordId);
        tempForm.AddField("perfectCount", 0);
        tempForm.AddField("goodCount", 0);
        tempForm.AddField("missCount", 0);
        tempForm.AddField("comboCount", 0);
        tempForm.AddField("totleScore", 0);
        tempForm.AddField("state", 1);

        bool_close = true;
        StartCoroutine(GetInfo(path_saveStudy, tempForm, action));
    }

    //开始创竞的保存学习信息
    public void SaveBaseordStart(int studyType, int songId, int speed, HandleJsonData action)
    {
        // Same start request as the other save-start methods, but the caller supplies the song,
        // study type and speed. upLevelId is fixed at 194.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("songId", songId);
        tempForm.AddField("studyType", studyType);
        tempForm.AddField("songSpeed", speed);
        tempForm.AddField("token", gameManager.userInfo.token);

        //创竞模式，上层Id为194
        tempForm.AddField("upLevelId", 194);
        tempForm.AddField("state", 0);
        bool_close = false;
        StartCoroutine(GetInfo(path_saveStudy, tempForm, action));
    }
    //结束创竞的保存学习信息
    public void SaveBaseRecordEnd(string recordId, int perfect, int good, int miss, int combo, HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();

        tempForm.AddField("token", gameManager.userInfo.token);

        // Each perfect or good hit counts as one point, and the maximum adds the misses. For
        // example, perfect 30, good 10 and miss 5 give songScore 40 and totleScore 45.
        int tempScore = perfect + good;
        tempForm.AddField("songScore", tempScore);
        // The record id arrives as a string and is posted as given. Combo is posted without being
        // checked against the counts.
        tempForm.AddField("studyRecordId", recordId);
        tempForm.AddField("perfectCount", perfect);
        tempForm.AddField("goodCount", good);
        tempForm.AddField("missCount", miss);
        tempForm.AddField("comboCount", combo);
        int tempTotalScore = perfect + good + miss;
        tempForm.AddField("totleScore", tempTotalScore);
        tempForm.AddField("state", 1);

        bool_close = true;
        StartCoroutine(GetInfo(path_saveStudy, tempForm, action));
    }

    //获取排行榜前十的曲目信息
    public void GetSongRank(HandleJsonData action)
    {
        // Uses the same G removal as SaveRecordStart, so a shared song's rank lookup sends the
        // same id that its record used.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        string songId = gameManager.currentSongInfo.songId;
        if (gameManager.bool_shareSong)
        {
            songId = songId.Replace("G", string.Empty);
        }
        tempForm.AddField("songId", songId);
        StartCoroutine(GetInfo(path_songRank, tempForm, action));
    }

    /// <summary>
    /// Core request path used by every public method. It optionally opens the wait window and posts
    /// the form. On HTTP 200 it calls action with the parsed body. Otherwise it calls exception, if
    /// one was given, with a generated object holding only a code. When exception is null, a
    /// failure reaches the caller only as an error log and a closed wait window.
    /// </summary>
    IEnumerator GetInfo(string url, WWWForm form, HandleJsonData action, HandleJsonData exception = null)
    {
        //如果不在设置为不开启等待窗口的话则开始请求服务器的时候打开等待窗口
        if (!NotOpenWaitPath.ContainsKey(url))
        {
            bool_close = false;
            CommonInterface.GetInstance().OpenWaitWindow();
            CommonInterface.GetInstance().ResetWaitWindow();
        }

        // With a WWWForm that holds only text fields, UnityWebRequest.Post sends the body as
        // application/x-www-form-urlencoded.
        var tempUnityWebRequest = UnityWebRequest.Post(url, form);
        // UnityWebRequest.timeout is measured in seconds, so Unity reports a timeout only after
        // 6000 seconds.
        tempUnityWebRequest.timeout = 6000;
        yield return tempUnityWebRequest.SendWebRequest();

        // Network-level failures never reach action. They are turned into a small code object for
        // the exception callback.
        if (tempUnityWebRequest.isNetworkError)
        {
            Debug.LogError(tempUnityWebRequest.error);
            string resultData;
            // A timeout is reported as code 200 and any other network error as code 700. Failure
            // callbacks tell the two cases apart by this code field.
            if (tempUnityWebRequest.error == "Request timeout")
            {
                resultData = "{\"code\":200}";
            }
            else
            {
                resultData = "{\"code\":700}";
            }
            // The wait window is closed on every network error, regardless of NotCloseWaitPath.
            UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
            JsonData data = JsonMapper.ToObject(resultData);
            if (exception != null)
            {
                exception(data);
            }
            tempUnityWebRequest.Dispose();
        }
        else
        {
            // Only status 200 counts as success. Any other status, for example 404 or 500, is
            // handed to the exception callback as code 700.
            if (tempUnityWebRequest.responseCode == 200)
            {
                string result = tempUnityWebRequest.downloadHandler.text;
                // Every response body except the heartbeat is written to the error log.
                if (url != path_heartBeat)
                {
                    Debug.LogError(result);
                }

                // The body must be valid JSON. If ToObject throws, the coroutine stops before the
                // callback and before Dispose, and the wait window is left as it is.
                JsonData data = JsonMapper.ToObject(result);
                // Set right before the callback, so that only the callback can keep the window
                // open. It can do so through SetIsClose or by starting another request that opens
                // the wait window.
                bool_close = true;
                action(data);
                // Checked after the callback because the callback may have changed bool_close.
                // URLs in NotCloseWaitPath leave the window open in every case.
                if (bool_close && !NotCloseWaitPath.ContainsKey(url))
                {
                    UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
                }
            }
            else
            {
                // The status code is logged, and then the same window closing and code 700
                // callback as a network failure follow.
                Debug.LogError(tempUnityWebRequest.responseCode);
                UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
                if (exception != null)
                {
                    exception(JsonMapper.ToObject("{\"code\":700}"));
                }
            }
            // Releases the request on both the 200 and non-200 paths. The network-error branch
            // above disposes it on its own.
            tempUnityWebRequest.Dispose();
        }
    }
    //搜索乐谱
    public void SearchSong(string songName, HandleJsonData action)
    {
        // Paging state is keyed by the search text in GameManager.searchInfo. A new search term
        // starts at page 1, and repeating a term continues from its cached page.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("songName", songName);
        int tempPage = 1;
        if (gameManager.searchInfo.ContainsKey(songName))
        {
            tempPage = gameManager.searchInfo[songName].page;
        }
        tempForm.AddField("page", tempPage);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_searchSong, tempForm, action));
    }
    //心博包用来检测Wifi的和服务器建立连接的时候是否在连接状态
    public void HeartBeat(HandleJsonData action, HandleJsonData Exp)
    {
        // Sends the token and userInfo.tempNumber. The path is in both wait sets, so the heartbeat
        // never opens or closes the wait window, and its response body is not logged.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("tempNumber", gameManager.userInfo.tempNumber);
        bool_close = true;
        StartCoroutine(GetInfo(path_heartBeat, tempForm, action, Exp));
    }
    //获取当前曲目的收藏的状态的信息
    public void GetCollectInfo(int type, int songId, HandleJsonData action)
    {
        // path_collect is in both wait sets, so checking a song's collect state shows no wait
        // window and leaves any open one as it is.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("songId", songId);
        tempForm.AddField("type", type);
        StartCoroutine(GetInfo(path_collect, tempForm, action));
    }
    //获取收藏夹目录接口
    public void GetCollectClassInfo(HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_collectClass, tempForm, action));
    }
    //添加收藏目录
    public void CollectClassAdd(string collectClassName, HandleJsonData action)
    {
        // Type 1 with a folder name posts to the shared add-or-delete collect endpoint.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("collectClassName", collectClassName);
        tempForm.AddField("type", 1);
        StartCoroutine(GetInfo(path_collectAddDelete, tempForm, action));
    }
    //删除收藏夹目录
    public void CollectClassDelete(int collectClassId, HandleJsonData action)
    {
        // Same endpoint as CollectClassAdd. Type 2 with a collectClassId and no name is posted
        // here.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("collectClassId", collectClassId);
        tempForm.AddField("type", 2);
        StartCoroutine(GetInfo(path_collectAddDelete, tempForm, action));
    }
    //重命名收藏夹目录
    public void CollectClassRename(int collectClassId, string collectClassName, HandleJsonData action)
    {
        // Posts type 1 to the same endpoint as CollectClassAdd, adding the folder's collectClassId
        // next to the new name.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("collectClassName", collectClassName);
        tempForm.AddField("collectClassId", collectClassId);
        tempForm.AddField("type", 1);
        StartCoroutine(GetInfo(path_collectAddDelete, tempForm, action));
    }
    //获取当前收藏分类下的曲目列表接口
    public void GetCollectSong(int page, HandleJsonData action)
    {
        // Sends currentSongInfo.levelId as the collect folder id. That field must hold a folder
        // id, not a course level, when this is called.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("collectClassId", gameManager.currentSongInfo.levelId);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_collectSong, tempForm, action));
    }
    //修改已收藏的曲目接口
    public void EditCollectSong(int collectClassId, int songId, HandleJsonData action)
    {
        // Posts the target folder id and the song id; which folder the song leaves is not sent.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("collectClassId", collectClassId);
        tempForm.AddField("songId", songId);
        StartCoroutine(GetInfo(path_collectEdit, tempForm, action));
    }
    /// <summary>
    /// Level-mode overview request carrying only the current token.
    /// </summary>
    public void LevelModeInfo(HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_levelModeInfo, tempForm, action));
    }
    //闯关模式排行榜
    public void LevelModeRank(int page, HandleJsonData action)
    {
        // Paged with tempPageSize; the page number comes from the caller.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_levelModeRank, tempForm, action));
    }
    //闯关模式排行榜
    public void LevelModeRecord(int page, HandleJsonData action)
    {
        // Same paging as LevelModeRank, but sent to the level-mode record endpoint.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_levelModeRecord, tempForm, action));
    }
    /// <summary>
    ///  闯关模式通关的条件
    /// </summary>
    /// <param name="action"></param>
    public void LevelCondition(HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_levelCondition, tempForm, action));
    }
    /// <summary>
    ///  闯关模式开始练习的接口
    /// </summary>
    /// <param name="action"></param>
    public void StartLevelMode(HandleJsonData action)
    {
        // Opens a level-mode record for gameManager.levelModeInfo with state 0. EndLevelMode posts
        // the end to the same endpoint using LevelModeSongInfo.studyRecordId.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("gameNum", gameManager.levelModeInfo.num);
        tempForm.AddField("gameId", gameManager.levelModeInfo.levelModeId);
        tempForm.AddField("state", 0);
        // path_levelSaveStudy is not in NotOpenWaitPath, so GetInfo clears this flag again when it
        // opens the wait window.
        bool_close = false;
        StartCoroutine(GetInfo(path_levelSaveStudy, tempForm, action));
    }
    /// <summary>
    ///  闯关模式结束练习的保存的相关接口
    /// </summary>
    /// <param name="action"></param>
    public void EndLevelMode(HandleJsonData action)
    {
        // Every score field comes from GameManager.LevelModeSongInfo, which has to be filled with
        // this run's results before the call.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("gameNum", gameManager.levelModeInfo.num);
        tempForm.AddField("gameName", gameManager.levelModeInfo.name);
        tempForm.AddField("studyRecordId", gameManager.LevelModeSongInfo.studyRecordId);
        tempForm.AddField("score", gameManager.LevelModeSongInfo.score);
        tempForm.AddField("totalScore", gameManager.LevelModeSongInfo.totalScore);
        tempForm.AddField("miss", gameManager.LevelModeSongInfo.miss);
        tempForm.AddField("perfect", gameManager.LevelModeSongInfo.perfect);
        tempForm.AddField("good", gameManager.LevelModeSongInfo.good);
        tempForm.AddField("maxCombo", gameManager.LevelModeSongInfo.maxCombo);
        int tempState;
        // State 2 is sent only when both miss and score are 0. For example, miss 0 with score 12
        // sends 1, and miss 3 with score 0 also sends 1.
        if (gameManager.LevelModeSongInfo.miss == 0 && gameManager.LevelModeSongInfo.score == 0)
        {
            tempState = 2;//结束但是未达到通关
        }
        else
        {
            tempState = 1;
        }
        tempForm.AddField("state", tempState);
        bool_close = true;
        StartCoroutine(GetInfo(path_levelSaveStudy, tempForm, action));
    }
    //根据难度获取曲目信息的接口
    public void DifficultySongInfo(int difficulty, HandleJsonData action)
    {
        // The page comes from GameManager.songInfo keyed by the difficulty value. This is the same
        // dictionary that GetSongInfo keys by level id.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("difficulty", difficulty);
        tempForm.AddField("type", 1);
        tempForm.AddField("token", gameManager.userInfo.token);
        int tempPage = 1;
        if (gameManager.songInfo.ContainsKey(difficulty))
        {
            tempPage = gameManager.songInfo[difficulty].page;
        }
        tempForm.AddField("page", tempPage);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_songDifficuty, tempForm, action));
    }
    //获取用户的爱心和萌拍的信息
    public void FeelInfo(int type, HandleJsonData action)
    {
        // With bool_homework set, it sends mode 2 and the homework score's recordId. Otherwise it
        // sends mode 1 and the current song's studyRecordId.
        WWWForm tempForm = new WWWForm();
        //模块，1表示课程模块,2作业模块,（默认1）
        int tempMode = 1;

        if (gameManager.bool_homework)
        {
            tempMode = 2;

            tempForm.AddField("studyRecordId", gameManager.songScoreInfo.recordId);
        }
        else
        {
            tempForm.AddField("studyRecordId", gameManager.currentSongInfo.studyRecordId);
        }

        tempForm.AddField("mode", tempMode);
        tempForm.AddField("type", type);
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_feeInfo, tempForm, action));
    }
    /// <summary>
    ///  查看班级列表（教师）
    /// </summary>
    /// <param name="page"></param>
    /// <param name="action"></param>
    /// <param name="state"></param>
    public void GetClassInfoList(int page, HandleJsonData action, int state = 1)
    {
        // The page size is fixed at 20 rather than tempPageSize. state defaults to 1 when the
        // caller omits it.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("state", state);//1=》查看班级列表，2=》选择班级列表
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", 20);
        StartCoroutine(GetInfo(path_ClassInfoList, tempForm, action));
    }
    /// <summary>
    ///  查看学生课程进度（教师）
    /// </summary>
    /// <param name="classId"></param>
    /// <param name="action"></param>
    public void GetClassStudentInfo(string classId, HandleJsonData action)
    {
        // classId is a string and is posted as given.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("classId", classId);
        StartCoroutine(GetInfo(path_ClassStudentInfo, tempForm, action));
    }
    /// <summary>
    ///  获取机构内学生列表
    /// </summary>
    /// <param name="page"></param>
    /// <param name="action"></param>
    public void GetStudentInfo(int page, HandleJsonData action)
    {
        // Lists students of the user's organization, 80 per page. userInfo.organizationId must be
        // set.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("organizationId", Singleton<GameManager>.Instance.userInfo.organizationId);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", 80);
        StartCoroutine(GetInfo(path_StudentInfo, tempForm, action));
    }
    /// <summary>
    ///  搜索学生学号
    /// </summary>
    /// <param name="account"></param>
    /// <param name="action"></param>
    public void SeacherStudentInfo(string account, HandleJsonData action)
    {
        // Looks up one student by account with the current token.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("account", account);
        StartCoroutine(GetInfo(path_SearchStudent, tempForm, action));
    }
    /// <summary>
    ///  创建班级
    /// </summary>
    /// <param name="className"></param>
    /// <param name="stuInfoList"></param>
    /// <param name="action"></param>
    public void CreateClass(string className, string stuInfoList, HandleJsonData action)
    {
        // stuInfoList is sent as an already serialized string. This method neither builds nor
        // checks it.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("studentInfo", stuInfoList);
        tempForm.AddField("className", className);
        StartCoroutine(GetInfo(path_CreateClass, tempForm, action));
    }
    /// <summary>
    ///  新加学生
    /// </summary>
    /// <param name="account"></param>
    /// <param name="action"></param>
    public void AddStudent(string useName, string account, HandleJsonData action)
    {
        // Adds a student by name and account with the current token.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("name", useName);
        tempForm.AddField("account", account);
        StartCoroutine(GetInfo(path_AddStudent, tempForm, action));
    }
    /// <summary>
    ///  解散班级
    /// </summary>
    /// <param name="classId"></param>
    /// <param name="action"></param>
    public void DimissClassRoom(string classId, HandleJsonData action)
    {
        // Dissolves the class with the given id. No failure callback is passed.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("classId", classId);
        StartCoroutine(GetInfo(path_CancelClassRoom, tempForm, action));
    }
    /// <summary>
    ///  布置作业
    /// </summary>
    /// <param name="songInfo"></param>
    /// <param name="action"></param>
    public void AssignHomework(TeaAssignHomework songInfo, HandleJsonData action)
    {
        // Copies four fields of the TeaAssignHomework object into the form. homeworkSongInfo and
        // completedTime are posted as given.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("classId", songInfo.classId);
        tempForm.AddField("homeworkSongInfo", songInfo.homeworkSongInfo);
        tempForm.AddField("sendword", songInfo.sendword);
        tempForm.AddField("completedTime", songInfo.completedTime);
        StartCoroutine(GetInfo(path_AssignHomework, tempForm, action));
    }
    /// <summary>
    ///  查看布置的作业（教师）
    /// </summary>
    /// <param name="page"></param>
    /// <param name="classId"></param>
    /// <param name="action"></param>
    public void TeaGetHomeworkList(int page, string classId, HandleJsonData action)
    {
        // Paged with tempPageSize for one class id.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("classId", classId);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_TeaHomeworkList, tempForm, action));
    }
    /// <summary>
    ///  查看批改作业
    /// </summary>
    /// <param name="page"></param>
    /// <param name="homeworkId"></param>
    public void TeaCheckHomework(int page, int homeworkId, HandleJsonData action)
    {
        // Lists submissions for one homework, 50 per page.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("homeworkId", homeworkId);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", 50);
        StartCoroutine(GetInfo(path_TeaCheckHomework, tempForm, action));
    }
    /// <summary>
    ///  查看单个作业的批改详情（教师）
    /// </summary>
    /// <param name="page"></param>
    /// <param name="token"></param>
    /// <param name="action"></param>
    /// <param name="homeworkId"></param>
    public void TeaCheckHomeworkDetail(int page, string token, int homeworkId, HandleJsonData action)
    {
        // Takes the token as a parameter, like GetUserStudyInfo. It fixes type 1 and sends 20 per
        // page.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", token);
        tempForm.AddField("type", 1);
        tempForm.AddField("homeworkId", homeworkId);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", 20);
        StartCoroutine(GetInfo(path_TeaCheckHomeworkDetail, tempForm, action));
    }
    /// <summary>
    ///  获取作业列表
    /// </summary>
    /// <param name="page"></param>
    /// <param name="action"></param>
    public void HomeworkList(int page, HandleJsonData action)
    {
        // Student homework list, paged with tempPageSize.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_homeworkList, tempForm, action));
    }
    /// <summary>
    ///  作业详情
    /// </summary>
    /// <param name="homeworkId"></param>
    /// <param name="action"></param>
    public void HomeworkDetail(int homeworkId, HandleJsonData action)
    {
        // Detail of one homework for the logged-in student.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("homeworkId", homeworkId);
        StartCoroutine(GetInfo(path_homeworkDetail, tempForm, action));
    }
    /// <summary>
    ///  查看点击单个Item获取详情
    /// </summary>
    /// <param name="homeworkId"></param>
    /// <param name="action"></param>
    public void HomeworkSongDetail(int homeworkId, HandleJsonData action)
    {
        // Identifies the song by GameManager.praticeSong.songToken, so that must be set before
        // calling. Type is fixed at 1.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("type", 1);
        tempForm.AddField("homeworkId", homeworkId);
        tempForm.AddField("songToken", Singleton<GameManager>.Instance.praticeSong.songToken);
        StartCoroutine(GetInfo(path_stuCheckDetail, tempForm, action));
    }
    /// <summary>
    ///  保存作业内容
    /// </summary>
    /// <param name="action"></param>
    public void SaveHomeWork(int type, int homeworkId, HandleJsonData action)
    {
        // Sets GameManager.bool_barline from praticeSong.professModeState. This side effect
        // outlives the call and also decides whether SaveRecordEnd posts correction data.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);

        tempForm.AddField("homeworkId", homeworkId);

        tempForm.AddField("songToken", Singleton<GameManager>.Instance.praticeSong.songToken);

        // Only professModeState 1 turns bar-line mode on. Any other value, including 0, turns it
        // off.
        if (Singleton<GameManager>.Instance.praticeSong.professModeState == 1)
        {
            Singleton<GameManager>.Instance.bool_barline = true;
        }
        else
        {
            Singleton<GameManager>.Instance.bool_barline = false;
        }

        tempForm.AddField("type", type);
        // Type 2 adds speed and the score fields from songScoreInfo plus the correction JSON.
        // Other types post only token, homeworkId, songToken and type.
        if (type == 2)
        {
            tempForm.AddField("speed", Singleton<GameManager>.Instance.speed);
            tempForm.AddField("recordId", Singleton<GameManager>.Instance.songScoreInfo.recordId);
            tempForm.AddField("songScore", Singleton<GameManager>.Instance.songScoreInfo.songScore);
            tempForm.AddField("miss", Singleton<GameManager>.Instance.songScoreInfo.missCount);
            tempForm.AddField("combo", Singleton<GameManager>.Instance.songScoreInfo.comboCount);
            tempForm.AddField("totalScore", Singleton<GameManager>.Instance.songScoreInfo.totleScore);
            string jsonRequestCoins = string.Empty;
            if (Singleton<GameManager>.Instance.bool_barline)
            {
                jsonRequestCoins = JsonMapper.ToJson(Singleton<GameManager>.Instance.correctionInfoList);
            }

            tempForm.AddField("correct", jsonRequestCoins);
        }
        StartCoroutine(GetInfo(path_saveHomework, tempForm, action));
    }

    /// <summary>
    ///  结束AB反弹练习的保存至服务器的内容
    /// </summary>
    /// <param name="action"></param>
    public void EndSaveAB(HandleJsonData action)
    {
        // Closes an AB practice record identified by currentSongInfo.studyRecordId.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);

        tempForm.AddField("studyRecordId", gameManager.currentSongInfo.studyRecordId);

        Debug.LogError("ABDan_Count====" + Singleton<GameManager>.Instance.int_countAB);
        // Adds this run's perfect and good counts into GameManager.int_totalScoreAB in place, so
        // calling this twice adds them twice. For example, a stored 20 with perfect 8 and good 4
        // becomes 32, and 32 is sent.
        Singleton<GameManager>.Instance.int_totalScoreAB += Singleton<GameManager>.Instance.int_perfectAB;
        Singleton<GameManager>.Instance.int_totalScoreAB += Singleton<GameManager>.Instance.int_goodAB;
        int tempTotleScore = Singleton<GameManager>.Instance.int_totalScoreAB;
        int tempTotleCount = Singleton<GameManager>.Instance.int_countAB;
        // gameCoin is the game score counter read at call time.
        int tempGameCoin = Singleton<GameManager>.Instance.int_gameScore;

        tempForm.AddField("totleScore", tempTotleScore);
        tempForm.AddField("totleCount", tempTotleCount);
        tempForm.AddField("gameCoin", tempGameCoin);
        StartCoroutine(GetInfo(path_saveAB, tempForm, action));
    }

    /// <summary>
    ///  支付宝支付获取订单的相关信息
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="discountId"></param>
    /// <param name="action"></param>
    public void ALiPayInfo(int productId, int discountId, HandleJsonData action)
    {
        // A discountId of -1 means no coupon, and the discountId field is then left out rather
        // than sent.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("productId", productId);
        if (discountId != -1)
        {
            tempForm.AddField("discountId", discountId);
        }
        StartCoroutine(GetInfo(path_AliPayInfo, tempForm, action));
    }
    /// <summary>
    ///  微信支付获取订单的相关信息
    /// </summary>
    /// <param name="discountId"></param>
    /// <param name="action"></param>
    public void WechatPayInfo(int productId, int discountId, HandleJsonData action)
    {
        // Same form as ALiPayInfo, including the -1 rule for discountId, sent to the WeChat order
        // endpoint.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("productId", productId);
        if (discountId != -1)
        {
            tempForm.AddField("discountId", discountId);
        }
        StartCoroutine(GetInfo(path_WechatPayInfo, tempForm, action));
    }
    /// <summary>
    ///  获取邀请奖励信息
    /// </summary>
    /// <param name="action"></param>
    public void GetInvitataionInfo(HandleJsonData action)
    {
        // Reward summary request carrying only the current token.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        StartCoroutine(GetInfo(path_invitation, tempForm, action));
    }
    /// <summary>
    ///  获取邀请奖励明细
    /// </summary>
    /// <param name="page"></param>
    /// <param name="action"></param>
    public void GetInvitataionInfoDetail(int page, int type, HandleJsonData action)
    {
        // Paged with tempPageSize; type is posted unchanged.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        //1表示邀请了用户，2表示绑定了微信
        tempForm.AddField("type",type);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_invitationDetail, tempForm, action));
    }
    /// <summary>
    ///  提现
    ///params：token,money提现金额,name提现姓名,account提现账号,code验证码
    /// </summary>
    /// <param name="money"></param>
    /// <param name="name"></param>
    /// <param name="account"></param>
    public void WithdrawInfo(double money, string name, string account, string code, HandleJsonData action)
    {
        // The amount is turned into text with double.ToString before posting. The verification
        // code is passed through unchanged.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("money", money.ToString());
        tempForm.AddField("name", name);
        tempForm.AddField("account", account);
        tempForm.AddField("code", code);
        StartCoroutine(GetInfo(path_withdraw, tempForm, action));
    }
    /// <summary>
    ///  提现记录
    /// </summary>
    /// <param name="page"></param>
    /// <param name="action"></param>
    public void WithdrawRecord(int page, HandleJsonData action)
    {
        // Recent withdrawal records, paged with tempPageSize.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_withDrawRecord, tempForm, action));
    }
    /// <summary>
    ///  已购列表的接口
    /// </summary>
    public void GetTopupInfo(int type, HandleJsonData action)
    {
        // Not paged, unlike GetOrderformInfo. type is posted unchanged.
        WWWForm tempForm = new WWWForm();
        //1，会员年费  2，系统积分  3，课程积分
        tempForm.AddField("type", type);
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        StartCoroutine(GetInfo(path_topup, tempForm, action));
    }
    /// <summary>
    ///  已购订单列表的接口
    /// </summary>
    public void GetOrderformInfo(int page, HandleJsonData action)
    {
        // Order list paged with tempPageSize.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_orderform, tempForm, action));
    }
    /// <summary>
    ///  商品信息的接口
    /// </summary>
    public void GetGoodsInfo(int page, HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();
        //1，会员年费  2，系统积分  3，课程积分 5：话费
        tempForm.AddField("type", 3);
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_topup, tempForm, action));
    }
    /// <summary>
    ///  获取用户pk的相关信息
    /// </summary>
    public void GetUserPKInfo(HandleJsonData action)
    {
        // PK summary request carrying only the current token.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        StartCoroutine(GetInfo(path_userPKInfo, tempForm, action));
    }
    /// <summary>
    ///  获取用户PK的历史记录
    /// </summary>
    public void GetPKRecordInfo(int page, HandleJsonData action)
    {
        // PK history paged with tempPageSize.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_pkRecordInfo, tempForm, action));
    }
    //开始保存记录
    public void StartSavePkRecord(HandleJsonData action)
    {
        //pk类型，1技术,2情感,3好友
        WWWForm tempForm = new WWWForm();
        // All values come from gameManager.pkSongInfo. State 1 opens the PK record, and
        // EndSavePkRecord closes it with state 2 using pkSongInfo.studyRecordId. Unlike the other
        // start methods, this one does not set bool_close itself.
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("type", gameManager.pkSongInfo.type);
        tempForm.AddField("songId", gameManager.pkSongInfo.songId);
        tempForm.AddField("mode", gameManager.pkSongInfo.mode);
        tempForm.AddField("upLevelId", gameManager.pkSongInfo.levelId);
        tempForm.AddField("state", 1);//1开始 2 结束

        StartCoroutine(GetInfo(path_savePKRecord, tempForm, action));
    }
    //结束保存记录
    public void EndSavePkRecord(HandleJsonData action)
    {
        // Copies the finished run's counters into pkSongInfo first. It uses the same
        // two-points-per-MIDI-entry maximum as SaveRecordEnd, so 150 entries give 300.
        gameManager.pkSongInfo.songScore = Singleton<GameManager>.Instance.int_gameScore;
        gameManager.pkSongInfo.miss = Singleton<GameManager>.Instance.int_miss;
        gameManager.pkSongInfo.combo = Singleton<GameManager>.Instance.int_maxCombo;
        gameManager.pkSongInfo.totleScore = Singleton<GameManager>.Instance.midiFileDataList.Count * 2;
        gameManager.pkSongInfo.perfect = Singleton<GameManager>.Instance.int_perfect;
        gameManager.pkSongInfo.good = Singleton<GameManager>.Instance.int_good;

        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("studyRecordId", gameManager.pkSongInfo.studyRecordId);
        tempForm.AddField("state", 2);//1开始 2 结束
        tempForm.AddField("songScore", gameManager.pkSongInfo.songScore);
        tempForm.AddField("perfect", gameManager.pkSongInfo.perfect);
        tempForm.AddField("good", gameManager.pkSongInfo.good);
        tempForm.AddField("miss", gameManager.pkSongInfo.miss);
        tempForm.AddField("combo", gameManager.pkSongInfo.combo);
        tempForm.AddField("totleScore", gameManager.pkSongInfo.totleScore);

        StartCoroutine(GetInfo(path_savePKRecord, tempForm, action));
    }
    /// <summary>
    ///  获取pk排行榜
    /// </summary>
    /// <param name="action"></param>
    public void GetPKRankInfo(string pkRecordId, HandleJsonData action)
    {
        // The record id comes from the caller, not from pkSongInfo.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("studyRecordId", pkRecordId);

        StartCoroutine(GetInfo(path_pkRankInfo, tempForm, action));
    }
    //取消PK
    public void CancelPK(HandleJsonData action)
    {
        // Cancels the PK record whose id is currently held in pkSongInfo.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("studyRecordId", gameManager.pkSongInfo.studyRecordId);
        StartCoroutine(GetInfo(path_cancelPk, tempForm, action));
    }
    /// <summary>
    ///  签到的相关接口
    /// </summary>
    public void GetSignAwardInfo(HandleJsonData action)
    {
        // Sign-in reward info for the current token.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_signAwardInfo, tempForm, action));
    }
    //签到
    public void UserSignInfo(HandleJsonData action)
    {
        // Signs in the current user. No failure callback is passed.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(path_userSign, tempForm, action));
    }
    //标记班级练习的接口
    public void BeginClassStudy(HandleJsonData action)
    {
        // Uses GameManager.classId, which must hold the class being practised.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("classId", Singleton<GameManager>.Instance.classId);
        StartCoroutine(GetInfo(path_beginClassStudy, tempForm, action));
    }
    //班级练习记录
    public void ClassRoomRecord(int page, string classId, HandleJsonData action)
    {
        // Paged with tempPageSize for one class id.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("classId", classId);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_classRecord, tempForm, action));
    }
    //班级练习所有学习的相关记录
    public void ClassRoomRecordDetail(int page, string recordId, HandleJsonData action)
    {
        // Paged detail of one class practice record; recordId is posted as a string.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("recordId", recordId);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_classRecordDetail, tempForm, action));
    }

    //开始练习班级练习保存学习信息
    public void ClassSaveRecordStart(HandleJsonData action)
    {
        // Calls Init on every entry of GameManager.classRankList before the class practice record
        // is opened.
        for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count; i++)
        {
            Singleton<GameManager>.Instance.classRankList[i].Init();
        }

        WWWForm tempForm = new WWWForm();
        tempForm.AddField("songId", gameManager.currentSongInfo.songId);
        tempForm.AddField("studyType", gameManager.currentSongInfo.studyType);
        tempForm.AddField("songSpeed", gameManager.currentSongInfo.songSpeed);
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("classId", Singleton<GameManager>.Instance.classId);

        //当前是那个类型，用于分辨是哪个课程（公开课程）的
        int tempLevelId = gameManager.currentSongInfo.levelId;

        // Same level-id substitution as SaveRecordStart, but without the shared-song check, and
        // with the state always 0.
        if (tempLevelId == 1 || tempLevelId == 2 || tempLevelId == 3 || tempLevelId == 4 || tempLevelId == 5)
        {
            if (!gameManager.isVideo)
            {
                List<SongInfoServer> list = gameManager.songInfo[tempLevelId].songInfoList;
                //循环目录的从数据进行判断
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].songId.ToString() == gameManager.currentSongInfo.songId)
                    {
                        tempLevelId = list[i].courseId;
                    }
                }
            }
        }

        tempForm.AddField("upLevelId", tempLevelId);

        tempForm.AddField("state", 0);

        bool_close = false;

        StartCoroutine(GetInfo(path_classSaveRecord, tempForm, action));
    }
    //结束保存班级的积分信息
    public void ClassSaveRecordEnd(List<ClassRankInfo> infoList, HandleJsonData action)
    {
        // Adds each rank entry's score into its totalIntegral in place before sending, so calling
        // this twice for one song adds the scores twice. The JSON that is sent comes from
        // infoList, not from classRankList.
        for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count; i++)
        {
            Singleton<GameManager>.Instance.classRankList[i].totalIntegral += Singleton<GameManager>.Instance.classRankList[i].score;
        }

        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("state", 1);
        tempForm.AddField("recordId", gameManager.currentSongInfo.studyRecordId);
        // LitJson serializes the ClassRankInfo list into one string posted under classInfo.
        string tempInfo = JsonMapper.ToJson(infoList);
        tempForm.AddField("classInfo", tempInfo);
        bool_close = false;
        StartCoroutine(GetInfo(path_classSaveRecord, tempForm, action));
    }
    //结束AB反弹练习保存班级的积分信息
    public void ClassABRecordEnd(List<ClassABInfo> infoList, HandleJsonData action)
    {
        // Same accumulation and form as ClassSaveRecordEnd. The ClassABInfo list is posted to the
        // AB save endpoint.
        for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count; i++)
        {
            Singleton<GameManager>.Instance.classRankList[i].totalIntegral += Singleton<GameManager>.Instance.classRankList[i].score;
        }

        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("state", 1);
        tempForm.AddField("recordId", gameManager.currentSongInfo.studyRecordId);
        string tempInfo = JsonMapper.ToJson(infoList);
        tempForm.AddField("classInfo", tempInfo);
        bool_close = false;
        StartCoroutine(GetInfo(path_classABSave, tempForm, action));
    }
    //班级练习获取排行榜前十的数据
    public void ClassRankInfoList(string recordId, HandleJsonData action)
    {
        // Class practice ranking for one record id.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("recordId", recordId);
        StartCoroutine(GetInfo(path_classRankInfo, tempForm, action));
    }
    /// <summary>
    ///  获取友课的纠错记录
    /// </summary>
    public void CorrectInfo(int type, int recordId, HandleJsonData action)
    {
        // path_correctInfo is in NotCloseWaitPath, so the wait window this request opens stays
        // open after success.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("recordId", recordId);
        tempForm.AddField("type", type);
        StartCoroutine(GetInfo(path_correctInfo, tempForm, action));
    }
    /// <summary>
    ///  查看单个学生的纠错记录（教师）
    /// </summary>
    public void CorrectStudentInfo(int page, string name, string account, HandleJsonData action)
    {
        // Filters by name and account within the user's organization, paged with tempPageSize.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("name", name);
        tempForm.AddField("account", account);
        tempForm.AddField("organizationId", Singleton<GameManager>.Instance.userInfo.organizationId);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_correctStudent, tempForm, action));
    }
    /// <summary>
    ///  可用优惠券列表
    /// </summary>
    public void DiscountInfo(int page, HandleJsonData action)
    {
        // Coupon list paged with tempPageSize.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_discountInfo, tempForm, action));
    }
    /// <summary>
    ///  使用优惠券
    /// </summary>
    public void DiscountUse(int productId, HandleJsonData action)
    {
        // Posts only the product id with the token.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("productId", productId);
        StartCoroutine(GetInfo(path_discountUse, tempForm, action));

    }
    /// <summary>
    /// 查看优惠券状态
    /// </summary>
    public void DiscountState(int discountId, int productId, HandleJsonData action)
    {
        // Checks one coupon against one product.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("discountId", discountId);
        tempForm.AddField("productId", productId);
        StartCoroutine(GetInfo(path_discountState, tempForm, action));
    }
    /// <summary>
    ///  可用优惠券数量
    /// </summary>
    public void DiscountCount(int productId, HandleJsonData action)
    {
        // A productId of -1 leaves the product filter out. The path is in NotOpenWaitPath, so the
        // count opens no wait window but closes an open one on success.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        if (productId != -1)
        {
            tempForm.AddField("productId", productId);
        }
        StartCoroutine(GetInfo(path_discountCount, tempForm, action));
    }

    /// <summary>
    ///  分享歌曲列表
    /// </summary>
    public void SharePublicSong(int page, HandleJsonData action)
    {
        // Public shared songs, 30 per page.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", 30);
        StartCoroutine(GetInfo(path_sharePublic, tempForm, action));
    }
    /// <summary>
    ///  获取乐谱库的分类
    /// </summary>
    public void ShareClassifyInfo(HandleJsonData action)
    {
        // Category list for shared songs; only the token is sent.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        StartCoroutine(GetInfo(path_shareClassify, tempForm, action));
    }
    /// <summary>
    ///  获取个人分享的内容
    /// </summary>
    public void ShareSelfSong(int page, int classifyId, HandleJsonData action)
    {
        // The user's own shared songs in one category, paged with tempPageSize.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("classifyId", classifyId);
        tempForm.AddField("page", page);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_shareSelf, tempForm, action));
    }

    /// <summary>
    /// Paging is keyed by search text in GameManager.shareSearchInfo, separate from the searchInfo
    /// cache that SearchSong uses.
    /// </summary>
    public void ShareSearchSong(string songName, HandleJsonData action)
    {
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", gameManager.userInfo.token);
        tempForm.AddField("songName", songName);
        int tempPage = 1;
        if (gameManager.shareSearchInfo.ContainsKey(songName))
        {
            tempPage = gameManager.shareSearchInfo[songName].page;
        }
        tempForm.AddField("page", tempPage);
        tempForm.AddField("pageSize", tempPageSize);
        StartCoroutine(GetInfo(path_shareSearch, tempForm, action));
    }
    /// <summary>
    ///  将用户自己的歌曲分享给大家
    /// </summary>
    public void ShareSongToPublic(int songId, HandleJsonData action)
    {
        // The level id is read from currentSongInfo rather than passed in, and is posted next to
        // the song id.
        WWWForm tempForm = new WWWForm();
        tempForm.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        tempForm.AddField("songId", songId);
        tempForm.AddField("levelId", Singleton<GameManager>.Instance.currentSongInfo.levelId);
        StartCoroutine(GetInfo(path_shareSong, tempForm, action));
    }
    #endregion
}
