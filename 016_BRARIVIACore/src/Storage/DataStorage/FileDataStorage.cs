/*
 * Stores each data item as one file under the data path and hides the on-disk layout behind
 * IDataEntry objects that read or write a header and a sequence of data chunks. The open methods
 * create a FileStream and peek at its first four bytes in GetFileType. Based on those bytes, the
 * stream goes to a Simple (headerless raw), Zip (one archive entry per chunk) or Blocks
 * (length-prefixed chunks) entry, and that entry then owns and disposes it. A new, empty file
 * becomes Zip when compression is allowed and Blocks otherwise, so Simple files are only ever read
 * or extended, never created. Missing files opened for reading yield an EmptyDataEntry, and
 * deletions prune the parent folder when it becomes empty.
 */
namespace BRARIVIA.Core.Storage.DataStorage;

using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

using Utils.Common;
using Utils.Common.Logging;

/// <summary>
/// Implements the open and delete hooks of BaseFileDataStorage on top of the local file system.
/// </summary>
public class FileDataStorage : BaseFileDataStorage
{
    public FileDataStorage(string dataPath)
        : base(dataPath)
    {
        this.LoggerName = "OBVENO.FileDataStorage";
    }

    protected override IDataEntry OnOpenWrite(string path, int headerSize, bool overwrite, bool allowCompressing)
    {
        // Create truncates an existing file to zero length, so GetFileType then sees it as empty
        // and picks a fresh Zip or Blocks layout; OpenOrCreate keeps the existing content and its
        // detected format.
        var mode = overwrite ? FileMode.Create : FileMode.OpenOrCreate;
        var result = this.OpenFile(path, headerSize, allowCompressing, mode, FileAccess.ReadWrite);
        return result;
    }

    protected override IDataEntry OnOpenRead(string path, int headerSize)
    {
        // A missing file is not an error for readers: the returned entry reads as an empty header
        // and no chunks, but throws NotSupportedException on any write.
        if (!File.Exists(path))
            return new EmptyDataEntry();

        var result = this.OpenFile(path, headerSize, false, FileMode.Open, FileAccess.Read);
        return result;
    }

    protected override void OnDelete(string path)
    {
        if (!File.Exists(path))
            return;

        this.LogDebug("File deleting {0}", path);
        File.Delete(path);
        // After the file is gone its folder may be empty, so the parent is checked and removed if
        // nothing else is left in it.
        this.DeleteEmptyDirectory(path);
    }

    protected override void OnDeleteGroup(string path)
    {
        if (!Directory.Exists(path))
            return;

        this.LogDebug("File deleting {0}", path);
        // The group folder is removed recursively, then its own parent gets the same empty-folder
        // cleanup as a single file.
        Directory.Delete(path, true);
        this.DeleteEmptyDirectory(path);
    }

    /// <summary>
    /// Removes only the immediate parent of path, and only when it holds no files or subfolders; it
    /// never climbs further and never removes DataPath itself.
    /// </summary>
    private void DeleteEmptyDirectory(string path)
    {
        var directoryName = Path.GetDirectoryName(path);
        if (directoryName is null || directoryName.CompareInvariant(this.DataPath))
            return;

        if (Directory.GetFileSystemEntries(directoryName).Length == 0)
            Directory.Delete(directoryName);
    }

