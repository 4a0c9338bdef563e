/*
 * Plain holder of award totals, with coin, user and money figures each kept overall and for today.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class AwardInfo
{
	public int totalLdCoin;

	public int todayLdCoin;

	public int totalUser;

	public int todayUser;

	public double totalMoney;

	public double todayMoney;
}
