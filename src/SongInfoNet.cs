/*
 * Holds one song entry as auto-properties. isCollect is a string, while the two mode states, level
 * and difficulty are int codes with no reset method.
 */
using UnityEngine;

[SerializeField]
public class SongInfoNet
{
    public int upLevelId { get; set; }
    public int songId { get; set; }
    public string songName { get; set; }
    public string isCollect { get; set; }
    public int fruitModeState { get; set; }
    public int professModeState { get; set; }
    /// <summary>
    /// 歌库展示界面歌曲等级
    /// </summary>
    public int songLevel { get; set; }                      //等级
    /// <summary>
    /// 难度标识
    /// </summary>
    public int songDifficulty { get; set; }                 //难度
}
