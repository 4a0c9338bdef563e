/*
 * Plain data record for one class session listed on the student side.
 */
using UnityEngine;
/// <summary>
/// 学生端班级记录
/// </summary>
public class ClassRecordInfo  {
    public int index;
    public int recordId;
    public string teacher;
    public int practiceCount;
    public string classTime;
}
