// Stand-in for tar-cs (namespace tar_cs): reads the entries of a tar stream one by one through
// SharpZipLib's TarInputStream. SharpZipLib applies PAX "path" records and GNU long names to the
// entry that follows them, so entries of type PaxExtendedHeader and LongName never come out of
// this reader; FileName is already the long name.
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;

namespace tar_cs
{
    /// <summary>The tar type flag of an entry.</summary>
    public enum EntryType : byte
    {
        File = 0x30,
        Directory = 0x35,
        LongName = 0x4C,
        PaxExtendedHeader = 0x78
    }

    public interface ITarHeader
    {
        string FileName { get; }
        EntryType EntryType { get; }
    }

    /// <summary>
    /// Reads an uncompressed tar stream; the caller owns the stream.
    /// </summary>
    public class TarReader
    {
        private readonly TarInputStream _tar;
        private bool _dataPending;

        public TarReader(Stream tarredData)
        {
            _tar = new TarInputStream(tarredData, Encoding.UTF8) { IsStreamOwner = false };
        }

        public ITarHeader FileInfo { get; private set; }

        /// <summary>
        /// Moves to the next entry; returns false at the end of the archive. The data of the
        /// current entry must have been read with Read unless skipData is true.
        /// </summary>
        public bool MoveNext(bool skipData)
        {
            if (_dataPending && !skipData)
                throw new InvalidOperationException("The data of the current entry was not read; pass skipData to skip it.");

            var entry = _tar.GetNextEntry();
            if (entry == null)
            {
                FileInfo = null;
                return false;
            }

            FileInfo = new Header(entry);
            _dataPending = entry.Size > 0;
            return true;
        }

        /// <summary>Copies the data of the current entry to the destination.</summary>
        public void Read(Stream dataDestination)
        {
            _tar.CopyEntryContents(dataDestination);
            _dataPending = false;
        }

        private class Header : ITarHeader
        {
            public Header(TarEntry entry)
            {
                FileName = entry.Name;
                // An old-style regular file has type flag 0 instead of '0'.
                EntryType = entry.TarHeader.TypeFlag == 0 ? EntryType.File : (EntryType)entry.TarHeader.TypeFlag;
            }

            public string FileName { get; }
            public EntryType EntryType { get; }
        }
    }
}
