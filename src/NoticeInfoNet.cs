/*
 * Notice summary fields, including a type, without the content text.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class NoticeInfoNet
{
	public int state;

	public string noticeName;

	public string noticeTime;

	public int noticeId;

	public int type;
}