    private IDataEntry OpenFile(string path, int headerSize, bool allowCompressing, FileMode mode, FileAccess access)
    {
        // The stream is handed to the returned entry, whose Dispose closes it.
        var stream = new FileStream(path, mode, access);
        // GetFileType advances the stream by four bytes; the Simple and Blocks entries set
        // Position before every operation, so this does not shift their offsets.
        var type = GetFileType(stream, allowCompressing);
        this.LogDebug("File {0} opened. type: {1}, fileLength {2}", path, type, stream.Length);

        return type switch
        {
            StorageFormat.Simple => new SimpleDataEntry(stream, headerSize),
            StorageFormat.Zip => new ZipDataEntry(stream, mode),
            StorageFormat.Blocks => new BlockDataEntry(path, stream, headerSize),
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    /// <summary>
    /// Reads the first four bytes as an int and maps them to a layout: the zip and blocks values
    /// from the enum select those formats, and any other value falls back to Simple.
    /// </summary>
    private static StorageFormat GetFileType(Stream stream, bool allowCompressing)
    {
        const int infoLength = 4;
        const int blocksFile = 0x53415441; // OBVENO
        const int zipFile = (int)StorageFormat.Zip; // 04034b50

        // The pool may return a larger array; only its first four bytes are used.
        var buffer = ArrayPool<byte>.Shared.Rent(infoLength);
        try
        {
            // An empty stream has no marker yet, so the caller's allowCompressing decides the
            // format it will be written in.
            if (stream.Length == 0)
                return allowCompressing ? StorageFormat.Zip : StorageFormat.Blocks;

            // Files of one to three bytes cannot hold a marker and are rejected rather than
            // treated as Simple.
            if (stream.Read(buffer, 0, infoLength) != infoLength)
                throw new InvalidOperationException("Unable recognize file type");

            var type = BitConverter.ToInt32(buffer, 0);
            return type switch
            {
                zipFile => StorageFormat.Zip,
                blocksFile => StorageFormat.Blocks,
                _ => StorageFormat.Simple
            };
        }
        finally
        {
            ArrayPool<byte>.Shared.Return(buffer);
        }
    }

    /// <summary>
    /// The Zip and Blocks values double as the four-byte markers compared in GetFileType and, for
    /// Blocks, written by BlockDataEntry; Simple only needs to differ from them.
    /// </summary>
    private enum StorageFormat
    {
        Empty = 0,
        Simple = 0x0001,

        // https://en.wikipedia.org/wiki/ZIP_(file_format)#Local_file_header
        Zip = 0x04034b50,

        Blocks = 0x53415441,
    }

    #region IDataEntry implementation: SimpleDataEntry

    /// <summary>
    /// Treats the file as a fixed-size header of headerLength bytes followed by one unstructured
    /// data area, with no markers or length prefixes.
    /// </summary>
    private sealed class SimpleDataEntry : IDataEntry
    {
        private readonly Stream file;
        private readonly int headerLength;

        public SimpleDataEntry(Stream file, int headerLength)
        {
            this.file = file ?? throw new ArgumentNullException(nameof(file));
            this.headerLength = headerLength;
        }

        public void WriteHeader(byte[] headerData)
        {
            if (headerData is null)
                throw new ArgumentNullException(nameof(headerData));

            this.file.Position = 0;
            // Writes headerData at offset 0 whatever its length, so a header longer than
            // headerLength overlaps the data area.
            this.file.Write(headerData, 0, headerData.Length);
        }

        public void AppendData(byte[] binary)
        {
            if (binary is null)
                throw new ArgumentNullException(nameof(binary));

            this.file.Position = this.file.Length;
            // On a file shorter than the header, appending starts at headerLength, leaving room
            // for the header; for example, with headerLength 16 and an empty file, the data lands
            // at offset 16.
            if (this.file.Position < this.headerLength)
                this.file.Position = this.headerLength;

            this.file.Write(binary, 0, binary.Length);
        }

        public byte[] ReadHeader()
        {
            this.file.Position = 0;
            var result = new byte[this.headerLength];
            // Throws when the file has fewer than headerLength bytes, so a header-only read on a
            // short file fails instead of returning partial bytes.
            if (this.file.Read(result, 0, this.headerLength) != this.headerLength)
                throw new InvalidOperationException("File too small");

            return result;
        }

        /// <summary>
        /// All bytes after the header come back as a single chunk, since this layout keeps no chunk
        /// boundaries.
        /// </summary>
        public IEnumerable<byte[]> ReadData()
        {
            this.file.Position = this.headerLength;
            var dataLength = (int)this.file.Length - (int)this.file.Position;
            var data = new byte[dataLength];
            if (this.file.Read(data, 0, dataLength) != dataLength)
                throw new InvalidOperationException("File too small");

            yield return data;
        }

        public void Dispose()
        {
            this.file.Dispose();
        }
    }

    #endregion

    #region IDataEntry implementation: ZipDataEntry

    /// <summary>
    /// Maps the header to an archive entry named "header" and data chunks to entries named "1",
    /// "2", "3" and so on, each written as one whole array.
    /// </summary>
    private sealed class ZipDataEntry : IDataEntry
    {
        private readonly Stream fileStream;
        private readonly ZipArchive archive;
        private int counter;

        public ZipDataEntry(Stream sourceStream, FileMode mode)
        {
            if (sourceStream is null)
                throw new ArgumentNullException(nameof(sourceStream));

            // Open is for reading, Create for a new archive, and OpenOrCreate for updating an
            // existing one; any other file mode is rejected.
            var archiveMode = mode switch
            {
                FileMode.Open => ZipArchiveMode.Read,
                FileMode.Create => ZipArchiveMode.Create,
                FileMode.OpenOrCreate => ZipArchiveMode.Update,
                _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
            };

            this.fileStream = sourceStream;
            this.archive = new ZipArchive(sourceStream, archiveMode);
            // counter is the number the next appended chunk will get. In Update mode the entry
            // count is adjusted for the header: an archive with "header" plus chunks 1 to 3 has
            // four entries, so the next chunk is 4, and one without a header but with three chunks
            // gives 3 + 1 = 4. In Read mode it stays 0 because nothing is appended.
            this.counter = archiveMode switch
            {
                ZipArchiveMode.Create => 1,
                ZipArchiveMode.Update => this.archive.GetEntry("header") is null ? this.archive.Entries.Count + 1 : this.archive.Entries.Count,
                _ => this.counter
            };
        }

        public void WriteHeader(byte[] headerData)
        {
            if (headerData is null)
                throw new ArgumentNullException(nameof(headerData));

            this.WriteZipEntry(headerData, "header");
        }

        public void AppendData(byte[] binary)
        {
            if (binary is null)
                throw new ArgumentNullException(nameof(binary));

            // The invariant string form keeps chunk names as plain digits that ReadData can look
            // up again.
            this.WriteZipEntry(binary, this.counter.ToInvariantString());
            this.counter++;
        }

        public byte[] ReadHeader()
        {
            // A missing header entry gives an empty array rather than an error.
            var entry = this.archive.GetEntry("header");
            if (entry is null)
                return Array.Empty<byte>();

            var binary = new byte[entry.Length];

            using (var stream = entry.Open())
                ZipDataEntry.ReadStreamToEnd(stream, binary, 0, (int)entry.Length);

            return binary;
        }

        public IEnumerable<byte[]> ReadData()
        {
            // Up to Count chunk names are tried, and the loop stops at the first missing number.
            for (var index = 1; index <= this.archive.Entries.Count; index++)
            {
                var entry = this.archive.GetEntry(index.ToInvariantString());
                if (entry is null)
                    yield break;

                var binary = new byte[entry.Length];

                using var stream = entry.Open();
                ZipDataEntry.ReadStreamToEnd(stream, binary, 0, (int)entry.Length);

                yield return binary;
            }
        }

        public void Dispose()
        {
            // The archive is disposed first so it can finish writing its contents to the file
            // stream before that stream is closed.
            this.archive.Dispose();
            this.fileStream.Dispose();
        }

        private void WriteZipEntry(byte[] binary, string entryName)
        {
            // In Update mode an existing entry with the same name is reused, so rewriting the
            // header or a chunk does not add a second entry of that name. Create-mode archives
            // cannot look up entries, so there a new entry is always made.
            var entry = default(ZipArchiveEntry);

            if (this.archive.Mode == ZipArchiveMode.Update)
                entry = this.archive.GetEntry(entryName);

            if (entry is null)
                entry = this.archive.CreateEntry(entryName);

            using var stream = entry.Open();
            stream.Write(binary, 0, binary.Length);
        }

        /// <summary>
        /// Loops because a single Read on a decompressing stream may return fewer bytes than asked;
        /// a zero-byte read ends the loop and a short total raises an error.
        /// </summary>
        private static void ReadStreamToEnd(Stream stream, byte[] buffer, int offset, int length)
        {
            var dataWasRead = 0;
            var dataWasReadTemp = length;

            while (dataWasRead != length)
            {
                var chunk = stream.Read(buffer, offset, dataWasReadTemp);
                if (chunk == 0)
                    break;

                dataWasRead += chunk;
                offset += chunk;
                dataWasReadTemp -= chunk;
            }

            if (dataWasRead != length)
                throw new InvalidOperationException("File too small");
        }
    }

    #endregion

    #region IDataEntry implementation: BlockDataEntry

    /// <summary>
    /// Lays the file out as a four-byte Blocks marker, then, when a header is used, a four-byte
    /// header length and the header bytes, then chunks each stored as a four-byte length followed
    /// by that many bytes.
    /// </summary>
    private sealed class BlockDataEntry : IDataEntry
    {
        private readonly string fileName;
        private readonly Stream file;
        private readonly int calculatedHeaderLength;

        public BlockDataEntry(string fileName, Stream file, int headerLength)
        {
            if (fileName is null)
                throw new ArgumentNullException(nameof(fileName));

            if (file is null)
                throw new ArgumentNullException(nameof(file));

            this.fileName = fileName;
            this.file = file;
            // With headerLength 16 the data area starts at 4 + 16 + 4 = 24; with headerLength 0 no
            // header slot is reserved and data starts right after the marker at 4.
            this.calculatedHeaderLength = 4; // content file type int
            if (headerLength > 0)
                this.calculatedHeaderLength += headerLength + 4;
        }

        public void WriteHeader(byte[] headerData)
        {
            if (headerData is null)
                throw new ArgumentNullException(nameof(headerData));

            const int localHeaderLength = 4;
            var localHeaderBuffer = ArrayPool<byte>.Shared.Rent(localHeaderLength);

            try
            {
                this.file.Position = 0;
                BufferConverter.ToByteArray(localHeaderBuffer, (int)StorageFormat.Blocks);

                this.file.Write(localHeaderBuffer, 0, localHeaderLength);

                // An empty header writes only the marker and no length prefix, so ReadHeader later
                // finds no length at offset 4 and returns an empty array.
                if (headerData.Length > 0)
                    BlockDataEntry.WriteInternal(this.file, localHeaderBuffer, localHeaderLength, headerData);
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(localHeaderBuffer);
            }
        }

        public void AppendData(byte[] binary)
        {
            if (binary is null)
                throw new ArgumentNullException(nameof(binary));

            // Empty chunks are skipped entirely; ReadData would also skip a zero length prefix.
            if (binary.Length == 0)
                return;

            const int infoLength = 4;
            var buffer = ArrayPool<byte>.Shared.Rent(infoLength);

            try
            {
                this.file.Position = this.file.Length;
                // A file that is still shorter than the reserved header area gets its marker
                // written and the header slot skipped, so chunks always begin at
                // calculatedHeaderLength even before WriteHeader is called.
                if (this.file.Position < this.calculatedHeaderLength)
                {
                    this.file.Position = 0;
                    BufferConverter.ToByteArray(buffer, (int)StorageFormat.Blocks);
                    this.file.Write(buffer, 0, infoLength);
                    this.file.Position = this.calculatedHeaderLength;
                }

                BlockDataEntry.WriteInternal(this.file, buffer, infoLength, binary);
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buffer);
            }
        }

        public byte[] ReadHeader()
        {
            const int localHeaderLength = 4;
            var localHeaderBuffer = ArrayPool<byte>.Shared.Rent(localHeaderLength);

            try
            {
                // The header length prefix sits right after the four-byte marker.
                this.file.Position = 4;
                var dataWasRead = this.file.Read(localHeaderBuffer, 0, localHeaderLength);

                // No bytes at offset 4 means the file holds only a marker, which counts as having
                // no header.
                if (dataWasRead == 0)
                    return Array.Empty<byte>();

                if (dataWasRead != localHeaderLength)
                {
                    throw new InvalidOperationException(
                        "Unable to read the embedded file header. File: " + this.fileName + ". Not enough free space to record.");
                }

                var dataLength = BitConverter.ToInt32(localHeaderBuffer, 0);
                var data = new byte[dataLength];

                // read header data
                dataWasRead = this.file.Read(data, 0, dataLength);
                if (dataWasRead != dataLength)
                {
                    throw new InvalidOperationException(
                        "Unable to read the header data from the embedded file. File: " + this.fileName + ". Not enough free space to record.");
                }

                return data;
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(localHeaderBuffer);
            }
        }

        /// <summary>
        /// Walks the chunks from calculatedHeaderLength to end of file and yields them lazily; the
        /// pooled buffer goes back to the pool when enumeration finishes or the enumerator is
        /// disposed.
        /// </summary>
        public IEnumerable<byte[]> ReadData()
        {
            const int infoLength = 4;
            var buffer = ArrayPool<byte>.Shared.Rent(infoLength);

            try
            {
                var dataWasRead = default(int);
                this.file.Position = this.calculatedHeaderLength;

                while (true)
                {
                    dataWasRead = this.file.Read(buffer, 0, infoLength);
                    // A clean end of file at a chunk boundary ends the sequence; one to three
                    // stray bytes instead raise an error.
                    if (dataWasRead == 0)
                        yield break;

                    if (dataWasRead != infoLength)
                    {
                        throw new InvalidOperationException(
                            "Unable to read the embedded file header. File: " + this.fileName +
                            ". Not enough free space to record.");
                    }

                    var chunkLength = BitConverter.ToInt32(buffer, 0);
                    if (chunkLength == 0) // No content
                        continue;

                    var chunk = new byte[chunkLength];
                    dataWasRead = this.file.Read(chunk, 0, chunkLength);
                    // A length prefix with no body after it ends the sequence quietly, while a
                    // partly present body throws.
                    if (dataWasRead == 0)
                        yield break;

                    if (dataWasRead != chunkLength)
                    {
                        throw new InvalidOperationException(
                            "Unable to read the header data from the embedded file. File: " + this.fileName + ". Not enough free space to record.");
                    }

                    yield return chunk;
                }
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buffer);
            }
        }

        public void Dispose()
        {
            this.file.Dispose();
        }

        /// <summary>
        /// Writes one record as a four-byte length taken from data.Length and then the data itself,
        /// at the stream's current position.
        /// </summary>
        private static void WriteInternal(Stream stream, byte[] intBuffer, int intBufferLength, byte[] data)
        {
            var dataLength = data.Length;
            BufferConverter.ToByteArray(intBuffer, dataLength);
            stream.Write(intBuffer, 0, intBufferLength);
            stream.Write(data, 0, dataLength);
        }
    }

    #endregion

    #region IDataEntry implementation: EmptyDataEntry

    /// <summary>
    /// Stands in for a file that does not exist: reads return an empty header and no chunks, writes
    /// are refused, and there is no stream to release.
    /// </summary>
    private sealed class EmptyDataEntry : IDataEntry
    {
        public void WriteHeader(byte[] headerData) => throw new NotSupportedException();

        public void AppendData(byte[] binary) => throw new NotSupportedException();

        public byte[] ReadHeader() => Array.Empty<byte>();

        public IEnumerable<byte[]> ReadData()
        {
            yield break;
        }

        public void Dispose()
        {
        }
    }

    #endregion
}
