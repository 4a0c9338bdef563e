/*
 * Two data holders. The detail record's strings and StudentInfo list are reset together by its
 * Init, and StudentInfo is one entry in that list with its own Init. Both keep scores as strings.
 */
using UnityEngine;
using System.Collections.Generic;

[SerializeField]
public class ClassRoomDetailInfo
{
    public string classTime;
    public string songName;
    public string teacherName;
    public string score;
    public string totalScore;
    public List<StudentInfo> studentInfo;

    /// <summary>
    /// studentInfo has no initializer, so it must already be assigned before Init runs. Clear
    /// empties that same list in place, so anything else holding a reference to it also sees it
    /// empty.
    /// </summary>
    public void Init()
    {
        classTime = string.Empty;
        songName = string.Empty;
        teacherName = string.Empty;
        score = string.Empty;
        totalScore = string.Empty;
        studentInfo.Clear();
    }
}

[SerializeField]
public class StudentInfo
{
    public string name;
    public string score;
    public string totalScore;
    public int state;

    /// <summary>
    /// Resets one entry to empty strings and a state of 0.
    /// </summary>
    public void Init()
    {
        name = string.Empty;
        score = string.Empty;
        totalScore = string.Empty;
        state = 0;
    }
}
