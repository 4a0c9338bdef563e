/// <summary>
/// 预制体加载
/// </summary>
public enum LoadType
{
    /// <summary>
    /// Numbered from 1, unlike LoadAssetType, so zero matches no member.
    /// </summary>
    resources = 1,       //resources 加载
    assetbundle = 2,     //Assetbundle 加载
}
