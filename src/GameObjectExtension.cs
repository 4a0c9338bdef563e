using UnityEngine;

/// <summary>
/// 游戏物体的一些方法的扩展
/// 写一些【sender.mObj.游戏物体方法( )】
/// 【sender.mObj.游戏物体方法( ).游戏物体方法( )】
/// 这样方便写
/// </summary>
public static class GameObjectExtension
{
    /// <summary>
    /// mObj.Show( )打开游戏物体
    /// </summary>
    /// <param name="selfObj"></param>
    public static GameObject Show(this GameObject selfObj)
    {
        // Returns the object so calls can be chained.
        selfObj.SetActive(true);

        return selfObj;
    }

    /// <summary>
    /// mObj.Hide( )隐藏游戏物体
    /// </summary>
    /// <param name="selfObj"></param>
    public static GameObject Hide(this GameObject selfObj)
    {
        selfObj.SetActive(false);

        return selfObj;
    }

    /// <summary>
    /// mObj.Name("名字")设置游戏物体的名字
    /// </summary>
    /// <param name="selfObj">在这里是指mObj这个游戏物体</param>
    /// <param name="name">string类型的游戏物体名字</param>
    public static GameObject Name(this GameObject selfObj, string name)
    {
        selfObj.name = name;

        return selfObj;
    }

    /// <summary>
    /// mObj.Layer(层级)设置游戏物体所属的层级
    /// </summary>
    /// <param name="selfObj">在这里是指mObj这个游戏物体</param>
    /// <param name="layer">游戏物体所属layer</param>
    public static GameObject Layer(this GameObject selfObj, int layer)
    {
        selfObj.layer = layer;

        return selfObj;
    }

    /// <summary>
    /// mObj.DestroySelf()删除游戏物体
    /// </summary>
    /// <param name="selfObj"></param>
    public static void DestroySelf(this GameObject selfObj)
    {
        // Destroy takes effect at the end of the frame, so the object is still usable until then.
        UnityEngine.Object.Destroy(selfObj);
    }

    /// <summary>
    /// mObj.DestroyChild()删除游戏物体的子物体
    /// </summary>
    /// <param name="selfObj"></param>
    public static void DestroyChild(this GameObject selfObj)
    {
        // Destroy is deferred, so childCount does not drop during the loop and each index still
        // points at a child.
        for (int i = 0; i < selfObj.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(selfObj.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// mObj.HideChild( )隐藏游戏物体的子物体
    /// </summary>
    /// <param name="selfObj"></param>
    public static void HideChild(this GameObject selfObj)
    {
        for (int i = 0; i < selfObj.transform.childCount; i++)
        {
            // Only direct children are hidden. Deactivation keeps them in place, so indexes stay
            // valid.
            selfObj.transform.GetChild(i).gameObject.Hide();
        }
    }
}
