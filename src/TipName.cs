/// <summary>
/// 小提示
/// </summary>
public enum TipName
{
    /// <summary>
    /// Values are implicit from 0, so acountDelete is 0; inserting or reordering members renumbers
    /// every later tip and any stored value.
    /// </summary>
    acountDelete,             // 账号已被删除，请联系管理员
    accountError,             // 账号或者密码错误
    accountExp,               // 账号异常
    deviceClose,              // 设备已关闭
    deviceNotAdd,             // 该设备暂时不可添加，请联系管理员
    deviceTimeout,            // 设备已经失效
    internetExp,              // 网络异常，请稍后再试
    lessMoney,                // 币余额不足
    organizationError,        // 账户异常
    otherLogin,               // 该账户在其它地方登录
    requestTimeout,           // 请求超时
    serverExp,                // 服务器异常
    teacherAccount,           // 该账号不允许登录
    /// <summary>
    /// Numbering example: integral is 13, and limitTip, the last member, is 25.
    /// </summary>
    integral,                 // 积分+
    level,                    // 晋级成功
    midafenCoin,               // 币+
    register,                 // 注册成功
    formalStudent,            // 转正成功
    courseNotOpen,            //（更好的学习、及时的交流）课程还没有开始，微信公众号上可以跟老师进行约课                     
    soundTips,                // 音源过大，请联系管理员修改
    midiDeviceExp,            // 鼓设备连接异常
    correctTip,               // 解析出现问题，请联系管理员修改
    bluetoothPlatform,         // 平台不支持蓝牙功能
    bluetoothMidi,             // 白名单内设备不支持蓝牙
    bluetoothConnect,          // 作业中不支持重连设备
    limitTip,                    // 资源需求过大
}
