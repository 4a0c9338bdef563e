/*
 * Selectable role entry kept in auto-properties, with display photos, lock and status codes, a
 * type, and a cost stored as a string.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class LevelModeRoleInfo
{
	public int id
	{
		get;
		set;
	}

	public string name
	{
		get;
		set;
	}

	public string photo
	{
		get;
		set;
	}

	public string photoDisplay
	{
		get;
		set;
	}

	public int isLock
	{
		get;
		set;
	}

	public int statues
	{
		get;
		set;
	}

	public string costMoney
	{
		get;
		set;
	}

	public int type
	{
		get;
		set;
	}

	/// <summary>
	/// Resets to an unset marker: every int property becomes -1 and every string property becomes
	/// empty. Because costMoney is a string, it is emptied rather than zeroed.
	/// </summary>
	public void Init()
	{
		this.type = -1;
		this.costMoney = string.Empty;
		this.statues = -1;
		this.isLock = -1;
		this.photoDisplay = string.Empty;
		this.photo = string.Empty;
		this.name = string.Empty;
		this.id = -1;
	}
}
