/// <summary>
/// Holds one score upload. type starts at 2, and Init resets every other field but leaves type as
/// it is.
/// </summary>
public class UploadClassScore
{
    public string classNumber;
    public string token;
    public string name;
    public string account;
    public int score;
    public int type = 2;

    public void Init()
    {
        classNumber = string.Empty;
        token = string.Empty;
        name = string.Empty;
        account = string.Empty;
        score = 0;
    }
}
