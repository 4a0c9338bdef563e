/// <summary>
/// 会员提示
/// </summary>
public enum VipTipsName
{
    /// <summary>
    /// buyVip is 0 and remainTime is 1; both values are implicit.
    /// </summary>
    buyVip,               //没有开通会员，请开通会员后使用
    remainTime,           //会员剩余xx天，会员即将到期，记得续费哦
}
