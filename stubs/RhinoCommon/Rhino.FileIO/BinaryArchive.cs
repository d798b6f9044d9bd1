// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.FileIO.BinaryArchiveWriter,
// BinaryArchiveReader, FileReadOptions and FileWriteOptions.
using System.Collections.Generic;

namespace Rhino.FileIO
{
    /// <summary>The plug-in's part of a 3dm file being written: the strings it writes are kept in order.</summary>
    public class BinaryArchiveWriter
    {
        internal BinaryArchiveWriter()
        {
        }

        internal List<string> Strings { get; } = new List<string>();

        public void WriteString(string value) => Strings.Add(value);
    }

    /// <summary>The plug-in's part of a 3dm file being read: gives back the written strings in order.</summary>
    public class BinaryArchiveReader
    {
        readonly Queue<string> strings;

        internal BinaryArchiveReader(IEnumerable<string> strings)
        {
            this.strings = new Queue<string>(strings);
        }

        /// <summary>The next string; null when all have been read.</summary>
        public string ReadString() => strings.Count > 0 ? strings.Dequeue() : null;
    }

    public class FileReadOptions
    {
        internal FileReadOptions()
        {
        }
    }

    public class FileWriteOptions
    {
        internal FileWriteOptions()
        {
        }
    }
}
