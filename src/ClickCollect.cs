/*
 * Handles clicks on a song's collect icon. The click handler finds the song id from the current
 * window and sends a collect or cancel request chosen by the icon's sprite name, and CollectServer
 * reads the reply. On success, ChangSongState swaps the sprite and, through ChangeCollectState,
 * rewrites the boolCollect strings in GameManager's cached song lists. For some levels it also
 * updates cached search results keyed by each substring of the song key. A GameManager flag shared
 * by every instance allows one request per three seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class ClickCollect : MonoBehaviour,IMsgSender
{
    /// <summary>
    /// Used only when the chosen window is MyCollectWindow; other windows find the id by matching
    /// the parent object's name against song names.
    /// </summary>
    public int int_songId;
    void Start()
    {
        // While the shared flag is false, any click shows the OverRun tip instead of sending a
        // request. It is set true again after 3 seconds of real time, whether or not a reply has
        // arrived.
        EventTriggerListener.Get(gameObject).onClick = (go) => {
            if (Singleton<GameManager>.Instance.bool_ClickCollect)
            {
                Singleton<GameManager>.Instance.bool_ClickCollect = false;
                CommonInterface.GetInstance(null).DelayDoRealTime(()=> {
                    Singleton<GameManager>.Instance.bool_ClickCollect = true;
                }, 3f);
                // Stays 0 if no song name matches the parent's name; the lookup loops keep the
                // last match rather than stopping at the first.
                int songId = 0;
                if (Singleton<GameManager>.Instance.ChooseWindowName == WindowName.SearchWindow)
                {
                    List<SongInfoServer> songInfoList = Singleton<GameManager>.Instance.searchInfo[Singleton<GameManager>.Instance.string_searchText].songInfoList;
                    for (int i = 0; i < songInfoList.Count; i++)
                    {
                        if (this.transform.parent.name == songInfoList[i].songName)
                        {
                            songId = songInfoList[i].songId;
                        }
                    }
                }
                else if (Singleton<GameManager>.Instance.ChooseWindowName == WindowName.MyCollectWindow)
                {
                    songId = int_songId;
                }
                else
                {
                    int levelId = Singleton<GameManager>.Instance.currentSongInfo.levelId;
                    for (int i = 0; i < Singleton<GameManager>.Instance.songInfo[levelId].songInfoList.Count; i++)
                    {
                        if (this.transform.parent.name == Singleton<GameManager>.Instance.songInfo[levelId].songInfoList[i].songName)
                        {
                            songId = Singleton<GameManager>.Instance.songInfo[levelId].songInfoList[i].songId;
                        }
                    }
                }
                // The sprite name holds the current state: white sends request type 0 and red
                // sends type 1. Any other sprite sends nothing, but the 3-second lockout has
                // already started.
                if (this.transform.GetComponent<Image>().sprite.name == "white")
                {
                    MidaFenGameNet.GetInstance(null).GetCollectInfo(0, songId, CollectServer);
                }
                else if (this.transform.GetComponent<Image>().sprite.name == "red")
                {
                    MidaFenGameNet.GetInstance(null).GetCollectInfo(1, songId, CollectServer);
                }
            }
            else
            {
                Singleton<GameManager>.Instance.collectTip = CollectTip.OverRun;
                UIManager.GetInstance().ShowUIWindow(WindowName.CollectTipWindow.ToString());
            }
        };
    }
    /// <summary>
    /// Nothing changes unless code is "200", message is "success" and serviceInfo is non-empty.
    /// Type 0 with state 0 marks the song collected and type 1 with state 0 marks it uncollected;
    /// state 1 only shows the matching failure tip, and other values are ignored.
    /// </summary>
    private void CollectServer(JsonData data)
    {
        if (data.Count != 0)
        {
            string code = data["code"].ToString();
            string message = data["message"].ToString();
            if (code == "200"&& message == "success")
            {
                JsonData serviceInfo = data["serviceInfo"];
                if (serviceInfo.Count != 0)
                {
                    int type = int.Parse(serviceInfo["type"].ToString());
                    int state = int.Parse(serviceInfo["state"].ToString());
                    if (type == 0)
                    {
                        if (state == 0)
                        {
                            // The ids, key and name used for the update come from the reply, not
                            // from the clicked item; courseId is passed on as the level id.
                            int courseId = int.Parse(serviceInfo["courseId"].ToString());
                            int songId = int.Parse(serviceInfo["songId"].ToString());
                            string songKey = serviceInfo["songKey"].ToString();
                            string songName = serviceInfo["songName"].ToString();
                            ChangSongState(courseId, songId, true, songKey,songName);
                            Singleton<GameManager>.Instance.collectTip = CollectTip.CollectS;
                            UIManager.GetInstance().ShowUIWindow(WindowName.CollectTipWindow.ToString());
                        }
                        else if (state == 1)
                        {
                            Singleton<GameManager>.Instance.collectTip = CollectTip.CollectF;
                            UIManager.GetInstance().ShowUIWindow(WindowName.CollectTipWindow.ToString());
                        }
                    }
                    else if (type == 1)
                    {
                        if (state == 0)
                        {
                            int courseId = int.Parse(serviceInfo["courseId"].ToString());
                            int songId = int.Parse(serviceInfo["songId"].ToString());
                            string songKey = serviceInfo["songKey"].ToString();
                            string songName = serviceInfo["songName"].ToString();
                            ChangSongState(courseId, songId, false, songKey, songName);
                            Singleton<GameManager>.Instance.collectTip = CollectTip.CancelS;
                            UIManager.GetInstance().ShowUIWindow(WindowName.CollectTipWindow.ToString());
                        }
                        else if (state == 1)
                        {
                            Singleton<GameManager>.Instance.collectTip = CollectTip.CancelF;
                            UIManager.GetInstance().ShowUIWindow(WindowName.CollectTipWindow.ToString());
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// The sprite is reloaded from Resources so that the next click sends the opposite request
    /// type. When a song is uncollected inside MyCollectWindow, a CollectDestroy event carries its
    /// name to that window.
    /// </summary>
    private void ChangSongState(int upLevelId,int songId, bool isCollect,string key,string songName)
    {
        if (isCollect)
        {
            this.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/red");
        }
        else
        {
            this.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/white");
            Debug.Log(Singleton<GameManager>.Instance.currentSongInfo.classTypeId);
            if (Singleton<GameManager>.Instance.ChooseWindowName == WindowName.MyCollectWindow)
            {
                MsgDispatcher.SendEvent(this, WindowName.MyCollectWindow, "CollectDestroy", songName);
            }
        }
        ChangeCollectState(upLevelId, songId, isCollect);
        // For levels that pass ReturnIsInQK, the same song is also updated under level ids 130,
        // 131, 187 and 1 to 5, and in every cached search whose text is a substring of the key.
        if (ReturnIsInQK(upLevelId))
        {
            ChangeCollectState(130, songId, isCollect);
            ChangeCollectState(131, songId, isCollect);
            ChangeCollectState(187, songId, isCollect);
            for (int i = 1; i <= 5; i++)
            {
                ChangeCollectState(i, songId, isCollect);
            }
            // For key "ab" the list is "a", "ab", "b"; a key of length n gives n(n+1)/2 entries,
            // duplicates included.
            var list = ReturnAllThings(key);
            for (int i = 0; i < list.Count; i++)
            {
                if (Singleton<GameManager>.Instance.searchInfo.ContainsKey(list[i]))
                {
                    List<SongInfoServer> songInfoList = Singleton<GameManager>.Instance.searchInfo[list[i]].songInfoList;
                    for (int j = 0; j < songInfoList.Count; j++)
                    {
                        if (songInfoList[j].songId == songId)
                        {
                            songInfoList[j].boolCollect = isCollect.ToString();
                        }
                    }
                }
            }
        }
        
    }
    /// <summary>
    /// Writes "True" or "False" (bool.ToString) into every entry with this songId; a level id
    /// absent from songInfo is skipped.
    /// </summary>
    private void ChangeCollectState(int levelId, int songId, bool isCollect)
    {
        if (Singleton<GameManager>.Instance.songInfo.ContainsKey(levelId))
        {
            List<SongInfoServer> songInfoList = Singleton<GameManager>.Instance.songInfo[levelId].songInfoList;
            for (int i = 0; i < songInfoList.Count; i++)
            {
                if (songInfoList[i].songId == songId)
                {
                    songInfoList[i].boolCollect = isCollect.ToString();
                }
            }
        }
    }
    /// <summary>
    /// Builds every contiguous substring, grouped by start index and growing one character at a
    /// time; an empty string gives an empty list.
    /// </summary>
    private List<string> ReturnAllThings(string fileName)
    {
        List<string> list = new List<string>();
        for (int i = 0; i < fileName.Length; i++)
        {
            list.Add(fileName[i].ToString());
            string str = fileName[i].ToString();
            for (int j = i + 1; j < fileName.Length; j++)
            {
                str = str + fileName[j];
                list.Add(str);
            }
        }
        return list;
    }
    /// <summary>
    /// True for level ids 130 and 131, or when any songLibrary entry has this musicId.
    /// </summary>
    private bool ReturnIsInQK(int levelId)
    {
        if (levelId == 131 || levelId == 130)
        {
            return true;
        }
        for (int i = 0; i < Singleton<GameManager>.Instance.songLibrary.Count; i++)
        {
            if (Singleton<GameManager>.Instance.songLibrary[i].musicId == levelId)
            {
                return true;
            }
        }
        return false;
    }
}
