/*
 * Holds a type id, a state code and a name as auto-properties, with no reset method.
 */
using UnityEngine;

[SerializeField]
public class ClassTypeInfo
{   
    public int classTypeId { get; set; }
    public int classTypeState { get; set; }
    public string classTypeName { get; set; }
}
