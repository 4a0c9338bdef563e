/*
 * Holds a number with its relative and final positions, and copies itself through reflection.
 */
using UnityEngine;
/// <summary>
/// desc:节奏信息
/// </summary>
public class LegatoNumber
{
    public int legatoNumber;
    public Vector3 pos;
    public Vector3 relativePos;
    public LegatoNumber()
    {

    }
    public LegatoNumber(int param, Vector3 param1)
    {
        legatoNumber = param;
        relativePos = param1;
    }

    public LegatoNumber CopySelf()
    {
        LegatoNumber tem2 = Singleton<HandleDrumSpectrum>.Instance.DeepCopyByReflection(this);
        return tem2;
    }
}
