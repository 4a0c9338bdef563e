/*
 * Locally kept settings: lists of VIP permissions, VIP times and user accounts, plus a
 * usePermission string that starts as "1".
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class LocalSetInfo
{
	public List<string> vipUserPermission = new List<string>();

	public List<string> vipUserTime = new List<string>();

	public List<string> userAccount = new List<string>();

	public string usePermission = "1";
}
