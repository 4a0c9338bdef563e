/*
 * Builds the per-beat layout of one drum bar from its MIDI notes. HandleBarMidi splits the bar
 * into beats and sorts the notes onto two staves. It asks HandleBatInfo for each beat's rests,
 * then prunes them, merges quarter rests into half rests and adds tuplet numbers through
 * HandleLegatoNote. A single cursor walks the notes once across all beats, so they must arrive in
 * time order. Each beat becomes a BatMIDIClass appended to the passed bar's barInfoList, and
 * earlier entries in that list are edited again when rests merge.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandleBarFunction : Singleton<HandleBarFunction>
{
    /// <summary>
    /// 设置的值
    /// </summary>
    double setValue;

    #region function function

    /// <summary>
    /// 赋值是否是四分休止符
    /// </summary>
    bool BoolQuarterRest(List<NoteRestInfo> param)
    {
        // Only the first rest of the list is checked; an empty list yields false.
        bool temp = false;

        if (param.Count > 0 && param[0].restType == RestType.QuarterRest)
            temp = true;

        return temp;
    }

    /// <summary>
    /// 处理二分休止符
    /// </summary>
    void HandleHalfNoteRest(List<NoteRestInfo> param, List<NoteRestInfo> param1,UnityEngine.Vector3 param2)
    {
        // The earlier beat's first rest becomes one half rest covering both beats and is shifted
        // by the given offset. The later beat's rests are emptied so only one symbol is drawn; the
        // first list must not be empty.
        param[0].restType = RestType.HalfRest;
        param[0].picturePath = ResoursePath.Prefab_Drum + "rest/" + 2;
        param[0].relativePos += param2;

        param1.Clear();
    }

    #endregion

    /// <summary>
    /// 处理MIDI KICK,SNARE谱子
    /// </summary>
    public BarMidiClass HandleBarMidi(List<MidiFileData> param, BarMidiClass param1)
    {
        // With speed in beats per minute this is one beat in milliseconds, e.g. speed 120 gives
        // 500.
        double oneBatTime = 60000d / param1.speed;//获得一拍的时间

        int n = 0;//记录谱表一休止符的个数   八分休止符用中间变量
        int m = 0;
        int t = 0;//记录谱表二休止符的个数   八分休止符用中间变量
        int g = 0;

        setValue = Singleton<HandleDrumSpectrum>.Instance.setValue;

        BarMidiClass temp_barMidi = param1;


        int batCount = param1.twoBatValue;

        float relative_pos = 0;
        double temp_time = 0;

        // Any beat unit other than 4 is handled as compound time: beats are grouped in threes,
        // each lasting one and a half base beats, e.g. twoBatValue 6 at speed 120 gives 2 beats of
        // 750; integer division drops any remainder.
        if (param1.oneBatValue != 4)
        {
            oneBatTime = oneBatTime / 2 * 3;
            batCount = batCount / 3;
        }

        // Decides which staves hold notes in this bar. With bool_part set, kick and hi-hat belong
        // to staff two and all other notes to staff one; without it every note belongs to staff
        // one.
        bool partKick = false;
        bool partHihat = false;

        for (int i = 0; i < param.Count; i++)
        {
            if (ValrerelDrumNoteSignal.MIDIFileNoteSignal(param[i].noteId) == DrumNoteSignal.KICK || ValrerelDrumNoteSignal.MIDIFileNoteSignal(param[i].noteId) == DrumNoteSignal.HIHAT)
            {
                if (Singleton<HandleDrumSpectrum>.Instance.bool_part)
                {
                    partHihat = true;
                }
                else
                {
                    partKick = true;
                }
            }
            else
            {
                partKick = true;
            }
        }

        temp_time += 60;

        // temp is the start time of the current beat; index is the cursor into param that each
        // beat resumes from.
        double temp = param1.startTime;
        int index = 0;

        for (int i = 1; i <= batCount; i++)
        {
            BatMIDIClass temp_batMidi = new BatMIDIClass();
            temp_batMidi.index = i;
            temp_batMidi.startTime = temp;
            temp_batMidi.timeValue = oneBatTime;
            temp_batMidi.speed = param1.speed;

            if (param.Count == 0)  //如果该小节没有谱子，则添加全休止符
            {
                if (i == 1)
                {
                    // Only the first beat of an empty bar carries the whole rest, but every beat
                    // still gets an equal share of the width of 26.
                    NoteRestInfo temp_info = new global::NoteRestInfo(RestType.WholeRest, 13, param1.startTime);
                    temp_info.relativePos.y = 8;
                    temp_info.relativeValue = 26;
                    temp_info.picturePath += 1;
                    temp_batMidi.oneRestInfoList.Add(temp_info);
                }

                temp_batMidi.minValue = 60000d / param1.speed;  //最小音符时值为四分音符
                temp_batMidi.relativeValue = 26f / batCount;  //一拍时间相对轴承长度
            }
            else
            {
                temp_time += 10;
                for (int j = index; j < param.Count; j++)
                {

                    // Notes are taken in order until one falls inside the tolerance before the
                    // beat's end; the loop stops there and index keeps that note for the next
                    // beat.
                    if (param[j].time < temp + oneBatTime - setValue)
                    {
                        MidiNoteInfo tempInfo = Singleton<NoteBasicHandle>.Instance.HandleMidiNote(param[j], param[j].timeValue, param1.oneBatValue);

                        // Must match the staff split used for partKick and partHihat above.
                        if (Singleton<HandleDrumSpectrum>.Instance.bool_part)
                        {
                            if (tempInfo.MidiNoteSignal == DrumNoteSignal.KICK || tempInfo.MidiNoteSignal == DrumNoteSignal.HIHAT)
                            {
                                temp_batMidi.twoInfoList.Add(tempInfo);
                            }
                            else
                            {
                                temp_batMidi.oneInfoList.Add(tempInfo);
                            }
                        }
                        else
                        {
                            temp_batMidi.oneInfoList.Add(tempInfo);
                        }

                        temp_time += 60;
                        index = j + 1;
                    }
                    else
                    {
                        break;
                    }
                }


                //处理休止符
                temp_batMidi = Singleton<HandleBatFunction>.Instance.HandleBatInfo(temp_batMidi, batCount, param1.oneBatValue, param1.index);

                // A staff with no notes in this bar shows no rests at all. Otherwise t carries
                // over between beats: a whole rest sets 4, a half rest 2, and each beat decrements
                // it, so later beats the rest spans lose their own rests; a whole rest on beat 1
                // leaves 3, clearing beats 2 to 4.
                if (!partHihat)
                    temp_batMidi.twoRestInfoList.Clear();
                else
                {
                    if(t>0)
                        temp_batMidi.twoRestInfoList.Clear();
                    if(temp_batMidi.minTwoValue == DrumNoteType.WholeNote)
                        t = 4;
                    else if(temp_batMidi.minTwoValue == DrumNoteType.HalfNote)
                        t = 2;
                    t--;
                }

                // Same pruning for staff one, using n.
                if (!partKick)
                    temp_batMidi.oneRestInfoList.Clear();
                else
                {
                    if (n > 0)
                        temp_batMidi.oneRestInfoList.Clear();
                    if (temp_batMidi.minOneValue == DrumNoteType.WholeNote)
                        n = 4;
                    else if (temp_batMidi.minOneValue == DrumNoteType.HalfNote)
                        n = 2;
                    n--;
                }
                

                //处理二分休止符
                if (partKick)
                {
                    // m counts consecutive beats whose first staff-one rest is a quarter rest.
                    if (BoolQuarterRest(temp_batMidi.oneRestInfoList))
                    {
                        m++;
                        // On the last beat, e.g. quarter rests on beats 3 and 4 of four: m is 2,
                        // so barInfoList[2] (beat 3) becomes a half rest and this beat's rests are
                        // cleared. The current beat is not yet in the list, so index i-2 is the
                        // previous beat.
                        if (i == param1.twoBatValue && m >= 2)
                        {                            
                            HandleHalfNoteRest(temp_barMidi.barInfoList[i-2].oneRestInfoList, temp_batMidi.oneRestInfoList, new UnityEngine.Vector3(0,-5,0));
                        }
                    }
                    else
                    {
                        if (m >= 2)
                        {                           
                            // A run ended before this beat, e.g. quarter rests on beats 1 and 2
                            // and notes on beat 3: barInfoList[0] becomes the half rest and
                            // barInfoList[1] is cleared.
                            HandleHalfNoteRest(temp_barMidi.barInfoList[i - 3].oneRestInfoList, temp_barMidi.barInfoList[i - 2].oneRestInfoList, new UnityEngine.Vector3(0, -5, 0));
                        }
                        m = 0;
                    }
                }

                if (partHihat)
                {
                    // Same merging for staff two, counted by g and shifted up by 16.5 instead of
                    // down by 5.
                    if (BoolQuarterRest(temp_batMidi.twoRestInfoList))
                    {
                        g++;
                        if (i == param1.twoBatValue && g >= 2)
                        {
                            HandleHalfNoteRest(temp_barMidi.barInfoList[i - 2].twoRestInfoList, temp_batMidi.twoRestInfoList, new UnityEngine.Vector3(0,16.5f,0));
                        }
                    }
                    else
                    {
                        if (g >= 2)
                        {                           
                            HandleHalfNoteRest(temp_barMidi.barInfoList[i - 3].twoRestInfoList, temp_barMidi.barInfoList[i - 2].twoRestInfoList, new UnityEngine.Vector3(0, 16.5f, 0));
                        }
                        g = 0;
                    }
                }

            }


            temp += oneBatTime;

            // Tuplet numbers go above staff one and below staff two, 58 + 17.777779 beyond the
            // staff's extreme note.
            float oneYLine = temp_batMidi.oneMaxValueY + 58f + 17.777779f;
            HandleLegatoNote(temp_batMidi, temp_batMidi.oneInfoList, temp_batMidi.minOneValue, oneYLine);

            float twoYLine = temp_batMidi.twoMaxValueY - 58f - 17.777779f;
            HandleLegatoNote(temp_batMidi, temp_batMidi.twoInfoList,temp_batMidi.minTwoValue, twoYLine);

            // A beat holding one triplet note gets the last character of its prefab path replaced
            // by 8.
            if (temp_batMidi.oneInfoList.Count == 1 && temp_batMidi.oneInfoList[0].midiNoteType == DrumNoteType.Triplet)
            {
                string pic = temp_batMidi.oneInfoList[0].prefabPath;

                pic = pic.Substring(0, pic.Length - 1);
                temp_batMidi.oneInfoList[0].prefabPath = pic + 8;
            }

            if (temp_batMidi.twoInfoList.Count == 1 && temp_batMidi.twoInfoList[0].midiNoteType == DrumNoteType.Triplet)
            {
                string pic = temp_batMidi.twoInfoList[0].prefabPath;

                pic = pic.Substring(0, pic.Length - 1);
                temp_batMidi.twoInfoList[0].prefabPath = pic + 8;
            }

            // Beats are laid out left to right; each starts where the previous beat's width ends.
            temp_batMidi.relativePos = relative_pos;

            temp_barMidi.barInfoList.Add(temp_batMidi);

            relative_pos += temp_batMidi.relativeValue;
        }

        // The bar's total width is the sum of its beat widths.
        param1.relativeValue = relative_pos;

        return temp_barMidi;
    }

    /// <summary>
    /// Adds at most one tuplet number per call for one staff of a beat, chosen by that staff's
    /// smallest note type; other types add nothing.
    /// </summary>
    void HandleLegatoNote(BatMIDIClass param, List<MidiNoteInfo> param1, DrumNoteType param2,float YLine)
    {
        int count = param1.Count;

        if (count > 0)
        {
            if (param2 == DrumNoteType.BigTriplet && count >= 2)//3
            {
                // Needs at least two notes with different start times, and places the 3 at the
                // last note's x.
                if (param1[0].startTime != param1[count - 1].startTime)
                {
                    float posX = param1[count - 1].relativePos.x;

                    LegatoNumber temp = new LegatoNumber(3, new Vector3(posX, YLine, 0));
                    param.legatoList.Add(temp);
                }
            }
            else if (param2 == DrumNoteType.Triplet || param2 == DrumNoteType.Quintuplet || param2 == DrumNoteType.Septulet)//3  5  7 
            {
                // The enum's integer value is used directly as the printed number.
                int quantity = (int)param2;

                // Half the gap between the beat's width and the last note's relative value gives
                // the horizontal position of the number.
                float posX = (param.relativeValue - param1[count - 1].relativeValue) / 2;

                LegatoNumber temp = new LegatoNumber(quantity, new Vector3(posX, YLine, 0));
                param.legatoList.Add(temp);
            }
            else if (param2 == DrumNoteType.Sextuplet)
            {
                // A 6 is printed only if every note in the beat is a sextuplet; a mix prints 3
                // instead, at the same position.
                bool isLegato = true;

                for (int i = 0; i < param1.Count; i++)
                {
                    if (param1[i].midiNoteType != DrumNoteType.Sextuplet)
                    {
                        isLegato = false;
                    }
                }

                if (isLegato)
                {
                    float posX = (param.relativeValue - param1[count - 1].relativeValue) / 2;

                    LegatoNumber temp = new LegatoNumber(6, new Vector3(posX, YLine, 0));
                    param.legatoList.Add(temp);
                }
                else
                {
                    float posX = (param.relativeValue - param1[count - 1].relativeValue) / 2;

                    LegatoNumber temp = new LegatoNumber(3, new Vector3(posX, YLine, 0));
                    param.legatoList.Add(temp);
                }
            }
        }
    }
}
