/*
 * Holds one exam level's int id and name.
 */
using UnityEngine;

[SerializeField]
public class ExamLevelInfo
{
    public int examLevelId { get; set; }
    public string examLevelName { get; set; }
}
