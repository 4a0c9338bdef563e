using UnityEngine;
public class CorrectionInfo
{
    /// <summary>
    /// 课文数据id
    /// </summary>
    public int noteId;
    /// <summary>
    /// Plain pair of note id and time; no conversion of time happens here.
    /// </summary>
    public double time;
}
