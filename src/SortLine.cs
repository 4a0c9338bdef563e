using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One laid-out score line: its first bar's index and start time, screen start and end X, Y, scale
/// ratio and its bars. CopySelf copies the fields but shares the same bar list.
/// </summary>
public class SortLine {

    public int barNumber;//该行的开始的小节数
    /// <summary>
    /// CaculateLineMidiInfo sets this to the 1-based line number.
    /// </summary>
    public int index;//该行开始的index
    public float lineRatio;
    public float lineY;
    public float disPlayBarX;//可以叫起始
    public float lineXEndPos;
    public double beginTime;
    public List<BarMidiInfo> info = new List<BarMidiInfo>();

    public SortLine()
    {

    }
    public SortLine CopySelf()
    {
        SortLine oop = new SortLine() {
            info=info,
            barNumber=barNumber,
            index=index,
            lineRatio=lineRatio,
            lineY=lineY,
            disPlayBarX=disPlayBarX,
            beginTime=beginTime,
            lineXEndPos=lineXEndPos
        };
        return oop;
    }
}
