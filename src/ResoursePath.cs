/*
 * Holds paths relative to a Resources folder for use with Resources.Load, as AudioManager does
 * with Audio_BGM. The image paths are built from Image_Root at compile time, e.g. Image_Rank is
 * Image/Rank/.
 */
using UnityEngine;

public class ResoursePath
{
    /// <summary>
    /// The only non-const entry, so the drum prefab folder can be changed at run time.
    /// </summary>
    public static string Prefab_Drum = "Drum/1/";
    public const string Prefab_DrumRoot = "Drum/";
    public const string Prefab_Fruits = "moddle/";
    public const string Prefab_Data = "PrefabData/";
    public const string Prefab_Button = "Button/";
    public const string Image_Root = "Image/";
    public const string Image_Rank = Image_Root + "Rank/";
    public const string Image_HomeWork = Image_Root + "Homework/";
    public const string Image_BG = Image_Root + "BG/";
    public const string Image_Title = Image_Root + "Title/";
    public const string Image_Shop = Image_Root + "Shop/";
    public const string Image_HeadImage = Image_Root + "Head/";
    public const string Image_PK = Image_Root + "PK/";
    public const string Image_GameEnd = Image_Root + "GameEnd/";
    public const string Audio_BGM = "Audio/common/BGM";
    public const string Audio_GameOver = "Audio/common/GameOver";
    public const string Audio_PKBGM = "Audio/common/PKBGM";
    public const string Audio_LevelModeLose = "Audio/LevelMode/Lose";
    public const string Audio_LevelModeWin = "Audio/LevelMode/Win";
    public const string Audio_LevelModeBGM = "Audio/LevelMode/BGM";
    
}
