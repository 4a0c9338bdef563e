using UnityEngine;

/// <summary>
/// 作业的曲目信息 作为存储json的格式
/// </summary>
[SerializeField]
public class PraticeSongInfo {
    /// <summary> 服务器为了区分曲目的唯一id </summary>
    public string index;
    /// <summary> 服务器同步的曲目id </summary>
    public string songToken;
    /// <summary> 曲目名字 </summary>
    public string songName;
    /// <summary> 本地存储的基础谱的id </summary>
    public int songId;
    /// <summary> 曲目的练习模式 </summary>
    public int studyMode;
    /// <summary> 完成条件 1按次数 2完成度 </summary>
    public int condition;
    /// <summary> 完成次数或完成度 </summary>
    public int conditionNumber;
    /// <summary> 练习速度 </summary>
    public int speed;
    /// <summary> 专业模式状态 -1不限制 0有配比 1纯手弹 </summary>
    public int professModeState;
    /// <summary> 是否完成 </summary>
    public int isComplete;

    /// <summary>
    /// Resets only the three string fields. songId, studyMode, condition, conditionNumber, speed,
    /// professModeState and isComplete keep their previous values.
    /// </summary>
    public void Init() {
        index = string.Empty;
        songName = string.Empty;
        songToken = string.Empty;
    }
}
