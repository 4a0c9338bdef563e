/*
 * Plain data holders for bar timing: BarSimpleClass carries an index, start time and speed, while
 * BarMidiClass adds display values, a list of BatMIDIClass entries and a position, and can clone
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 小节到节拍提示
/// </summary>
public class BarSimpleClass
{
    public int index;
    public double startTime;
    public float speed;
}

public class BarMidiClass
{
    public double startTime;
    public int index;
    public float barValue = -1;
    public int oneBatValue;
    public int twoBatValue;
    public float speedValue = -1;
    //标签数组
    public List<BatMIDIClass> barInfoList = new List<BatMIDIClass>();
    public float relativePos;
    public float speed;
    public float lineValue = -1;
    public float relativeValue;
    public Vector3 realPos;

    /// <summary>
    /// Builds a new BarMidiClass with every field copied; the list is rebuilt by calling CopySelf
    /// on each entry, so adding or removing entries on the clone leaves this instance's list
    /// unchanged.
    /// </summary>
    public BarMidiClass CopySelf()
    {
        BarMidiClass clone = new BarMidiClass();
        clone.lineValue = lineValue;
        clone.relativeValue = relativeValue;
        clone.relativePos = relativePos;
        clone.startTime = startTime;
        clone.index = index;
        clone.barValue = barValue;
        clone.realPos = realPos;
        clone.speed = speed;
        clone.speedValue = speedValue;
        clone.twoBatValue = twoBatValue;
        clone.oneBatValue = oneBatValue;
        for (int i = 0; i < barInfoList.Count; i++)
        {
            clone.barInfoList.Add(barInfoList[i].CopySelf());
        }
        return clone;
    }
}
