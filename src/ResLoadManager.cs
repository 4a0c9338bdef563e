using UnityEngine;

/// <summary>
/// The loading half of ResLoadManager (the rest is in ResLoad.cs). A path cached before comes from
/// ht; otherwise the asset is loaded and CatchAndTips reports a miss or caches it.
/// </summary>
public partial class ResLoadManager {

    /// <summary> 从Resources加载资源 </summary>
    /// <param name="path"> 资源路径 </param>
    /// <param name="isCatch"> 是否缓存</param>
    public T LoadResource<T>(string path, bool isCatch) where T : UnityEngine.Object {
        if (ht.Contains(path))
            return ht[path] as T;
        T TResource = Resources.Load<T>(path);
        CatchAndTips<T>(path, TResource, isCatch);
        return TResource;
    }

    /// <summary> 从assetbundle加载资源 </summary>
    /// <param name="fileName"> 资源名 </param>
    /// <param name="bundle"> 资源包 </param>
    /// <param name="isCatch"> 是否缓存</param>
    public T LoadResource<T>(string fileName, AssetBundle bundle, bool isCatch) where T : UnityEngine.Object {
        if (ht.Contains(fileName))
            return ht[fileName] as T;
        T TResource = bundle.LoadAsset<T>(fileName);
        CatchAndTips<T>(fileName, TResource, isCatch);
        return TResource;
    }
}
