/// <summary>
/// Voucher entry. prizeState is held as a string, and there is no reset method.
/// </summary>
public class ConfirmPrizeInfo
{
    //代金券名称
    public string prizeName;
    //领取时间
    public string prizeDate;
    //状态
    public string prizeState;
}
