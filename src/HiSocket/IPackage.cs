using HiFramework;
using System;

namespace HiSocket
{
    /// <summary>
    ///     Tcp 粘包处理器
    /// </summary>
    public interface IPackage
    {
        /// <summary>
        ///     解包
        /// </summary>
        /// <param name="source"></param>
        /// <param name="unpackedHandler"></param>
        void Unpack(IByteArray source, Action<byte[]> unpackedHandler);

        /// <summary>
        ///     装包
        /// </summary>
        /// <param name="source"></param>
        /// <param name="packedHandler"></param>
        void Pack(IByteArray source, Action<byte[]> packedHandler);
    }
}
