/*
 * Homework payload from a teacher, with the song list carried as a single string in
 * homeworkSongInfo.
 */
using UnityEngine;
/// <summary>
/// 老师布置作业的数据
/// </summary>
public class TeaAssignHomework
{
    public string classId;
    public string homeworkSongInfo;
    public string sendword;
    public string completedTime;
}
