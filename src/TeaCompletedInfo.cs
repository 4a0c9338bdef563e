using UnityEngine;
/// <summary>
/// 班级详情界面 学生完成情况列表
/// </summary>
public class TeaCompletedInfo
{
    /// <summary>
    /// 作业id
    /// </summary>
    public int homeworkId;
    /// <summary>
    /// 学生姓名
    /// </summary>
    public string studentName;
    /// <summary>
    /// 学生token
    /// </summary>
    public string studentToken;
    /// <summary>
    /// 总共布置的曲目数
    /// </summary>
    public int songTatal;
    /// <summary>
    /// 完成的曲目数量
    /// </summary>
    public int songComplete;
    /// <summary>
    /// 布置时间
    /// </summary>
    public string setTime;
    /// <summary>
    /// 要求完成时间
    /// </summary>
    public string completedTime;
    /// <summary>
    /// 作业状态 0待完成 1有提交的练习记录 2完成
    /// </summary>
    public int state;
}
