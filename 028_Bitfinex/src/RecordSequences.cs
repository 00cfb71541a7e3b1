/// <summary>
/// The sequences' interfaces (Sequences.cs): a source of records, read one at a time by a reader
/// that is rewound when done.
/// </summary>
internal interface IRecordSource
{
    IRecordReader GetReader();
}

internal interface IRecordCollection<T> : IRecordSource
{
    IRecordEnumerator<T> GetEnumerator();
}

internal interface IRecordReader
{
    bool MoveNext();

    object CurrentRecord();

    void Release();
}

internal interface IResettable
{
    void Rewind();
}

internal interface IRecordEnumerator<T> : IRecordReader, IResettable
{
    new T CurrentRecord();
}

/// <summary>
/// The string hider's assembly check: its called signature only.
/// </summary>
internal static class IntegrityChecker
{
    internal static long ComputeAssemblySeed() => 0;
}
