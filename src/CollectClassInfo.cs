/*
 * Pairs a collection class's display name with its numeric id.
 */
using UnityEngine;
public class CollectClassInfo
{
    public string collectClassName;
    public int collectClassId;
}
