/*
 * Lays out one bar of drum notes for the score. It splits the bar into beats of fixed duration and
 * hands each beat's notes to note and beat analysis. It then tidies the rests that come back and
 * adds tuplet brackets. Notes go to an upper or a lower voice; kick and hi-hat go to the lower
 * voice only when MusicScoreAnalysis.pointPart is set. Beats are appended to the bar's list in
 * order and later steps read earlier beats back by index, so they must be built first to last.
 * Each beat's horizontal position is the running sum of the basicLength values before it, and the
 * total becomes the bar's length.
 */
using System.Collections.Generic;
using UnityEngine;

public class BarAnalysis : Singleton<BarAnalysis>
{
    /// <summary>
    /// Timing tolerance in milliseconds, refreshed from MusicScoreAnalysis at the start of every
    /// AnalysisBar call. A note this close to a beat's end is left for the next beat.
    /// </summary>
    private double permissibleError;

    /// <summary>
    /// Fills barInfo's beat list and basicLength and returns that same object, since barMidiInfo is
    /// just another reference to it. info must hold the bar's notes sorted by time.
    /// barInfo.infoList must start empty, because earlier beats are looked up at index i - 2 and i
    /// - 3.
    /// </summary>
    public BarMidiInfo AnalysisBar(List<DrumMidiData> info, BarMidiInfo barInfo)
    {
        // Per voice, the length of the current run of consecutive beats whose first rest is a
        // quarter rest. It is used to merge two quarter rests into one half rest.
        int upVoice = 0;
        int downVoice = 0;
        // Per voice, how many more beats are still covered by a sustained whole or half note.
        // While this is positive, that beat's rests are dropped.
        int upAdd = 0;//避免连谱出现休止符加到小节线
        int downAdd = 0;
        permissibleError = Singleton<MusicScoreAnalysis>.Instance.permissibleError;
        BarMidiInfo barMidiInfo = barInfo;
        // Beat duration in milliseconds: at speed 120, 60 / 120 * 1000 = 500.
        double bs = (60d / barInfo.speed) * 1000;
        int unitNumber = barInfo.unitNumber;
        float basicPos = 0;
        // Any beat unit other than 4 is handled as compound time. The beat becomes one and a half
        // times longer and the beat count drops to a third: unitNumber 6 at speed 120 gives 2
        // beats of 750 ms each.
        if (barInfo.unitPat != 4)
        {
            bs = bs / 2f * 3;
            unitNumber = unitNumber / 3;
        }

        //存在上下的音符谱线
        bool isUp = false;
        bool isDown = false;

        // Decides which voices appear in this bar at all. A voice with no notes has its rests
        // cleared below instead of drawn.
        for (int i = 0; i < info.Count; i++)
        {
            if (DrumSignalGet.FromSignal_Note(info[i].noteId) == DrumSignal.KICK ||
                DrumSignalGet.FromSignal_Note(info[i].noteId) == DrumSignal.HIHAT)
            {
                if (Singleton<MusicScoreAnalysis>.Instance.pointPart)
                {
                    isDown = true;
                }
                else
                {
                    isUp = true;
                }
            }
            else
            {
                isUp = true;
            }
        }

        var beginTime = barInfo.beginTime;
        int barIndex = 0;
        // Beats are numbered from 1, so beat i ends up at infoList index i - 1.
        for (int i = 1; i < unitNumber + 1; i++)
        {
            var beatMidiInfo = new BeatMidiInfo();
            beatMidiInfo.index = i;
            beatMidiInfo.beginTime = beginTime;
            beatMidiInfo.existTime = bs;
            beatMidiInfo.speed = barInfo.speed;

            //判断，该节拍是否存在音符
            if (info.Count == 0)
            {
                //记录全音符的高度
                if (i == 1)
                {
                    // An empty bar gets one whole rest, on its first beat only. Every beat still
                    // takes an equal share of 32 layout units, e.g. 8 each when there are 4 beats.
                    RestInfo restInfo = new RestInfo(RestType.WholeRest, 16f, barInfo.beginTime);
                    restInfo.basicPos.y = 8;
                    restInfo.basicLength = 32;
                    restInfo.prefabPath = restInfo.prefabPath + 1;
                    beatMidiInfo.upRestInfoList.Add(restInfo);
                }

                beatMidiInfo.minNote = 60000d / barInfo.speed;
                beatMidiInfo.basicLength = 32f / unitNumber;
            }
            else
            {
                // Resumes at the first note not yet used. A note belongs to this beat if it starts
                // before the beat's end minus the tolerance. The first later note ends the scan,
                // which is why info must be sorted by time.
                for (int j = barIndex; j < info.Count; j++)
                {
                    if (info[j].time < beginTime + bs - permissibleError)
                    {
                        var midiInfo = Singleton<NoteAnalysis>.Instance.AnalysisMidiData(info[j], info[j].existTime,
                            barInfo.unitPat, beginTime + bs, bs);
                        if (Singleton<MusicScoreAnalysis>.Instance.pointPart)
                        {
                            if (midiInfo.MidiSignal == DrumSignal.KICK ||
                                midiInfo.MidiSignal == DrumSignal.HIHAT)
                            {
                                beatMidiInfo.downInfoList.Add(midiInfo);
                            }
                            else
                            {
                                beatMidiInfo.upInfoList.Add(midiInfo);
                            }
                        }
                        else
                        {
                            beatMidiInfo.upInfoList.Add(midiInfo);
                        }

                        // Each note is assigned exactly once, and the next beat resumes after the
                        // last note taken here.
                        barIndex = j + 1;
                    }
                    else
                    {
                        break;
                    }
                }

                beatMidiInfo = Singleton<BeatAnalysis>.Instance.AnalysisBeat(beatMidiInfo, unitNumber,
                    barInfo.unitPat, barInfo.index);

                if (!isDown)
                {
                    beatMidiInfo.downRestInfoList.Clear();
                }
                else
                {
                    // A whole note sets the counter to 4 and a half note to 2, and every beat then
                    // decrements it. So a whole note clears the rests of the next three beats and
                    // a half note those of the next one beat.
                    if (downAdd > 0)
                    {
                        beatMidiInfo.downRestInfoList.Clear();
                    }

                    if (beatMidiInfo.minDownNoteType == NoteType.WholeNote)
                    {
                        downAdd = 4;
                    }
                    else if (beatMidiInfo.minDownNoteType == NoteType.HalfNote)
                    {
                        downAdd = 2;
                    }
                    downAdd--;
                }

                if (!isUp)
                {
                    beatMidiInfo.upRestInfoList.Clear();
                }
                else
                {
                    if (upAdd > 0)
                    {
                        beatMidiInfo.upRestInfoList.Clear();
                    }

                    if (beatMidiInfo.minUpNoteType == NoteType.WholeNote)
                    {
                        upAdd = 4;
                    }
                    else if (beatMidiInfo.minUpNoteType == NoteType.HalfNote)
                    {
                        upAdd = 2;
                    }
                    upAdd--;
                }

                if (isUp)
                {
                    if (isExistQuarterRest(beatMidiInfo.upRestInfoList))
                    {
                        upVoice++;
                        // On the final beat no later beat can close the run, so the previous beat
                        // and this one are merged right away.
                        if (i == barInfo.unitNumber && upVoice >= 2)
                        {
                            HandleHalfRest(barMidiInfo.infoList[i - 2].upRestInfoList,
                                beatMidiInfo.upRestInfoList, new Vector3(0, -5f, 0));
                        }
                    }
                    else
                    {
                        // A run of two or more quarter rests that has just ended is merged over
                        // its last two beats. Example: quarter rests on beats 1 and 2 and a note
                        // on beat 3. At i = 3 the run is 2, so beat 1's rest (index 0) becomes a
                        // half rest and beat 2's rests (index 1) are cleared.
                        if (upVoice >= 2)
                        {
                            HandleHalfRest(barMidiInfo.infoList[i - 3].upRestInfoList,
                                barMidiInfo.infoList[i - 2].upRestInfoList, new Vector3(0, -5f, 0));
                        }

                        upVoice = 0;
                    }
                }

                if (isDown)
                {
                    if (isExistQuarterRest(beatMidiInfo.downRestInfoList))
                    {
                        downVoice++;
                        if (i == barInfo.unitNumber && downVoice >= 2)
                        {
                            HandleHalfRest(barMidiInfo.infoList[i - 2].downRestInfoList,
                                beatMidiInfo.downRestInfoList, new Vector3(0, 16.5f, 0));
                        }
                    }
                    else
                    {
                        if (downVoice >= 2)
                        {
                            HandleHalfRest(barMidiInfo.infoList[i - 3].downRestInfoList,
                                barMidiInfo.infoList[i - 2].downRestInfoList, new Vector3(0, 16.5f, 0));
                        }

                        downVoice = 0;
                    }
                }
            }

            beginTime += bs;
            HandleLegatoInfo(beatMidiInfo);

            // The beat starts right where the previous beats' lengths add up to.
            beatMidiInfo.basicPos = basicPos;
            barMidiInfo.infoList.Add(beatMidiInfo);

            basicPos += beatMidiInfo.basicLength;
        }

        // barInfo and barMidiInfo are the same object, so this also sets the returned bar's
        // length.
        barInfo.basicLength = basicPos;
        return barMidiInfo;
    }

