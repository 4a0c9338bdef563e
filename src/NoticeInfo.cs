/*
 * Notice entry kept in auto-properties. It has every field of NoticeInfoNet except type, and adds
 * count and content.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class NoticeInfo
{
	public int noticeTypeId
	{
		get;
		set;
	}

	public int count
	{
		get;
		set;
	}

	public int state
	{
		get;
		set;
	}

	public string noticeName
	{
		get;
		set;
	}

	public string noticeTime
	{
		get;
		set;
	}

	public int noticeId
	{
		get;
		set;
	}

	public string content
	{
		get;
		set;
	}
}
