/*
 * Holds two LDCourseInfo objects, baseInfo and songInfo, each created together with the holder.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ProxyLDCourse
{
	public LDCourseInfo baseInfo = new LDCourseInfo();

	public LDCourseInfo songInfo = new LDCourseInfo();
}