    //四分之一休止符
    private bool isExistQuarterRest(List<RestInfo> restInfo)
    {
        bool isquar = false;

        if (restInfo.Count > 0)
        {
            if (restInfo[0].restType == RestType.QuarterRest)
            {
                isquar = true;
            }
        }

        return isquar;
    }

    /// <summary>
    /// Turns obj1's first rest into a half rest shifted by size and removes every rest in obj2, so
    /// the pair draws as one symbol. obj1 is never empty here, because its beat was counted as a
    /// quarter rest.
    /// </summary>
    private void HandleHalfRest(List<RestInfo> obj1, List<RestInfo> obj2, Vector3 size)
    {
        obj1[0].restType = RestType.HalfRest;
        obj1[0].prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/rest/" + 2;
        obj1[0].basicPos = obj1[0].basicPos + size;
        obj2.Clear();
    }

    private void HandleLegatoInfo(BeatMidiInfo beatMidiInfo)
    {
        // Brackets sit a fixed distance above the upper voice's highest point and below the lower
        // voice's lowest point.
        float upY = beatMidiInfo.upMaxY + 58 + 17.777779f;
        HandleLegato(beatMidiInfo, beatMidiInfo.upInfoList, beatMidiInfo.minUpNoteType, upY);

        //设值底部连谱线
        float downY = beatMidiInfo.downMaxY - 58 - 17.777779f;
        HandleLegato(beatMidiInfo, beatMidiInfo.downInfoList, beatMidiInfo.minDownNoteType, downY);
    }

