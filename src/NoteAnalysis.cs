/*
 * Classifies a note or rest duration in milliseconds by comparing it with one beat at the given
 * tempo. AnalysisMidiData wraps GetNoteType and adds the drum signal and the start time, while
 * GetRestType matches a rest length against fixed multiples of a beat.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class NoteAnalysis :Singleton<NoteAnalysis>
{
    #region
    public NoteAnalysis() 
    {

    }



    /// <summary>
    /// 分析每一个文件内容：返回这个BAR的信息
    /// </summary>
    /// <param name="barList"></param>
    /// <param name="unitPat"></param>
    /// <param name="unitTime"></param>
    /// <param name="barTime"></param>
    public MidiNoteInfo AnalysisMidiData(DrumMidiData beginMidiData, double existTime1,int unitPat, double patEndTime, double patTime)
    {

        double tempTime6 = existTime1;

        MidiNoteInfo midiInfo = new MidiNoteInfo();

        // The returned info replaces the new MidiNoteInfo; only signal and begin time are added
        // afterwards. patEndTime and patTime are unused.
        midiInfo = GetNoteType(tempTime6, (float)beginMidiData.speed, unitPat);
        midiInfo.MidiNoteSignal = (DrumNoteSignal)DrumSignalGet.FromSignal_Note(beginMidiData.noteId);
        midiInfo.startTime = beginMidiData.time;
        return midiInfo;
    }


    /// <summary>
    /// 获取音符类型
    /// </summary>
    /// <param name="midiExistTime"></param>
    /// <returns></returns>
    public MidiNoteInfo GetNoteType(double midiExistTime, float midiSpeed, int unitPat)
    {
        MidiNoteInfo info = new MidiNoteInfo();
        NoteType noteType;
        float permissPer = 0.2f;
        // One beat in ms: 60000 divided by tempo, for example 500 at tempo 120.
        double barTime = 60d / midiSpeed * 1000;
        double tempTime;

        int tempType = 0;

        // The parameter is overwritten, so every result assumes a quarter-note beat.
        unitPat = 4;
        if (midiExistTime >= barTime)
        {
            int type = 0;
            // Finds the first whole number of beats from 1 to 9 within 20% of the duration.
            // tempType is 4 / beats in integer division: 1 gives 4, 2 gives 2, 3 or 4 give 1, and
            // 5 or more give 0. With no fit, type and timeValue are 0.
            for (int i = 1; i < 10; i++)
            {
                if (Mathf.Abs((float)(1 - barTime * i / midiExistTime)) < permissPer)
                {
                    type = i;
                    break;
                }
            }
            tempTime = type * barTime;
            if (type != 0)
            {
                tempType = unitPat / type;
            }
        }
        else if ((0.66f < midiExistTime / barTime) && (midiExistTime / barTime < 0.85f))
        {
            tempType = 81;
            tempTime = barTime * 3 / 4;
        }
        else if (0.53f < midiExistTime / barTime && midiExistTime / barTime < 0.66f)
        {
            tempType = 13;
            tempTime = barTime * 2 / 3;
        }
        else 
        {
            int type = 0;
            // Looks for a beat fraction 1/i near the duration, with 20% tolerance for i up to 4
            // and 10% above. With no match by i=8 it settles on 8. Example at 500 ms: 250 ms
            // matches i=2, giving type 8 and 250 ms; 40 ms matches nothing, giving type 32 and
            // 62.5 ms.
            for (int i = 1; i < 12; i++)
            {
                if (i>4)
                {
                    permissPer = 0.1f;
                }
                if (Mathf.Abs((float)(1 - barTime / i / midiExistTime)) < permissPer)
                {
                    type = i;
                    break;
                }

                if (i>=8)
                {
                    type =8;
                    break;
                }

            }
            // Powers of two become 4*type (4, 8, 16 or 32); 3, 5, 6 and 7 stay as they are.
            if (type == 1 || type == 2 || type == 4 || type == 8)
            {
                tempType = unitPat * type;
            }
            else
            {
                tempType = type;
            }
            tempTime = barTime / type;
        }

        noteType = (NoteType)tempType;
        info.midiNoteType = (DrumNoteType)noteType;
        info.timeValue =tempTime;
        return info;
    }

    /// <summary>
    /// 判断休止符类型
    /// </summary>
    /// <param name="restExistTime"></param>
    /// <returns></returns>
    public RestType GetRestType(double restExistTime,float midiSpeed)
    {
        RestType result = RestType.None;
        double barTime = 60d/midiSpeed * 1000;
        float permissPer = 0.1f;

        // Candidates in order: 4, 2, 1, 1/2, 1/4, 1/8, 3/4, 3/8 and 3/16 beats.
        List<double> noteTime = new List<double>();
        double temp1 = barTime*4;
        noteTime.Add(temp1);

        double temp2 = barTime * 2;
        noteTime.Add(temp2);

        double temp3 = barTime;
        noteTime.Add(temp3);

        double temp4 = barTime / 2;
        noteTime.Add(temp4);

        double temp5 = barTime / 4;
        noteTime.Add(temp5);

        double temp6 = barTime / 8;
        noteTime.Add(temp6);

        double temp7 = temp5*3;
        noteTime.Add(temp7);

        double temp8 = temp6*3;
        noteTime.Add(temp8);

        double temp9 = barTime / 16*3;//附加点音符
        noteTime.Add(temp9);

        int index = 0;
        // The first candidate within 10% wins. Example at 500 ms per beat: a 250 ms rest matches
        // 1/2 beat, index 3.
        for (int i = 0; i < noteTime.Count; i++)
        {
            double temp= 0;
            temp = System.Math.Abs(restExistTime / noteTime[i] - 1);
            if (temp < permissPer)
            {
                index = i;
                break;
               
            }
        }

        // index starts at 0, so a length that matches nothing comes back as WholeRest.
        switch (index)
        {
            case 0:
                result = RestType.WholeRest;
                break;
            case 1:
                result = RestType.HalfRest;
                break;
            case 2:
                result = RestType.QuarterRest;
                break;
            case 3:
                result = RestType.EighthRest;
                break;
            case 4:
                result = RestType.SixteenthRest;
                break;
            case 5:
                result = RestType.ThirtySecondRest;
                break;
            case 6:
                result = RestType.EighthRestDot;
                break;
            case 7:
                result = RestType.SixteenthRestDot;
                break;
            case 8:
                result = RestType.ThirtySecondRestDot;
                break;
            default:
                break;
        }

        return result;
    }
    #endregion
}
