using UnityEngine;

/// <summary>
/// Shared UI colours and file name parts; colour channels are 0–1 floats.
/// </summary>
public class MacroPara {
	/// <summary>
	/// 他人排名颜色
	/// </summary>
	public static Color RankOtherColor = new Color(1f, 1f, 0.9490196f);

	/// <summary>
	/// 自己排名颜色
	/// </summary>
	public static Color RankSelfColor = new Color(1f, 0.96862745f, 0.36078432f);


	/// <summary>
	/// 按钮播放
	/// </summary>
	public static Color SongOnColor = new Color(0.98039216f, 0.99215686f, 0.8862745f, 1f);

	/// <summary>
	/// 按钮未播放
	/// </summary>
	public static Color SongOffColor = new Color(0.7137255f, 0.28627452f, 0.28235295f, 1f);

	/// <summary>
	/// 等级按钮播放
	/// </summary>
	public static Color LevelOnColor = new Color(0.8392157f, 0.35686275f, 0f, 1f);

	/// <summary>
	/// 等级按钮未播放
	/// </summary>
	public static Color LevelOffColor = new Color(0.40784314f, 0.18431373f, 0.5529412f, 1f);
	/// <summary>
	/// 按钮背景颜色
	/// </summary>
	public static Color ButtonColor = new Color(0.8f, 0.8f, 0.8f, 1f);

	/// <summary>
	/// 配置文件后缀
	/// </summary>
	public const string file_mid = ".ldmid";

	/// <summary>
	/// 声音后缀
	/// </summary>
	public const string file_ogg = ".ogg";

	/// <summary>
	/// 文件路径头
	/// </summary>
	public const string file_head = "file://";
}
