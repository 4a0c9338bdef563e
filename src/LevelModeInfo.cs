/*
 * Plain level-mode entry with ids, descriptive texts and a state code.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class LevelModeInfo
{
	public int num;

	public int levelModeId;

	public string name;

	public string condition;

	public string prompt;

	public int state;

	/// <summary>
	/// Resets to a marker value: every int becomes -1 and every string becomes empty.
	/// </summary>
	public void Init()
	{
		this.num = -1;
		this.levelModeId = -1;
		this.name = string.Empty;
		this.condition = string.Empty;
		this.prompt = string.Empty;
		this.state = -1;
	}
}
