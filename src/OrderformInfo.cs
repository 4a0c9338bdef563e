/*
 * Plain order record with id, name, state, money amount, order time and pay type.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class OrderformInfo
{
	public string orderformId;

	public string name;

	public int state;

	public double money;

	public string orderTime;

	public int payType;
}
