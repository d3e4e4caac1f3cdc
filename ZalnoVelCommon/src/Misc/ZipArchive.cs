/*
 * Wraps System.IO.Compression.ZipArchive in create mode behind an OpenOnStream, AddFile and
 * GetStream API. Only new entries can be written, and the mode, access and streaming arguments are
 * ignored. Each entry is filled by opening its stream, writing to it and closing it before the
 * next AddFile, because create mode allows only one open entry at a time. Dispose writes the zip
 * directory, and until it runs the archive is not complete.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace ZalnoVel.Common.Misc
{
    /// <summary>
    /// A zip file written entry by entry, as CrashReport builds its archive.
    /// </summary>
    public class ZipArchive : IDisposable
    {
        public enum CompressionMethodEnum { Stored, Deflated }

        public enum DeflateOptionEnum { Normal, Maximum, Fast, SuperFast }

        private readonly System.IO.Compression.ZipArchive archive;

        private ZipArchive(Stream stream)
        {
            // leaveOpen is true, so disposing the archive leaves the caller's stream open.
            archive = new System.IO.Compression.ZipArchive(stream, ZipArchiveMode.Create, true);
        }

        public static ZipArchive OpenOnStream(Stream stream, FileMode mode, FileAccess access, bool streaming)
        {
            return new ZipArchive(stream);
        }

        public ZipFileInfo AddFile(string name, CompressionMethodEnum method, DeflateOptionEnum option)
        {
            // Stored maps to NoCompression, Normal and Maximum map to Optimal, and Fast and
            // SuperFast map to Fastest.
            CompressionLevel level = method == CompressionMethodEnum.Stored ? CompressionLevel.NoCompression
                : option == DeflateOptionEnum.Normal || option == DeflateOptionEnum.Maximum ? CompressionLevel.Optimal
                : CompressionLevel.Fastest;
            return new ZipFileInfo(archive.CreateEntry(name, level));
        }

        public void Dispose()
        {
            archive.Dispose();
        }

        public class ZipFileInfo
        {
            private readonly ZipArchiveEntry entry;

            internal ZipFileInfo(ZipArchiveEntry entry)
            {
                this.entry = entry;
            }

            public Stream GetStream(FileMode mode, FileAccess access)
            {
                // The mode and access arguments are ignored, and every call opens the entry's
                // write stream.
                return entry.Open();
            }
        }
    }
}
