/*
 * Shows the result screen after a song. A score counter rolls random digits for one second before
 * settling on the final score, then stars animate according to the miss ratio, and the play
 * statistics and a song ranking list are filled in. OnEnable reads counts, score, user info and
 * GameManager.songRankDic, computes the star index and restarts the roll. Update ends the roll and
 * starts StarAnimationPlay, which chains one star animation per completion callback. OnDisable
 * clears texts, rank items, rank data and MIDI data through ExitInit and resets game flags, so all
 * shown data must be supplied again before the next opening.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using System;

/// <summary>
/// 游戏结束界面，分数结算界面
/// </summary>
public class GameOverWindow : BaseUIWindow
{
    //界面部件相关
    private GameObject share;
    //星星
    private GameObject star1;
    private GameObject star2;
    private GameObject star3;
    private GameObject star4;
    private GameObject star5;

    //排行榜
    private GameObject allRankPar;
    //得到的星星数量
    private int int_starCount;
    //成绩 文本
    private Text text_useName; //用户名
    private Text text_useLevel; //用户等级
    private Text text_maxCombo;
    private Text text_perfect;
    private Text text_good;
    private Text text_miss;
    private Text text_userRankName; //用户结算排行名
    private Text text_userRank;  //用户名次
    private Text text_userScore;  //用户分数
    private Text text_songName;
    //按钮
    private GameObject btn_back;
    private GameObject btn_correction;

    private Image image_head;
    //数字集合
    private List<Image> numberList = new List<Image>();

    //暂时不计算的粉丝等级增加
    private Color oneColor = new Color(250f/255, 222f/255, 115f/255,1);
    private Color twoColor = new Color(243f/255, 227f/255, 240f/255,1);
    private Color threeColor = new Color(223f/255, 135f/255, 104f/255,1);
    private Color fourColor = new Color(170f/255, 170f/255, 180f/255,1);

    private Color selfColor = new Color(250f/255, 222f/255, 115f/255,1);

    /// <summary>
    /// Seconds elapsed in the current roll; Update compares this with int_value, so the roll lasts
    /// one second.
    /// </summary>
    private float int_currentValue;
    private int int_value = 1;
    /// <summary>
    /// Set once the roll has finished, so Update stops changing digits and the star chain starts
    /// only once per opening.
    /// </summary>
    private bool bool_over = false;

    #region UI Event

    private void Awake()
    {
        /*****和界面打开方式相关，其他的都不要动*******/
        this.CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        this.share = this.transform.Find("level/share").gameObject;

        //初始化部件信息
        this.text_useName = this.transform.Find("level/useName").GetComponent<Text>();
        this.text_useLevel = this.transform.Find("level/useLevel").GetComponent<Text>();

        this.star1 = this.transform.Find("result/Star/0/star").gameObject;
        this.star2 = this.transform.Find("result/Star/1/star").gameObject;
        this.star3 = this.transform.Find("result/Star/2/star").gameObject;
        this.star4 = this.transform.Find("result/Star/3/star").gameObject;
        this.star5 = this.transform.Find("result/Star/4/star").gameObject;

        this.text_maxCombo = this.transform.Find("result/MaxCombo").GetComponent<Text>();
        this.text_perfect = this.transform.Find("result/Perfect").GetComponent<Text>();
        this.text_good = this.transform.Find("result/Good").GetComponent<Text>();
        this.text_miss = this.transform.Find("result/Miss").GetComponent<Text>();
        this.text_userRankName = this.transform.Find("rank/Self/Name").GetComponent<Text>();
        this.text_userRank = this.transform.Find("rank/Self/Rank").GetComponent<Text>();
        this.text_userScore = this.transform.Find("rank/Self/Score").GetComponent<Text>();
        this.text_songName = this.transform.Find("songName/Text").GetComponent<Text>();
        this.allRankPar = this.transform.Find("rank/Other/All").gameObject;

        this.btn_back = this.transform.Find("back").gameObject;
        this.btn_correction = this.transform.Find("correction").gameObject;

        //数字集合
        Image int_image1 = this.transform.Find("result/Over/K").GetComponent<Image>();
        Image int_image2 = this.transform.Find("result/Over/H").GetComponent<Image>();
        Image int_image3 = this.transform.Find("result/Over/D").GetComponent<Image>();
        Image int_image4 = this.transform.Find("result/Over/S").GetComponent<Image>();
        this.image_head = this.transform.Find("level/head").GetComponent<Image>();

        // The four digit images are kept in K, H, D, S order; SetImageNumber receives this list
        // together with GameLogicManager's GameOverNumberList to draw a number.
        this.numberList.Add(int_image1);
        this.numberList.Add(int_image2);
        this.numberList.Add(int_image3);
        this.numberList.Add(int_image4);

        //给按钮添加监听方法
        this.RegisterEventClick(btn_back, o => OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString()),false);
        // The correction button's red channel serves as its enabled flag. OnEnable sets it to 1
        // when bool_barline is true and 0.7 otherwise, and 0.9 separates the two; a grey button
        // shows a tip instead of opening the window.
        this.RegisterEventClick(btn_correction, o => {
            if(btn_correction.GetComponent<Image>().color.r>0.9f){
                OpenUIWindow(WindowName.ErrorCorrectionWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.ErrorCorrectionWindow, "InitData",4);
            }
            else
            {
                CommonInterface.GetInstance().DisplayTips(TipName.correctTip,null,null,null);
            }
        },false);
        EventTriggerListener.Get(share).SetScaleChange(false).onUp = o =>
        {
            // Back and share are hidden before the CaptureScreenshot call and shown again after
            // it, before the share window opens.
            this.btn_back.Hide();
            this.share.Hide();
            Singleton<GameManager>.Instance.CaptureScreenshot(1280, 720, 0, 0);
            this.share.Show();
            this.btn_back.Show();
            OpenUIWindow(WindowName.ShareWindow.ToString());
        };
    }
    private void OnEnable()
    {
        if (Singleton<GameManager>.Instance.bool_barline)
        {
            //节拍器可用
            this.btn_correction.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
        else
        {
            //节拍器不可用
            this.btn_correction.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f, 1);
        }
        // Star animations are bound to their images on each opening, before Update can start
        // playing them.
        InitAnimation();
        //游戏处理停止
        Singleton<GameManager>.Instance.currentMidiState = MidiState.Stop;
        Singleton<GameManager>.Instance.bool_ab = false;
        //节拍器停止
        AudioManager.GetInstance().StopMetronome();
        this.transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/common/GameOver");
        this.transform.GetComponent<AudioSource>().Play();
        // Restarts the one-second roll; together with bool_over being reset below, Update rolls
        // digits again from the next frame.
        this.int_currentValue = 0;
        //处理等级
        this.HandleTasteLevel();
        //处理显示信息
        this.CreateRankInfo();

        bool_over = false;
        this.image_head.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
        // Sharing is hidden on the Windows player and in the Windows editor.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            share.Hide();
        }
    }
    /// <summary>
    /// 初始化动画
    /// </summary>
    private void InitAnimation()
    {
        // Star slot i uses the animation at enum value 9 + i, the same mapping StarAnimationPlay
        // uses, so each slot plays the animation bound to its own ani image.
        for (int i = 0; i < 5; i++)
        {
            Image image = this.transform.Find("result/Star/" + i + "/ani").GetComponent<Image>();
            BaseAnimation anim = AnimationManager.GetInstance().GetAnimationByName((AnimationName)(9 + i));
            anim.InitImage(image);
        }
    }

    /// <summary>
    /// 动画完毕回调 前 int_start 必须小于 int_end
    /// </summary>
    private void StarAnimationPlay(int int_start,int int_end)
    {
        // Shows star int_start and plays its animation; the completion callback stops it and
        // recurses with the next index. Stars therefore appear one after another up to int_end
        // inclusive, so StarAnimationPlay(0, 2) shows three stars.
        if(int_start<=int_end)
        {
            this.transform.Find("result/Star/" + int_start + "/star").gameObject.Show();
            BaseAnimation starAnim = AnimationManager.GetInstance().GetAnimationByName((AnimationName)(9 + int_start));
            AudioManager.GetInstance().PlaySoundEffect("star");
            starAnim.SetOnComplete(delegate()
            {
                //动画停止
                starAnim.AnimationStop();
                //数量添加
                int_start++;
                //继续下一次动画
                StarAnimationPlay(int_start,int_end);
            }).AnimationPlay();
        }
        else
        {
            // When the chain ends after the window has closed, the stars shown since OnDisable hid
            // them are hidden again.
            if(!this.gameObject.activeSelf)
            {
                star1.Hide();
                star2.Hide();
                star3.Hide();
                star4.Hide();
                star5.Hide();
            }
        }
    }

    /// <summary>
    /// 百分比对应
    /// (1,0.95) 5星 (0.95,0.85) 4星
    /// (0.85,0.7) 3星 (0.7,0.6) 2星
    /// (0.6,0)  1星  (0) 0星
    /// </summary>
    private void HandleTasteLevel()
    {
        // temp is the miss share of midiFileDataList, since the doubling on both sides cancels.
        // For example, 10 misses out of 40 gives 0.25, a result of 0.75, and int_starCount 2.
        float temp = Singleton<GameManager>.Instance.int_miss * 2 / (float)(Singleton<GameManager>.Instance.midiFileDataList.Count *2);
        float int_currentResult = 1 - temp;
        // int_starCount is the last star index passed to StarAnimationPlay: 0 shows one star and 4
        // shows five. Exactly 0.95 lands in the 0.85 to 0.95 branch, while a result below 0, or
        // NaN, matches no branch and keeps the previous value.
        if (int_currentResult >= 0 && int_currentResult <= 0.6f)
        {
            this.int_starCount = 0;
        }
        else if (int_currentResult > 0.6f && int_currentResult <= 0.7f)
        {
            this.int_starCount = 1;
        }
        else if (int_currentResult > 0.7f && int_currentResult <= 0.85f)
        {
            this.int_starCount = 2;
        }
        else if (int_currentResult > 0.85f && int_currentResult <= 0.95f)
        {
            this.int_starCount = 3;
        }
        else if (int_currentResult >= 0.95f)
        {
            this.int_starCount = 4;
        }
    }

    /// <summary>
    /// 传入用户信息 排行榜等数据
    /// </summary>
    private void CreateRankInfo()
    {
        //设置成绩
        this.text_maxCombo.text = Singleton<GameManager>.Instance.int_maxCombo.ToString();
        this.text_perfect.text = Singleton<GameManager>.Instance.int_perfect.ToString();
        this.text_good.text = Singleton<GameManager>.Instance.int_good.ToString();
        this.text_miss.text = Singleton<GameManager>.Instance.int_miss.ToString();
        this.text_songName.text = Singleton<GameManager>.Instance.currentSongInfo.songName;
        this.text_useLevel.text = "Lv."+88;

        //删除预制物体
        for (int i = 0; i < allRankPar.transform.childCount; i++)
        {
            Destroy(allRankPar.transform.GetChild(i).gameObject);
        }

        // Entry 2 of songRankDic is read as the player's own ranking and entry 1 as the list of
        // ranked players. Either may be null, and then the own-rank texts or the list stay empty.
        UserSongRankInfo userSongRankInfo = (UserSongRankInfo)Singleton<GameManager>.Instance.songRankDic[2];
        List<SongRankInfo> sonRankInfoList = (List<SongRankInfo>)(Singleton<GameManager>.Instance.songRankDic[1]);
        Singleton<GameManager>.Instance.SetTextName(this.text_useName, userSongRankInfo != null ? userSongRankInfo.name : string.Empty);
        this.text_useLevel.text = "Lv." + Singleton<GameManager>.Instance.userInfo.level;
        if (userSongRankInfo != null)
        {
            this.text_userRankName.text = "Lv."+Singleton<GameManager>.Instance.userInfo.level+" "+userSongRankInfo.name;
            this.text_userRank.text = userSongRankInfo.rank.ToString();
            this.text_userScore.text = userSongRankInfo.score.ToString();
        }
        if (sonRankInfoList != null)
        {
            for (int i = 0; i < sonRankInfoList.Count; i++)
            {
                this.CreateRankItem(allRankPar.transform, sonRankInfoList[i]);
            }
        }
    }

    /// <summary>
    /// 创建排行定义的UI
    /// </summary>
    /// <param name="root">父物体节点</param>
    /// <param name="param">数据结构</param>
    private void CreateRankItem(Transform root, SongRankInfo param)
    {
        //自己的UI物体
        GameObject obj = Instantiate(Resources.Load("PrefabData/scoreRank") as GameObject);
        // SetParent keeps world transform by default, so the local scale is reset to one after
        // parenting.
        obj.transform.SetParent(root);
        obj.transform.localScale = Vector3.one;
        // Entries whose isSelf is "1" get their name and score drawn in the highlight colour.
        if(param.isSelf=="1")
        {
            obj.transform.Find("Name").GetComponent<Text>().color = new Color(1, 61f/255, 4f/255, 1);
            obj.transform.Find("Score").GetComponent<Text>().color = new Color(1, 61f/255, 4f/255, 1);
        }
        obj.transform.Find("Name").GetComponent<Text>().text = "Lv."+param.level+" " + param.userName;
        obj.transform.Find("Score").GetComponent<Text>().text = string.Empty + param.score;
        obj.transform.Find("Rank").GetComponent<Text>().text = string.Empty + param.rank;
        int index=param.rank;
        // Ranks above 4 share background sprite 4, so rank 7 loads Image/GameEnd/4 while ranks 1
        // to 3 get their own sprites.
        if(param.rank>4)
        {
            index=4;
        }
        obj.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/GameEnd/" + index);
    }

    //实现数字滚动效果
    private void Update()
    {
        if (!this.bool_over)
        {
            // Until int_currentValue reaches int_value, each frame shows a random number from 0 to
            // 9998, because Random.Range excludes its upper bound for ints.
            this.int_currentValue += Time.deltaTime;
            if (this.int_currentValue < this.int_value)
            {
                Singleton<GameManager>.Instance.SetImageNumber(UnityEngine.Random.Range(0, 9999), this.numberList, Singleton<GameLogicManager>.Instance.GameOverNumberList);
            }
            else
            {
                // When the roll ends, the real score is shown, the digit images are sized to their
                // sprites and the stars start; bool_over keeps this from running twice.
                this.bool_over = true;
                Singleton<GameManager>.Instance.SetImageNumber(Singleton<GameManager>.Instance.int_gameScore, this.numberList, Singleton<GameLogicManager>.Instance.GameOverNumberList);
                //设置原生大小
                for (int i = 0; i < this.numberList.Count; i++)
                {
                    this.numberList[i].SetNativeSize();
                }
                //触发星星动画
                StarAnimationPlay(0,int_starCount);
            }
        }
    }

    /// <summary>
    /// 物体未激活时 重设动画状态
    /// </summary>
    private void OnDisable()
    {
        //界面退出要初始化所有
        this.ExitInit();
        // bool_gameOver is cleared and every star hidden so the next result starts with empty
        // slots; the BGM then resumes.
        Singleton<GameManager>.Instance.bool_gameOver = false;
        this.star1.Hide();
        this.star2.Hide();
        this.star3.Hide();
        this.star4.Hide();
        this.star5.Hide();
        AudioManager.GetInstance().PlayBGM("Audio/common/BGM");
    }
    #endregion

    /// <summary>
    /// 隐藏某物体
    /// </summary>
    /// <param name="image"></param>
    private void HideSomething(List<Image> image)
    {
        for (int i = 0; i < image.Count; i++)
        {
            image[i].gameObject.Hide();
        }
    }

    
    /// <summary>
    /// 游戏退出界面初始化相关
    /// </summary>
    private void ExitInit()
    {
        // The counter is set to 0 so the next opening does not show the last score before the roll
        // starts.
        Singleton<GameManager>.Instance.SetImageNumber(0, this.numberList, Singleton<GameLogicManager>.Instance.GameOverNumberList);
        //清楚创建的物体
        this.allRankPar.gameObject.DestroyChild();
        //清空英雄信息
        this.text_useLevel.text = string.Empty;
        this.text_useName.text = string.Empty;
        this.text_maxCombo.text = string.Empty;
        this.text_perfect.text = string.Empty;
        this.text_good.text = string.Empty;
        this.text_miss.text = string.Empty;
        this.text_userRankName.text = string.Empty;
        this.text_userRank.text = string.Empty;
        // After the texts are cleared, ExitInit calls CommonInterface.ClearSongRankData and
        // GameManager.ReSetMIDIData, which reset shared state that OnEnable reads on the next
        // opening.
        this.text_userScore.text = string.Empty;
        //清除曲谱排行数据
        CommonInterface.GetInstance().ClearSongRankData();
        //重设动画数据
        Singleton<GameManager>.Instance.ReSetMIDIData();
    }
}
