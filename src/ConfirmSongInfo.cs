/*
 * Holds the result of one song attempt: counts and ranks as ints, pass and reward flags as bools,
 * and isExistence as a string.
 */
using UnityEngine;

[SerializeField]
public class ConfirmSongInfo
{   
    //当前歌曲得分
    public int score { get; set; }
    //学习记录ID
    public string studyRecordId { get; set; }
    //总分
    public int totalScore { get; set; }
    //perfect
    public int perfect { get; set; }
    //good
    public int good { get; set; }
    //miss
    public int miss { get; set; }
    //当前combo
    public int maxCombo { get; set; }
    //是否通过
    public bool isPass { get; set; }
    //是否领取奖励
    public bool isGetGift { get; set; }
    //是否领取代金券
    public bool isGetPrize { get; set; }
    //是否超过上一次记录
    public string isExistence { get; set; }
    //当前排名
    public int myRank { get; set; }
    //需超越人数
    public int excessNum { get; set; }
    //下一首歌曲的url
    public string url { get; set; }

    /// <summary>
    /// Zeroes the ints, clears isPass and isGetGift, and empties the strings. isGetPrize is the one
    /// property not reset, so it keeps its earlier value.
    /// </summary>
    public void Init()
    {
        score = 0;
        studyRecordId = string.Empty;
        totalScore = 0;
        miss = 0;
        maxCombo = 0;
        perfect = 0;
        good = 0;
        isPass = false;
        isGetGift = false;
        isExistence = string.Empty;
        myRank = 0;
        excessNum = 0;
        url = string.Empty;
    }
}
