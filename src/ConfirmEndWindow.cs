/*
 * Shows the level-mode result screen from the song result that the game manager holds. On each
 * enable it stops MIDI play, plays a win or lose clip, fills the rank, combo, hit-count, award and
 * song-name texts, and shows the panels and buttons for a pass or a fail. Update then runs a
 * one-second score roll, drawing random numbers into four digit images before drawing the real
 * score once. Disabling or resetting the window runs Exit, which hides the panels, clears the
 * count texts and resets the MIDI data. A server-reply handler copies point and coin totals into
 * the user info, and a coroutine chain loads images one at a time and crops each to a centred
 * square.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// identify 结算窗口
/// </summary>
public class LevelEndWindow : BaseUIWindow
{
    #region 对象与变量
    // 窗口
    private GameObject Win;
    private GameObject Lose;

    // 分数
    private Text rankText;
    private Text maxComboText;
    private Text perfectText;
    private Text goodText;
    private Text missText;
    private Text awardText;
    private Text text_level;
    private Text text_name;
    private Text text_songName;

    // 按钮
    private GameObject Again;
    private GameObject Share;
    private GameObject Next;
    private GameObject Back;

    // 图片数字
    private List<Image> Number_OverGet = new List<Image>();

    // 数字动画总时长
    private float cur_time_numberAnime = 0;
    /// <summary>
    /// Length of the score roll in seconds, compared against the summed Time.deltaTime, so a value
    /// of 1 gives a one-second roll.
    /// </summary>
    private int all_time_numberAnime = 1;
    /// <summary>
    /// Once true, Update stops drawing digits until OnEnable sets it back to false.
    /// </summary>
    private bool isScoreAnimeOver = false;
    #endregion

    #region 初始化
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        Init();

        // Awake runs once per instance, so the back button is moved by the 1080 offset only once
        // and not on every re-open.
        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            Back.transform.localPosition -= WindowManager.Instance.pos1080;
        }
    }

    void Init()
    {
        Win = transform.Find("result/Win").gameObject;
        Lose = transform.Find("result/Lose").gameObject;
        rankText = transform.Find("result/Rank").GetComponent<Text>();
        maxComboText = transform.Find("result/MaxCombo").GetComponent<Text>();
        perfectText = transform.Find("result/Perfect").GetComponent<Text>();
        goodText = transform.Find("result/Good").GetComponent<Text>();
        missText = transform.Find("result/Miss").GetComponent<Text>();
        awardText = transform.Find("result/Award").GetComponent<Text>();
        text_level = transform.Find("useLevel").GetComponent<Text>();
        text_name = transform.Find("useName").GetComponent<Text>();
        text_songName = transform.Find("songName/Text").GetComponent<Text>();

        Share = transform.Find("Btn/Share").gameObject;
        Again = transform.Find("Btn/Again").gameObject;
        Next = transform.Find("Btn/Next").gameObject;
        Back = transform.Find("Back").gameObject;

        //返回闯关模式主页面
        RegisterEventClick(Back, (go) =>
          {
              OpenUIWindow(WindowName.LevelModeWindow.ToString());
          });

        RegisterEventClick(Share, (go) =>
          {
              Back.Hide();
              GameManager.Instance.CaptureScreenshot(1920, 1080);
              OpenUIWindow(WindowName.ShareWindow.ToString());
              Back.Show();
          });

        //检索游戏开始
        RegisterEventClick(Again, (go) =>
        {
            // Exit clears the old result and the MIDI data before the level is requested again, so
            // the next run does not start with the previous values.
            Exit();
            MidaFenGameNet.GetInstance().StartLevelMode(CommonInterface.GetInstance().StartLevelMode);
        }, true);

        //下一关
        RegisterEventClick(Next, (go) =>
        {
            OpenUIWindow(WindowName.LevelConditionWindow.ToString());
        }, true);

        // Init runs only from Awake, so the digit list is filled once and holds exactly the four
        // images.
        InitNumberList();
        isScoreAnimeOver = false;
    }
    #endregion

    void OnEnable()
    {
        //分数动画未结束
        isScoreAnimeOver = false;
        //分数淡入动画时间
        cur_time_numberAnime = 0;

        // Awake has already run Init by the time OnEnable is called, so the text and panel fields
        // used below are set.
        GameManager.Instance.currentMidiState = MidiState.Stop;

        // Both branches pass the same song info to ShowGameOver and differ only in which clip they
        // load.
        if (GameManager.Instance.LevelModeSongInfo.isPass)
        {
            gameObject.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/Mission/Win");
            ShowGameOver(GameManager.Instance.LevelModeSongInfo);
        }
        else
        {
            gameObject.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/Mission/Lose");
            ShowGameOver(GameManager.Instance.LevelModeSongInfo);
        }
        // Plays whichever clip was just assigned, through the AudioSource on this same object.
        gameObject.GetComponent<AudioSource>().Play();


        //显示用户名和用户等级
        text_name.text = GameManager.Instance.userInfo.name;
        // For example, level 5 is shown as "Lv.5".
        text_level.text = "Lv." + GameManager.Instance.userInfo.level;
    }

    #region 游戏结束与分数动画
    void Update()
    {
        if (!isScoreAnimeOver)
        {
            // At about 0.016 s per frame, roughly 60 frames show random values before the real
            // score is drawn.
            cur_time_numberAnime += Time.deltaTime;
            if (cur_time_numberAnime < all_time_numberAnime)
            {
                // The int overload of Random.Range excludes its upper bound, so the rolled values
                // run from 0 to 9998.
                GameManager.Instance.SetImageNumber(Random.Range(0, 9999), Number_OverGet, Singleton<GameLogicManager>.Instance.GameOverNumberList);
            }
            else
            {
                isScoreAnimeOver = true;
                // The real score is drawn once, on the frame that ends the roll, and the flag set
                // above stops any further drawing.
                GameManager.Instance.SetImageNumber(GameManager.Instance.LevelModeSongInfo.score, Number_OverGet, Singleton<GameLogicManager>.Instance.GameOverNumberList);
            }
        }
    }
    // 展示游戏结束的结果
    private void ShowGameOver(LevelModeSongInfo songInfo)
    {       
        // The only caller passes the manager's own song info, so reading the parameter and reading
        // the manager's field give the same object.
        rankText.text = songInfo.myRank.ToString();
        maxComboText.text = GameManager.Instance.LevelModeSongInfo.maxCombo.ToString();
        perfectText.text = GameManager.Instance.LevelModeSongInfo.perfect.ToString();
        goodText.text = GameManager.Instance.LevelModeSongInfo.good.ToString();
        missText.text = GameManager.Instance.LevelModeSongInfo.miss.ToString();
        awardText.text = songInfo.award;
        text_songName.text = GameManager.Instance.levelModeInfo.name;


        // A pass shows all three action buttons. A fail shows only Again and blanks the award,
        // which leaves Share and Next as Exit last set them.
        if (songInfo.isPass)
        {
            Win.Show();
            Lose.Hide();
            Again.Show();
            Share.Show();
            Next.Show();
        }
        else
        {
            awardText.text = string.Empty;
            Win.Hide();
            Lose.Show();
            Again.Show();
        }

        // This check comes after the pass branch, which may have shown Share, so that Share stays
        // hidden on the Windows player and in the Windows editor.
        if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            Share.Hide();
        }

    }
    // 初始化获取数字图片列表
    void InitNumberList()
    {
        Image K = transform.Find("result/Over/K").GetComponent<Image>();
        Image H = transform.Find("result/Over/H").GetComponent<Image>();
        Image D = transform.Find("result/Over/D").GetComponent<Image>();
        Image S = transform.Find("result/Over/S").GetComponent<Image>();

        // The order of these adds sets the order of the image list that is passed to
        // SetImageNumber.
        Number_OverGet.Add(K);
        Number_OverGet.Add(H);
        Number_OverGet.Add(D);
        Number_OverGet.Add(S);
    }
    #endregion

    // 确认获取礼物
    void GetGiftServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // A reply is applied only when the code is "200" and the message is "success"; any other
        // reply leaves the user info unchanged.
        if (code == "200" && message.Equals("success"))
        {
            JsonData giftData = data["getGiftInfo"];
            // The sprite path of each gift entry is collected in the order the reply lists it.
            if (giftData.Count > 0)
            {
                List<string> giftpath = new List<string> { };
                for (int i = 0; i < giftData.Count; i++)
                {
                    JsonData getGift = giftData[i];
                    string giftsprite = getGift["giftSprite"].ToString();
                    string gifttext = getGift["giftText"].ToString();
                    GameObject giftEle = Resources.Load("Ele/giftEle") as GameObject;
                    giftpath.Add(giftsprite);
                }
            }

            // integral, totalIntegral and ldCoin must parse as ints or int.Parse throws; a negative
            // ldCoin is clamped to 0 before storing.
            GameManager.Instance.userInfo.integral = int.Parse(data["integral"].ToString());
            GameManager.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());
            int result = int.Parse(data["ldCoin"].ToString());
            if (result < 0)
            {
                result = 0;
            }
            GameManager.Instance.userInfo.ldCoin = result;
        }
    }

    void Load(List<string> path, System.Action action = null)
    {
        // Starts the chain at index 0; the optional action runs once, after the last image in the
        // list has loaded.
        StartCoroutine(LoadImage(path, action));
    }

    /// <summary>
    /// Each call loads one path and then starts a new coroutine for the next index, so the images
    /// load strictly in list order. The list must hold at least one path. After an error the chain
    /// stops and the action never runs.
    /// </summary>
    IEnumerator LoadImage(List<string> pathList, System.Action action = null, int index = 0)
    {
        //加载指定路径下的图片，得到WWW类型对象，并异步进行加载
        WWW www = new WWW(pathList[index]);
        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;

            //裁剪区域
            Rect rect;
            if (texture.width > texture.height)
            {
                // The margin is computed in integer arithmetic: a 1201x800 texture gives 401/2 =
                // 200, so the crop rect is (200, 0, 800, 800).
                float margin = (texture.width - texture.height) / 2;
                rect = new Rect(margin, 0, texture.height, texture.height); //X Y W H
            }
            else
            {
                float margin = (texture.height - texture.width) / 2;
                rect = new Rect(0, margin, texture.width, texture.width);
            }

            //将Texture转换为Sprite
            Sprite sp = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));

            //获取其他图片，继续预加载
            index++;

            if (index < pathList.Count)
                StartCoroutine(LoadImage(pathList, action, index));
            else if (index == pathList.Count && action != null)
            {
                action();
            }
        }
        else
        {
            Debug.LogError("NULL");
        }
    }

    #region 关闭退出窗口方法
    void OnDisable()
    {
        // Clears the game-over flag and restarts the mission background music when the window
        // closes, and Exit leaves the screen blank for the next show.
        GameManager.Instance.bool_gameOver = false;
        AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM");
        Exit();
    }

    public override void ResetWindow()
    {
        // Reset uses the same cleanup as closing.
        Exit();
    }

    // 退出窗口事件
    private void Exit()
    {
        Win.Hide();
        Lose.Hide();
        Next.Hide();
        Again.Hide();
        // Rank, award and song name are not cleared here, because ShowGameOver writes all three
        // again on the next enable.
        maxComboText.text = string.Empty;
        perfectText.text = string.Empty;
        goodText.text = string.Empty;
        missText.text = string.Empty;
        Share.Hide();
        GameManager.Instance.ReSetMIDIData();
    }
    #endregion

}
