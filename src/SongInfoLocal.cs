/*
 * Local record of one song session: its song, study type and speed, class, lesson, course and
 * level ids, record id, score and hit counts.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class SongInfoLocal
{
	public string songId;

	public string songName;

	public int studyType;

	public int songSpeed;

	public int classTypeId;

	public int lessonId;

	public int courseId;

	public int levelId;

	public string studyRecordId;

	public int songScore;

	public int perfectCount;

	public int goodCount;

	public int missCount;

	public int comboCount;

	public int totleScore;

	/// <summary>
	/// Resets every field to 0 or an empty string. songId is a string, so it becomes "0" rather
	/// than empty.
	/// </summary>
	public void Init()
	{
		this.totleScore = 0;
		this.comboCount = 0;
		this.missCount = 0;
		this.perfectCount = 0;
		this.goodCount = 0;
		this.songScore = 0;
		this.studyRecordId = string.Empty;
		this.levelId = 0;
		this.courseId = 0;
		this.lessonId = 0;
		this.classTypeId = 0;
		this.songSpeed = 0;
		this.songId = "0";
		this.songName = string.Empty;
		this.studyType = 0;
	}
}
