/*
 * One song ranking row; isSelf is kept as a string.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class SongRankInfo
{
	public string userName;

	public int score;

	public int rank;

	public string isSelf;

	public int level;
}
