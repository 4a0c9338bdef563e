/*
 * Holds the OSS connection settings: endpoint, upload root, bucket name, access key fields, and a
 * local root taken from the process's current directory. GetClientConfiguration returns a fresh
 * configuration with ConnectionTimeout set to 10000 each time it is called.
 */
using Aliyun.OSS.Common;
using System;

public class AliYunConfig
{
	public const string Endpoint = "https://oss-cn-hangzhou.aliyuncs.com";

	public const string upLoadRoot = "MidaFenDaRen/";

	public const string BucketName = "lvdongdaren2";

	public static string AccessKeyId = "%aliyun.AccessKeyId%";

	public static string AccessKeySecret = "%aliyun.AccessKeySecret%";

	public static string localFileRoot = Environment.CurrentDirectory;

	public static ClientConfiguration GetClientConfiguration()
	{
		return new ClientConfiguration
		{
			ConnectionTimeout = 10000
		};
	}
}
