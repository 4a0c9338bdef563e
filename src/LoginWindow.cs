using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
#if UNITY_EDITOR
using UnityEditor;
#endif
public class LoginWindow : BaseUIWindow
{
    #region 字段
    /// <summary>
    /// 账号
    /// </summary>
    private string string_account;
    /// <summary>
    /// 密码
    /// </summary>
    private string string_password;

    private string string_userInfoPath;

    /// <summary>
    /// 判断用户无需弹窗显示用户协议 1 ：未开启  2 ： 开启
    /// </summary>
    private string string_state;
    /// <summary>
    /// 本地存储账号
    /// </summary>
    private string string_localAccount = string.Empty;
    /// <summary>
    /// 本地存储密码
    /// </summary>
    private string string_localPassword = string.Empty;


    private Text text_displayCount;
    private Text text_deviceId;
    private Text text_versionText;
    private Text text_userAgreement;

    private GameObject btn_login;
    private GameObject object_loginBg;
    private GameObject object_automaticLogin;
    private GameObject btn_back;

    private GameObject btn_register;
    private GameObject btn_regist;

    private GameObject btn_context;
    private GameObject btn_privacy;

    private GameObject object_context;
    private GameObject object_privacy;

    private GameObject btn_close;
    private GameObject btn_closePrivacy;
    private GameObject btn_noAgree;
    private GameObject btn_noAgreePri;

    private GameObject btn_quit;
    private GameObject btn_resetPassword;

    private GameObject object_toastTip;

    private Scrollbar bar_context;
    private Scrollbar bar_privacy;
    
    private InputField input_account;
    private InputField input_password;

