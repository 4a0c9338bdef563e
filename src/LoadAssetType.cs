/// <summary>
/// 加载资源类型
/// </summary>
public enum LoadAssetType
{
    /// <summary>
    /// Values are 0 and 1; LoadType has the same members but numbers them from 1.
    /// </summary>
    resourse,
    assetbundle,
}
