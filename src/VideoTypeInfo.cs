/// <summary>
/// Holds one video type's id, state, name and cover. LoadRankPic uses videoTypeId as the cache key
/// and videoTypeCover as the download URL, and Init marks the entry unset with -1 and empty
/// strings.
/// </summary>
public class VideoTypeInfo
{
    public int videoTypeId;
    public int videoTypeState;
    public string videoTypeName;
    public string videoTypeCover;

    public void Init()
    {
        videoTypeId = -1;
        videoTypeState = -1;
        videoTypeName = string.Empty;
        videoTypeCover = string.Empty;
    }
}
