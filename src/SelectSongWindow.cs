/*
 * Collects songs for a homework assignment, or shows the single song chosen in PK mode, depending
 * on flags in GameManager. Other windows send "InitData" to add or remove songs, and each added
 * song gets a row under grid. The Add button hands tempSongInfo to GameManager.teaSongInfoList and
 * opens EditHomeworkWindow. When any song needs a file update, it first downloads and then fills
 * in speed and score one song at a time through GetSpeedAndScore.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectSongWindow : BaseUIWindow {

    #region Tra

    /// <summary>
    /// Rows under grid are created in the same order that songs are added to tempSongInfo, so
    /// InitData's removal destroys the grid child at the same index as the removed list entry.
    /// </summary>
    Transform grid, bar;

    #endregion

    #region GameObject

    GameObject btn_add, btn_open, tips, exitTip, btn_confirm, btn_cancel, btn_close, btn_pkConfirm, btn_pkCancel, Page, PKpage;

    #endregion

    #region 变量

    public List<TeahomeworkSongInfo> tempSongInfo;
    #endregion

    #region Text
    private Text text_songName;
    #endregion

    void Awake() {
        CurrentUIType.uiWindowType = UIWindowType.Fixed;
        MsgDispatcher.RegisterEvent(this, WindowName.SelectSongWindow, "InitData", InitData);
        MsgDispatcher.RegisterEvent(this, WindowName.SelectSongWindow, "ExitTip", ExitTip);
        tempSongInfo = new List<TeahomeworkSongInfo>();
        grid = transform.Find("Page/Window/grid");
        bar = transform.Find("Page/Window/bar");
        btn_add = transform.Find("Page/Add").gameObject;
        btn_open = transform.Find("Btn_Open").gameObject;
        Page = transform.Find("Page").gameObject;
        tips = transform.Find("Tips").gameObject;
        exitTip = transform.Find("ExitTip").gameObject;
        btn_confirm = transform.Find("ExitTip/confirm").gameObject;
        btn_cancel = transform.Find("ExitTip/cancel").gameObject;
        btn_close = transform.Find("Page/close").gameObject;
        PKpage = transform.Find("PK").gameObject;
        btn_pkConfirm = transform.Find("PK/confirm").gameObject;
        btn_pkCancel = transform.Find("PK/cancel").gameObject;
        text_songName = transform.Find("PK/Text").GetComponent<Text>();
        // Counts the songs for which BoolUpdateVoice returns true. Only a count above zero
        // triggers the download and the speed and score pass; otherwise the list is handed over
        // unchanged.
        EventTriggerListener.Get(btn_add).onClick = (go) => {
            int deleteNum = 0;
            MsgDispatcher.SendEvent(this, WindowName.SongLibraryWindow, "InitData", null);
            Singleton<AliYunManager>.Instance.ClearUpdateInfo();
            for (int i = 0; i < tempSongInfo.Count; i++) {
                if (Singleton<AliYunManager>.Instance.BoolUpdateVoice(tempSongInfo[i].songId.ToString(), 2)) {
                    deleteNum += 1;
                }
            }
            if (deleteNum > 0) {
                int index = 0;
                tips.Show();
                // GetSpeedAndScore starts at index 0 only after the download callback fires, and
                // it ends by handing the list over itself.
                Singleton<AliYunManager>.Instance.DownLoadUpdateFile(() => {
                    GetSpeedAndScore(index);
                });
            }
            else {
                tips.Hide();
                CloseUIWindow();
                // The songs are copied into the game manager's list before Clear, so they survive
                // the reset; clearing first would pass on nothing.
                Singleton<GameManager>.Instance.teaSongInfoList.AddRange(tempSongInfo);
                OpenUIWindow(WindowName.EditHomeworkWindow.ToString());
                tempSongInfo.Clear();
            }

        };
        EventTriggerListener.Get(btn_open).onClick = go => {
            if (Page.activeSelf) {
                Page.Hide();
            }
            else {
                Page.Show();
            }
        };
        EventTriggerListener.Get(btn_close).onClick = go => {
            Page.Hide();
        };
        EventTriggerListener.Get(btn_cancel).onClick = (go) => {
            exitTip.Hide();
        };
        // Confirming exit always closes the window; only in homework mode does it also reset the
        // song library and return to EditHomeworkWindow.
        EventTriggerListener.Get(btn_confirm).onClick = (go) => {
            CloseUIWindow();
            if (Singleton<GameManager>.Instance.IsAssignHomework) {
                MsgDispatcher.SendEvent(this, WindowName.SongLibraryWindow, "InitData", null);
                OpenUIWindow(WindowName.EditHomeworkWindow.ToString());
            }
        };
        EventTriggerListener.Get(btn_pkConfirm).onClick = go => {
            CloseUIWindow();
            MsgDispatcher.SendEvent(this, WindowName.SongLibraryWindow, "InitData", null);
            OpenUIWindow(WindowName.PKNormalWindow.ToString());
        };
        EventTriggerListener.Get(btn_pkCancel).onClick = go => {
            text_songName.text = string.Empty;
            // The name is read before pkSongInfo.Init, so the "DeleteData" message names the
            // cancelled song; the receiver is whichever window ChooseWindowName names.
            string str = Singleton<GameManager>.Instance.pkSongInfo.songName;
            MsgDispatcher.SendEvent(this, Singleton<GameManager>.Instance.ChooseWindowName, "DeleteData", str);
            Singleton<GameManager>.Instance.pkSongInfo.Init();
            PKpage.Hide();
        };
    }

    /// <summary>
    /// Each opening resets the window for the current mode. Homework mode destroys old rows, resets
    /// the scrollbar and empties tempSongInfo. PK mode hides everything until InitData shows the PK
    /// page. With neither flag set, only the two tip panels are hidden.
    /// </summary>
    void OnEnable() {
        tips.Hide();
        exitTip.Hide();
        if (Singleton<GameManager>.Instance.IsAssignHomework) {
            for (int i = 0; i < grid.childCount; i++) {
                Destroy(grid.GetChild(i).gameObject);
            }
            bar.GetComponent<Scrollbar>().value = 1;
            tempSongInfo.Clear();
            Page.Show();
            PKpage.Hide();
            btn_open.Show();
        }
        else if (Singleton<GameManager>.Instance.IsPKMode) {
            text_songName.text = string.Empty;
            Page.Hide();
            PKpage.Hide();
            btn_open.Hide();
        }
    }

    /// <summary>
    /// 获取速度和分值
    /// </summary>
    void GetSpeedAndScore(int index) {
        // Songs are handled one at a time: each tempo callback stores speed and score, then
        // recurses with index + 1, so the next request starts only after the previous one answers.
        // The score is twice MidiPlayer's count at callback time; for example, a count of 150
        // gives 300.
        if (index < tempSongInfo.Count) {
            CommonInterface.GetInstance(null).MidiTempoFunction(tempSongInfo[index].songId.ToString(), (speed) => {
                tempSongInfo[index].speed = speed;
                tempSongInfo[index].score = UnityMidi.MidiPlayer.GetInstance().GetMidiCount() * 2;
                index++;
                GetSpeedAndScore(index);
            });
        }
        else {
            tips.Hide();
            CloseUIWindow();
            Singleton<GameManager>.Instance.teaSongInfoList.AddRange(tempSongInfo);
            OpenUIWindow(WindowName.EditHomeworkWindow.ToString());
            tempSongInfo.Clear();
        }
    }

    void ExitTip(object[] param) {
        exitTip.Show();
    }

    /// <summary>
    /// param[0] is an int code and param[1] the song. Code 1 adds the song and its row; code 2
    /// removes entries with the same songId and the row at that index. In PK mode the parameters
    /// are not read.
    /// </summary>
    void InitData(object[] param) {
        if (Singleton<GameManager>.Instance.IsAssignHomework) {
            int num = (int)param[0];
            TeahomeworkSongInfo info = (TeahomeworkSongInfo)param[1];
            if (num == 1) {
                tempSongInfo.Add(info);
                CreatPrefab(info, grid);
            }
            else if (num == 2) {
                for (int i = 0; i < tempSongInfo.Count; i++) {
                    if (info.songId == tempSongInfo[i].songId) {
                        tempSongInfo.Remove(tempSongInfo[i]);
                        Destroy(grid.GetChild(i).gameObject);
                    }
                }
            }
        }
        else if (Singleton<GameManager>.Instance.IsPKMode) {
            PKpage.Show();
            text_songName.text = Singleton<GameManager>.Instance.pkSongInfo.songName;
        }
    }

    void StudentInfoServer(JsonData data) {
        string codestr = ((object)data["code"]).ToString();
        string messagestr = ((object)data["message"]).ToString();
        if (codestr == "200" && messagestr == "success") {
            JsonData studentinfo = data["classStudentInfo"];
            if (studentinfo.Count > 0) {

            }
        }
    }

    /// <summary>
    /// Loads the row prefab from Resources on every call and names the instance after the song. Its
    /// delete button sends "DeleteData" with the whole song object (the PK cancel sends only the
    /// name), then drops matching songIds from tempSongInfo and destroys the row.
    /// </summary>
    void CreatPrefab(TeahomeworkSongInfo tempInfo, Transform par) {
        GameObject go = Resources.Load("PrefabData/selectSongEle") as GameObject;
        GameObject home = Instantiate(go, par);
        home.name = tempInfo.songName;
        home.transform.Find("name").GetComponent<Text>().text = tempInfo.songName;
        GameObject delete = home.transform.Find("delete").gameObject;
        RegisterButtonClick(delete, () => {
            MsgDispatcher.SendEvent(this, Singleton<GameManager>.Instance.ChooseWindowName, "DeleteData", tempInfo);
            for (int i = 0; i < tempSongInfo.Count; i++) {
                if (tempInfo.songId == tempSongInfo[i].songId) {
                    tempSongInfo.Remove(tempSongInfo[i]);
                }
            }
            Destroy(home);
        }, true);
    }
}
