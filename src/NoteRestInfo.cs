/*
 * Drawing data for one rest; HandleRestPos later turns relativePos into realPos.
 */
using UnityEngine;
/// <summary>
/// desc:休止符的绘制信息
/// </summary>
public class NoteRestInfo 
{

	public RestType restType;
	public Vector3 realPos;
	public Vector3 relativePos;

	public string picturePath;

	public float relativeValue;

	public double startTime;

	public NoteRestInfo()
	{

	}
	/// <summary>
	/// Only the x of relativePos is set; picturePath gets the rest folder.
	/// </summary>
	public NoteRestInfo(RestType type,float relativePos,double startTime)
	{
		this.picturePath = ResoursePath.Prefab_Drum + "rest/";
		this.restType = type;
		this.relativePos = new Vector3 (relativePos, 0, 0);
		this.startTime = startTime;
	}
	public NoteRestInfo CopySelf()
	{
		NoteRestInfo tem2 = Singleton<HandleDrumSpectrum>.Instance.DeepCopyByReflection (this);
		return tem2;
	}
}
