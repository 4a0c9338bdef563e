/*
 * Plain data holders for bar timing. BarInfo carries a bar's start time, tempo and index.
 * BarMidiInfo adds meter, layout values and the list of per-beat entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class BarInfo
{
    public double beginTime;
    public float speed;
    public int index;
}

public class BarMidiInfo
{
    public bool isDisplayMeter;
    public Vector3 pos;
    public float basicPos;
    public double beginTime;
    public float speed;
    public int unitPat;
    public int unitNumber;
    public int index;
    public float basicLength;
    public List<BatMIDIClass> infoList = new List<BatMIDIClass>();

    public float merterX = -1f;
    public float speedX = -1f;
    public float barLine = -1f;
}
