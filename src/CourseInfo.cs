/*
 * Plain record of a course's id and name and whether it has been opened.
 */
using UnityEngine;

[SerializeField]
public class CourseInfo{

    public int courseId;
    /// <summary>
    /// 是否已经开通
    /// </summary>
    public int courseState;
    public string courseName;
}
