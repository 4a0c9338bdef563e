/// <summary>
/// 简谱的种类
/// </summary>
enum NumberType
{
    /// <summary>
    /// This enum is internal, unlike the others here; its values run 0 to 2.
    /// </summary>
    one = 0,       //基础简谱
    five = 1,      //变化简谱
    ten = 2,      //十级的简谱
}
