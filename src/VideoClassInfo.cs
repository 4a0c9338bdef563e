/*
 * Video entry with name, url and picture fields; isUpdate starts at 1.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class VideoClassInfo
{
	public int videoId;

	public string videoName;

	public string videoUrl;

	public string videoPic;

	public string pictureName;

	public int isUpdate = 1;
}
