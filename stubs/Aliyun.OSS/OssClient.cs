// Stand-in for the Aliyun OSS SDK's OssClient and its object types: reads objects from a local folder instead of the cloud.
// The folder: environment variable OSS_STUB_ROOT if set, otherwise stubs/Aliyun.OSS/cloud (its absolute path
// is baked into this assembly at build time, see Aliyun.OSS.csproj). Object <bucket>/<key> is the file
// <folder>/<bucket>/<key>. The endpoint and the keys are ignored; any key is accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Aliyun.OSS.Common;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string root;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, ClientConfiguration configuration)
        {
            root = Environment.GetEnvironmentVariable("OSS_STUB_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = typeof(OssClient).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                    .First(a => a.Key == "OssStubRoot").Value;
            }
        }

        /// <summary>Throws OssException NoSuchBucket / NoSuchKey as the SDK does for a missing bucket or object.</summary>
        public OssObject GetObject(string bucketName, string key)
        {
            string path = Path.Combine(BucketFolder(bucketName), key);
            if (!File.Exists(path))
            {
                throw new OssException("NoSuchKey", "The specified key does not exist.");
            }
            return new OssObject(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        public bool DoesObjectExist(string bucketName, string key)
        {
            return File.Exists(Path.Combine(BucketFolder(bucketName), key));
        }

        /// <summary>Lists the keys under Prefix after Marker, in key order, all in one page.</summary>
        public ObjectListing ListObjects(ListObjectsRequest request)
        {
            string folder = BucketFolder(request.BucketName);
            string prefix = request.Prefix ?? string.Empty;
            string marker = request.Marker ?? string.Empty;
            List<OssObjectSummary> summaries = new List<OssObjectSummary>();
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                string key = Path.GetRelativePath(folder, file).Replace(Path.DirectorySeparatorChar, '/');
                if (key.StartsWith(prefix, StringComparison.Ordinal) && string.CompareOrdinal(key, marker) > 0)
                {
                    summaries.Add(new OssObjectSummary
                    {
                        Key = key,
                        ETag = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))),
                        Size = new FileInfo(file).Length
                    });
                }
            }
            summaries.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key));
            return new ObjectListing { ObjectSummaries = summaries, NextMarker = null, IsTruncated = false };
        }

        private string BucketFolder(string bucketName)
        {
            string folder = Path.Combine(root, bucketName);
            if (!Directory.Exists(folder))
            {
                throw new OssException("NoSuchBucket", "The specified bucket does not exist.");
            }
            return folder;
        }
    }

    public class OssObject : IDisposable
    {
        internal OssObject(Stream content)
        {
            Content = content;
            Metadata = new ObjectMetadata { ContentLength = content.Length };
        }

        public Stream Content { get; private set; }

        public ObjectMetadata Metadata { get; private set; }

        public void Dispose()
        {
            Content.Dispose();
        }
    }

    public class ObjectMetadata
    {
        public long ContentLength { get; set; }
    }

    public class ListObjectsRequest
    {
        public ListObjectsRequest(string bucketName)
        {
            BucketName = bucketName;
        }

        public string BucketName { get; private set; }

        public string Prefix { get; set; }

        public string Marker { get; set; }
    }

    public class ObjectListing
    {
        public IEnumerable<OssObjectSummary> ObjectSummaries { get; internal set; }

        public string NextMarker { get; internal set; }

        public bool IsTruncated { get; internal set; }
    }

    public class OssObjectSummary
    {
        public string Key { get; internal set; }

        public string ETag { get; internal set; }

        public long Size { get; internal set; }
    }
}
