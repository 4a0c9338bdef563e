/*
 * The player's own level-mode standing, with win and loss counts, rank and totals beside identity
 * fields; it has no reset method.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class LevelModeSelfInfo
{
	public int score;

	public int lose;

	public int rank;

	public int num;

	public int success;

	public string userName;

	public int total;

	public string headNumber;

	public string token;
}
