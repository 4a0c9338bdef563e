/*
 * Stores a line prefab's positions and lengths; CopySelf copies it through HandleDrumSpectrum's
 * reflection helper.
 */
using UnityEngine;

public class ConnectLine
{
    public Vector3 pos;

    public Vector3 relativePos;

    public float length;

    public float realLength;

    public string picturePath;

    public ConnectLine() { }

    /// <summary>
    /// This sets only the line prefab path and the x of relativePos.
    /// </summary>
    public ConnectLine(float param)
    {
        picturePath = ResoursePath.Prefab_Drum + "other/line";

        relativePos.x = param;
    }


    public ConnectLine CopySelf()
    {
        ConnectLine tempClass = Singleton<HandleDrumSpectrum>.Instance.DeepCopyByReflection<ConnectLine>(this);

        return tempClass;
    }

}
