/// <summary>
/// 图片状态，存于 VideoClassInfo.isUpdate（默认 1 为需要下载）
/// </summary>
public enum PictureState
{
    download = 0,       //本地已有图片
}
