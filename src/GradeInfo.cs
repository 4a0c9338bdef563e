/*
 * Holds a grade name and a pass flag, both as strings.
 */
using UnityEngine;

[SerializeField]
public class GradeInfo
{
    public string gradeName { get; set; }
    public string isPass { get; set; }
}
