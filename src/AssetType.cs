/// <summary>
/// 资源类型
/// </summary>
public enum AssetType
{
    /// <summary>
    /// Values are implicit 0 to 2, and GameObject is the default.
    /// </summary>
    GameObject,         //游戏物体

    Animation,          //动画

    NormalPicture,     //普通图片


}
