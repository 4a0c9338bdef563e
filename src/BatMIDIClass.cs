/*
 * Holds a block of notation data: paired 'one' and 'two' lists of notes, rests and connecting
 * lines, legato marks, and timing and position values. CopySelf builds a copy that shares no list
 * object with the source.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityMidi;

public class BatMIDIClass  {
    public DrumNoteType minOneValue;
    public DrumNoteType minTwoValue;
    public float twoMaxValueY;
    public float oneMaxValueY = -50;
    public Vector3 realPos;
    public List<MidiNoteInfo> oneInfoList = new List<MidiNoteInfo>();
    public List<MidiNoteInfo> twoInfoList = new List<MidiNoteInfo>();
    public List<NoteRestInfo> oneRestInfoList = new List<NoteRestInfo>();
    public List<NoteRestInfo> twoRestInfoList = new List<NoteRestInfo>();
    public List<ConnectLine> oneLineList = new List<ConnectLine>();
    public List<ConnectLine> twoLineInfo = new List<ConnectLine>();
    public List<LegatoNumber> legatoList = new List<LegatoNumber>();
    public double startTime;
    public float relativePos;
    public int index;
    public float relativeValue;
    public double timeValue;
    public float speed;
    public double minValue;

    /// <summary>
    /// Scalar fields are assigned directly, and realPos, being a Vector3 struct, is copied by
    /// value. Each list gets a new container filled with the result of each element's own CopySelf,
    /// and an empty list stays empty in the copy.
    /// </summary>
    public BatMIDIClass CopySelf()
    {
        BatMIDIClass tempClass = new BatMIDIClass();

        tempClass.relativeValue = relativeValue;

        tempClass.relativePos = relativePos;

        tempClass.startTime = startTime;

        tempClass.twoMaxValueY = twoMaxValueY;

        tempClass.timeValue = timeValue;

        tempClass.index = index;

        tempClass.minTwoValue = minTwoValue;

        tempClass.minValue = minValue;

        tempClass.minOneValue = minOneValue;

        tempClass.realPos = realPos;

        // Items are appended in index order, so each copied list keeps the source order.
        for (int i = 0; i < oneInfoList.Count; i++)
        {
            tempClass.oneInfoList.Add(oneInfoList[i].CopySelf());
        }

        for (int i = 0; i < twoInfoList.Count; i++)
        {
            tempClass.twoInfoList.Add(twoInfoList[i].CopySelf());
        }
        for (int i = 0; i < oneRestInfoList.Count; i++)
        {
            tempClass.oneRestInfoList.Add(oneRestInfoList[i].CopySelf());
        }

        for (int i = 0; i < twoRestInfoList.Count; i++)
        {
            tempClass.twoRestInfoList.Add(twoRestInfoList[i].CopySelf());
        }

        for (int i = 0; i < oneLineList.Count; i++)
        {
            tempClass.oneLineList.Add(oneLineList[i].CopySelf());
        }

        for (int i = 0; i < twoLineInfo.Count; i++)
        {
            tempClass.twoLineInfo.Add(twoLineInfo[i].CopySelf());
        }

        for (int i = 0; i < legatoList.Count; i++)
        {
            tempClass.legatoList.Add(legatoList[i].CopySelf());
        }

        return tempClass;
    }
}
