/*
 * Provides a file store backed by zip archives: it lists entry names, packs a folder into a new
 * archive, replaces or adds single entries, checks for an entry and opens one for reading. Other
 * operations open and close the archive within the call. OpenFile instead hands the open archive
 * to a wrapper stream, so the archive stays alive until the caller disposes what it was given.
 */
using System;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using Utils.Common;

internal sealed class ZipArchiveService : IFileStore
{
    /// <summary>
    /// Entry names come from Uri.MakeRelativeUri. For source C:\data\ and file C:\data\sub\a.txt it
    /// yields sub/a.txt, which is unescaped and, for file URIs, becomes sub\a.txt. Paths with
    /// different schemes are returned unchanged.
    /// </summary>
    private string GetRelativePath(string sourcePath, string filePath)
    {
        if (String.IsNullOrEmpty(sourcePath))
            throw new ArgumentNullException(nameof(sourcePath));

        if (String.IsNullOrEmpty(filePath))
            throw new ArgumentNullException(nameof(filePath));

        Uri fromUri = new Uri(sourcePath);
        Uri toUri = new Uri(filePath);

        if (fromUri.Scheme != toUri.Scheme)
            return filePath;

        string relativePath = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());
        if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

        return relativePath;
    }

    private IEnumerable<string> EnumerateFiles(string folderPath, string filters, Boolean includeSubFolders)
    {
        SearchOption searchOption = includeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
        // With no masks every file matches. Otherwise filters such as *.txt|*.csv are split on the
        // bar, empty pieces are dropped, and each mask's matches are concatenated.
        if (filters.IsNullOrWhiteSpace())
            return Directory.EnumerateFiles(folderPath, "*", searchOption);

        return filters.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
            .SelectMany(mask => Directory.EnumerateFiles(folderPath, mask, searchOption));
    }

    public IEnumerable<string> GetEntries(string fileName)
    {
        if (fileName == null)
            throw new ArgumentNullException(nameof(fileName));

        using (ZipArchive archive = ZipFile.OpenRead(fileName))
            return archive.Entries.Select(d => d.FullName).ToArray();
    }

    IEnumerable<string> IFileStore.GetFiles(string fileName) => GetEntries(fileName);

    void IFileStore.CopyFile(string sourcePath, string destinationPath, string filters, bool includeSubFolders)
        => CreateZipFile(sourcePath, destinationPath, filters, includeSubFolders);

    public void CreateZipFile(string sourcePath, string destinationPath, string filters, Boolean includeSubFolders = false)
    {
        if (sourcePath == null)
            throw new ArgumentNullException(nameof(sourcePath));

        if (destinationPath == null)
            throw new ArgumentNullException(nameof(destinationPath));

        // Create mode makes a new archive file and throws if one already exists at
        // destinationPath. Each file is stored under its path relative to sourcePath.
        using (ZipArchive archive = ZipFile.Open(destinationPath, ZipArchiveMode.Create))
            foreach (string sourceFile in EnumerateFiles(sourcePath, filters, includeSubFolders))
            {
                string destinationFile = GetRelativePath(sourcePath, sourceFile);
                archive.CreateEntryFromFile(sourceFile, destinationFile, CompressionLevel.Optimal);
            }
    }

    public void WriteFile(string zipFileName, Stream stream, string entryName)
    {
        if (zipFileName == null)
            throw new ArgumentNullException(nameof(zipFileName));

        if (stream == null)
            throw new ArgumentNullException(nameof(stream));

        if (entryName == null)
            throw new ArgumentNullException(nameof(entryName));

        // Update mode opens the archive, or creates it if it is missing.
        using (ZipArchive archive = ZipFile.Open(zipFileName, ZipArchiveMode.Update))
        {
            // Any entry already under this name is removed first, because CreateEntry would
            // otherwise add a second entry with the same name.
            archive.GetEntry(entryName)?.Delete();
            // The source stream is copied from its current position to its end into the new entry.
            using (Stream entryStream = archive.CreateEntry(entryName, CompressionLevel.Optimal).Open())
                stream.CopyTo(entryStream);
        }
    }

    public Boolean FileExists(string fileName, string entryName)
    {
        if (fileName == null)
            throw new ArgumentNullException(nameof(fileName));

        if (entryName == null)
            throw new ArgumentNullException(nameof(entryName));

        // A missing archive file reports false instead of letting OpenRead throw; entry names are
        // compared exactly, case included.
        if (!File.Exists(fileName))
            return false;

        using (ZipArchive archive = ZipFile.OpenRead(fileName))
            return archive.Entries.Any(d => d.FullName == entryName);
    }

    public Stream OpenFile(string path, string entryName)
    {
        if (path == null)
            throw new ArgumentNullException(nameof(path));

        if (entryName == null)
            throw new ArgumentNullException(nameof(entryName));

        // The archive is not put in a using block because the entry stream reads from it. It is
        // disposed here only when the entry is missing.
        ZipArchive zipArchive = ZipFile.OpenRead(path);

        ZipArchiveEntry zipArchiveEntry = zipArchive.GetEntry(entryName);
        if (zipArchiveEntry == null)
        {
            zipArchive.Dispose();
            // Stream.Null yields no bytes, so a missing entry reads as empty rather than failing.
            return Stream.Null;
        }

        Stream zipArchiveEntryStream = zipArchiveEntry.Open();
        return new ZipEntryStream(zipArchiveEntryStream, zipArchive);
    }

    /// <summary>
    /// Forwards every stream member to the entry stream and also owns the archive, so disposing it
    /// releases both.
    /// </summary>
    private sealed class ZipEntryStream : Stream
    {
        private readonly Stream _zipStream;
        private readonly IDisposable _zip;

        public ZipEntryStream(Stream zipStream, IDisposable zip)
        {
            _zipStream = zipStream;
            _zip = zip;
        }

        public override void Flush()
        {
            _zipStream.Flush();
        }

        public override Int64 Seek(Int64 offset, SeekOrigin direction)
        {
            return _zipStream.Seek(offset, direction);
        }

        public override void SetLength(Int64 length)
        {
            _zipStream.SetLength(length);
        }

        public override Int32 Read(Byte[] sourceBuffer, Int32 index, Int32 count)
        {
            return _zipStream.Read(sourceBuffer, index, count);
        }

        public override void Write(Byte[] sourceBuffer, Int32 index, Int32 count)
        {
            _zipStream.Write(sourceBuffer, index, count);
        }

        public override Boolean CanRead
        {
            get { return _zipStream.CanRead; }
        }

        public override Boolean CanSeek
        {
            get { return _zipStream.CanSeek; }
        }

        public override Boolean CanWrite
        {
            get { return _zipStream.CanWrite; }
        }

        public override Int64 Length
        {
            get { return _zipStream.Length; }
        }

        public override Int64 Position
        {
            get { return _zipStream.Position; }
            set { _zipStream.Position = value; }
        }

        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
            // Only explicit disposal closes the inner objects; the entry stream is closed before
            // the archive it reads from.
            if (!disposing)
                return;

            _zipStream.Dispose();
            _zip.Dispose();
        }
    }
}
