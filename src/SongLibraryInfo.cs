/*
 * Plain data holder pairing a song type's id and name with a state integer.
 */
using UnityEngine;

[SerializeField]
public class SongLibraryInfo
{
    public SongLibraryInfo() { }
    public int songTypeId { get; set; }
    public string songTypeName { get; set; }
    public int songState { get; set; }
}
