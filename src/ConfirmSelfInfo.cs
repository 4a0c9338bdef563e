using UnityEngine;

/// <summary>
/// The current player's figures for one song, held in public fields. There is no reset method.
/// </summary>
[SerializeField]
public class ConfirmSelfInfo
{
    //当前歌曲得分
    public int score;
    //当前挑战失败次数
    public int customLose;
    //当前歌曲排名
    public int rank;
    //当前歌曲挑战次数
    public int customNum;
    //当前歌曲成功次数
    public int customSuccess;
    //用户名称
    public string userName;
    //当前歌曲挑战总次数
    public int customTotal;
    //头像
    public string headNumber;
    //累积时间
    public string token;
}
