/*
 * Holds one exam type's id and name and its list of levels, which is null until assigned.
 */
using UnityEngine;
using System.Collections.Generic;

[SerializeField]
public class ExamInfo
{
    public int examTypeId { get; set; }
    public string examTypeName { get; set; }
    public List<ExamLevelInfo> examLevelInfo { get; set; }
}
