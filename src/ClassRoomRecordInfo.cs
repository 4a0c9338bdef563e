/*
 * Holds three strings and a count. Init sets the strings to empty and studentNumber to 0.
 */
using UnityEngine;

[SerializeField]
public class ClassRoomRecordInfo
{
    public string classNumber;
    public string teacherName;
    public string classTime;
    public int studentNumber;

    public void Init()
    {
        classNumber = string.Empty;
        teacherName = string.Empty;
        classTime = string.Empty;
        studentNumber = 0;
    }
}
