/*
 * Byte storage addressed by key. It lists keys and subkeys, reports existence and size, and opens
 * an IDataEntry for writing or reading with a given header size. Entries can be deleted singly or
 * as a group, or moved.
 */
namespace BRARIVIA.Core.Storage.DataStorage;

using System.Collections.Generic;

public interface IDataStorage
{
    IEnumerable<string> GetSubKeys(DataStorageKey key);

    IEnumerable<string> GetKeys(DataStorageKey key);

    bool Exists(DataStorageKey key);

    int GetSize(DataStorageKey key);

    IDataEntry OpenWrite(DataStorageKey key, int headerSize, bool overwrite, bool allowCompressing);

    IDataEntry OpenRead(DataStorageKey key, int headerSize);

    void Delete(DataStorageKey key);

    void DeleteGroup(DataStorageKey key);

    void Move(DataStorageKey from, DataStorageKey to);
}
