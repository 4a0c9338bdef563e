/*
 * One PK record with its id, result, type, song name, mode and time.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class PKRecordInfo
{
	public int pkRecordId;

	public int result;

	public int type;

	public string songName;

	public int mode;

	public string time;
}
