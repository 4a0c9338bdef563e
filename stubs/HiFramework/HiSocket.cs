// Stand-in for HiSocket's byte buffer (IByteArray/ByteArray) and IConnection, as src/GameNet.cs and src/HiSocket name them.
using System.Collections.Generic;

namespace HiSocket
{
    /// <summary>A byte queue: Write appends, Read takes from the head, Insert puts bytes back.</summary>
    public interface IByteArray
    {
        int Length { get; }

        void Write(byte[] bytes);

        /// <summary>Removes and returns the first <paramref name="length"/> bytes.</summary>
        byte[] Read(int length);

        void Insert(int index, byte[] bytes);
    }

    public class ByteArray : IByteArray
    {
        private readonly List<byte> bytes = new List<byte>();

        public int Length
        {
            get { return bytes.Count; }
        }

        public void Write(byte[] data)
        {
            bytes.AddRange(data);
        }

        public byte[] Read(int length)
        {
            byte[] result = bytes.GetRange(0, length).ToArray();
            bytes.RemoveRange(0, length);
            return result;
        }

        public void Insert(int index, byte[] data)
        {
            bytes.InsertRange(index, data);
        }
    }

    /// <summary>A connection that plug-ins (IPlugin) attach to; nothing calls its members.</summary>
    public interface IConnection
    {
    }
}
