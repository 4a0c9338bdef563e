using UnityEngine;
/// <summary>
/// 学分练习曲目详情信息
/// </summary>
public class PracticeDetailnfo 
{
    /// <summary>
    /// score and totalScore are stored separately; nothing here keeps score within totalScore.
    /// </summary>
    public string songName;
    public string studentName;
    public string praticeTime;
    public int isComplete;
    /// <summary>
    /// 练习速度
    /// </summary>
    public int speed;
    /// <summary>
    /// 分数
    /// </summary>
    public int score;
    public int totalScore;
    public int miss;
    public int combo;
    public int recordId;
    public int songId;
}
