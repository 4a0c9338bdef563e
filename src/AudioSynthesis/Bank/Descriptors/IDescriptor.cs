using System.IO;

namespace AudioSynthesis.Bank.Descriptors
{
    public interface IDescriptor
    {
        /// <summary>
        /// Parses from text tokens and, unlike the binary overload, returns no byte count.
        /// </summary>
        void Read(string[] description);
        //reads a descriptor from the passed in binary reader
        //it returns the number of bytes read
        int Read(BinaryReader reader);
        //writes a descriptor with the passed in binary writer
        //it returns the number of bytes written
        int Write(BinaryWriter writer);
    }
}
