/*
 * Holds an upLevelId and songId pair of ints, nothing else.
 */
using UnityEngine;

[SerializeField]
public class ReturnSongInfo
{
    public int upLevelId;
    public int songId;
}
