/*
 * Carries a WeChat pay order; WeChatPay sends five of these natively.
 */
using LitJson;
using UnityEngine;

public class WechatPayInfo
{
    public string appid;
    public string noncestr;
    public string package;
    public string sign;
    public string partnerid;
    public string prepayid;
    public string timestamp;
}
