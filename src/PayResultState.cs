/// <summary>
/// 支付宝的支付状态
/// </summary>
public enum PayResultState
{
    /// <summary>
    /// Succeed is 0, while Fail and Cancel are negative.
    /// </summary>
    Succeed = 0,
    Fail = -1,
    Cancel = -2,
}
