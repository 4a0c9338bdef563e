/*
 * Per notice-type counter with a count and a firstRead value.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class NoticeCount
{
	public int noticeTypeId;

	public int count;

	public int firstRead;
}
