/// <summary>
/// Holds one video's id, state, name and cover string. Init sets both ints to -1 and both strings
/// to empty, marking the entry unset.
/// </summary>
public class VideoInfo
{
    public int videoId;
    public int videoState;
    public string videoName;
    public string videoCover;

    public void Init()
    {
        videoId = -1;
        videoState = -1;
        videoName = string.Empty;
        videoCover = string.Empty;
    }
}
