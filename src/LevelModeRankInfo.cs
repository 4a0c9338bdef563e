/*
 * One ranking row in level mode, with player display fields alongside rank and score.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class LevelModeRankInfo
{
	public int rank;

	public int score;

	public string token;

	public int num;

	public string userName;

	public string headNumber;

	public int level;

	/// <summary>
	/// Sets the ints to -1 and the strings to empty, but leaves token and level unchanged.
	/// </summary>
	public void Init()
	{
		this.rank = -1;
		this.score = -1;
		this.num = -1;
		this.userName = string.Empty;
		this.headNumber = string.Empty;
	}
}
