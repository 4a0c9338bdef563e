/*
 * Holds the game's shared state in one singleton: the logged-in user, the current song and course
 * selection, the counters of one round and the note objects it spawns, cached server lists, and
 * the class and device tables. Init resets the user-related flags and caches. ReSetMIDIData stops
 * the UnityMidi.MidiPlayer clock and game audio, zeroes the round counters, and destroys the
 * spawned note objects. CalculateLevel and CaculateLevel share LevelOfIntegral, so a user's own
 * level and other users' levels follow the same curve. The rest are helpers used by several
 * windows: a screenshot rendered through the UI camera to the share picture path, a QR sprite, and
 * number or name display on Image and Text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏数据管理：登录用户、当前歌曲和课程的选择、一局的分数、服务器列表的缓存、
/// 班级设备、场景中的起止点，以及几个界面共用的方法。
/// A plain singleton (no MonoBehaviour). Every reference field is created where it is declared,
/// because callers Clear, Add and Init them without null checks.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    #region 用户与设置
    public UserInfo userInfo = new UserInfo();
    public LocalSetInfo localSetInfo = new LocalSetInfo();
    public VoiceSetInfo voiceSetInfo = new VoiceSetInfo();
    public SetVoice setVoice;
    public ScreenRatio screenRatio;
    /// <summary>
    /// 返回时要打开的界面：each list window writes itself here on enable.
    /// </summary>
    public WindowName ChooseWindowName;
    public CollectTip collectTip;
    #endregion

    #region 状态开关
    public bool bool_login;
    public bool bool_heart;
    public bool bool_enterBG;
    public bool bool_reFresh;
    public bool bool_refreshHomework;
    public bool bool_openDiscount;
    public bool bool_ClickCollect = true;
    public bool bool_bluetooth;
    public bool bool_setMoudle;
    public bool bool_classSetMoudle;
    public bool bool_perform;
    public bool bool_baseskill;
    public bool bool_shareSong;
    public bool bool_class;
    public bool bool_homework;
    public bool bool_levelMode;
    public bool bool_barline;
    public bool bool_ab;
    public bool bool_audio;
    public bool bool_readyMidi;
    public bool bool_gameOver;
    public bool IsPKMode;
    public bool IsAssignHomework;
    public bool isContinues;
    public bool isReset;
    public bool isChange = true;
    public bool isVideo;
    #endregion

    #region 当前歌曲与一局的数据
    public SongInfoLocal currentSongInfo = new SongInfoLocal();
    public PKSongInfo pkSongInfo = new PKSongInfo();
    public SongScoreInfo songScoreInfo = new SongScoreInfo();
    /// <summary>
    /// A new round starts stopped, and ReSetMIDIData puts it back to Stop.
    /// </summary>
    public MidiState currentMidiState = MidiState.Stop;
    public string string_songName = string.Empty;
    public string string_searchText = string.Empty;
    /// <summary>
    /// 播放速度倍率 (1 = the song's own tempo).
    /// </summary>
    public float runSpeed = 1f;
    /// <summary>
    /// 音符从起点飞到打击点的秒数
    /// </summary>
    public float float_moveTime = 2f;
    /// <summary>
    /// 最后一个音符之后到结算界面的秒数（real time）
    /// </summary>
    public float float_resultTime = 2f;
    public int speed;
    public int gameProgress;
    public int int_gameScore;
    public int int_perfect;
    public int int_good;
    public int int_miss;
    public int int_maxCombo;
    //AB段
    public int int_ABStart;
    public int int_ABEnd;
    public double double_ABStartTime;
    public double double_ABEndTime;
    public int int_perfectAB;
    public int int_goodAB;
    public int int_missAB;
    public int int_totalScoreAB;
    public int int_countAB;
    /// <summary>
    /// 重新开始播放的位置（毫秒）
    /// </summary>
    public int int_lastTime;
    //作业结果
    public int int_complete;
    public int int_state;

    /// <summary>
    /// MidiPlayer.ValrerelMidiFile clears this list and refills it with copies of the chart's game
    /// notes. ReSetMIDIData empties it again.
    /// </summary>
    public List<MidiFileData> midiFileDataList = new List<MidiFileData>();
    public List<CorrectionInfo> correctionInfoList = new List<CorrectionInfo>();
    /// <summary>
    /// ReSetMIDIData destroys the GameObjects of these four note lists and then clears them.
    /// </summary>
    public List<NoteGameObject> allDrumGameObject = new List<NoteGameObject>();
    public List<FruitGameObject> allTasteGameObject = new List<FruitGameObject>();
    public List<FruitGameObject> showTasteGameObject = new List<FruitGameObject>();
    public List<BarLineGameObject> barLineGameObject = new List<BarLineGameObject>();
    public List<Transform> gameStartPos = new List<Transform>();
    public List<Transform> gameEndPos = new List<Transform>();
    public List<Transform> gameFruit = new List<Transform>();
    /// <summary>
    /// 当前滚动的歌名（carries a SongNameMove）
    /// </summary>
    public GameObject mask;
    /// <summary>
    /// key 1: List&lt;SongRankInfo&gt;, key 2: UserSongRankInfo
    /// </summary>
    public Dictionary<int, object> songRankDic = new Dictionary<int, object>();
    #endregion

    #region 服务器数据缓存
    public List<MusicStyleClass> songLibrary = new List<MusicStyleClass>();
    public Dictionary<int, ProxySongInfo> songInfo = new Dictionary<int, ProxySongInfo>();
    public Dictionary<string, ProxySongInfo> searchInfo = new Dictionary<string, ProxySongInfo>();
    public List<ShareClassifyInfo> shareClassifyList = new List<ShareClassifyInfo>();
    public Dictionary<int, ProxyShareSongInfo> shareSongDic = new Dictionary<int, ProxyShareSongInfo>();
    public Dictionary<string, ProxyShareSongInfo> shareSearchInfo = new Dictionary<string, ProxyShareSongInfo>();
    public Dictionary<int, ProxyLDCourse> ldCourseInfo = new Dictionary<int, ProxyLDCourse>();
    public Dictionary<int, List<VideoClassInfo>> videoClassInfo = new Dictionary<int, List<VideoClassInfo>>();
    public LevelModeInfo levelModeInfo = new LevelModeInfo();
    public LevelModeSongInfo LevelModeSongInfo = new LevelModeSongInfo();
    public LevelModeRankInfo LevelModeRankInfo = new LevelModeRankInfo();
    public ConfirmRecordInfo confirmRecordInfo = new ConfirmRecordInfo();
    public ConfirmRoleInfo confirmRoleInfo = new ConfirmRoleInfo();
    #endregion

    #region 作业
    public HomeworkListInfo homeworkListInfo = new HomeworkListInfo();
    public PraticeSongInfo praticeSong = new PraticeSongInfo();
    public List<PraticeSongInfo> praticeSongInfo = new List<PraticeSongInfo>();
    public List<TeahomeworkSongInfo> teaSongInfoList = new List<TeahomeworkSongInfo>();
    #endregion

    #region 班级与设备
    public string classId = string.Empty;
    public string selectToken = string.Empty;
    public List<ClassRankInfo> classRankList = new List<ClassRankInfo>();
    public Dictionary<string, ClassRankInfo> classRankDic = new Dictionary<string, ClassRankInfo>();
    public Dictionary<string, TeaStudentInfo> classDeviceDic = new Dictionary<string, TeaStudentInfo>();
    /// <summary>
    /// 学生token对应的midi设备句柄
    /// </summary>
    public Dictionary<string, IntPtr> tempDeviceInfo = new Dictionary<string, IntPtr>();
    public List<List<ClassMidiGameObject>> drumInfoListAll = new List<List<ClassMidiGameObject>>();
    public Dictionary<string, List<ClassMidiGameObject>> drumShowInfoDic = new Dictionary<string, List<ClassMidiGameObject>>();
    public string bluetoothDevice = string.Empty;
    public Dictionary<string, string> bluetoothDeviceList = new Dictionary<string, string>();
    #endregion


    /// <summary>
    /// 每升一级所需积分的基数: level n needs n * levelIntegral more points to reach n + 1.
    /// </summary>
    private const int levelIntegral = 100;

    /// <summary>
    /// 重置用户相关的数据（LoginWindow, after it has cleared the caches and info objects it owns）
    /// </summary>
    public void Init()
    {
        // Only these flags, lists and ids are reset. userInfo, the settings objects, songLibrary,
        // songInfo, searchInfo, ldCourseInfo and the device dictionaries are left as they are.
        IsPKMode = false;
        IsAssignHomework = false;
        bool_class = false;
        bool_homework = false;
        bool_levelMode = false;
        bool_baseskill = false;
        bool_shareSong = false;
        bool_perform = false;
        bool_ab = false;
        bool_gameOver = false;

        shareClassifyList.Clear();
        shareSongDic.Clear();
        shareSearchInfo.Clear();
        videoClassInfo.Clear();
        teaSongInfoList.Clear();
        praticeSongInfo.Clear();
        classRankList.Clear();
        classRankDic.Clear();
        // The info objects are reset through their own Init instead of being replaced, so this
        // class keeps the same instances.
        homeworkListInfo.Init();
        praticeSong.Init();
        pkSongInfo.Init();
        songScoreInfo.Init();

        string_searchText = string.Empty;
        selectToken = string.Empty;
        classId = string.Empty;
    }

    /// <summary>
    /// 根据总积分计算当前用户的等级和升级进度
    /// </summary>
    public void CalculateLevel()
    {
        float process;
        // A single LevelOfIntegral pass yields both the level and the fraction of the way to the
        // next level.
        userInfo.level = LevelOfIntegral(userInfo.totalIntegral, out process);
        userInfo.process = process;
    }

    /// <summary>
    /// 根据总积分计算等级（其他用户）
    /// </summary>
    public int CaculateLevel(int totalIntegral)
    {
        float process;
        // Only the level is wanted here, so the progress value is discarded.
        return LevelOfIntegral(totalIntegral, out process);
    }

    /// <summary>
    /// Level 1 at 0 points; level n needs n * levelIntegral more points to reach n + 1. For example
    /// 250 points: 100 reach level 2, 200 more would reach level 3, so level 2 with process 0.75.
    /// </summary>
    private int LevelOfIntegral(int totalIntegral, out float process)
    {
        int level = 1;
        // A negative total counts as 0, which gives level 1 with progress 0.
        int rest = Math.Max(totalIntegral, 0);
        // The loop spends one level's cost at a time. At 300 points: 100 is spent for level 2,
        // leaving 200; 200 is spent for level 3, leaving 0; level 3 costs 300 > 0, so it stops at
        // level 3 with progress 0. A total landing exactly on a threshold already counts as the
        // higher level.
        while (rest >= level * levelIntegral)
        {
            rest -= level * levelIntegral;
            level++;
        }
        // Level is at least 1, so the divisor is at least 100 and never zero. Progress stays in
        // [0, 1) because the loop exits only when rest is below the divisor.
        process = (float)rest / (level * levelIntegral);
        return level;
    }

    /// <summary>
    /// 截图保存到分享图片路径
    /// </summary>
    public void CaptureScreenshot(int width, int height, int x = 0, int y = 0)
    {
        Rect rect = new Rect(x, y, width, height);
        RenderTexture rt = new RenderTexture(width, height, 80);
        // The texture shrinks by the offset on each axis, so a non-zero x or y gives a smaller
        // image than width by height.
        Texture2D tex = new Texture2D(width - Mathf.Abs(x), height - Mathf.Abs(y), TextureFormat.RGB24, false);
        //渲染UI相机到rt
        Camera uiCamera = UIMaskManager.GetInstance().sUICamera;
        // The UI camera draws one frame into rt. targetTexture is then cleared so the camera goes
        // back to drawing on screen instead of into a texture destroyed below.
        uiCamera.targetTexture = rt;
        uiCamera.Render();
        uiCamera.targetTexture = null;
        // The previously active render texture is restored after the read.
        RenderTexture prev = RenderTexture.active;
        RenderTexture.active = rt;
        // ReadPixels copies from RenderTexture.active, which is why rt is made active just before
        // this call.
        tex.ReadPixels(rect, x, y);
        tex.Apply();
        RenderTexture.active = prev;

        // The PNG is encoded from the CPU copy read into tex and written to the share picture
        // path.
        FileTool.CreateFile(Singleton<AliYunManager>.Instance.sharePicPath, tex.EncodeToPNG());
        // Both the texture and the render texture were created in this method and are destroyed
        // here. rt is no longer active because prev was restored first.
        UnityEngine.Object.Destroy(tex);
        UnityEngine.Object.Destroy(rt);
    }

    /// <summary>
    /// 有伴奏(ogg)的歌曲速度固定: the speed controls are locked and the MIDI loads at the song's own
    /// tempo (cf. CommonInterface.LoadSongFile).
    /// </summary>
    public bool CheckSpeedState(string songId)
    {
        // The lookup key is the song id followed by the ogg file suffix. True means an
        // accompaniment file exists for the song.
        return Singleton<AliYunManager>.Instance.BoolExistOGG(songId + MacroPara.file_ogg);
    }

    /// <summary>
    /// 生成二维码图片
    /// </summary>
    public Sprite CreatQrSprite(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            // Callers get no sprite for a null or empty url and must handle null.
            return null;
        }
        int size = 256;
        Dictionary<ZXing.EncodeHintType, object> hints = new Dictionary<ZXing.EncodeHintType, object>();
        hints.Add(ZXing.EncodeHintType.CHARACTER_SET, "UTF-8");
        hints.Add(ZXing.EncodeHintType.MARGIN, 1);
        // The matrix is encoded as UTF-8 with a one-module quiet zone, at the same 256 by 256 size
        // as the texture it is copied into.
        ZXing.Common.BitMatrix matrix = new ZXing.QrCode.QRCodeWriter().encode(url, ZXing.BarcodeFormat.QR_CODE, size, size, hints);
        Texture2D texture = new Texture2D(size, size, TextureFormat.RGB24, false);
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // Matrix rows run top-down, texture rows bottom-up.
                texture.SetPixel(x, size - 1 - y, matrix[x, y] ? Color.black : Color.white);
            }
        }
        texture.Apply();
        // The sprite covers the whole texture with a centred pivot.
        return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// 隐藏账号中间部分: 13812345678 → 138****5678
    /// </summary>
    public string HideSomeString(string s)
    {
        // At least 3 leading and 4 trailing characters stay visible, so strings of 7 characters or
        // fewer are returned unmasked.
        if (string.IsNullOrEmpty(s) || s.Length <= 7)
        {
            return s;
        }
        // The number of stars is the length minus 7: "12345678" becomes "123*5678".
        return s.Substring(0, 3) + new string('*', s.Length - 7) + s.Substring(s.Length - 4);
    }

    /// <summary>
    /// 歌曲是否已在作业歌曲列表中
    /// </summary>
    public bool IsExistSong(List<TeahomeworkSongInfo> list, int songId)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].songId == songId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 结束进程 (Windows). When no process has that name, the game quits the ordinary way.
    /// </summary>
    public void KillProcess(string processName)
    {
        System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(processName);
        foreach (System.Diagnostics.Process process in processes)
        {
            process.Kill();
        }
        // Application.Quit runs only when the name lookup finds no process. When processes were
        // found and killed, the game itself keeps running.
        if (processes.Length == 0)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// 重设一局的数据：停止播放，分数清零，销毁音符物体
    /// </summary>
    public void ReSetMIDIData()
    {
        // Audio and the MIDI clock stop before the data is cleared, so nothing keeps advancing
        // against notes that are about to be destroyed.
        AudioManager.GetInstance().StopGameVoice();
        UnityMidi.MidiPlayer.GetInstance().StopPlayMidi();
        currentMidiState = MidiState.Stop;
        bool_readyMidi = false;

        int_gameScore = 0;
        int_perfect = 0;
        int_good = 0;
        int_miss = 0;
        int_maxCombo = 0;
        int_perfectAB = 0;
        int_goodAB = 0;
        int_missAB = 0;
        int_totalScoreAB = 0;
        int_countAB = 0;
        gameProgress = 0;
        int_lastTime = 0;

        // The parsed note list is emptied here. A new chart needs ValrerelMidiFile again before
        // the next round.
        midiFileDataList.Clear();
        DestroyAll(allDrumGameObject);
        DestroyAll(allTasteGameObject);
        DestroyAll(showTasteGameObject);
        DestroyAll(barLineGameObject);
    }

    /// <summary>
    /// Destroys the objects still alive in the list and empties it.
    /// </summary>
    private void DestroyAll<T>(List<T> list) where T : Component
    {
        foreach (T item in list)
        {
            // Unity's == treats destroyed objects as null, so entries destroyed elsewhere are
            // skipped instead of destroyed twice.
            if (item != null)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }
        // The list is cleared even of destroyed entries, so no stale references remain for the
        // next round.
        list.Clear();
    }

    /// <summary>
    /// 设置当前选择: type 1 分类, 2 课, 3 课程, 4 关卡. A type sets its own level and every level
    /// below it to id, so (2, 191) selects levelId 191 too and (4, id) keeps the course.
    /// </summary>
    public void SetCurrentSongInfo(int type, int id)
    {
        // The checks cascade. Type 1 (or anything lower) sets all four ids, type 3 sets courseId
        // and levelId, and any type above 3 sets levelId only.
        if (type <= 1)
        {
            currentSongInfo.classTypeId = id;
        }
        if (type <= 2)
        {
            currentSongInfo.lessonId = id;
        }
        if (type <= 3)
        {
            currentSongInfo.courseId = id;
        }
        currentSongInfo.levelId = id;
    }

    /// <summary>
    /// 用图片显示数字: images run from the highest digit to the lowest (K, H, D, S), with leading zeros.
    /// </summary>
    public void SetImageNumber(int number, List<Image> images, Sprite[] sprites)
    {
        // The loop fills images from the last one back, taking the lowest decimal digit each time.
        // 305 on four images gives 0, 3, 0, 5. Digits beyond the number of images are dropped:
        // 12345 shows 2345.
        for (int i = images.Count - 1; i >= 0; i--)
        {
            int digit = number % 10;
            // A digit with no matching sprite leaves that image's current sprite unchanged.
            if (digit < sprites.Length)
            {
                images[i].sprite = sprites[digit];
            }
            number /= 10;
        }
    }

    /// <summary>
    /// 显示名字，过长时截断加"..."
    /// </summary>
    public void SetTextName(Text text, string name)
    {
        // The full name is assigned first so that preferredWidth measures it before any trimming.
        text.text = name;
        float width = text.GetComponent<RectTransform>().sizeDelta.x;
        if (string.IsNullOrEmpty(name) || width <= 0)
        {
            return;
        }
        int length = name.Length;
        // The text loses one character per pass and preferredWidth is measured again after each
        // change. If nothing fits, length reaches 0 and only "..." remains.
        while (length > 0 && text.preferredWidth > width)
        {
            length--;
            text.text = name.Substring(0, length) + "...";
        }
    }

    /// <summary>
    /// 用文字显示数字，不足位数补0: (90, text, 4) → "0090"
    /// </summary>
    public void SetTextNumber(int number, Text text, int digits = 4)
    {
        // PadLeft only pads and never truncates: 12345 with four digits stays "12345".
        text.text = number.ToString().PadLeft(digits, '0');
    }
}
