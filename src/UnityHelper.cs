/*
 * Static helpers that find descendant transforms by name, fetch or replace a component on such a
 * descendant, and parent a UI transform with its local position, rotation and scale reset. Both
 * component helpers locate their node through FindChildNode.
 */
using UnityEngine;

public class UnityHelper : MonoBehaviour {


    /// <summary>
    /// 根据子节点名字返回子物体
    /// </summary>
    /// <param name="obj">父物体</param>
    /// <param name="chiildName">子物节点名字</param>
    /// <returns>子物体</returns>
    public static Transform FindChildNode(GameObject obj, string chiildName) {
        Transform searchTrans = null;
        // Transform.Find checks direct children first. Only when that fails does the search
        // recurse depth-first into each child in order, returning the first match or null.
        searchTrans = obj.transform.Find(chiildName);
        if (searchTrans == null) {
            foreach (Transform tr in obj.transform) {
                searchTrans = FindChildNode(tr.gameObject, chiildName);
                if (searchTrans != null) {
                    return searchTrans;
                }
            }
        }
        return searchTrans;
    }

    /// <summary>
    /// 根据子节点名字返回子物体的某个脚本
    /// </summary>
    /// <param name="obj">父物体</param>
    /// <param name="childName">子物节点名字</param>
    /// <returns>子物体的某个脚本组件</returns>
    public static T GetChildNodeComponet<T>(GameObject obj, string childName)
        where T : Component {
        Transform searchTrans = null;
        searchTrans = FindChildNode(obj, childName);
        if (searchTrans != null) {
            return searchTrans.gameObject.GetComponent<T>();
        }
        return null;
    }

    /// <summary>
    /// 添加或新建不存在子物体的某个组件(如果已经存在就销毁重建)
    /// </summary>
    /// <typeparam name="T">组件类型</typeparam>
    /// <param name="goParent">父对象</param>
    /// <param name="childName">子物体</param>
    /// <returns>组件</returns>
    public static T AddChildNodeCompnent<T>(GameObject goParent, string childName) where T : Component {
        Transform searchTrans = null;
        searchTrans = FindChildNode(goParent, childName);
        if (searchTrans != null) {
            T[] destroyComponent = searchTrans.GetComponents<T>();
            for (int i = 0; i < destroyComponent.Length; i++) {
                if (destroyComponent[i] != null) {
                    // Destroy takes effect later in the frame, so the old components still exist
                    // when the new one is added below. The method returns null when the node is
                    // not found.
                    Destroy(destroyComponent[i]);
                }
            }
            return searchTrans.gameObject.AddComponent<T>();
        }
        return null;
    }

    /// <summary>
    /// 设定UI元素为同级节点
    /// </summary>
    /// <param name="parents">父节点</param>
    /// <param name="child">子节点</param>
    public static void AddParentNode(Transform parents, Transform child) {
        // With worldPositionStays false plus these resets, the child sits at the parent's origin
        // with unit scale and no rotation.
        child.SetParent(parents, false);
        child.localPosition = Vector3.zero;
        child.localScale = Vector3.one;
        child.localEulerAngles = Vector3.zero;
    }
}
