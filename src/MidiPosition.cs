/// <summary>
/// Static layout constants for a drum score: per-line start and end X and Y arrays, staff line Y
/// values, vertical offsets for notes and rests by drum, bar spacing and note length units.
/// MusicScoreAnalysis uses minRatio, permissError and barBeginDistance to break bars into lines.
/// </summary>
public class MidiPosition {
    /// <summary>
    /// Read cyclically per line through GetLineXYPos, index 0 serves odd lines and index 1 even
    /// lines; here both span -845 to 910 (width 1755) and differ only in Y.
    /// </summary>
    public static float[] XStartPositionPro = { -845, -845 };
    public static float[] XEndPostionPro = { 910, 910 };
    public static float[] YPostionPro = { 300, 70 };

    /// <summary>
    /// These lines sit side by side: the first spans -820 to -36, the second 100 to 884, both at Y
    /// -23.
    /// </summary>
    public static float[] XStartPositionAni = { -820f, 100 };
    public static float[] XEndPostionPAni = { -36, 884 };
    public static float[] YPostionAni = { -23, -23 };

    public static float firstLineY = 316;
    public static float twoLineY = 80f;
    public static float threeLineY = -210;
    public static float fourLineY = -446;

    public static float setHeight = 2;
    /// <summary>
    /// Equals barEndPosX minus barBeginPosX: 800 - (-740) = 1540.
    /// </summary>
    public const float totalLineDistance = 1540f;

    public const float barBeginPosX = -740;
    public const float barEndPosX = 800;

    public const float noteHeight = 58;
    public const float noteWidth = 42.5f;
    public const float numberHeight = 32f;

    public const float snareY = 0;
    public const float tom1Y = 17f;
    public const float tom2Y = 8.5f;
    public const float tom3Y = -17.5f;
    public const float kickY = -16.5f;

    public const float hihatY = -33.5f;
    public const float oneKickY = -34.5f;
    public const float oneHihatY = -51.5f;
    public const float openHihatY = 34f;
    public const float closeHihatY = 34f;

    public const float crashY = 42.5f;
    public const float crash2Y = 56.5f;
    public const float rideY = 34f;

    public const float wholeRestY = 8f;
    public const float upHalfRestY = 0f;
    public const float upQuarterAfterRestY = 5;

    public const float downHalfRestY = -33.5f;
    public const float downQuarterAfterResY = -50;
    //Bar 
    public const float barBeginDistance = 2;
    public const float barEndDistance = 4;

    /// <summary>
    /// A line closes once its width per used unit drops below minRatio + permissError, that is 15.
    /// </summary>
    public const float minRatio = 10;
    public const float permissError = 5;
    #region note 
    /// <summary>
    /// Lengths halve with each note value, from 32 for note1 down to 2 for note16; note81 and
    /// note161 are 1.5 times note8 and note16.
    /// </summary>
    public const float note1 = 32;
    public const float note2 = 16;
    public const float note4 = 8;
    public const float note8 = 4;
    public const float note81 = 6;
    public const float note16 = 2;
    public const float note161 = 3;
    public const float note32 = 2;
    public const float noteB3 = 6;
    public const float note3 = 3;
    public const float note5 = 2;
    public const float note6 = 1.5f;
    public const float note7 = 1.5f;
    #endregion
}
