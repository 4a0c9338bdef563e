/*
 * Signed-in user profile: token, personal and organization details, coin and point totals, VIP
 * state and times, account type, a head picture sprite, share url, class type (starting at "1"),
 * level, progress and sign state.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class UserInfo
{
	public string token;

	public string name;

	public string sex;

	public int ldCoin;

	public int integral;

	public int totalIntegral;

	public string headNumber;

	public string phone;

	public string organization;

	public string organizationId;

	public string city;

	public string birthday;

	public int vipState;

	public string vipEndTime;

	public int vipResidueTime;

	public int accountType;

	public string tempNumber;

	public string userAccount;

	public Sprite headPic;

	public string shareUrl;

	public string classType = "1";

	public int level;

	public float process;

	public int signState;

	public string contentTime;

	/// <summary>
	/// Clears only token, level and process; every other field keeps its value.
	/// </summary>
	public void Init()
	{
		this.token = string.Empty;
		this.level = 0;
		this.process = 0f;
	}
}
