/*
 * Holds seven Vector3 values and two Colors with no defaults. Each Vector3 starts at zero and each
 * Color starts as (0,0,0,0).
 */
using UnityEngine;

public class IPAInfo
{
    public Vector3 name { get; set; }
    public Vector3 ename { get; set; }
    public Vector3 gender { get; set; }
    public Vector3 engender { get; set; }    
    public Vector3 time { get; set; }  
    public Vector3 number { get; set; }   
    public Vector3 seal { get; set; }
    public Color time_Color { get; set; }
    public Color number_Color { get; set; }
}
