/*
 * Top-up product with its count, money amount, message and picture string.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class TopUpInfo
{
	public string productName;

	public int productId;

	public int productCount;

	public double money;

	public string message;

	public string productPic;
}
