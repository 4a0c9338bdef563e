/*
 * One PK ranking row, pairing player display fields with score, hit counts and combo.
 */
using System.Runtime.CompilerServices;

public class PKRankInfo
{
	public int rank;

	public string token;

	public int level;

	public string headNumber;

	public string name;

	public int score;

	public int perfect;

	public int good;

	public int miss;

	public int combo;
}
