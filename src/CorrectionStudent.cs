/*
 * Plain record of a student's index, token, name, account and time string.
 */
using UnityEngine;
/// <summary>
/// java端要求
/// </summary>
public class CorrectionStudent
{
    public int index;
    public string token;
    public string name;
    public string account;
    public string time;
}
