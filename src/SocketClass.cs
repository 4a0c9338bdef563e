/*
 * Plain message data: class session details, and the type and info pair that GameNet serializes
 * for its type-10 disconnect notices.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[SerializeField]
public class SocketClassInfo
{
    public string token;
    public string classNumber;
    public string name;
    public int type = 2;

    public void Init()
    {
        token = string.Empty;
        classNumber = string.Empty;
    }
}

[SerializeField]
public class SocketInfo
{
    public int type;
    public string info;
}
