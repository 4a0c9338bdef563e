/*
 * Holds seven Vector3 values and two Colors with no defaults, so each Vector3 starts at zero and
 * each Color starts as (0,0,0,0).
 */
using UnityEngine;

public class IPABookPos
{
    public Vector3 name { get; set; }
    public Vector3 ename { get; set; }
    public Vector3 sex { get; set; }
    public Vector3 esex { get; set; }
    public Vector3 time { get; set; }
    public Vector3 bookNumber { get; set; }
    public Vector3 seal { get; set; }
    public Color time_Color { get; set; }
    public Color bookNumber_Color { get; set; }
}
