/*
 * Plain pair of a music id and its name.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class MusicStyleClass
{
	public int musicId;

	public string musicName;
}
