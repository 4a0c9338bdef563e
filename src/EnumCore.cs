using UnityEngine;

/// <summary>
/// 服务器回传的小朋友的审核状态
/// </summary>
public enum ChooseMode
{
    /// <summary>
    /// 没有完善信息
    /// </summary>
    zero,
    /// <summary>
    /// 完善过信息
    /// </summary>
    one,
    /// <summary>
    /// 已经过
    /// </summary>
    two,
    /// <summary>
    /// 不通过
    /// </summary>
    three,
    /// <summary>
    /// 锁死
    /// </summary>
    four,
}


/// <summary>
/// 连接服务器类型
/// </summary>
public enum ConnectType
{
    ip,
    domainName
}

public enum EGameMode
{
    FruitMode = 1,     //1 - 水果模式(默认)
    AnimalMode = 2,    //2 - 动物模式
    ProMode = 3,       //3 - 专业模式
    /// <summary>
    /// None is 4, not 0; an unassigned EGameMode holds 0, which names no member.
    /// </summary>
    None = 4
}

public enum DrumSignal
{
    /// <summary>
    /// Only None has an explicit value, so CRASH is 0, HIHAT is 1 and so on; inserting or
    /// reordering members shifts every later value.
    /// </summary>
    None = -1,     //无信号
    CRASH,         //镲
    HIHAT,         //踩镲
    SNARE,         //军鼓   //小军鼓
    KICK,          //低音鼓
    TOM1,          //第1通道吊镲1
    TOM2,          //第2通道吊镲1
    TOM3,          //第3通道吊镲2
    RIDE,          //叮当镲 
    CRASH2,        //镲2
    OPENHIHAT,     //踩镲打开
    CLOSEHIHAT,     //踩镲关闭
}

/// <summary>
/// 游戏场景
/// </summary>
public enum EGameScene
{
    Start = 0, //启动场景
    Login = 1,//登录场景
    Game = 2,//游戏场景
}

public enum EMidiState
{
    /// <summary>
    /// Stop is 0, so an unassigned field reads as Stop.
    /// </summary>
    Stop,
    Play,
    Pause,
}
/// <summary>
/// 音符类型  四分音符一拍的音符
/// </summary>
public enum NoteType
{
    /// <summary>
    /// Most values are the note's fraction denominator, e.g. QuarterNote = 4 for 1/4; EighthNoteDot
    /// and BigTriplet break that pattern.
    /// </summary>
    None          = 0,
    WholeNote     = 1,
    HalfNote      = 2,
    QuarterNote   = 4,
    EighthNote    = 8,
    EighthNoteDot = 81,
    SixteenthNote = 16,
    ThirtySecondNote =32,
    BigTriplet       =13,
    Triplet          =3,
    Quintuplet       =5,
    Sextuplet        =6,
    Septulet         =7,
}

/// <summary>
/// 接收socket消息的枚举
/// </summary>
public enum ReceiveMgsEnum
{
    relpyInfo = 10000,//回复命令
    heartBeat = 0, //心跳包
    studentClassState = 1, //学生状态
    studentClassScore = 2, //小朋友统计
    classSongInfo = 3, //开始播放那个歌  响应班级下指定学生播放指定歌曲
    startGame = 4, //开始游戏指令
    endGame = 5, //游戏结束指令
    endGameExp = 6, //游戏中断指令
    endClass = 7, //课程结束指令
    kickOutClass = 8, //离开课程指令 自动踢出 连续4轮为0就踢出
    studentOut = 9, //学生离开指令
    socketExp = 10, //socket 断线
    studentSongState = 11, //小朋友的状态
    connectTimeOut = 12, //socket超时
    pauseGame = 13, //暂停游戏指令
    continueGame = 14, //继续游戏指令
    abSongInfo = 15, //响应AB练习歌曲
    abEnd = 16, //AB结束
}

/// <summary>
/// 用来判别屏幕尺寸
/// </summary>
public enum ScreenRatio
{
    none,
    ratio1080,
    ratio1200,
}

/// <summary>
/// 发送socket消息的枚举
/// </summary>
public enum SendMgsEnum
{
    /// <summary>
    /// Codes 1 to 8 overlap ReceiveMgsEnum with other meanings, so converting between the two enums
    /// by value changes meaning.
    /// </summary>
    relpyInfo = 10000,//回复命令
    none = 0,
    uploadClassScore = 1, //上传统计数据
    socketClassInfo = 2, //绑定班级
    upClassSongInfo = 3, //通知大家更换过那个歌
    prepareOk = 4,  //通知大家我准备好了
    quitClassRoom = 5, //学生退出课堂
    addOrRemoveStudent = 6, //有增减别的同学
    startClass = 7, //老师开始上课
    songTimeOut = 8, //歌曲播放结束
}

/// <summary>
/// 提示类型
/// </summary>
public enum TipStyle
{
    none,
    kick, //踢掉
    noCoin, //没有钢琴币
    scatterd, //后台后再进入
    abNormal, //AB异常
    exit, //退出
    socketExp, //服务器断开
    connectTimeOut, //连接超时
}
