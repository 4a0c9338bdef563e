/*
 * Downloads pictures by URL into Sprite caches keyed by int id, puts them on the Image of matching
 * GameObjects, and runs a callback when a list is finished. LoadPic works through its list in one
 * coroutine and can also save each downloaded texture as a PNG. LoadRankPic and LoadRankPic2 fetch
 * one picture per coroutine, then start a new coroutine for the next index, carrying the position
 * in beginPos. The caches belong to the singleton and last between calls, so an id already present
 * is not downloaded again. Any obj list must line up index for index with the info list it goes
 * with.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// VD下载管理
/// </summary>
public class DownloadPicture : MonoBehaviour,IMsgSender
{
    /// <summary>
    /// Created on the first GetInstance call.
    /// </summary>
    private static DownloadPicture instance = null;
    public Dictionary<int, Sprite> typeDic = new Dictionary<int,Sprite>();
    /// <summary>
    /// classDic is the cache LoadVideoPic fills, keyed by videoId.
    /// </summary>
    public Dictionary<int, Sprite> classDic = new Dictionary<int,Sprite>();
    /// <summary>
    /// Goods pictures by productId. MyShopWindow clears it each time the shop opens.
    /// </summary>
    public Dictionary<int, Sprite> goodsPic = new Dictionary<int, Sprite>();

    /// <summary>
    /// Only the first call creates the object and uses par; later calls return the same instance
    /// unchanged.
    /// </summary>
    public static DownloadPicture GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject tmp = new GameObject(typeof(DownloadPicture).ToString());
            instance = tmp.AddComponent<DownloadPicture>();
            if (par != null)
            {
                tmp.transform.parent = par;
            }
        }
        return instance;
    }

    /// <summary>
    /// The caller supplies the cache. The chain starts at index 0, so rankInfoList must hold at
    /// least one entry.
    /// </summary>
    public void LoadRankRolePic1(List<VideoTypeInfo> rankInfoList,Dictionary<int, Sprite> temp, Action action = null, List<GameObject> obj = null)
    {
        StartCoroutine(LoadRankPic(rankInfoList, temp, obj, action));
    }

    public void LoadRankRolePic2(List<VideoClassInfo> rankInfoList, Dictionary<int, Sprite> temp, Action action = null, List<GameObject> obj = null)
    {
        StartCoroutine(LoadRankPic2(rankInfoList, temp, obj, action));
    }

    /// <summary>
    /// Goods pictures (productPic URLs); obj, when given, matches goodsList index for index.
    /// </summary>
    public void LoadGoodsPic(List<TopUpInfo> goodsList, Action action = null, List<GameObject> obj = null)
    {
        // Ids and URLs are split into parallel lists. The save list is null, so goods pictures are
        // never written to disk.
        StartCoroutine(LoadPic(goodsList.ConvertAll(x => x.productId), goodsList.ConvertAll(x => x.productPic), null, goodsPic, obj, action));
    }

    /// <summary>
    /// Video covers (videoPic, a file:// path once downloaded). A downloaded cover is saved as
    /// LocalPicture/pictureName.png, which VideoClassWindow looks for next time.
    /// </summary>
    public void LoadVideoPic(List<VideoClassInfo> videoList, Action action = null, List<GameObject> obj = null)
    {
        // A video whose isUpdate equals PictureState.download gets a null path and is not saved.
        // Any other gets picFilePathLocal + pictureName + ".png", so pictureName "v1" becomes
        // picFilePathLocal + "v1.png".
        List<string> savePath = videoList.ConvertAll(x => x.isUpdate == (int)PictureState.download ? null
            : Singleton<AliYunManager>.Instance.picFilePathLocal + x.pictureName + ".png");
        StartCoroutine(LoadPic(videoList.ConvertAll(x => x.videoId), videoList.ConvertAll(x => x.videoPic), savePath, classDic, obj, action));
    }

    /// <summary>
    /// One request at a time, like LoadRankPic; a cached id only sets its sprite. A picture that
    /// fails is logged and skipped. action runs after the last one.
    /// </summary>
    private IEnumerator LoadPic(List<int> ids, List<string> urls, List<string> savePath, Dictionary<int, Sprite> tempDic, List<GameObject> obj, Action action)
    {
        // ids, urls, savePath and obj are read at the same i, so each list that is given must
        // cover every index of ids.
        for (int i = 0; i < ids.Count; i++)
        {
            if (!tempDic.ContainsKey(ids[i]))
            {
                // yield return waits for this request before the loop moves on, so pictures load
                // strictly in list order.
                WWW www = new WWW(urls[i]);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    Texture2D texture = www.texture;
                    // Uses a centered pivot. Assigning through the indexer does not throw if the
                    // id is already present, unlike Add.
                    tempDic[ids[i]] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    // Saves only when a path list was given and its entry is not null. The PNG is
                    // encoded from the texture, not copied from the response.
                    if (savePath != null && savePath[i] != null)
                        FileTool.CreateFile(savePath[i], texture.EncodeToPNG());
                }
                else
                {
                    // A failed id stays out of the cache, so its Image keeps its old sprite and
                    // the next call tries that id again.
                    Debug.LogError("NULL");
                }
                www.Dispose();
            }
            // Sets the sprite for ids that were just loaded and for ids that were already cached.
            if (obj != null && tempDic.ContainsKey(ids[i]))
                obj[i].GetComponent<Image>().sprite = tempDic[ids[i]];
        }
        // Runs once after the whole list, even if some pictures failed. This path never closes the
        // wait window.
        if (action != null)
            action();
    }

    /// <summary>
    /// beginPos is the index this step of the chain starts from; outside callers use the default of
    /// 0.
    /// </summary>
    private IEnumerator LoadRankPic(List<VideoTypeInfo> rankInfoList, Dictionary<int, Sprite> tempDic, List<GameObject> obj = null, Action action = null, int beginPos = 0)
    {
        // Skips cached entries without setting their Images. If every remaining entry is cached,
        // it closes the wait window and stops with beginPos equal to Count: for Count 3 with all
        // three cached, beginPos goes 1, 2, 3 and the loop breaks.
        while(tempDic.ContainsKey(rankInfoList[beginPos].videoTypeId))
        {
            beginPos++;
            if (beginPos == rankInfoList.Count)
            {
                UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
                break;
            }
        }
        // False only when the skip loop ran past the last entry.
        if(beginPos<rankInfoList.Count)
        {
            WWW www = new WWW(rankInfoList[beginPos].videoTypeCover);
            yield return www;
          
            if (www != null && string.IsNullOrEmpty(www.error))
            {
                Texture2D texture = www.texture;
                Rect rect = new Rect(0, 0, texture.width, texture.height);
                // Vector2.one puts the pivot at the top-right corner, unlike the centered pivot in
                // LoadPic and LoadRankPic2.
                Sprite sprite = Sprite.Create(texture, rect, Vector2.one);
                // Checked again because the cache may have gained this id during the download, and
                // Add throws on a duplicate key.
                if (!tempDic.ContainsKey(rankInfoList[beginPos].videoTypeId))
                {
                    tempDic.Add(rankInfoList[beginPos].videoTypeId, sprite);
                }
                if (obj != null)
                {
                    obj[beginPos].GetComponent<Image>().sprite = sprite;
                }
                // The next index runs in a new coroutine and this one ends. With Count 3, a
                // success at index 1 makes beginPos 2 and the chain goes on; a success at index 2
                // makes it 3 and the completion branch runs.
                beginPos++;
                if (beginPos < rankInfoList.Count)
                {
                    StartCoroutine(LoadRankPic(rankInfoList, tempDic, obj, action, beginPos));
                    www.Dispose();
                }
                // Completion runs action and closes the wait window together, so when no action is
                // given neither happens here.
                if (action != null && beginPos == rankInfoList.Count)
                {
                    action();
                    UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
                }
            }
            else
            {
                Debug.LogError("NULL");
                // After a failed request, the chain moves on to the next index from a new coroutine.
                beginPos++;
                if (beginPos < rankInfoList.Count)
                {
                    StartCoroutine(LoadRankPic(rankInfoList, tempDic, obj, action, beginPos));
                    www.Dispose();
                }
                if (action != null && beginPos == rankInfoList.Count)
                {
                    action();
                    UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
                }
            }
        }
        else
        {
            // Every remaining entry was cached and the skip loop already closed the wait window,
            // so only action is left to run.
            if (action != null && beginPos == rankInfoList.Count)
            {
                action();
            }
        }
    }

    /// <summary>
    /// Same chain as LoadRankPic, keyed by videoId. Every step, including each retry and each
    /// next index, calls SetIsClose(false) and opens and resets the wait window again.
    /// </summary>
    private IEnumerator LoadRankPic2(List<VideoClassInfo> rankInfoList, Dictionary<int, Sprite> tempDic, List<GameObject> obj = null, Action action = null, int beginPos = 0)
    {
        MidaFenGameNet.GetInstance().SetIsClose(false);
        CommonInterface.GetInstance().OpenWaitWindow();
        CommonInterface.GetInstance().ResetWaitWindow();
        // The same skip as LoadRankPic, keyed by videoId. The wait window opened above is closed
        // if every remaining entry is cached.
        while (tempDic.ContainsKey(rankInfoList[beginPos].videoId))
        {
            beginPos++;
            if (beginPos == rankInfoList.Count)
            {
                UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
                break;
            }
        }
        if (beginPos < rankInfoList.Count)
        {
            WWW www = new WWW(rankInfoList[beginPos].videoPic);
            yield return www;

            if (www != null && string.IsNullOrEmpty(www.error))
            {
                Texture2D texture = www.texture;
                Rect rect = new Rect(0, 0, texture.width, texture.height);
                // Uses a centered pivot, unlike LoadRankPic's top-right one.
                Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
                if (!tempDic.ContainsKey(rankInfoList[beginPos].videoId))
                {
                    tempDic.Add(rankInfoList[beginPos].videoId, sprite);
                }
                if (obj != null)
                {
                    obj[beginPos].GetComponent<Image>().sprite = sprite;
                }
                beginPos++;
                // Each new step runs the SetIsClose and wait-window calls at its top again.
                if (beginPos < rankInfoList.Count)
                {
                    StartCoroutine(LoadRankPic2(rankInfoList, tempDic, obj, action, beginPos));
                    www.Dispose();
                }
                if (action != null && beginPos == rankInfoList.Count)
                {
                    action();
                    UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
                }
            }
            else
            {
                Debug.LogError("NULL");
                beginPos++;
                if (beginPos < rankInfoList.Count)
                {
                    StartCoroutine(LoadRankPic2(rankInfoList, tempDic, obj, action, beginPos));
                    www.Dispose();
                }
                if (action != null && beginPos == rankInfoList.Count)
                {
                    action();
                    UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
                }
            }
        }
        else
        {
            if (action != null && beginPos == rankInfoList.Count)
            {
                action();
            }
        }
    }
}
