/*
 * Holds three ints and two strings and has no methods, so each field starts at 0 or null.
 */
using UnityEngine;

[SerializeField]
public class ABSongInfo
{
    public int startNumber;
    public int endNumber;
    public int sendNumber;
    public string classNumber;
    public string token;
}
