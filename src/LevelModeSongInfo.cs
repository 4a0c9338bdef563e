/*
 * Outcome of one level-mode song, with scores, hit counts, max combo, pass flag, award, the
 * player's own rank, an excess number and a url.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class LevelModeSongInfo
{
	public int score;

	public string studyRecordId;

	public int totalScore;

	public int perfect;

	public int good;

	public int miss;

	public int maxCombo;

	public bool isPass;

	public string award;

	public int myRank;

	public int excessNum;

	public string url;

	/// <summary>
	/// Resets every field to 0, false or an empty string, ready for the next result.
	/// </summary>
	public void Init()
	{
		this.score = 0;
		this.studyRecordId = string.Empty;
		this.totalScore = 0;
		this.miss = 0;
		this.maxCombo = 0;
		this.perfect = 0;
		this.good = 0;
		this.isPass = false;
		this.award = string.Empty;
		this.myRank = 0;
		this.excessNum = 0;
		this.url = string.Empty;
	}
}
