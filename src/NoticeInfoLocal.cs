/*
 * Plain pair of a notice's content text and a url.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class NoticeInfoLocal
{
	public string content;

	public string url;
}
