/*
 * Runs the in-game playback-speed popup and, in class mode, a live class leaderboard. The two
 * speed panels, "1" for drum mode and "2" for other modes, set GameManager.runSpeed from the same
 * five-value table. OpenOrClose, sent through MsgDispatcher, shows or hides them, and the rank and
 * speed tabs swap between the drum leaderboard and the speed panel. OnEnable builds one
 * leaderboard row per classRankList entry and resets the speed to the middle value. While a class
 * song is playing, Update re-sorts the list about once a second and rewrites the rows in place.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedWindow : BaseUIWindow
{
    GameObject otherShow;
    GameObject proShow;
    GameObject rankTaste;
    GameObject rankDrum;
    GameObject btn_openSpeedTaste;
    GameObject btn_closeSpeedTaste;
    Toggle toggle_rank;
    Toggle toggle_speed;

    /// <summary>
    /// Speeds for the five toggles of each speed grid, by child index; index 2 (1.0) is the one
    /// OnEnable selects.
    /// </summary>
    float[] recordSpeed = new float[] { 0.7f, 0.85f, 1.0f, 1.2f, 1.5f };
    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.Scene = LGameScene.Game;
        CurrentUIType.uiFormLucencyType = UIWindowLucenyType.Pentrate;
        MsgDispatcher.RegisterEvent(this, WindowName.SpeedWindow, "OpenOrClose", OpenOrClose);
        otherShow = transform.Find ("2").gameObject;
        proShow = transform.Find ("1").gameObject;
        rankTaste = transform.Find ("rankTaste").gameObject;
        rankDrum = transform.Find ("rankDrum").gameObject;
        btn_openSpeedTaste = transform.Find ("openSpeedTaste").gameObject;
        btn_closeSpeedTaste = transform.Find ("2/close").gameObject;
        toggle_rank = transform.Find ("btnRank").GetComponent<Toggle>();
        toggle_speed = transform.Find ("btnSpeed").GetComponent<Toggle>();

        // Each speed grid needs at least five children, each with a Toggle. The loop-local copy of
        // i gives each listener its own index.
        for (int i = 0; i < 5; i++)
        {
            Toggle toggle = otherShow.transform.Find("grid").GetChild(i).GetComponent<Toggle>();
            int tempInt = i;
            toggle.onValueChanged.AddListener
            (
                (isOn) =>
                {
                    if (isOn)
                    {
                        Singleton<GameManager>.Instance.runSpeed = recordSpeed[tempInt];
                    }
                }
            );
        }

        for (int i = 0; i < 5; i++)
        {
            Toggle toggle = proShow.transform.Find("grid").GetChild(i).GetComponent<Toggle>();
            int tempInt = i;
            toggle.onValueChanged.AddListener
            (
                (isOn) =>
                {
                    if (isOn)
                    {
                        Singleton<GameManager>.Instance.runSpeed = recordSpeed[tempInt];
                    }
                }
            );
        }

        // The open and close buttons show or hide only the non-drum speed panel.
        EventTriggerListener.Get(btn_openSpeedTaste).onClick = (GameObject go) =>
            {
                otherShow.Show();
            };
        EventTriggerListener.Get(btn_closeSpeedTaste).onClick = (GameObject go) =>
            {
                otherShow.Hide();
            };

        // Selecting the rank tab swaps the drum speed panel for the drum leaderboard; the speed
        // tab swaps them back. Neither handler touches the non-drum panel.
        toggle_rank.onValueChanged.AddListener
        (
            (isOn)=>
            {
                if (isOn)
                {
                    rankDrum.Show();
                    proShow.Hide();
                }
            }
        );

        toggle_speed.onValueChanged.AddListener
        (
            (isOn) =>
            {
                if (isOn)
                {
                    rankDrum.Hide();
                    proShow.Show();
                }
            }
        );
    }

    void OpenOrClose(object[] param)
    {
        // param[0] must be a boxed int: 1 shows the panels, and any other value hides them.
        int type = (int)param[0];
        //1.显示  2.隐藏
        if (type == 1)
        {
            if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
            {
                otherShow.Hide();
                proShow.Show();

                // In class mode the tabs become visible, and the rank tab's current state picks
                // between leaderboard and speed panel, overriding the choice made just above.
                if (Singleton<GameManager>.Instance.bool_class)
                {
                    toggle_rank.gameObject.Show();
                    toggle_speed.gameObject.Show();
                    if (toggle_rank.isOn)
                    {
                        rankDrum.Show();
                        proShow.Hide();
                    }
                    else
                    {
                        rankDrum.Hide();
                        proShow.Show();
                    }
                }
            }
            else
            {
                otherShow.Show();
                proShow.Hide();
            }
            
        }
        else
        {
            otherShow.Hide();
            proShow.Hide();

            // The tabs and the drum leaderboard are hidden only in class mode, because outside it
            // OnEnable already keeps them hidden.
            if (Singleton<GameManager>.Instance.bool_class)
            {
                toggle_rank.gameObject.Hide();
                toggle_speed.gameObject.Hide();
                rankDrum.Hide();
            }
        }
    }


    /// <summary>
    /// Seconds left until the next leaderboard refresh; Update counts it down and OnEnable restarts
    /// it at 1.
    /// </summary>
    float repeatTime = 1;
    void OnEnable()
    {
        repeatTime = 1;

        //班级速度显示
        if (Singleton<GameManager>.Instance.bool_class)
        {
            otherShow.GetComponent<Image>().enabled = true;
            proShow.GetComponent<Image>().enabled = true;
            btn_closeSpeedTaste.Show();

            if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
            {
                // Turning the rank tab off and then on fires its listener even if it was already
                // on.
                toggle_rank.isOn = false;
                toggle_rank.isOn = true;

                toggle_speed.gameObject.Show();
                toggle_rank.gameObject.Show();
                btn_openSpeedTaste.Hide();
                rankTaste.Hide();
                rankDrum.Show();

                otherShow.Hide();
                proShow.Show();

                // Old rows are removed before one row per classRankList entry is added, so
                // ReFreshRankInfo can address rows by list position.
                rankDrum.transform.Find("grid").gameObject.DestroyChild();

                for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count; i++)
                {
                    CreatPrefab(Singleton<GameManager>.Instance.classRankList[i], rankDrum.transform.Find("grid"), i+1);
                }
            }
            else
            {
                toggle_speed.gameObject.Hide();
                toggle_rank.gameObject.Hide();
                btn_openSpeedTaste.Show();
                rankTaste.Show();
                rankDrum.Hide();

                otherShow.Show();
                proShow.Hide();

                rankTaste.transform.Find("grid").gameObject.DestroyChild();

                for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count; i++)
                {
                    CreatPrefab(Singleton<GameManager>.Instance.classRankList[i], rankTaste.transform.Find("grid"), i + 1);
                }
            }
        }
        else
        {
            btn_openSpeedTaste.Hide();
            btn_closeSpeedTaste.Hide();
            toggle_speed.gameObject.Hide();
            toggle_rank.gameObject.Hide();
            rankTaste.Hide();
            rankDrum.Hide();
            // Outside class mode the panel background images are switched off and only the speed
            // panel that fits the game mode is shown.
            otherShow.GetComponent<Image>().enabled = false;
            proShow.GetComponent<Image>().enabled = false;
            if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
            {
                otherShow.Hide();
                proShow.Show();
            }
            else
            {
                otherShow.Show();
                proShow.Hide();
            }
        }



        // Toggling the middle speed off and then on fires its listener in both panels, so runSpeed
        // resets to recordSpeed[2], 1.0, on every opening.
        otherShow.transform.Find("grid").GetChild(2).GetComponent<Toggle>().isOn = false;
        otherShow.transform.Find("grid").GetChild(2).GetComponent<Toggle>().isOn = true;

        proShow.transform.Find("grid").GetChild(2).GetComponent<Toggle>().isOn = false;
        proShow.transform.Find("grid").GetChild(2).GetComponent<Toggle>().isOn = true;

        // In class mode both speed panels end hidden after their defaults are set, until
        // OpenOrClose or the open button shows one.
        if (Singleton<GameManager>.Instance.bool_class)
        {
            otherShow.Hide();
            proShow.Hide();
        }
    }
    /// <summary>
    /// 刷新班级成员的排名信息
    /// </summary>
    public void ReFreshRankInfo()
    {
        //只取单场次最大连击数
        for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count; i++)
        {
            // combo keeps the best single-run combo: currentCombo replaces it only when higher.
            if (Singleton<GameManager>.Instance.classRankList[i].currentCombo > Singleton<GameManager>.Instance.classRankList[i].combo)
            {
                Singleton<GameManager>.Instance.classRankList[i].combo = Singleton<GameManager>.Instance.classRankList[i].currentCombo;
            }
        }
        
        
        //冒泡排序班级信息
        for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count - 1; ++i)
        {
            for (int j = 0; j < Singleton<GameManager>.Instance.classRankList.Count - 1 - i; ++j)
            {
                bool isChange = false;
                if (Singleton<GameManager>.Instance.classRankList[j].score < Singleton<GameManager>.Instance.classRankList[j + 1].score)
                {
                    isChange = true;
                }
                else
                {
                    if (Singleton<GameManager>.Instance.classRankList[j].score == Singleton<GameManager>.Instance.classRankList[j + 1].score)
                    {
                        if (Singleton<GameManager>.Instance.classRankList[j].perfect < Singleton<GameManager>.Instance.classRankList[j + 1].perfect)
                        {
                            isChange = true;
                        }
                        else
                        {
                            if (Singleton<GameManager>.Instance.classRankList[j].perfect == Singleton<GameManager>.Instance.classRankList[j + 1].perfect)
                            {
                                if (Singleton<GameManager>.Instance.classRankList[j].good < Singleton<GameManager>.Instance.classRankList[j + 1].good)
                                {
                                    isChange = true;
                                }
                                else
                                {
                                    if (Singleton<GameManager>.Instance.classRankList[j].good == Singleton<GameManager>.Instance.classRankList[j + 1].good)
                                    {
                                        if (Singleton<GameManager>.Instance.classRankList[j].combo < Singleton<GameManager>.Instance.classRankList[j + 1].combo)
                                        {
                                            isChange = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (isChange)
                {
                    isChange = false;
                    ClassRankInfo tempInfo = new ClassRankInfo();
                    tempInfo = Singleton<GameManager>.Instance.classRankList[j];
                    Singleton<GameManager>.Instance.classRankList[j] = Singleton<GameManager>.Instance.classRankList[j + 1];
                    Singleton<GameManager>.Instance.classRankList[j + 1] = tempInfo;
                }
            }
        }
        // Rows are reused by position, so the grid for the current mode must have at least as many
        // rows as the list, as OnEnable creates. Renaming each row to its token keeps names
        // matching after reordering.
        for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count; i++)
        {
            ClassRankInfo tempInfo = Singleton<GameManager>.Instance.classRankList[i];
            Transform tempParent;
            if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
            {
                tempParent = rankDrum.transform.Find("grid").GetChild(i);
            }
            else
            {
                tempParent = rankTaste.transform.Find("grid").GetChild(i);
            }
            tempParent.name = tempInfo.token;
            // Tokens found in tempDeviceInfo are drawn in white; all others are drawn in gray.
            if (Singleton<GameManager>.Instance.tempDeviceInfo.ContainsKey(tempInfo.token))
            {
                tempParent.Find("rank").GetComponent<Text>().color = Color.white;
                tempParent.Find("name").GetComponent<Text>().color = Color.white;
                tempParent.Find("score").GetComponent<Text>().color = Color.white;
            }
            else
            {
                tempParent.Find("rank").GetComponent<Text>().color = Color.gray;
                tempParent.Find("name").GetComponent<Text>().color = Color.gray;
                tempParent.Find("score").GetComponent<Text>().color = Color.gray;
            }
            tempParent.Find("rank").GetComponent<Text>().text = (i+1).ToString();
            tempParent.Find("name").GetComponent<Text>().text = tempInfo.name;
            tempParent.Find("score").GetComponent<Text>().text = tempInfo.score.ToString();
        }
    }

    void Update()
    {
        // Refreshes run only in class mode while MIDI playback is in Play state; the countdown
        // pauses otherwise.
        if (Singleton<GameManager>.Instance.bool_class && Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
        {
            repeatTime -= Time.deltaTime;
            // Refreshes happen about once a second; at 60 frames a second, after about 61 frames.
            if (repeatTime < 0)
            {
                repeatTime = 1;
                ReFreshRankInfo();
            }
        }
    }

    void CreatPrefab(ClassRankInfo tempInfo, Transform par, int index)
    {
        // The row prefab is loaded from Resources on each call.
        GameObject temp = Resources.Load("PrefabData/classRankItem") as GameObject;
        GameObject tempG = Instantiate(temp, par);
        tempG.name = tempInfo.token;
        if (Singleton<GameManager>.Instance.tempDeviceInfo.ContainsKey(tempInfo.token))
        {
            tempG.transform.Find("rank").GetComponent<Text>().color = Color.white;
            tempG.transform.Find("name").GetComponent<Text>().color = Color.white;
            tempG.transform.Find("score").GetComponent<Text>().color = Color.white;
        }
        else
        {
            tempG.transform.Find("rank").GetComponent<Text>().color = Color.gray;
            tempG.transform.Find("name").GetComponent<Text>().color = Color.gray;
            tempG.transform.Find("score").GetComponent<Text>().color = Color.gray;
        }
        tempG.transform.Find("rank").GetComponent<Text>().text = index.ToString();
        tempG.transform.Find("name").GetComponent<Text>().text = tempInfo.name;
        // The score starts as "0" and the rank as the position passed in; the first
        // ReFreshRankInfo writes real scores and order.
        tempG.transform.Find("score").GetComponent<Text>().text = "0";
    }
}
