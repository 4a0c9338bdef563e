/*
 * Turns drum MIDI begin and end events into bars, and the bars into score lines with screen
 * positions. Callers fill the inputs through the Add methods and then call HandleMidiInfo.
 * AnalysisMusicScore groups begin events into bars by time: meter events fix each bar's length,
 * BarAnalysis lays out each bar's beats, and all inputs are cleared at the end.
 * CaculateLineMidiInfo packs bars into lines until the space per unit gets too small, and
 * CaculateRealPosition scales every bar, beat and symbol onto its line and fills markInfo and
 * barLineInfoList.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MusicScoreAnalysis : Singleton<MusicScoreAnalysis> {

    public bool pointPart = false;//是否点节拍

    private int unitPat = 4;
    private int unitNumber = 4;

    /// <summary>
    /// Meter events: the noteId of each picks the meter through CalculateUnit, and its time says
    /// from when that meter applies.
    /// </summary>
    private List<DrumMidiData> unitInfo = new List<DrumMidiData>();//节拍信息
    /// <summary>
    /// Only its count matters here: any entry sets pointPart on the next analysis.
    /// </summary>
    private List<DrumMidiData> partInfo = new List<DrumMidiData>();//用来显示点节拍信息
    public List<DrumMidiData> threeInfo=new List<DrumMidiData>();

    private List<DrumMidiData> beginMidiData = new List<DrumMidiData>();
    private List<DrumMidiData> endMidiData = new List<DrumMidiData>();

    private BarAnalysis barAnalysis = Singleton<BarAnalysis>.Instance;

    /// <summary>
    /// In milliseconds: a note starting this close before a bar's end counts toward the next bar.
    /// </summary>
    public double permissibleError = 8;//允许误差
    public string resPath = "Pro/";

    /// <summary>
    /// Rebuilt by CaculateLineMidiInfo: one mark per beat, plus one closing mark when there is at
    /// least one line.
    /// </summary>
    public List<MarkInfo> markInfo = new List<MarkInfo>();
    //每小节开始的时间点
    public List<BarInfo> barLineInfoList = new List<BarInfo>();
    //匹配midi的信息
    public List<BarMidiInfo> barMidiInfoList = new List<BarMidiInfo>();

    /// <summary>
    /// 分析乐谱
    /// </summary>
    /// 
    private void AnalysisMusicScore()
    {
        pointPart = false;//是否点节拍

        unitPat = 4;
        unitNumber = 4;

        if (partInfo.Count > 0)
        {
            pointPart = true;
        }

        // With no notes no bars are built, but the inputs are still cleared.
        if (beginMidiData.Count == 0)
        {
            ClearMidiData();
            return;
        }

        int barIndex = 0;//Bar的下标
        double unitTime;
        float speed;
        double nowTime = 0;//记录每小节开始的时间当前
        int bar = -1;
        int pat = -1;
        int index = 1;

        // Seeded with the first note's tempo; index 1 also forces speedX on the first bar.
        speed = (float)beginMidiData[0].speed;

        while (barIndex < beginMidiData.Count )
        {
            // The meter is re-evaluated at each bar start, so a meter event takes effect from the
            // first bar that begins at or after its time, with 10 ms tolerance.
            JudgmentTime(nowTime);

            // Bar length in ms. Example: tempo 120 gives 500 ms per beat, so 4/4 is 500*4 = 2000
            // ms, and 6/8 counts eighths, giving 500*6/2 = 1500 ms.
            if (unitPat == 8)
            {
                unitTime = 60d / beginMidiData[barIndex].speed * 1000 * unitNumber / 2d;
            }
            else
            {
                unitTime = 60d / beginMidiData[barIndex].speed * 1000 * unitNumber;
            }

            BarMidiInfo barMidiInfo = new BarMidiInfo();
            barMidiInfo.speed = (float)beginMidiData[barIndex].speed;
            barMidiInfo.unitNumber = unitNumber;
            barMidiInfo.unitPat = unitPat;
            barMidiInfo.beginTime = nowTime;
            barMidiInfo.index = index;

            // speedX marks the first bar and any bar whose tempo differs from the last marked one.
            if (barMidiInfo.speed!=speed||index==1)
            {
                barMidiInfo.speedX = 1;
                speed = barMidiInfo.speed;
            }
            // merterX marks meter changes the same way; bar and pat start at -1, so the first bar
            // always gets it.
            if (unitPat != bar || unitNumber != pat)
            {
                barMidiInfo.merterX = 1;
                bar = unitPat;
                pat = unitNumber;
            }

            List<DrumMidiData> midiInfo = new List<DrumMidiData>();

            for (int i = barIndex; i < beginMidiData.Count; i++)
            {
                // Takes notes into this bar, in list order, while they start before the bar's end
                // minus permissibleError; the first later note closes the bar.
                if (beginMidiData[i].time < nowTime + unitTime- permissibleError)
                {
                    int endIndex = GetMidiEndTime(i);
                    // existTime is the note's length, measured up to the matching end event that
                    // GetMidiEndTime finds.
                    beginMidiData[i].existTime = endMidiData[endIndex].time - beginMidiData[i].time;
                    midiInfo.Add(beginMidiData[i]);
                    barIndex = i + 1;
                    // After the final note the bar is closed here, since no later note will reach
                    // the else branch; nowTime does not advance in this case.
                    if (barIndex >= beginMidiData.Count)
                    {
                        barMidiInfo = barAnalysis.AnalysisBar(midiInfo, barMidiInfo);
                        barMidiInfoList.Add(barMidiInfo);
                        break;
                    }
                }
                else
                {
                    // If the next note lies more than a bar ahead, the bar is still added with no
                    // notes and time moves on by one bar length.
                    barMidiInfo = barAnalysis.AnalysisBar(midiInfo, barMidiInfo);
                    barMidiInfoList.Add(barMidiInfo);
                    nowTime += unitTime;
                    break;
                }
            }

            index++;
        }
        // The inputs are emptied, so the Add methods must be called again before each
        // HandleMidiInfo.
        ClearMidiData();
    }
    
    /// <summary>
    /// 获取每小节谱面信息
    /// </summary>
    /// <param name="beginBar"></param>
    /// <param name="endBar"></param>
    /// <returns></returns>
    public List<BarMidiInfo> GetBarInfo(int beginBar, int endBar)
    {
        // Bar indexes start at 1; both bounds are inclusive, and bars keep list order.
        List<BarMidiInfo> barMidiInfo = new List<BarMidiInfo>();
        for (int i = 0; i < barMidiInfoList.Count; i++)
        {
            if (barMidiInfoList[i].index >= beginBar && barMidiInfoList[i].index <= endBar)
            {
                barMidiInfo.Add(barMidiInfoList[i]);
            }
        }
        return barMidiInfo;
    }

    /// <summary>
    /// 分行，重新规划坐标。
    /// </summary>
    /// <param name="YPostion"></param>
    /// <param name="XPostion"></param>
    /// <returns></returns>
    public List<SortLine> HandleMidiInfo(float[] YPostion, float[] XStartPosition, float[] XEndPostion)
    {
        // Clears the old bars so that repeated calls do not append to the previous score.
        barMidiInfoList.Clear();
        AnalysisMusicScore();
        List<SortLine> sortLine = CaculateLineMidiInfo(barMidiInfoList, YPostion, XStartPosition, XEndPostion);
        return sortLine;
    }

    public List<SortLine> CaculateLineMidiInfo(List<BarMidiInfo> infoBar, float[] yPosition, float[] xStartPosition, float[] xEndPosition)
    {
        markInfo.Clear();
        barLineInfoList.Clear();

        List<SortLine> sortLine = new List<SortLine>();
        List<BarMidiInfo> barMidiInfo = new List<BarMidiInfo>();

        // Counts in the bars' basic layout units: each bar takes its basicLength plus 6, and every
        // line starts at 2.
        float basicPosX = 2;
        int lineIndex = 1;

        for (int i = 0; i < infoBar.Count; i++)
       {
            // The first bar of a line has basicPosX 2, so its barLine is -1; later bars get the
            // left edge of their gap.
            if((basicPosX-2)>0)
            {
                infoBar[i].barLine = basicPosX - 2;
            }
            else
            {
                infoBar[i].barLine = -1;
            }
            infoBar[i].basicPos = basicPosX;
            basicPosX = basicPosX + infoBar[i].basicLength + 4f + 2;
            barMidiInfo.Add(infoBar[i]);

            float xStartPos = GetLineXYPos(lineIndex, xStartPosition);
            float xEndPos = GetLineXYPos(lineIndex, xEndPosition);
            // Width of this line in screen units; the start, end and Y arrays repeat per line
            // through GetLineXYPos.
            float tempWidth = Mathf.Abs(xEndPos - xStartPos);

            float yPos = GetLineXYPos(lineIndex, yPosition);

            // Breaks once width per unit falls below 15. Example: a width of 1755 breaks when the
            // used units exceed 117. The bar that crossed the limit stays on this line, and the
            // last bar always closes one.
            if (((tempWidth / basicPosX) - MidiPosition.minRatio) < MidiPosition.permissError || i == (infoBar.Count - 1))//判断要不要换行
            { 
                //以下是换行操作
                SortLine sort = new SortLine();
                sort.barNumber = barMidiInfo[0].index;
                sort.beginTime = barMidiInfo[0].beginTime;

                sort.disPlayBarX = xStartPos;
                sort.lineXEndPos = xEndPos;
                sort.lineY = yPos;
                sort.index = lineIndex;
                // Screen units per basic unit, so that the units used on the line stretch exactly
                // from xStartPos to xEndPos.
                sort.lineRatio = tempWidth / basicPosX;

                for (int m = 0; m < barMidiInfo.Count; m++)
                {
                    sort.info.Add(barMidiInfo[m]);
                }
                sortLine.Add(sort);
                barMidiInfo.Clear();

                basicPosX = MidiPosition.barBeginDistance;//换行第一个Bar横坐标开始
                lineIndex++;
            }
        }
        sortLine = CaculateRealPosition(sortLine);
        return sortLine;
    }

    /// <summary>
    /// 计算每一个乐谱真正的坐标
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private List<SortLine> CaculateRealPosition(List<SortLine> obj)
    {
        double beginTime = 0;

        for (int sortLineIndex = 0; sortLineIndex < obj.Count; sortLineIndex++)
        {
            SortLine sortLine = obj[sortLineIndex];
            for (int i = 0; i < sortLine.info.Count; i++)
            {
                BarMidiInfo barMidiInfo = sortLine.info[i];
                

                BarInfo barPos = new BarInfo();
                barPos.beginTime = barMidiInfo.beginTime;
                barPos.index = barMidiInfo.index;
                barPos.speed = barMidiInfo.speed;
                // Bar 1 gets no entry, so barLineInfoList holds the starts of bar 2 onward.
                if (barMidiInfo.index != 1)
                {
                    barLineInfoList.Add(barPos);
                }
                // Screen x is the line start plus basic position times lineRatio; every item on
                // the line takes the line's y.
                barMidiInfo.pos.x = sortLine.disPlayBarX + barMidiInfo.basicPos * sortLine.lineRatio;
                barMidiInfo.pos.y = sortLine.lineY;
                barMidiInfo.pos.z = 0;
                for (int j = 0; j < barMidiInfo.infoList.Count; j++)
                {
                    BeatMidiInfo temp = barMidiInfo.infoList[j];
                    // Beat positions are relative to their bar, so the bar's basicPos is added
                    // before scaling.
                    float x = temp.basicPos + barMidiInfo.basicPos;
                    temp.Pos.x = sortLine.disPlayBarX + x * sortLine.lineRatio;
                    temp.Pos.y = sortLine.lineY;
                    temp.Pos.z = 0;
                    // beginTime holds the duration until the next line starts. It is only updated
                    // while a next line follows, so the last line reuses the earlier value (0
                    // if there is only one line).
                    if (sortLineIndex < obj.Count - 1)
                    {
                        beginTime = obj[sortLineIndex + 1].beginTime - sortLine.beginTime;
                    }
                    // Each mark sits 2 units to the right of its beat.
                    MarkInfo markinfo = new MarkInfo(temp.beginTime, temp.Pos + new Vector3(2, 0, 0), sortLine.index, sortLine.lineXEndPos, beginTime);
                    markInfo.Add(markinfo);
                    //将midiInfo里面的位置属性在转换一下

                    CalculateNoteInfo(temp.upInfoList, temp.Pos, sortLine.lineRatio);
                    CalculateNoteInfo(temp.downInfoList, temp.Pos, sortLine.lineRatio);
                    CalculateRestInfo(temp.upRestInfoList, "upRest", temp.Pos, sortLine.lineRatio);
                    CalculateRestInfo(temp.downRestInfoList, "downRest", temp.Pos, sortLine.lineRatio);
                    CalculateLinePos(temp.upLineInfo, temp.Pos, sortLine.lineRatio, 1);
                    CalculateLinePos(temp.downLineInfo, temp.Pos, sortLine.lineRatio, 2);
                }
            }
        }

        // The closing mark goes 20 units before the end of the last line, at the time the last
        // note of the last bar ends. With no lines nothing is added; otherwise this expects a
        // final bar containing notes.
        if (obj.Count == 0)
        {
            return obj;
        }
        SortLine finallyLine;
        if (obj.Count>1)
        {
            finallyLine = obj[obj.Count - 1];
        }
        else
        {
            finallyLine = obj[0];
        }
        Vector3 vectorPos = new Vector3(finallyLine.lineXEndPos - 20, finallyLine.lineY, 0);
        BarMidiInfo tempInfo = finallyLine.info[finallyLine.info.Count - 1];
        double tempTime = tempInfo.infoList[tempInfo.infoList.Count - 1].beginTime + tempInfo.infoList[tempInfo.infoList.Count - 1].existTime;

        MarkInfo tempMarkInfo = new MarkInfo(tempTime, vectorPos, finallyLine.index, finallyLine.lineXEndPos, beginTime);
        markInfo.Add(tempMarkInfo);
        return obj;
    }

    private int GetMidiEndTime(int i)//用来分小节
    {
        int endIndex = 0;
        int sindex = 0;
        // Scanning starts 4 entries before i (or at 0), so it relies on end events being in about
        // the same order as begin events. It returns the first later end event with the same
        // noteId; if there is none it returns 0.
        if (i-4>0)
        {
            sindex = i - 4;
        }
        for (int j = sindex; j < endMidiData.Count; j++)
        {
            if (beginMidiData[i].noteId == endMidiData[j].noteId)
            {
                if (beginMidiData[i].time<endMidiData[j].time)
                {
                    endIndex = j;
                    break;
                }
            }
        }
        return endIndex;
    }

    /// <summary>
    /// 获取乐谱坐标
    /// </summary>
    /// <param name="lineIndex"></param>
    /// <param name="objPosition"></param>
    /// <returns></returns>
    private float GetLineXYPos(int lineIndex, float[] objPosition)
    {
        int locIndex = objPosition.Length;
        float result = 0;
        int round = lineIndex % locIndex;
        if (round == 0)
        {
            round = locIndex;
        }
        result = objPosition[round - 1];
        return result;
    }
	
	/// <summary>
    /// 节拍判断
    /// </summary>
    /// <param name="time"></param>
	private void JudgmentTime(double time)
    {
        int index = -1;
        for (int i = 0; i < unitInfo.Count; i++)
        {
            // The last matching entry in list order wins; an event up to 10 ms after the bar start
            // still counts.
            if (unitInfo[i].time-10 <= time)
            {
                index = i;
            }
        }
        // With no matching event the current meter stays; each analysis starts from 4/4.
        if (index > -1)
        {
            CalculateUnit(unitInfo[index].noteId);
        }
    }

    public void ClearMidiData()
    {
        partInfo.Clear();
        unitInfo.Clear();
        beginMidiData.Clear();
        endMidiData.Clear();
        threeInfo.Clear();
    }

    public void AddUnitInfo(DrumMidiData data)
    {
        unitInfo.Add(data);
    }

    public void AddPartInfo(DrumMidiData data)
    {
        partInfo.Add(data);
    }

    public void AddBeginMidiData(DrumMidiData data)
    {
        beginMidiData.Add(data);
    }
    public void AddEndMidiData(DrumMidiData data)
    {
        endMidiData.Add(data);
    }



    /// <summary>
    /// Maps meter ids 0-3 to 2/4, 3/4, 4/4 and 5/4, and ids 4-7 to 3/8, 6/8, 9/8 and 12/8, as
    /// unitNumber over unitPat; any other id leaves the meter unchanged.
    /// </summary>
    private void CalculateUnit(int note)
    {
        //变成拍点信息
        //小节开始时间向前一个点节拍
        switch (note)
        {
            case 0:
                unitPat = 4;
                unitNumber = 2;
                break;
            case 1:
                unitPat = 4;
                unitNumber = 3;
                break;
            case 2:
                unitPat = 4;
                unitNumber = 4;
                break;
            case 3:
                unitPat = 4;
                unitNumber = 5;
                break;
            case 4:
                unitPat = 8;
                unitNumber = 3;
                break;
            case 5:
                unitPat = 8;
                unitNumber = 6;
                break;
            case 6:
                unitPat = 8;
                unitNumber = 9;
                break;
            case 7:
                unitPat = 8;
                unitNumber = 12;
                break;
            default:
                break;
        }
    }

    #region 计算换行内容
    private void CalculateNoteInfo(List<MidiInfo> objInfo, Vector3 pos, float ratio)
    {
        if (objInfo.Count > 0)
        {
            for (int i = 0; i < objInfo.Count; i++)
            {
                float x= objInfo[i].BasicPos.x;
                // Only x is scaled by the line ratio; y is an offset added to the beat's y.
                objInfo[i].Position.x = x * ratio + pos.x;
                objInfo[i].Position.y = objInfo[i].BasicPos.y + pos.y;
                objInfo[i].Position.z = pos.z;
            }
        }
    }

    private void CalculateRestInfo(List<RestInfo> objInfo,string type, Vector3 pos,float ratio)
    {
        if (objInfo.Count>0)
        {
            for (int i = 0; i < objInfo.Count; i++)
            {
                float x = objInfo[i].basicPos.x;
                objInfo[i].position.x = x * ratio + pos.x;
                objInfo[i].position.y = objInfo[i].basicPos.y + pos.y;
                objInfo[i].position.z = pos.z;
            }
        }
    }

    private void CalculateLinePos(List<LineInfo> objInfo, Vector3 pos, float ratio, int type)
    {
        if (objInfo.Count > 0)
        {
            for (int i = 0; i < objInfo.Count; i++)
            {
                float x = objInfo[i].basicPos.x;
                if (type == 1)
                {
                    // After scaling, up-voice lines shift right by 29 and down-voice lines by
                    // 13.25.
                    objInfo[i].pos.x = x * ratio + pos.x +29;//横线的坐标转化
                }
                if (type == 2)
                {
                    objInfo[i].pos.x = x * ratio + pos.x + 13.25f;//横线的坐标转化
                }
                objInfo[i].pos.y = objInfo[i].basicPos.y + pos.y;
                objInfo[i].pos.z = pos.z;
                // Width is doubled, scaled and padded by 3 in both branches; the left and right
                // pieces are also raised by 5.
                if (objInfo[i].linepath != resPath + "note/other/left" && objInfo[i].linepath != resPath + "note/other/right")
                {
                    objInfo[i].realWidth = objInfo[i].width * 2 * ratio + 3;
                }
                else
                {
                    objInfo[i].realWidth = objInfo[i].width * 2 * ratio + 3; ;
                    objInfo[i].pos.y += 5;
                }
            }
        }
    }
    #endregion
}
