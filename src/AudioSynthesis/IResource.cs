/*
 * A named resource with read, write and delete permission checks, plus stream opening and
 * deletion.
 */
using System.IO;
using UnityEngine;

namespace AudioSynthesis
{
    public interface IResource
    {
        bool ReadAllowed();
        bool WriteAllowed();
        bool DeleteAllowed();
        string GetName();
        Stream OpenResourceForRead();
        Stream OpenResourceForWrite();
        void DeleteResource();
    }
}
