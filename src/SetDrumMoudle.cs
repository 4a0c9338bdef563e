/*
 * Plain int key and value pair; VoiceSetInfo keeps a list of these.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class SetDrumMoudle
{
	public int key;

	public int value;
}
