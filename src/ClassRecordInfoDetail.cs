/*
 * Plain data record for one song practiced within a student-side class record, tied to it by
 * recordId.
 */
using UnityEngine;
/// <summary>
/// 学生端班级记录曲目
/// </summary>
public class ClassRecordInfoDetail {
    public int index;
    public int recordId;
    public string songName;
    public int studyMode;
    public string practiceTime;
    public int state;
}
