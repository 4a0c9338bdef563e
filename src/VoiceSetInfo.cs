using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Sound settings: bgSet, voice, soundModule and drumSet default to 1 and beatSet to 2. It also
/// holds a drum key and value list, a version, an update time and a delay time.
/// </summary>
[SerializeField]
public class VoiceSetInfo
{
	public int bgSet = 1;

	public int voice = 1;

	public int soundModule = 1;

	public int beatSet = 2;

	public int drumSet = 1;

	public List<SetDrumMoudle> DrumNoteSignal = new List<SetDrumMoudle>();

	public string version;

	public string updateTime;

	public int delayTime;
}
