/*
 * Holds one line's layout values and its list of BarMidiClass bars, and can make a shallow copy of
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class EveryLineInfo
{
    public List<BarMidiClass> infoList = new List<BarMidiClass>();

    public int currentNumber;
    public int index;
    public float currentValue;
    public float posY;
    public float barPosX;
    //结束位置可以推算
    public float endPosX;
    //开始时间可以推算
    public double startTime;

    /// <summary>
    /// The clone gets the same infoList instance rather than a new list, so adding, removing or
    /// editing bars through either object shows up in both.
    /// </summary>
    public EveryLineInfo CopySelf()
    {
        EveryLineInfo clone = new EveryLineInfo()
        {
            infoList = infoList,
            currentNumber = currentNumber,
            index = index,
            currentValue = currentValue,
            posY = posY,
            barPosX = barPosX,
            endPosX = endPosX,
            startTime = startTime
        };
        return clone;
    }
}
