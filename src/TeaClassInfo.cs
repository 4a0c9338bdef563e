/*
 * Plain record for one teacher-side class row, holding names plus student, homework and teaching
 * counts.
 */
using UnityEngine;
/// <summary>
/// 老师端班级列表
/// </summary>
public class TeaClassInfo{
    public int classId;
    public string className;
    public string teacherName;
    public int studentCount;
    public int homeworkCount;
    public int teachCount;
}
