/*
 * Holds one record entry, with the score and pass flag as strings and the hit counts as ints.
 */
using UnityEngine;

[SerializeField]
public class ConfirmRecordInfo
{   
    //记录ID
    public int recordNum { get; set; }
    //记录名称
    public string recordName { get; set; }
    //挑战时间
    public string recordDate { get; set; }
    //分数记录
    public string recordScore { get; set; }
    //MISS记录
    public int miss { get; set; }
    //PERFECT记录
    public int perfect { get; set; }
    //是否已通过歌曲
    public string isPass { get; set; }

    /// <summary>
    /// Resets all seven properties, using 0 for the ints, while most other Init methods here use -1
    /// for that.
    /// </summary>
    public void Init()
    {
        recordNum = 0;
        recordName = string.Empty;
        recordDate = string.Empty;
        recordScore = string.Empty;
        miss = 0;
        perfect = 0;
        isPass = string.Empty;
    }
}
