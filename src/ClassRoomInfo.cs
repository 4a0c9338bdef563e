/*
 * Holds four strings. Init sets all of them to string.Empty rather than null, so code that checks
 * after a reset sees empty strings, not null.
 */
using UnityEngine;

[SerializeField]
public class ClassRoomInfo
{
    public string classNumber;
    public string teacherName;
    public string teacherToken; //课堂暂停标识
    public string ipAdd;

    public void Init()
    {
        classNumber = string.Empty;
        teacherName = string.Empty;
        teacherToken = string.Empty;
        ipAdd = string.Empty;
    }
}
