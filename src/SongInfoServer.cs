/*
 * Song entry of the kind held in ProxySongInfo's list: course and song ids, name, level, a collect
 * flag stored as a string, taste and drum states, and difficulty.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class SongInfoServer
{
	public int courseId;

	public int songId;

	public string songName;

	public int songLevel;

	public string boolCollect;

	public int tasteState;

	public int drumState;

	public int songDifficulty;
}
