/// <summary>
/// Homework song settings; unless set, studyMode starts at 1, conditions at 3 and conditionNumber
/// at 95.
/// </summary>
public class TeahomeworkSongInfo
{
	public int score;

	public string songName;

	public int songId;

	public int professModeState;

	public int speed;

	public int studyMode = 1;

	public int conditions = 3;

	public int conditionNumber = 95;
}