    /// <summary>
    /// Adds at most one bracket for this voice, chosen by its shortest note type. An empty voice
    /// adds none.
    /// </summary>
    private void HandleLegato(BeatMidiInfo beatMidiInfo, List<MidiInfo> infoList, NoteType minNoteType, float y)
    {
        int count = infoList.Count;
        if (count > 0)
        {
            // 3连音符
            if (minNoteType == NoteType.BigTriplet)
            {
                //并不一定是3连音
                if (count >= 2)
                {
                    // If the first and last notes start at the same time, the group gets no
                    // bracket.
                    if (infoList[0].BeginTime != infoList[count - 1].BeginTime)
                    {
                        // Here x comes from the last note's own position, not from the centring
                        // formula used by the other cases.
                        float halfWidth = infoList[count - 1].BasicPos.x;
                        LegatoLineInfo legatoInfo = new LegatoLineInfo(3, new Vector3(halfWidth, y, 0f));
                        beatMidiInfo.legatoLineInfo.Add(legatoInfo);
                    }
                }
            }
            //3<x<8
            else if (minNoteType == NoteType.Triplet || minNoteType == NoteType.Quintuplet ||
                     minNoteType == NoteType.Septulet)
            {
                // The number on the bracket is the enum member's underlying value.
                int count1 = (int) minNoteType;
                // Centres the bracket at half of the beat width minus the last note's width, e.g.
                // (8 - 2) / 2 = 3.
                float halfWidth = (beatMidiInfo.basicLength - infoList[count - 1].BasicLength) / 2;
                LegatoLineInfo legatoInfo = new LegatoLineInfo(count1, new Vector3(halfWidth, y, 0f));
                beatMidiInfo.legatoLineInfo.Add(legatoInfo);
            }
            else if (minNoteType == NoteType.Sextuplet)
            {
                //6连音
                bool isAllSame = true;
                // A beat made only of sextuplet notes gets a 6 bracket; any mix gets a 3.
                for (int i = 0; i < infoList.Count; i++)
                {
                    if (infoList[i].NoteType != NoteType.Sextuplet)
                    {
                        isAllSame = false;
                    }
                }

                if (isAllSame)
                {
                    float halfWidth = (beatMidiInfo.basicLength - infoList[count - 1].BasicLength) / 2;
                    LegatoLineInfo legatoInfo = new LegatoLineInfo(6, new Vector3(halfWidth, y, 0f));
                    beatMidiInfo.legatoLineInfo.Add(legatoInfo);
                }
                else
                {
                    float halfWidth = (beatMidiInfo.basicLength - infoList[count - 1].BasicLength) / 2;
                    LegatoLineInfo legatoInfo = new LegatoLineInfo(3, new Vector3(halfWidth, y, 0f));
                    beatMidiInfo.legatoLineInfo.Add(legatoInfo);
                }
            }
        }
    }
}
