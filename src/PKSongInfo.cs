/*
 * PK song setup and result: song and level ids, mode and difficulty, a state property, record id,
 * scores and hit counts.
 */
using System.Runtime.CompilerServices;

public class PKSongInfo
{
	public int songId;

	public string songName;

	public int type;

	public int mode;

	public int levelId;

	public int professModeState
	{
		get;
		set;
	}

	public string studyRecordId;

	public int songScore;

	public int perfect;

	public int good;

	public int miss;

	public int combo;

	public int totleScore;

	public int difficulty;

	/// <summary>
	/// Resets only songId and songName; scores and counts keep their values.
	/// </summary>
	public void Init()
	{
		this.songId = 0;
		this.songName = string.Empty;
	}
}
