// Stand-in for the Aliyun OSS SDK's Aliyun.OSS.Common types: ClientConfiguration and OssException.
using System;

namespace Aliyun.OSS.Common
{
    public class ClientConfiguration
    {
        public int ConnectionTimeout { get; set; }
    }

    /// <summary>What the SDK throws for a failed request; ErrorCode is the OSS error code (NoSuchKey, NoSuchBucket).</summary>
    public class OssException : Exception
    {
        public OssException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; private set; }
    }
}
