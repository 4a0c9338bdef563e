/*
 * Shows a class ranking for one song, either from the local GameManager.classRankList or from the
 * server for a stored record. Other windows trigger it by sending the InitData event registered in
 * Awake: 1 selects local results, and 2 plus a record id selects the server path, whose reply
 * arrives in RankInfoServer. Both paths build rows through CreatPrefab in list order, so the list
 * position is the rank, and ranks 1 to 3 also fill the podium under frontRank. The back button
 * returns to whichever window GameManager.ChooseWindowName names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 此类以视图为依据分成三部分
/// 第一部分：生命周期函数
/// 第二部分：数据处理函数
/// 第三部分：按钮点击处理
/// </summary>
public class ClassEndWindow : BaseUIWindow
{
    #region 窗口控件变量

    GameObject btn_back;

    Text text_songName;
    GameObject frontRank;
    GameObject grid;

    #endregion

    #region 窗口业务变量

    //记录上传id
    string recordId;
    #endregion

    #region 窗口的生命周期函数

    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Normal;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // Lets MsgDispatcher.SendEvent calls aimed at this window reach InitData;
        // ClassRoomRecordDetailWindow opens this window before sending the event.
        MsgDispatcher.RegisterEvent(this, WindowName.ClassEndWindow, "InitData", InitData);

        btn_back = transform.Find("Btn_Back").gameObject;
        frontRank = transform.Find("frontRank").gameObject;
        grid = transform.Find("grid").gameObject;
        text_songName = transform.Find("songName").GetComponent<Text>();

        EventTriggerListener.Get(btn_back).onClick = (GameObject go) =>
        {
            // ChooseWindowName is set in the OnEnable of the class menu and record windows, so
            // this returns to whichever of them was shown last.
            OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
        };
    }
    #endregion

    #region 窗口的数据处理函数
    public void InitData(object[] param)
    {
        // Clears earlier rows and the first three podium slots so nothing from a previous call
        // remains, even when the server path returns no data; the loop needs frontRank to have at
        // least three children.
        GameObjectExtension.DestroyChild(grid);
        for (int i = 0; i < 3; i++)
        {
            frontRank.transform.GetChild(i).transform.Find("head").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/blank");
            frontRank.transform.GetChild(i).transform.Find("name").GetComponent<Text>().text = string.Empty;
            frontRank.transform.GetChild(i).transform.Find("level").GetComponent<Text>().text = string.Empty;
            frontRank.transform.GetChild(i).transform.Find("score").GetComponent<Text>().text = string.Empty;
        }
        // param[0] selects the source: 1 reads local results, 2 expects a record id string in
        // param[1], and any other value leaves the window cleared.
        int tempIndex = (int)param[0];
        if (tempIndex == 1)
        {
            transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/common/GameOver");
            transform.GetComponent<AudioSource>().Play();
            string tempStudy = string.Empty;
            // Study types 1 to 3 map to mode labels; any other value leaves the label empty,
            // giving a title ending in "()".
            switch (Singleton<GameManager>.Instance.currentSongInfo.studyType)
            {
                case 1:
                    tempStudy = "趣味模式";
                    break;
                case 2:
                    tempStudy = "晋升模式";
                    break;
                case 3:
                    tempStudy = "鼓谱模式";
                    break;
            }
            text_songName.text = Singleton<GameManager>.Instance.currentSongInfo.songName + "(" + tempStudy + ")";
            for (int i = 0; i < Singleton<GameManager>.Instance.classRankList.Count; i++)
            {
                // Ranks are 1-based list positions; true turns on tinting by whether each row's
                // token is in tempDeviceInfo.
                CreatPrefab(Singleton<GameManager>.Instance.classRankList[i], grid.transform, i + 1,true);
            }
        }
        else if (tempIndex == 2)
        {
            recordId = (string)param[1];
            // Rows are added later, when the reply reaches RankInfoServer.
            MidaFenGameNet.GetInstance().ClassRankInfoList(recordId, RankInfoServer);
        }
    }

    void RankInfoServer(LitJson.JsonData data)
    {
        string tempCode = data["code"].ToString();
        string tempMessage = data["message"].ToString();

        // Rows are built only when both code and message match and serviceInfo is non-empty; any
        // other reply leaves the cleared window.
        if (tempCode == "200" && tempMessage == "success")
        {
            LitJson.JsonData tempJson = data["serviceInfo"];
            if (tempJson.Count > 0)
            {
                List<ClassRankInfo> tempData = LitJson.JsonMapper.ToObject<List<ClassRankInfo>>(tempJson.ToJson());
                string tempStudy = data["studyType"].ToString();
                string tempSongName = data["songName"].ToString();
                // Song id and speed from the reply overwrite currentSongInfo; int.Parse throws if
                // songSpeed is not an integer string.
                Singleton<GameManager>.Instance.currentSongInfo.songId = data["songId"].ToString();
                Singleton<GameManager>.Instance.currentSongInfo.songSpeed = int.Parse(data["songSpeed"].ToString());
                if (tempStudy == "1")
                {
                    tempStudy = "趣味模式";
                }
                else if (tempStudy == "2")
                {
                    tempStudy = "晋升模式";
                }
                else if (tempStudy == "3")
                {
                    tempStudy = "鼓谱模式";
                }
                text_songName.text = tempSongName + "(" + tempStudy + ")";
                for (int i = 0; i < tempData.Count; i++)
                {
                    // false skips tinting, so server rows keep the prefab's own colour.
                    CreatPrefab(tempData[i], grid.transform, i + 1, false);
                }
            }
        }
    }

    /// <summary>
    /// Builds one result row under par; index is the 1-based rank and isTrue enables the tint.
    /// </summary>
    private void CreatPrefab(ClassRankInfo tempInfo, Transform par, int index,bool isTrue = true)
    {
        GameObject tempData = Resources.Load("PrefabData/classEndItem") as GameObject;
        GameObject tempPrefab = Instantiate(tempData, par);
        tempPrefab.name = tempInfo.token;
        if (isTrue)
        {
            // Rows whose token is a key of tempDeviceInfo are white; others get a light grey of
            // 200/255 on each colour channel.
            if (Singleton<GameManager>.Instance.tempDeviceInfo.ContainsKey(tempInfo.token))
            {
                tempPrefab.GetComponent<Image>().color=Color.white;
            }
            else
            {
                tempPrefab.GetComponent<Image>().color = new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f, 1);
            }
        }

        // The level is derived from totalIntegral by GameManager.CaculateLevel and written as
        // "Lv." plus the level before the name.
        int tempLevel = Singleton<GameManager>.Instance.CaculateLevel(tempInfo.totalIntegral);
        tempPrefab.transform.Find("name").GetComponent<Text>().text = "Lv."+ tempLevel+" "+ tempInfo.name;
        tempPrefab.transform.Find("score").GetComponent<Text>().text =tempInfo.score.ToString();
        tempPrefab.transform.Find("perfect").GetComponent<Text>().text = tempInfo.perfect.ToString();
        tempPrefab.transform.Find("good").GetComponent<Text>().text = tempInfo.good.ToString();
        tempPrefab.transform.Find("miss").GetComponent<Text>().text = tempInfo.miss.ToString();
        tempPrefab.transform.Find("combo").GetComponent<Text>().text = tempInfo.combo.ToString();

        // Ranks 1 to 3 show a medal sprite (rank1 to rank3) instead of the number and fill the
        // frontRank child named by the rank, so index 2 writes "2/head", "2/name", "2/level" and
        // "2/score"; rank 4 onward shows the number.
        if (index < 4)
        {
            tempPrefab.transform.Find("frontRank").gameObject.Show();
            tempPrefab.transform.Find("frontRank").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/GameEnd/rank" + index.ToString());
            frontRank.transform.Find(index + "/head").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Head/" + tempInfo.headNumber);
            frontRank.transform.Find(index + "/name").GetComponent<Text>().text = tempInfo.name;
            frontRank.transform.Find(index + "/level").GetComponent<Text>().text = "Lv." + tempLevel;
            frontRank.transform.Find(index + "/score").GetComponent<Text>().text = tempInfo.score.ToString();
            tempPrefab.transform.Find("rank").gameObject.Hide();
        }
        else
        {
            tempPrefab.transform.Find("rank").GetComponent<Text>().text = index.ToString();
            tempPrefab.transform.Find("frontRank").gameObject.Hide();
        }

        //查看纠错列表
        GameObject correct = tempPrefab.transform.Find("correct").gameObject;
        // With no corrections the button takes MacroPara.ButtonColor and only shows a tip;
        // otherwise it opens ErrorCorrectionWindow and sends it 3 with this row's correction list.
        // Both handlers fire on onUp.
        if (tempInfo.correct.Count == 0)
        {
            correct.GetComponent<Image>().color = MacroPara.ButtonColor;
            EventTriggerListener.Get(correct).onUp = (GameObject go) =>
            {
                CommonInterface.GetInstance().DisplayTips(TipName.correctTip);
            };
        }
        else
        {
            correct.GetComponent<Image>().color = Color.white;
            EventTriggerListener.Get(correct).onUp = (GameObject go) =>
            {
                OpenUIWindow(WindowName.ErrorCorrectionWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.ErrorCorrectionWindow, "InitData", SystemTool.GetObjectAry(3, tempInfo.correct));
            };
        }
    }
    #endregion

    #region 窗口的按钮点击事件
    #endregion
}
