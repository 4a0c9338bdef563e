/*
 * Shows the video list for a class id that arrives through "InitData". Lists are cached in
 * GameManager.videoClassInfo under the class id; on a cache miss the list is requested from the
 * server, parsed, cached and drawn if the same class is still selected. CreatePrefab builds one
 * item per video, wires its click to report a video start with category 4 and open the video
 * window at that index, and points each thumbnail at a local file when one exists before handing
 * everything to the picture downloader.
 */
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

public class VideoClassWindow : BaseUIWindow
{

    #region Member
    private Transform window;
    private Transform grid;
    private Transform bar;

    private GameObject btn_back;
    private GameObject object_bg1;
    /// <summary>
    /// classId is the class currently shown, and 5 switches both the background and the back
    /// target; replyClassId is the class that the reply being handled was requested for.
    /// </summary>
    int classId;
    int replyClassId;

    /// <summary>
    /// Holds the content object of each item in list order, passed to the downloader so it can
    /// match each picture with its entry.
    /// </summary>
    List<GameObject> gameObjectList = new List<GameObject>();
    #endregion

    #region Built-in

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.VideoClassWindow, "InitData", InitData);
        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        object_bg1 = transform.Find("bg1").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go) {
            if (classId == 5)
            {
                OpenUIWindow(WindowName.MainWindow.ToString());
            }
            else
            {
                OpenUIWindow(WindowName.LessonWindow.ToString());
            }
        };

    }

    #endregion

    #region Custom event

    private void InitData(object[] param)
    {
        // Destroy only takes effect at the end of the frame, so childCount does not shrink during
        // this loop and every old item is removed.
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        // Value 1 puts the scrollbar back at one end, so a new list does not keep the scroll
        // position of the previous one.
        bar.GetComponent<Scrollbar>().value = 1;

        classId = (int)param[0];
        if (classId == 5)
        {
            object_bg1.Show();
        }
        else
        {
            object_bg1.Hide();
        }
        if (Singleton<GameManager>.Instance.videoClassInfo.ContainsKey(classId))
        {
            CreatePrefab(Singleton<GameManager>.Instance.videoClassInfo[classId]);
        }
        else
        {
            // The id is copied so the reply is tagged with the class it was requested for, even if
            // classId has changed before it arrives.
            int requestId = classId;
            MidaFenGameNet.GetInstance(null).VideoClassInfo(classId, delegate (JsonData data)
            {
                replyClassId = requestId;
                InfoServer(data);
            });
        }
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.VideoClassWindow;
    }

    #endregion

    #region PrivateFunction

    private void InfoServer(JsonData data)
    {
        string tempCode = data["code"].ToString();
        string tempMessage = data["message"].ToString();
        // Only code "200" with message "success" is accepted; anything else leaves the grid empty
        // and nothing cached.
        if (tempCode == "200" && tempMessage == "success")
        {
            JsonData jd = data["serviceInfo"];

            // An empty list is not cached, so the next visit to that class requests it again.
            if (jd.Count > 0)
            {
                List<VideoClassInfo> tempInfoList = JsonMapper.ToObject<List<VideoClassInfo>>(jd.ToJson());
                // The check keeps Add from throwing when two requests for the same class both
                // reply.
                if (!Singleton<GameManager>.Instance.videoClassInfo.ContainsKey(replyClassId))
                {
                    Singleton<GameManager>.Instance.videoClassInfo.Add(replyClassId, tempInfoList);
                }
                // A late reply is cached but not drawn. If class 3 is opened and then class 5
                // before 3 replies, class 3 is cached and the grid keeps showing class 5.
                if (replyClassId == classId)
                {
                    CreatePrefab(tempInfoList);
                }
            }
        }
    }
    private void CreatePrefab(List<VideoClassInfo> tempInfoList)
    {
        // Only the reference list is cleared here; the old item objects are destroyed in InitData.
        gameObjectList.Clear();
        for (int i = 0; i < tempInfoList.Count; i++)
        {
            VideoClassInfo tempInfo = tempInfoList[i];
            GameObject tempPrefab = Resources.Load("PrefabData/videoClassItem") as GameObject;
            GameObject tempObject = GameObject.Instantiate(tempPrefab, grid);
            gameObjectList.Add(tempObject.transform.Find("mask/content").gameObject);
            tempObject.name = tempInfo.videoId.ToString();
            // A per-iteration copy, so each click closure keeps its own index instead of the final
            // value of i.
            int tempInt = i;
            RegisterButtonClick(tempObject, delegate
            {
                MidaFenGameNet.GetInstance(null).SaveVideoStart(4, tempInfoList[tempInt].videoId, HandleSongFuction.GetInstance(null).SaveVideoStart);

                HandleSongFuction.GetInstance(null).saveComplete = delegate
                {
                    OpenUIWindow(WindowName.VideoWindow.ToString());
                    MsgDispatcher.SendEvent(this, WindowName.VideoWindow, "InitData", SystemTool.GetObjectAry((int)VideoMainType.video, tempInt, tempInfoList));
                };

            }, true);
            string[] strArray = tempInfo.videoPic.Split('/');
            string tempTitle = strArray[strArray.Length - 1];
            tempTitle = tempTitle.Split('.')[0];
            tempInfo.pictureName = tempTitle;

            // This rewrites the entries held in the cache, so later visits reuse the local path
            // and the downloaded state.
            if (FileTool.BoolExistFile(Singleton<AliYunManager>.Instance.picFilePathLocal + tempTitle + ".png"))
            {
                tempInfo.isUpdate = (int)PictureState.download;
                tempInfo.videoPic = "file://" + Singleton<AliYunManager>.Instance.picFilePathLocal + tempTitle + ".png";
            }
        }
        DownloadPicture.GetInstance(null).LoadVideoPic(tempInfoList, null, gameObjectList);
    }
    #endregion

}