    private GameManager gameManager;
    #endregion

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            transform.Find("Logo").gameObject.Show();
        }
        else
        {
            transform.Find("Logo1").gameObject.Show();
        }
        gameManager = GameManager.Instance;
        string_userInfoPath = AliYunManager.Instance.userInfoPath;
        string_state = "1";

        btn_login = transform.Find("Btn_Login").gameObject;
        btn_register = transform.Find("Btn_Register").gameObject;
        text_deviceId = transform.Find("number").GetComponent<Text>();
        text_versionText = transform.Find("version").GetComponent<Text>();
        text_versionText.text = "V" + Application.version;
        object_loginBg = transform.Find("LoginBg").gameObject;
        btn_regist = object_loginBg.transform.Find("Btn_register").gameObject;
        btn_resetPassword = object_loginBg.transform.Find("Btn_resetPassword").gameObject;
        btn_back = transform.Find("LoginBg/BackBtn").gameObject;

        object_automaticLogin = transform.Find("AutomaticLogin").gameObject;

        text_displayCount = transform.Find("AutomaticLogin/account").gameObject.GetComponent<Text>();

        btn_context = transform.Find("Btn_Context").gameObject;
        btn_privacy = transform.Find("Btn_privacy").gameObject;
        object_context = transform.Find("Context").gameObject;
        object_privacy = transform.Find("Privacy").gameObject;
        text_userAgreement = transform.Find("Context/Window/Text").GetComponent<Text>();
        btn_close = object_context.transform.Find("close").gameObject;
        btn_closePrivacy = object_privacy.transform.Find("close").gameObject;
        bar_context = object_context.transform.Find("Scrollbar").GetComponent<Scrollbar>();
        bar_privacy = object_privacy.transform.Find("Scrollbar").GetComponent<Scrollbar>();
        btn_noAgreePri = object_privacy.transform.Find("no").gameObject;
        btn_noAgree = object_context.transform.Find("no").gameObject;

        btn_quit = transform.Find("quit").gameObject;

        input_account = transform.Find("LoginBg/InputFieldAccount").GetComponent<InputField>();
        input_password = transform.Find("LoginBg/InputFieldPassword").GetComponent<InputField>();

        object_toastTip = transform.Find("Toast").gameObject;

        RegisterEventClick(btn_quit, delegate (GameObject go)
        {
            gameManager.KillProcess("MidaFenDaRen");
        });
        RegisterEventClick(btn_login, delegate (GameObject go)
        {
            btn_login.Hide();
            btn_privacy.Hide();
            btn_register.Hide();
            btn_context.Hide();
            object_loginBg.Show();
            object_automaticLogin.Hide();
            input_password.text = string.Empty;
            input_account.text = string.Empty;
        });
        RegisterEventClick(btn_register, delegate (GameObject go)
        {
            OpenUIWindow(WindowName.RegisterWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.RegisterWindow, "OpenPage", 1);
        });
        RegisterEventClick(btn_regist, delegate (GameObject go)
        {
            OpenUIWindow(WindowName.RegisterWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.RegisterWindow, "OpenPage", 1);
        });
        RegisterEventClick(btn_resetPassword, delegate (GameObject go)
        {
            OpenUIWindow(WindowName.RegisterWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.RegisterWindow, "OpenPage", 2);
        });
        RegisterEventClick("Btn_Sure", delegate (GameObject go)
        {
            if (input_account.text.Length > 0)
            {
                if (input_password.text.Length >= 6)
                {
                    string_account = input_account.text;
                    string_password = input_password.text;
                    MidaFenGameNet.GetInstance().Login(string_account, string_password, LoginServer);
                }
                else
                {
                    ToastTipFunction("请输入正确密码");
                }
            }
            else
            {
                ToastTipFunction("请输入正确账号");
            }
        });
        RegisterEventClick("clickScreen", delegate (GameObject go)
        {
            if (string_account.Length != 0 && string_password.Length != 0)
            {
                MidaFenGameNet.GetInstance().Login(string_account, string_password, LoginServer);
            }
        },false);
        RegisterEventClick("SwitchAccount", delegate (GameObject go)
        {
            ClearData();
            object_loginBg.Show();
            btn_context.Hide();
            btn_privacy.Hide();
        });
        RegisterEventClick(btn_back, delegate (GameObject go)
        {
            InitWindowData();
            btn_context.Show();
            btn_privacy.Show();
        }, false);

        EventTriggerListener.Get(btn_context).onClick = (GameObject go) =>
        {
            object_context.Show();
            bar_context.value = 1;
        };
        EventTriggerListener.Get(btn_privacy).onClick = (GameObject go) =>
        {
            object_privacy.Show();
            bar_privacy.value = 1;
        };

        EventTriggerListener.Get(btn_closePrivacy).onClick = (GameObject go) =>
        {
            object_privacy.Hide();
        };
        EventTriggerListener.Get(btn_close).onClick = (GameObject go) =>
        {
            object_context.Hide();
            string_state = "2";
            WriteUserContext();
        };
        EventTriggerListener.Get(btn_noAgree).onClick = (GameObject go) =>
        {
            string_state = "1";
            WriteUserContext();
            Application.Quit();
        };
        EventTriggerListener.Get(btn_noAgreePri).onClick = (GameObject go) =>
        {
            Application.Quit();
        };
    }
    void OnEnable()
    {
        Time.timeScale = 1;
        object_context.Hide();
        object_privacy.Hide();
        InitWindowData();
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            text_deviceId.text = MidaFenGameNet.GetInstance().deviceUniqueIdentifier;
        }

        gameManager.ChooseWindowName = WindowName.LoginWindow;
    }

    void Start()
    {
    }

    #region 游戏数据
    private void InitWindowData()
    {
        ClearData();
        gameManager.bool_login = false;
        gameManager.bool_heart = true;
        ReadLocalUserInfo();
    }
    void ClearData()
    {
        btn_login.Hide();
        object_loginBg.Hide();
        object_automaticLogin.Hide();
        string_account = string.Empty;
        string_password = string.Empty;
        string_localAccount = string.Empty;
        string_localPassword = string.Empty;
        InitData();
    }
    void InitData()
    {
        gameManager.songLibrary.Clear();
        gameManager.songRankDic.Clear();
        gameManager.ldCourseInfo.Clear();
        gameManager.songInfo.Clear();
        gameManager.searchInfo.Clear();
        gameManager.LevelModeRankInfo.Init();
        gameManager.LevelModeSongInfo.Init();
        gameManager.confirmRecordInfo.Init();
        gameManager.confirmRoleInfo.Init();
        gameManager.levelModeInfo.Init();
        gameManager.userInfo.Init();
        gameManager.currentSongInfo.Init();
        gameManager.Init();
        gameManager.bool_reFresh = true;
    }
    void InitLoginBgButton()
    {
    }
    #endregion

    #region 网络
    private void LoginServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // 存储用户信息	
            JsonData jd = data["serviceInfo"];
            gameManager.userInfo = JsonMapper.ToObject<UserInfo>(jd.ToJson());
            gameManager.userInfo.contentTime = data["contentTime"].ToString();
            gameManager.userInfo.classType = data["classType"].ToString();
            gameManager.userInfo.headPic = Resources.Load<Sprite>("Image/Head/" + gameManager.userInfo.headNumber);
            gameManager.userInfo.shareUrl = "http://address.example/invitation/pull_new.html?" + gameManager.userInfo.userAccount;
            gameManager.CalculateLevel();
            // write userInfo
            if (string_localAccount != string_account || string_localPassword != string_password)
            {
                // 写入账号信息
                WriteUserInfo();
            }
            if (AliYunManager.Instance.InitBaseMidi())
            {
                AliYunManager.Instance.DownLoadUpdateFile(() =>
                {
                    OpenUIWindow(WindowName.MainWindow.ToString());
                    gameManager.bool_login = true;
                });
            }
            else
            {
                OpenUIWindow(WindowName.MainWindow.ToString());
                gameManager.bool_login = true;
            }

        }
        else if (code == "400")
        {
            switch (message)
            {
                case "1":
                    CommonInterface.GetInstance().DisplayTips(TipName.organizationError);
                    break;
                case "2":
                    CommonInterface.GetInstance().DisplayTips(TipName.accountError);
                    break;
                case "3":
                    CommonInterface.GetInstance().DisplayTips(TipName.deviceNotAdd);
                    break;
                case "4":
                    CommonInterface.GetInstance().DisplayTips(TipName.teacherAccount);
                    break;
                case "5":
                    CommonInterface.GetInstance().DisplayTips(TipName.formalStudent);
                    break;
                case "6":
                    CommonInterface.GetInstance().DisplayTips(TipName.register);
                    break;
                case "7":
                    CommonInterface.GetInstance().DisplayTips(TipName.deviceClose);
                    break;
                case "8":
                    CommonInterface.GetInstance().DisplayTips(TipName.acountDelete);
                    break;
            }
        }
    }
    #endregion

    #region 本地存储账号信息
    //写入用户信息
    private void WriteUserInfo()
    {
        gameManager.localSetInfo.userAccount.Clear();
        gameManager.localSetInfo.userAccount.Add(string_account);
        gameManager.localSetInfo.userAccount.Add(string_password);
        string jsonObj = JsonMapper.ToJson(gameManager.localSetInfo);
        FileTool.EncryptCreateFile(string_userInfoPath, jsonObj);
    }
    // 写入是否阅读协议
    private void WriteUserContext()
    {
        gameManager.localSetInfo.usePermission = string_state;
        string jsonObj = JsonMapper.ToJson(gameManager.localSetInfo);
        FileTool.EncryptCreateFile(string_userInfoPath, jsonObj);
    }
    /// <summary>
    /// 读取本地用户数据
    /// </summary>
    private void ReadLocalUserInfo()
    {
        try
        {
            string jsonObj = FileTool.DecodeLoadFileJson(string_userInfoPath);
            if (jsonObj != string.Empty)
            {
                gameManager.localSetInfo = JsonMapper.ToObject<LocalSetInfo>(jsonObj);
            }
        }
        catch
        {
            Debug.LogError("出错！！！");
        }

        List<string> list_userAccount = gameManager.localSetInfo.userAccount;
        if (list_userAccount.Count == 2 && list_userAccount[0].Length > 0 && list_userAccount[1].Length > 0)
        {
            string_account = list_userAccount[0];
            string_password = list_userAccount[1];
            string_localAccount = list_userAccount[0];
            string_localPassword = list_userAccount[1];
            text_displayCount.text = "账号  " + list_userAccount[0];
            object_automaticLogin.Show();
            btn_register.Hide();
            btn_login.Hide();
        }
        else
        {
            btn_login.Show();
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
            {
                btn_register.Show();
            }
        }
        if (gameManager.localSetInfo.usePermission != "2")
        {
            object_context.Show();
        }

    }

    /// <summary>
    /// 密码账号错误的提示！
    /// </summary>
    /// <param name="info"></param>
    /// <param name="action"></param>
    public void ToastTipFunction(string info, Action action = null)
    {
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
    #endregion

}
