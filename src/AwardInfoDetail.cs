/*
 * Plain holder for one award entry, with its name and account, type, coin and money amounts, and
 * creation time.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class AwardInfoDetail
{
	public string name;

	public string account;

	public int type;

	public int ldCoin;

	public double money;

	public string createTime;
}
