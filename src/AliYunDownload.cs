/*
 * Checks remote update lists against local files by MD5 and downloads changed or missing files
 * from an OSS bucket on background threads. ReadNetXmlInfo starts a thread that loads two XML
 * lists into a file-name-to-MD5 map and then rebuilds the download queue for the effect bundle.
 * IsUpdateVoice, the Add...Info methods and TestSomeFunction also append to that queue.
 * DownLoadAsset starts a second thread that walks the queue, writes each object to its local path,
 * and updates downloadProgress and currentIndex for polling. Both threads report by enqueuing a
 * ResultType on RunWithUnity's handleQueue, and the callback passed in is stored as RunWithUnity's
 * OnComplete.
 */
using Aliyun.OSS;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class AliYunDownload : Singleton<AliYunDownload>
{
    /// <summary>
    /// CheckUpdate appends the exceptions it catches to this text.
    /// </summary>
    public Text outPut;

    /// <summary>
    /// Resolved once when the object is built; CheckVideoExist reads its current song id.
    /// </summary>
    private GameManager gameManager = Singleton<GameManager>.Instance;
    /// <summary>
    /// Download queue of remote/local path pairs, filled by CheckUpdate and the Add...Info methods
    /// and consumed in order by DownLoadFile.
    /// </summary>
    private List<UpdateSongInfo> updateInfo = new List<UpdateSongInfo>();

    public string androidRoot;
    public string oggFilePathLocal;
    public string midiFilePathLocal;
    public string effectFilePathLocal;
    public string RolePicPath;
    public string localInfoPath;
    public string voiceSetPath;
    public string apkPath;
    public string userInfoPath;
    public string sharePicPath;
    public float downloadProgress;
    //所有文件的MD5值
    private Dictionary<string, string> allFileMd5 = new Dictionary<string, string>();
    /// <summary>
    /// Reset to 1 when a queue is rebuilt and incremented after each finished download, so after
    /// all N files it reads N+1.
    /// </summary>
    private int currentIndex = 1;
    /// <summary>
    /// Keys are bare names such as "12.mp4", looked up by CheckVideoExist.
    /// </summary>
    private Dictionary<string, string> allVideoFile = new Dictionary<string, string>();
    /// <summary>
    /// One client shared by both worker threads.
    /// </summary>
    private OssClient client = new OssClient("http://oss-cn-hangzhou.aliyuncs.com", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET", AliYunConfig.GetClientConfiguration());

    public int UpdateCount { get { return updateInfo.Count; } }
    public int CurrentIndex { get { return currentIndex; } }

    #region 获取保存文件路径

    /// <summary>
    /// 获取保存文件路径
    /// </summary>
    /// <param name="root"></param>
    public void AssetFilePathInit(string root)
    {
        // Each folder ends with "/" so callers append file names directly, e.g. root "/data" gives
        // "/data/Voice/".
        oggFilePathLocal = root + "/Voice/";
        midiFilePathLocal = root + "/MIDI/";
        effectFilePathLocal = root + "/Effect/";
        localInfoPath = root + "/LocalData/";
        RolePicPath = root + "/RolePicture/";
    }

    /// <summary>
    /// 获取设置路径相关信息
    /// </summary>
    public void SetFilePathInit(string root)
    {
        // Unlike AssetFilePathInit, these are full file paths rather than folders.
        voiceSetPath = root + "/other.ld";
        apkPath = root + "/LDDR.apk";
        userInfoPath = root + "/something.ld";
        sharePicPath = root + "/share.png";
    }

    #endregion

    /// <summary>
    /// The download runs on a worker thread. Results are queued on RunWithUnity's handleQueue
    /// instead of being raised here.
    /// </summary>
    public void DownLoadAsset(OnComplete action)
    {
       
        // The thread runs in the background, so this method returns before any file is fetched.
        Thread reThread = new Thread(DownLoadFile);
        reThread.Start();
        RunWithUnity.GetInstance().OnComplete = action;
    }

    private void DownLoadFile()
    {
        // Counts consecutive failures of the item being fetched, not failures overall.
        int failCount = 0;
        for (int i = 0; i < updateInfo.Count; i++)
        {
            try
            {
                // Progress is per file, so it restarts at 0 for every queue entry.
                downloadProgress = 0;              
                FileTool.CreateDirtory(updateInfo[i].pathLocal);
                // Any old copy is removed so the new content starts from an empty file.
                FileTool.DeleteFile(updateInfo[i].pathLocal);
                // Blocks the worker thread until the object's metadata and stream are available.
                var obj = client.GetObject("lvdongdaren", updateInfo[i].pathNet);
                //长度
                long fl = obj.Metadata.ContentLength;
                long downloadSize = 0;
                //文件流
                using (var requestStream = obj.Content)
                {
                    byte[] buf = new byte[1024];
                    using (FileStream fs = File.Open(updateInfo[i].pathLocal, FileMode.OpenOrCreate))
                    {
                        //数据大小
                        int size = 0;
                        // Read returns 0 at the end of the stream, which ends the copy.
                        while ((size = requestStream.Read(buf, 0, 1024)) != 0)
                        {
                            try
                            {
                                fs.Write(buf, 0, size);
                                downloadSize += size;
                            }
                            catch
                            {
                                throw;
                            }
                            // E.g. 512 of 2048 bytes written gives 0.25.
                            downloadProgress = (float)downloadSize / (float)fl;
                        }
                    }
                }
                // A success resets the count, so each item gets its own retry.
                failCount = 0;
                obj.Dispose();
                currentIndex++;
            }
            catch (Exception e)
            {
                failCount++;
                // Stepping i back makes the loop retry the same item; a second consecutive failure
                // posts an error and stops, so an item is tried at most twice.
                i--;
                if (failCount > 1)
                {
                    RunWithUnity.GetInstance().handleQueue.Enqueue(ResultType.error);
                    break;
                }
            }
        }
        // Only a run that ends without the break reaches here with 0, including an empty queue,
        // which reports success at once.
        if (failCount == 0)
        {
            RunWithUnity.GetInstance().handleQueue.Enqueue(ResultType.dowanload);
        }
    }

    /// <summary>
    /// 刚进入游戏调用，检查是否需要更新
    /// </summary>
    public void ReadNetXmlInfo(OnComplete action)
    {
        Thread thread = new Thread(ReadXMLNet);
        thread.Start();
        RunWithUnity.GetInstance().OnComplete = action;
    }

    public bool IsUpdateEffect()
    {
        // True whenever the queue holds anything, whichever method added it.
        bool isUpdate = false;
        if (updateInfo.Count > 0)
        {
            isUpdate = true;
        }
        return isUpdate;
    }

    private void UpdateEffect()
    {
        currentIndex = 1;
        // The effect check starts a fresh queue and count.
        updateInfo.Clear();
        List<AssetInfo> effectInfos = ResLoadManager.GetInstance().resourceBundle;
        string urlRemote = String.Empty;
        // Every platform other than Android and the two Windows ones uses the iOS folder.
        if (Application.platform == RuntimePlatform.Android)
        {
            urlRemote = "MidaFenDaRen/AndroidUpdate/";
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            urlRemote = "MidaFenDaRen/WindowsUpdate/";
        }
        else
        {
            urlRemote = "MidaFenDaRen/IOSUpdate/";
        }

        for (int i = 0; i < effectInfos.Count; i++)
        {
            // Local and remote paths share the asset name, which is also the key looked up in the
            // MD5 map.
            string pathLocal = effectFilePathLocal + effectInfos[i].assetName.ToString();
            string pathRemote = urlRemote + effectInfos[i].assetName.ToString();
            CheckUpdate(pathRemote, pathLocal, effectInfos[i].assetName.ToString());
        }
    }

    public void AddDownloadApkInfo()
    {
        string pathNet = "MidaFenDaRen/AndroidUpdate/midafen.apk";
        string pathLocal = apkPath;
        // Queued without any MD5 check.
        UpdateSongInfo ui = new UpdateSongInfo(pathNet, pathLocal);
        updateInfo.Add(ui);
    }
    public void AddDownloadZipInfo()
    {
        string pathNet = "MidaFenDaRen/WindowsUpdate/MidaFenDaRen.zip";
        // The name is appended with no separator, so androidRoot needs a trailing one to put the
        // zip inside that folder.
        string pathLocal = androidRoot + "MidaFenDaRen.zip";
        UpdateSongInfo ui = new UpdateSongInfo(pathNet, pathLocal);
        updateInfo.Add(ui);
    }

   
    public bool isExistOGG(string fileName)
    {
        bool isExit = false;
        // The map holds names from both lists, so any listed name returns true, not only .ogg
        // files.
        if (allFileMd5.ContainsKey(fileName))
            isExit = true;
        return isExit;
    }

    private class UpdateSongInfo
    {
        public string pathNet;
        public string pathLocal;

        public UpdateSongInfo(string objPathNet, string objPathLocal)
        {
            pathNet = objPathNet;
            pathLocal = objPathLocal;
        }
    }

    /// <summary>
    /// 每次玩完一个游戏，准备清除数据的时候，可能需要调用这个函数
    /// </summary>
    public void ClearUpdateInfo()
    {
        updateInfo.Clear();
    }

    public bool IsUpdateVoice(int songId, int type = 1)
    {
        currentIndex = 1;
        // Type 1 starts a fresh queue and also checks the .ogg; any other type keeps queued
        // entries and checks only the .mid.
        if (type == 1)
            updateInfo.Clear();
        bool isUpdateVoice = false;
        #region 检查两个文件需要更新个数
        string pathRemoteOgg = "MidaFenDaRen/Voice/" + songId + ".ogg";
        string pathRemoteMidi = "MidaFenDaRen/MIDI/" + songId + ".mid";
        try
        {
            string fileName;
            if (type == 1)
            {
                fileName = songId.ToString() + ".ogg";
                // An .ogg missing from the map is never queued, even if the local file is absent.
                if (allFileMd5.ContainsKey(fileName))
                {
                    string pathLocalOgg = oggFilePathLocal + songId + ".ogg";
                    CheckUpdate(pathRemoteOgg, pathLocalOgg, fileName);
                }
            }
            string pathLocalMidi = midiFilePathLocal  + songId + ".mid";
            fileName = songId.ToString() + ".mid";
            CheckUpdate(pathRemoteMidi, pathLocalMidi, fileName);

            // Also true for entries left from earlier calls when type is not 1.
            if (updateInfo.Count > 0)
                isUpdateVoice = true;
        }
        catch
        {
            // Any exception is reported as "no update".
            return false;
        }
        #endregion
        return isUpdateVoice;
    }

    public bool CheckVideoExist()
    {
        bool isExist = false;
        // E.g. song id 12 looks up "12.mp4".
        string fileName = gameManager.currentSongInfo.songId + ".mp4";
        if (allVideoFile.ContainsKey(fileName))
        {
            isExist = true;
        }
        return isExist;
    }

    /// <summary>
    /// 测试用
    /// </summary>
    public void TestSomeFunction()
    {
        string pathRemoteOgg = "MidaFenDaRen/Voice/" + 76 + ".ogg";
        string pathLocalOgg = oggFilePathLocal  + 76 + ".ogg";
        UpdateSongInfo ui = new UpdateSongInfo(pathRemoteOgg, pathLocalOgg);
        // The queue is not cleared first, so earlier entries are downloaded too.
        updateInfo.Add(ui);
        DownLoadAsset(()=> {Debug.LogError("下载完成，调用回调函数！！"); });
    }

    #region 子功能函数
    /// <summary>
    /// 检测哪些文件需要更新
    /// </summary>
    /// <param name="pathNet"></param>
    /// <param name="pathLocal"></param>
    /// <param name="fileName"></param>
    private void CheckUpdate(string pathNet, string pathLocal, string fileName)
    {
        try
        {
            if (File.Exists(pathLocal))
            {
                string md5 = FileTool.ComputeContentMd5(pathLocal);
                // Defaulting to the local hash means a file absent from the map counts as current.
                string serverMd5 = md5;
                if (allFileMd5.ContainsKey(fileName))
                {
                    serverMd5 = allFileMd5[fileName];
                }
                if (md5 != serverMd5)
                {
                    UpdateSongInfo ui = new UpdateSongInfo(pathNet, pathLocal);
                    updateInfo.Add(ui);
                }
            }
            else
            {
                // A missing local file is queued whatever the map says.
                UpdateSongInfo ui = new UpdateSongInfo(pathNet, pathLocal);
                updateInfo.Add(ui);
            }
        }
        catch (Exception e)
        {
            outPut.text += e;
        }
    }

    /// <summary>
    /// 读取OSS上的XML文件
    /// 调用这个的之前，需要初始化与OSS的连接
    /// </summary>
    private void ReadXMLNet()
    {
        try
        {
            #region 这里读取的是资源文件 的更新列表
            string pathOweNet = "MidaFenDaRen/UpdateList.xml";
            var obj = client.GetObject("lvdongdaren", pathOweNet);
            //长度
            long fl = obj.Metadata.ContentLength;
            // The stream is parsed directly, without saving the list to disk.
            XmlFile xmlFileLocal = new XmlFile(obj.Content);
            XmlNodeList xmlNodeListLoacl = xmlFileLocal.GetNodeList("AutoUpdater/Files");
            for (int i = 0; i < xmlNodeListLoacl.Count; i++)
            {
                string path = xmlNodeListLoacl.Item(i).Attributes["Name"].Value.Trim();
                // Keeps the text after the last backslash, e.g. "Voice\12.ogg" gives "12.ogg";
                // with no backslash, -1 + 1 = 0 keeps the whole string.
                string fileName = path.Substring(path.LastIndexOf("\\") + 1);
                string MD5 = xmlNodeListLoacl.Item(i).Attributes["Ver"].Value.Trim();
                // Keys are bare names, so equal names in different folders collide and the first
                // one read wins.
                if (!allFileMd5.ContainsKey(fileName))
                {
                    allFileMd5.Add(fileName, MD5);
                }
            }
            #endregion

            #region 这里获取的是游戏本身更新列表
            // Second list comes from the platform folder, chosen as in UpdateEffect.
            if (Application.platform == RuntimePlatform.Android)
            {
                pathOweNet = "MidaFenDaRen/AndroidUpdate/UpdateList.xml";
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                pathOweNet = "MidaFenDaRen/WindowsUpdate/UpdateList.xml";
            }
            else
            {
                pathOweNet = "MidaFenDaRen/IOSUpdate/UpdateList.xml";
            }
            obj = client.GetObject("lvdongdaren", pathOweNet);
            fl = obj.Metadata.ContentLength;
            xmlFileLocal = new XmlFile(obj.Content);
            xmlNodeListLoacl = xmlFileLocal.GetNodeList("AutoUpdater/Files");
            for (int i = 0; i < xmlNodeListLoacl.Count; i++)
            {
                string path = xmlNodeListLoacl.Item(i).Attributes["Name"].Value.Trim();
                string fileName = path.Substring(path.LastIndexOf("\\") + 1);
                string MD5 = xmlNodeListLoacl.Item(i).Attributes["Ver"].Value.Trim();
                // As in the first list, a name already present keeps its first value.
                if (!allFileMd5.ContainsKey(fileName))
                {
                    allFileMd5.Add(fileName, MD5);
                }
            }
            #endregion

            //清除下载包
            obj.Dispose();
            // The queue is rebuilt from the freshly loaded map before success is posted, so
            // IsUpdateEffect is valid once the callback runs.
            UpdateEffect();
            RunWithUnity.GetInstance().handleQueue.Enqueue(ResultType.dowanload);
           
        }
        catch (Exception e)
        {
            // Any failure in either list posts an error; entries already added to the map stay
            // there.
            RunWithUnity.GetInstance().handleQueue.Enqueue(ResultType.error);
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// 通过云文件下载管理类来获取
    /// </summary>
    private void GetFileInfoByFolder()
    {
        try
        {
            ObjectListing list = null;
            // An empty marker starts the listing at the first object.
            string marker = string.Empty;
            do
            {
                //初始化列表请求
                ListObjectsRequest listObjectsRequest = new ListObjectsRequest("lvdongdaren");
                //设置文件夹名
                listObjectsRequest.Prefix = "MidaFenDaRen/MusicGame/Voice/";
                //设置从哪个位置开始拿
                listObjectsRequest.Marker = marker;
                //拿文件夹中所有文件
                list = client.ListObjects(listObjectsRequest);

                foreach (OssObjectSummary summary in list.ObjectSummaries)
                {
                    // Logs each object's key, ETag and size; nothing is stored.
                    Debug.LogError("path=" + summary.Key + "   MD5=" + summary.ETag + "   " + summary.Size);
                }

                // The next request resumes after this page, and the loop ends once a page is not
                // truncated.
                marker = list.NextMarker;
            } while (list.IsTruncated);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    #endregion
}
