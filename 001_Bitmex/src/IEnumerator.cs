/*
 * Cursor interfaces: a row source hands out a cursor, and a typed source hands out a closable
 * cursor with typed Current.
 */
using System.Runtime.CompilerServices;

#pragma warning disable

interface ICursor
{
    bool MoveNext();
    object Current();
    void Reset();
}
interface ICursorClosable
{
    void Dispose();
}
interface ITypedCursor<T0> : ICursor, ICursorClosable
{
    [SpecialName]
    T0 Current();
}
interface IRowSource
{
    ICursor GetCursor();
}
interface ITypedRowSource<T>  : IRowSource
{
    ITypedCursor<T> GetEnumerator();
}

#pragma warning restore
