/*
 * Groups a course id and name with its LDCourseItem list, and courseInfo stays null until it is
 * assigned.
 */
using System.Collections.Generic;
using UnityEngine;

[SerializeField]
public class LDCourseInfo
{
    public int courseId;
    public string courseName;
    public List<LDCourseItem> courseInfo;
}
