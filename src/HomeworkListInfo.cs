/*
 * Plain record describing one homework assignment for list display.
 */
using UnityEngine;

[SerializeField]
public class HomeworkListInfo
{
    public string className;
    public int homeworkId;
    public string teacherName;
    public string completedTime;
    public int isCompleted;
    public string homeworkDescribe;

    /// <summary>
    /// Resets every field except className, which keeps its previous value.
    /// </summary>
    public void Init()
    {
        homeworkId = 0;
        teacherName = string.Empty;
        completedTime = string.Empty;
        homeworkDescribe = string.Empty;
        isCompleted = 0;
    }
}
