/*
 * Holds one song entry as a mix of int and string fields.
 */
using UnityEngine;

[SerializeField]
public class ClassSongInfo
{
    public int index;
    public int songId;
    public string songName;
    public int songSpeed;
    public int studyType;
    public int isProfess;
    /// <summary>
    /// Resets every field except isProfess, which keeps whatever value it had before.
    /// </summary>
    public void Init()
    {
        index = 0;
        songId = 0;
        songName = string.Empty;
        songSpeed = 0;
        studyType = 0;
    }
}
