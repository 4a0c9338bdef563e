/*
 * Holds one student's state record for a class.
 */
using UnityEngine;

[SerializeField]
public class StudentClassState
{
    public string classNumber;
    public string name;
    public string account;
    public int state;
    public string token;

    /// <summary>
    /// Resets every field except classNumber, which keeps its earlier value.
    /// </summary>
    public void Init()
    {
        name = string.Empty;
        account = string.Empty;
        state = 0;
        token = string.Empty;
    }
}
