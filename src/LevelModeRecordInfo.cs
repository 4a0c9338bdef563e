/*
 * One played level-mode record; score and pass result are kept as strings and hit counts as ints.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class LevelModeRecordInfo
{
	public int num;

	public string name;

	public string date;

	public string score;

	public int miss;

	public int perfect;

	public string isPass;

	/// <summary>
	/// Sets the counts to 0 and every string to empty, including score and isPass.
	/// </summary>
	public void Init()
	{
		this.num = 0;
		this.name = string.Empty;
		this.date = string.Empty;
		this.score = string.Empty;
		this.miss = 0;
		this.perfect = 0;
		this.isPass = string.Empty;
	}
}
