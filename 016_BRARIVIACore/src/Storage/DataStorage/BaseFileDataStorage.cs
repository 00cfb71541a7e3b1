/*
 * Maps storage keys to files under a root folder. Each key's segments become path parts below
 * DataPath. Existence checks, size, listing and moving are done here directly with File and
 * Directory. Opening and deleting are left to subclass hooks, which receive the resolved path.
 * Only the write and move-target paths create missing parent directories first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utils.Common.Logging;

namespace BRARIVIA.Core.Storage.DataStorage
{
    public abstract class BaseFileDataStorage : BaseLoggerSource, IDataStorage
    {
        private readonly string _dataPath;
        private bool _supportCompression;

        public string DataPath => _dataPath;

        public bool SupportCompression
        {
            get => _supportCompression;
            set => _supportCompression = value;
        }

        protected BaseFileDataStorage(string dataPath)
        {
            if (dataPath == null)
                throw new ArgumentNullException(nameof(dataPath));

            _dataPath = dataPath;
        }

        /// <summary>
        /// Returns only the names of the immediate subdirectories of the key's folder, or an empty
        /// sequence if that folder does not exist.
        /// </summary>
        public IEnumerable<string> GetSubKeys(DataStorageKey key)
        {
            return SubDirectories(key, path => Directory.GetDirectories(path).Select(s => new DirectoryInfo(s)).Select(hh => hh.Name));
        }

        /// <summary>
        /// Same as GetSubKeys, but for the file names directly in the key's folder.
        /// </summary>
        public IEnumerable<string> GetKeys(DataStorageKey key)
        {
            return SubDirectories(key, path => Directory.GetFiles(path).Select(s => new FileInfo(s)).Select(gg => gg.Name));
        }

        public bool Exists(DataStorageKey key) => File.Exists(GetFilePath(key));

        public int GetSize(DataStorageKey key)
        {
            var filename = this.GetFilePath(key);
            // A missing file gives size 0, not an exception.
            return File.Exists(filename) ? ((int)new FileInfo(filename).Length) : 0;
        }

        public IDataEntry OpenWrite(DataStorageKey key, int headerSize, bool overwrite, bool allowCompressing)
        {
            // The true flag creates the parent directory before the subclass opens the file for
            // writing.
            var filename = this.GetFilePath(key, true);
            return OnOpenWrite(filename, headerSize, overwrite, allowCompressing);
        }

        public IDataEntry OpenRead(DataStorageKey key, int headerSize)
        {
            // No directory is created here; what a missing file does is up to the subclass.
            var filename = this.GetFilePath(key);
            return OnOpenRead(filename, headerSize);
        }

        public void Delete(DataStorageKey key)
        {
            OnDelete(GetFilePath(key));
        }

        public void DeleteGroup(DataStorageKey key)
        {
            OnDeleteGroup(GetFilePath(key));
        }

        public void Move(DataStorageKey from, DataStorageKey to)
        {
            var oldFilename = GetFilePath(from);

            // Moving a missing source does nothing.
            if (!File.Exists(oldFilename))
                return;

            var newFilename = GetFilePath(to, true);

            // The target is deleted first because the two-argument File.Move throws if the
            // destination already exists.
            File.Delete(newFilename);
            File.Move(oldFilename, newFilename);
        }

        protected abstract IDataEntry OnOpenWrite(string path, int headerSize, bool overwrite, bool allowCompressing);

        protected abstract IDataEntry OnOpenRead(string path, int headerSize);

        protected abstract void OnDelete(string path);

        protected abstract void OnDeleteGroup(string path);

        private string GetFilePath(DataStorageKey key, bool createDir = false)
        {
            // For example, DataPath "data" and key segments {"a","b","c"} give "data/a/b/c", using
            // the platform's separator.
            var filename = Path.Combine(DataPath, Path.Combine(key.Key));

            if (createDir)
            {
                // In that example, dir is "data/a/b". CreateDirectory also makes any missing
                // parent folders.
                var dir = Path.GetDirectoryName(filename);
                if (dir != null)
                {
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }
            }

            return filename;
        }

        private IEnumerable<string> SubDirectories(DataStorageKey key, Func<string, IEnumerable<string>> selector)
        {
            // Builds the same path as GetFilePath but never creates anything.
            var path = Path.Combine(DataPath, Path.Combine(key.Key));

            return !Directory.Exists(path) ? Enumerable.Empty<string>() : selector(path);
        }
    }
}
