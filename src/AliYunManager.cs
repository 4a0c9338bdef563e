/*
 * Keeps local game files in step with an OSS bucket. RequestOssFile fetches a shared manifest and
 * then a per-platform manifest on a worker thread, and fills allFileMd5Dic with file names and
 * their Ver values. It then queues every bundle asset that is missing locally or whose MD5 differs
 * from its manifest value. BoolUpdateVoice, InitBaseMidi and the Add methods fill the same
 * updateSongInfo queue, and DownLoadUpdateFile downloads that queue on another thread while
 * float_progress and int_index report progress. Worker threads report only by enqueueing a
 * ResultType on RunWithUnity's handleQueue, where the caller's OnComplete is also stored. The
 * manifests must be loaded first, because a file that exists locally but has no manifest entry is
 * never queued.
 */
using Aliyun.OSS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class AliYunManager : Singleton<AliYunManager>
{
	/// <summary>
	/// One queued download: the OSS object key in pathNet and the destination file in pathLocal.
	/// </summary>
	private class UpdateSongInfo
	{
		public string pathNet;

		public string pathLocal;

		public UpdateSongInfo(string objPathNet, string objPathLocal)
		{
			this.pathNet = objPathNet;
			this.pathLocal = objPathLocal;
		}
	}

	public Text outPut;

	public string rootPath;

	public string screenShotLocal;

	public string oggFilePathLocal;

	public string midiFilePathLocal;

	public string effectFilePathLocal;

	public string picFilePathLocal;

	public string localInfoPath;

	public string voiceSetPath;

	public string apkPath;

	public string userInfoPath;

	public string sharePicPath;

	public string androidRoot;

	public string androidSharePath;

	/// <summary>
	/// Fraction of the current file written so far, computed as bytes written over the object's
	/// ContentLength; for example, 512 of 2048 bytes gives 0.25. It is reset to 0 at the start of
	/// each file and written from the download thread.
	/// </summary>
	public float float_progress;

	/// <summary>
	/// Download queue shared by the check methods and DownLoadFile. UpdateEffectFuction,
	/// InitBaseMidi and BoolUpdateVoice with type 1 clear it before refilling it.
	/// </summary>
	private List<AliYunManager.UpdateSongInfo> updateSongInfo = new List<AliYunManager.UpdateSongInfo>();

	/// <summary>
	/// Maps a file name, cut after its last backslash, to the manifest's Ver value, which
	/// CheckUpdateFile compares with a local MD5. The first value stored for a name is kept, and
	/// the map is never cleared.
	/// </summary>
	private Dictionary<string, string> allFileMd5Dic = new Dictionary<string, string>();

	private OssClient ossClient = new OssClient(AliYunConfig.Endpoint, AliYunConfig.AccessKeyId, AliYunConfig.AccessKeySecret, AliYunConfig.GetClientConfiguration());

	/// <summary>
	/// 1-based number of the file being downloaded. The check methods reset it to 1, and it grows
	/// after each successful file, so with three files it reads 1, 2, 3 and then 4 once all are
	/// done.
	/// </summary>
	private int int_index = 1;

	/// <summary>
	/// Song ids whose .ldmid files InitBaseMidi checks.
	/// </summary>
	private string[] baseMidiInfo = new string[]
	{
		"004",
		"008",
		"0016",
		"003",
		"0068",
		"0086",
		"0101",
		"0481",
		"0482",
		"0861",
		"0862",
		"0863",
		"0864"
	};

	/// <summary>
	/// CancelDownloadMP3 clears this to stop the MP3 read loop; DownloadMP3File sets it back to
	/// true when it starts.
	/// </summary>
	private bool bool_dowmloadMP3 = true;

	public int CurrentUpdateCount
	{
		get
		{
			return this.updateSongInfo.Count;
		}
	}

	public int CurrentUpdateIndex
	{
		get
		{
			return this.int_index;
		}
	}

	/// <summary>
	/// The root is joined to paths that begin with a slash, so pass it without a trailing
	/// separator: root "/data" gives "/data/Voice/".
	/// </summary>
	public void AssetFilePathInit(string root)
	{
		this.oggFilePathLocal = root + "/Voice/";
		this.midiFilePathLocal = root + "/LDMIDI/";
		this.effectFilePathLocal = root + "/Effect/";
		this.localInfoPath = root + "/LocalData/";
		this.picFilePathLocal = root + "/LocalPicture/";
		this.screenShotLocal = root + "/DownloadFile/";
	}

	/// <summary>
	/// Same joining rule as AssetFilePathInit; these paths name single files rather than folders.
	/// </summary>
	public void SetFilePathInit(string root)
	{
		this.voiceSetPath = root + "/other.ld";
		this.apkPath = root + "/LDDR.apk";
		this.userInfoPath = root + "/something.ld";
		this.sharePicPath = root + "/share/share.png";
	}

	/// <summary>
	/// Downloads whatever is currently queued on a new thread and stores action as RunWithUnity's
	/// OnComplete.
	/// </summary>
	public void DownLoadUpdateFile(OnComplete action)
	{
		Thread thread = new Thread(new ThreadStart(this.DownLoadFile));
		thread.Start();
		RunWithUnity.GetInstance(null).OnComplete = action;
	}

	/// <summary>
	/// Runs RequestOssFileInfo on a worker thread; the outcome arrives as a ResultType on
	/// RunWithUnity's handleQueue.
	/// </summary>
	public void RequestOssFile(OnComplete action)
	{
		Thread thread = new Thread(new ThreadStart(this.RequestOssFileInfo));
		thread.Start();
		RunWithUnity.GetInstance(null).OnComplete = action;
	}

	/// <summary>
	/// True when any download is queued, whichever method queued it.
	/// </summary>
	public bool BoolUpdateEffect()
	{
		bool result = false;
		if (this.updateSongInfo.Count > 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Downloads each queued entry in order, streaming 1 KB chunks into a new local file. A failed
	/// file is retried once: num counts consecutive failures and is reset after each success. A
	/// second failure in a row posts error and stops the loop; otherwise dowanload is posted when
	/// the loop ends, including when the queue is empty.
	/// </summary>
	private void DownLoadFile()
	{
		int num = 0;
		for (int i = 0; i < this.updateSongInfo.Count; i++)
		{
			try
			{
				this.float_progress = 0f;
				FileTool.CreateDirtory(this.updateSongInfo[i].pathLocal);
				// The old copy is deleted first because FileMode.CreateNew throws when the file
				// already exists.
				FileTool.DeleteFile(this.updateSongInfo[i].pathLocal);
				OssObject ossObject = this.ossClient.GetObject("lvdongdaren2", this.updateSongInfo[i].pathNet);
				long contentLength = ossObject.Metadata.ContentLength;
				long num2 = 0L;
				using (Stream content = ossObject.Content)
				{
					byte[] buffer = new byte[1024];
					using (FileStream fileStream = File.Open(this.updateSongInfo[i].pathLocal, FileMode.CreateNew))
					{
						int num3;
						while ((num3 = content.Read(buffer, 0, 1024)) != 0)
						{
							try
							{
								fileStream.Write(buffer, 0, num3);
								num2 += (long)num3;
							}
							catch
							{
								throw;
							}
							this.float_progress = (float)num2 / (float)contentLength;
						}
					}
				}
				// A success resets the failure count, so the next file gets its own retry.
				num = 0;
				ossObject.Dispose();
				this.int_index++;
			}
			catch (Exception)
			{
				num++;
				// Stepping i back lets the loop's i++ retry the same entry.
				i--;
				if (num > 1)
				{
					RunWithUnity.GetInstance(null).handleQueue.Enqueue(ResultType.error);
					break;
				}
			}
		}
		// num is 0 here only when the last file succeeded or nothing was queued; after the break
		// it is 2.
		if (num == 0)
		{
			RunWithUnity.GetInstance(null).handleQueue.Enqueue(ResultType.dowanload);
		}
	}

	/// <summary>
	/// Clears the queue and checks each asset in ResLoadManager's resource bundle against the OSS
	/// folder for the running platform. Platforms other than Android and Windows player or editor
	/// use the iOS folder. On Windows, AutoUpdate.exe is checked as well.
	/// </summary>
	private void UpdateEffectFuction()
	{
		this.int_index = 1;
		this.updateSongInfo.Clear();
		List<AssetInfo> assetList = ResLoadManager.GetInstance(null).resourceBundle;
		string str = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			str = "MidaFenDaRen/AndroidUpdate/";
		}
		else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
		{
			str = "MidaFenDaRen/WindowsUpdate/";
			// rootPath is joined without a separator, so it must already end with one.
			string text = this.rootPath + "AutoUpdate.exe";
			string pathOss = str + "AutoUpdate.exe";
			this.CheckUpdateFile(pathOss, text, "AutoUpdate.exe");
		}
		else
		{
			str = "MidaFenDaRen/IOSUpdate/";
		}
		for (int i = 0; i < assetList.Count; i++)
		{
			// Local copies go under effectFilePathLocal and are looked up in the manifest by asset
			// name alone.
			string pathLocal = this.effectFilePathLocal + assetList[i].assetName.ToString();
			string pathOss2 = str + assetList[i].assetName.ToString();
			this.CheckUpdateFile(pathOss2, pathLocal, assetList[i].assetName.ToString());
		}
	}

	/// <summary>
	/// Queues the APK with no MD5 check and appends it to whatever is already queued.
	/// </summary>
	public void AddOSSApkInfo()
	{
		string pathOss = "MidaFenDaRen/AndroidUpdate/midafen.apk";
		string pathLocal = this.apkPath;
		AliYunManager.UpdateSongInfo item = new AliYunManager.UpdateSongInfo(pathOss, pathLocal);
		this.updateSongInfo.Add(item);
	}

	/// <summary>
	/// Queues the zip with no MD5 check and appends it to whatever is already queued.
	/// </summary>
	public void AddOssZipInfo()
	{
		string pathOss = "MidaFenDaRen/WindowsUpdate/MidaFenDaRen.zip";
		string pathLocal = this.rootPath + "MidaFenDaRen.zip";
		AliYunManager.UpdateSongInfo item = new AliYunManager.UpdateSongInfo(pathOss, pathLocal);
		this.updateSongInfo.Add(item);
	}

	/// <summary>
	/// Reports whether the manifests list this name, not whether the file exists locally or on OSS.
	/// </summary>
	public bool BoolExistOGG(string fileName)
	{
		bool result = false;
		if (this.allFileMd5Dic.ContainsKey(fileName))
		{
			result = true;
		}
		return result;
	}

	public void ClearUpdateInfo()
	{
		this.updateSongInfo.Clear();
	}

	/// <summary>
	/// Queues a song's files and returns true when the queue is non-empty afterwards. With type 1
	/// the queue is cleared first, and the .ogg is checked only if the manifest lists it. With any
	/// other type the .ogg is skipped and the .ldmid check is appended to the existing queue, so
	/// several songs can be batched. Any exception gives false.
	/// </summary>
	public bool BoolUpdateVoice(string songId, int type = 1)
	{
		this.int_index = 1;
		if (type == 1)
		{
			this.updateSongInfo.Clear();
		}
		bool result = false;
		// pathLocal and pathLocal2 hold OSS object keys and are passed as CheckUpdateFile's first
		// argument.
		string pathLocal = "MidaFenDaRen/Voice/" + songId + ".ogg";
		string pathLocal2 = "MidaFenDaRen/LDMIDI/" + songId + ".ldmid";
		try
		{
			if (type == 1)
			{
				string text = songId + ".ogg";
				if (this.allFileMd5Dic.ContainsKey(text))
				{
					string pathLocal3 = this.oggFilePathLocal + songId + ".ogg";
					this.CheckUpdateFile(pathLocal, pathLocal3, text);
				}
			}
			string text2 = this.midiFilePathLocal + songId + ".ldmid";
			string fileName = songId + ".ldmid";
			this.CheckUpdateFile(pathLocal2, text2, fileName);
			if (this.updateSongInfo.Count > 0)
			{
				result = true;
			}
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Clears the queue, checks every base MIDI file, and returns true when any file needs
	/// downloading. An exception also gives false.
	/// </summary>
	public bool InitBaseMidi()
	{
		this.int_index = 1;
		this.updateSongInfo.Clear();
		bool result = false;
		try
		{
			for (int i = 0; i < this.baseMidiInfo.Length; i++)
			{
				string pathLocal = "MidaFenDaRen/LDMIDI/" + this.baseMidiInfo[i] + ".ldmid";
				string pathLocal2 = this.midiFilePathLocal + this.baseMidiInfo[i] + ".ldmid";
				string fileName = this.baseMidiInfo[i] + ".ldmid";
				this.CheckUpdateFile(pathLocal, pathLocal2, fileName);
			}
			if (this.updateSongInfo.Count > 0)
			{
				result = true;
			}
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Queues pathOss for pathLocal when the local file is missing, or when its MD5 differs from
	/// the manifest value for fileName. A file that exists but has no manifest entry is compared
	/// with its own MD5, so it is never queued. Exceptions are appended to outPut's text instead of
	/// being thrown.
	/// </summary>
	private void CheckUpdateFile(string pathOss, string pathLocal, string fileName)
	{
		try
		{
			if (File.Exists(pathLocal))
			{
				string localMd5 = FileTool.ComputeContentMd5(pathLocal);
				string value = localMd5;
				if (this.allFileMd5Dic.ContainsKey(fileName))
				{
					value = this.allFileMd5Dic[fileName];
				}
				if (localMd5 != value)
				{
					AliYunManager.UpdateSongInfo item = new AliYunManager.UpdateSongInfo(pathOss, pathLocal);
					this.updateSongInfo.Add(item);
				}
			}
			else
			{
				AliYunManager.UpdateSongInfo item2 = new AliYunManager.UpdateSongInfo(pathOss, pathLocal);
				this.updateSongInfo.Add(item2);
			}
		}
		catch (Exception ex)
		{
			this.outPut.text += ex;
		}
	}

	/// <summary>
	/// Reads the shared manifest, then the platform manifest, and adds each Files node's Name and
	/// Ver to allFileMd5Dic. A name that is already present keeps its first value, so the shared
	/// manifest wins. It then rebuilds the asset queue and posts dowanload; any failure posts error
	/// instead.
	/// </summary>
	private void RequestOssFileInfo()
	{
		try
		{
			string text = "MidaFenDaRen/LDUpdateList.xml";
			OssObject ossObject = this.ossClient.GetObject("lvdongdaren2", text);
			long contentLength = ossObject.Metadata.ContentLength;
			XmlFileFuction xmlFileFuction = new XmlFileFuction(ossObject.Content);
			XmlNodeList xmlNodeList = xmlFileFuction.GetXmlNodeList("AutoUpdater/Files");
			for (int i = 0; i < xmlNodeList.Count; i++)
			{
				string value = xmlNodeList.Item(i).Attributes["Name"].Value.Trim();
				// Keeps the part after the last backslash, so "Voice\song.ogg" gives "song.ogg". A
				// name without a backslash is kept whole because LastIndexOf returns -1.
				string fileName = value.Substring(value.LastIndexOf("\\") + 1);
				string value2 = xmlNodeList.Item(i).Attributes["Ver"].Value.Trim();
				if (!this.allFileMd5Dic.ContainsKey(fileName))
				{
					this.allFileMd5Dic.Add(fileName, value2);
				}
			}
			// The platform manifest is chosen with the same folder rule as UpdateEffectFuction.
			if (Application.platform == RuntimePlatform.Android)
			{
				text = "MidaFenDaRen/AndroidUpdate/UpdateList.xml";
			}
			else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				text = "MidaFenDaRen/WindowsUpdate/UpdateList.xml";
			}
			else
			{
				text = "MidaFenDaRen/IOSUpdate/UpdateList.xml";
			}
			ossObject = this.ossClient.GetObject("lvdongdaren2", text);
			contentLength = ossObject.Metadata.ContentLength;
			xmlFileFuction = new XmlFileFuction(ossObject.Content);
			xmlNodeList = xmlFileFuction.GetXmlNodeList("AutoUpdater/Files");
			for (int j = 0; j < xmlNodeList.Count; j++)
			{
				string value3 = xmlNodeList.Item(j).Attributes["Name"].Value.Trim();
				string fileName2 = value3.Substring(value3.LastIndexOf("\\") + 1);
				string value4 = xmlNodeList.Item(j).Attributes["Ver"].Value.Trim();
				if (!this.allFileMd5Dic.ContainsKey(fileName2))
				{
					this.allFileMd5Dic.Add(fileName2, value4);
				}
			}
			ossObject.Dispose();
			this.UpdateEffectFuction();
			RunWithUnity.GetInstance(null).handleQueue.Enqueue(ResultType.dowanload);
		}
		catch (Exception ex)
		{
			RunWithUnity.GetInstance(null).handleQueue.Enqueue(ResultType.error);
			// The error result is already posted, so a failure while showing the message is
			// ignored.
			try
			{
				this.outPut.text = ex.ToString();
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Asks OSS synchronously, on the caller's thread, whether resource/&lt;current song
	/// name&gt;.mp3 exists; any exception gives false.
	/// </summary>
	public bool BoolExistMP3()
	{
		string text = "resource/" + Singleton<GameManager>.Instance.currentSongInfo.songName + ".mp3";
		bool result = false;
		try
		{
			result = this.ossClient.DoesObjectExist("lvdongdaren2", text);
		}
		catch
		{
		}
		return result;
	}

	public void DownloadMP3(OnComplete action)
	{
		Thread thread = new Thread(new ThreadStart(this.DownloadMP3File));
		thread.Start();
		RunWithUnity.GetInstance(null).OnComplete = action;
	}

	/// <summary>
	/// Streams the current song's MP3 into screenShotLocal/&lt;song&gt;/&lt;song&gt;.mp3 in 1 KB
	/// chunks and updates float_progress. Clearing bool_dowmloadMP3 ends the loop after the next
	/// read and drops that chunk. The partial file is left in place, and dowanload is still posted
	/// because no exception is raised. Any exception posts error instead.
	/// </summary>
	private void DownloadMP3File()
	{
		try
		{
			this.bool_dowmloadMP3 = true;
			string songName = Singleton<GameManager>.Instance.currentSongInfo.songName;
			string text = this.screenShotLocal + songName + "/" + songName + ".mp3";
			string text2 = "resource/" + songName + ".mp3";
			this.float_progress = 0f;
			FileTool.CreateDirtory(text);
			FileTool.DeleteFile(text);
			OssObject ossObject = this.ossClient.GetObject("lvdongdaren2", text2);
			long contentLength = ossObject.Metadata.ContentLength;
			long num = 0L;
			using (Stream content = ossObject.Content)
			{
				byte[] buffer = new byte[1024];
				using (FileStream fileStream = File.Open(text, FileMode.CreateNew))
				{
					int num2;
					// The flag is checked after each read, so a cancel takes effect within one
					// chunk.
					while ((num2 = content.Read(buffer, 0, 1024)) != 0 && this.bool_dowmloadMP3)
					{
						try
						{
							fileStream.Write(buffer, 0, num2);
							num += (long)num2;
						}
						catch
						{
							throw;
						}
						this.float_progress = (float)num / (float)contentLength;
					}
				}
			}
			ossObject.Dispose();
		}
		catch (Exception)
		{
			RunWithUnity.GetInstance(null).handleQueue.Enqueue(ResultType.error);
			return;
		}
		RunWithUnity.GetInstance(null).handleQueue.Enqueue(ResultType.dowanload);
	}

	public void CancelDownloadMP3()
	{
		this.bool_dowmloadMP3 = false;
	}
}
