/*
 * Holds entries in a dictionary keyed by a string built from the parts of a DataStorageKey. Size
 * lookup and deletion work against that dictionary, and group deletion reduces to deleting the
 * single entry for the same key.
 */
namespace BRARIVIA.Core.Storage.DataStorage;

using System;
using System.Collections.Generic;
using Utils.Common;
using Utils.Common.Collections;

public class InMemoryDataStorage : Disposable, IDataStorage
{
    /// <summary>
    /// Each joined key name maps to a list of byte arrays, and the list's count is what GetSize
    /// reports.
    /// </summary>
    private readonly Dictionary<string, List<byte[]>> entries = new Dictionary<string, List<byte[]>>();

    public InMemoryDataStorage()
    {
    }

    public IEnumerable<string> GetSubKeys(DataStorageKey key) => throw new NotImplementedException();

    public IEnumerable<string> GetKeys(DataStorageKey key) => throw new NotImplementedException();

    public bool Exists(DataStorageKey key) => throw new NotImplementedException();

    /// <summary>
    /// When no entry exists under the joined name, the ?. and ?? chain turns the lookup into 0
    /// instead of throwing.
    /// </summary>
    public int GetSize(DataStorageKey key) => entries.TryGetValue(GetEntryName(key))?.Count ?? 0;

    public IDataEntry OpenWrite(DataStorageKey key, int headerSize, bool overwrite, bool allowCompressing) => throw new NotImplementedException();

    public IDataEntry OpenRead(DataStorageKey key, int headerSize) => throw new NotImplementedException();

    /// <summary>
    /// Removing a name that isn't present does nothing, because Dictionary.Remove just returns
    /// false.
    /// </summary>
    public void Delete(DataStorageKey key) => entries.Remove(GetEntryName(key));

    /// <summary>
    /// Groups aren't tracked separately, so this removes only the entry whose joined name equals
    /// this key.
    /// </summary>
    public void DeleteGroup(DataStorageKey key) => Delete(key);

    public void Move(DataStorageKey from, DataStorageKey to) => throw new NotImplementedException();

    /// <summary>
    /// Parts are joined with an empty separator, so ["ab","c"] and ["a","bc"] both become "abc" and
    /// share one entry.
    /// </summary>
    private static string GetEntryName(DataStorageKey key) => key.Key.Join(string.Empty);
}
