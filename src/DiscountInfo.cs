using UnityEngine;
/// <summary>
/// 学生端拥有优惠码列表
/// </summary>
public class DiscountInfo
{
    //优惠码使用范围
    public string useRange;

    //使用时间年月日
    public string timeout;

    //剩余时间天数
    public string residuetime;

    //优惠码
    public string number;

    //优惠码id
    public int discountId;
    /// <summary>
    /// 来源类型 1 暂时只有1 普通优惠码
    /// </summary>
    public int type = 1;
}
