/*
 * Per-note drawing and timing data, filled by NoteBasicHandle and placed on screen by
 * HandleDrumSpectrum.
 */
using UnityEngine;

/// <summary>
/// desc:音符具体的游戏信息
/// </summary>
public  class MidiNoteInfo
{
    //音符的基本信息
    public DrumNoteSignal MidiNoteSignal;
    public double startTime;
    public double timeValue;
    //位置
    public Vector3 realPos;
    public string prefabPath;

    public DrumNoteType midiNoteType;
    public Vector3 relativePos;
    public float maxYValue;
    public float relativeValue;
    public int noteId;
    public Vector2 sizeDelta = new Vector2(MidiNoteConfig.pictureW*2, MidiNoteConfig.pictureH*2);

    /// <summary>
    /// Marking flags start at 1; NoteBasicHandle sets other values for dynamics, side stick and
    /// special marks.
    /// </summary>
    public int sideStick = 1;
    public int soundStick = 1;
    public int appoggiatura = 1;
    public int handStick = 1;
    public int handSweight = 1;
    public int specialSign = 1;
    public MidiNoteInfo()
	{
	}
	/// <summary>
	/// Deep copy through reflection, relying on the parameterless constructor.
	/// </summary>
	public MidiNoteInfo CopySelf()
	{
		MidiNoteInfo tem2 = Singleton<HandleDrumSpectrum>.Instance.DeepCopyByReflection (this);
		return tem2;
	}
}
