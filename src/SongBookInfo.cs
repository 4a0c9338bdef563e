/*
 * Holds a song type's id, name and state code as auto-properties.
 */
using UnityEngine;

[SerializeField]
public class SongBookInfo
{
    public int songTypeId { get; set; }
    public string songTypeName { get; set; }
    public int songState { get; set; }
}
