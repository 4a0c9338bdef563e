/*
 * Shared song entry with author, taste and drum states, difficulty and state.
 */
using System.Runtime.CompilerServices;

public class ShareSongInfo
{
	public int songId;

	public string songName;

	public string authorName;

	public int tasteState;

	public int drumState;

	public int songDifficulty;

	public int state;
}
