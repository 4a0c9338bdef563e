/*
 * Withdrawal record with name, account, money amount, time and state.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class WithdrawRecord
{
	public string name;

	public string account;

	public double money;

	public string time;

	public int state;
}
