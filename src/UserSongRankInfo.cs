/*
 * One user's song ranking row with token, name, score and rank.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class UserSongRankInfo
{
	public string token;

	public string name;

	public int score;

	public int rank;
}
