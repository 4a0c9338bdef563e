/*
 * Holds certificate values as strings, all starting null, and two int codes starting at 0. The
 * type field's comment names only the values 1 and 2.
 */
using UnityEngine;

[SerializeField]
public class CertificateInfo
{
    //证书ID
    public string certificateId = null;
    //获得时间
    public string getTime = null;
    //获得日期
    public string getDate = null;
    //证书名称
    public string certificateName = null;
    //证书编号
    public string certificateNumber = null;
    //证书类型
    public int certificateType = 0;
    //1为证书库，2为我的证书
    public int type = 0;
}
