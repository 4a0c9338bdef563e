/*
 * Plain data record holding a token, head number, name, grading score, and AB count and score.
 */
using UnityEngine;
public class ClassABInfo
{
    public string token;
    public string headNumber;
    public string name;
    /// <summary>
    /// 定级测试成绩
    /// </summary>
    public int score;

    public int abCount;

    public int abScore;
}
