/*
 * Plain id and name pair for one item inside an LDCourseInfo course list.
 */
using UnityEngine;

[SerializeField]
public class LDCourseItem
{

    public int itemId;
    public string itemName;
}
