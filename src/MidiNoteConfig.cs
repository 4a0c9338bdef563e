/*
 * Shared layout constants for drawing drum scores: rest and note vertical offsets, picture and
 * number sizes, beat tolerances, note display lengths and the x and y ranges of score lines.
 */
using UnityEngine;
/// <summary>
/// 音符的必要参数
/// </summary>
public class MidiNoteConfig
{
    //------------休止符的坐标----------------//
    public const float oneRestY = 8;
    public const float twoRestY = 0f;
    public const float oneQARestY = 5f;
    public const float twoRestY1 = -33.5f;
    public const float twoQAResY = -50f;

    //------------连线的大小------------------//
    public const float startValue = 2;
    public const float endValue = 3;
    //图片大小
    public const float pictureH = 58f;
    public const float pictureW = 42.5f;
    //数字大小
    public const float numberH = 32f;

    /// <summary>
    /// 一拍的时间误差值
    /// </summary>
    public const float setMinValue = 10;
    public const float setErrorValue = 5;
    //音符所显示的时间长度
    public const float length1 = 26;
    public const float length2 = 14;
    public const float length4 = 7;
    public const float length8 = 4;
    public const float length81 = 5;//12拍的音符
    public const float length16 = 2;
    public const float length161 = 3;//6拍的八分音符
    public const float length32 = 2;
    public const float lengthB3 = 5;//8拍三连音

    public const float length3 = 3;
    public const float length5 = 2;
    public const float length6 = 2;//短线
    public const float length7 = 2;//短线
    /// <summary>
    /// Unlike the const values, multiple is static and writable at runtime; the const values are
    /// compiled into their callers.
    /// </summary>
    public static float multiple = 2;//一倍的长度
    //每个音符的纵坐标
    public static float[,] noteYPos = new float[,]{
            //one 
			{ 42.5f,-33.5f,0,-16.5f,17,8.5f,-17.5f,34,50.5f,34,34,-34.5f,-51.5f},
            //two
            { 34,-50.5f,0,-33.5f,17,8.5f,-34.5f,37,50.5f,34,34,-51.5f,-68.5f },
            //other
            { 45.5f,-33.5f,0,-16.5f,17,8.5f,-17.5f,34,39.5f,25.5f,25.5f,-34.5f,-51.5f },
            //其他乐器
            { 39.5f,-42,-8.5f,-25,17,0,-26,34,42.5f,34,34,-42,-51.5f },
            { 25.5f,-33.5f,-8.5f,-25,34,17,-34.5f,25.5f,39.5f,25.5f,25.5f,-42,-51.5f}};
    //鼓谱的起始位置和结束位置
    public static float[] drumPosXS = new float[] { -845f ,-845f,-845f};
    /// <summary>
    /// Three parallel entries for start x, end x and y; all three share the same x span and differ
    /// only in y.
    /// </summary>
    public static float[] drumPosXE = new float[] { 910f ,910f,910f};
    public static float[] drumPosY = new float[]{ 300f ,70f ,-160f };
	//前面的
	public static float[] improvePosXS = new float[] { -910f, 20 };
	/// <summary>
	/// Two segments side by side at one height, the second starting right after the first ends.
	/// </summary>
	public static float[] improvePosXE = new float[] { 10f, 986 };
	public static float[] improvePosY = new float[] { -23,-23};
	//后面的
	public static float[] basePosXS = new float[]{ -810f , 40 };
	/// <summary>
	/// Two adjoining segments: the first ends at 40, where the second begins.
	/// </summary>
	public static float[] basePosXE = new float[]{ 40, 890f };
	public static float[] basePosY = new float[]{ 0, 0 };
}
