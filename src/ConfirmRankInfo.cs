/*
 * Holds one ranking entry as auto-properties.
 */
using UnityEngine;

[SerializeField]
public class ConfirmRankInfo
{
    //当前排行
    public int rank { get; set; }
    //得分
    public int score { get; set; }
    //累积时长
    public string token { get; set; }
    //挑战次数/累积时长
    public int customNum { get; set; }
    //用户名称
    public string userName { get; set; }
    //头像路径
    public string headNumber { get; set; }
    //等级
    public int level { get; set; }

    /// <summary>
    /// Sets rank, score and customNum to -1 to mark them unset and empties both name strings. token
    /// and level are not touched, so they keep their earlier values.
    /// </summary>
    public void Init()
    {
        rank = -1;
        score = -1;
        customNum = -1;
        userName = string.Empty;
        headNumber = string.Empty;
    }
}
