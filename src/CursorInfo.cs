/*
 * Holds one cursor entry: its time with the voice delay applied and clamped at zero, its position,
 * line index, end x and time value.
 */
using UnityEngine;

public class CursorInfo  {
    public double time;
    public int currentLine;
    public Vector3 pos;
    public float xEndPosiion;
    public double timeValue;

    public CursorInfo(double startTime, Vector3 pos, int index, float endPosX,double value)
    {
        time = startTime + GameManager.Instance.voiceSetInfo.delayTime;

        if (time < 0)
        {
            time = 0;
        }

        this.pos = pos;

        currentLine = index;

        xEndPosiion = endPosX;

        timeValue = value;
    }
}
