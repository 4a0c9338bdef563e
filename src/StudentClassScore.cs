/*
 * Holds one student's score record for a class.
 */
using UnityEngine;

[SerializeField]
public class StudentClassScore
{
    public string classNumber;
    public string name;
    public string account;
    public int state;
    public int score;
    public int type;
    public string token;
    public string endTime;
    /// <summary>
    /// Resets name, account, state, score, type and token, but leaves classNumber and endTime as
    /// they were.
    /// </summary>
    public void Init()
    {
        name = string.Empty;
        account = string.Empty;
        state = 0;
        score = 0;
        type = 0;
        token = string.Empty;
    }
}
