/// <summary>
/// 资源包
/// </summary>
public enum AssetBundleName
{
    /// <summary>
    /// none is 0, so it is the default for an unset field.
    /// </summary>
    none = 0,

    androidfruithitanim = 1,        // 水果打击动画

    starboom = 2,                  // 新版水果打击动画
}
