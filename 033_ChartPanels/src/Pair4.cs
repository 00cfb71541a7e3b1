/*
 * Holds two values immutably and gives the pair value equality: two pairs are equal when both
 * components are equal under their default equality comparers, and the hash code mixes both
 * component hashes so that equal pairs hash alike.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair4<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _model;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _items;

    [DebuggerHidden]
    public Pair4(T0 model, T1 items)
    {
        _model = model;
        _items = items;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        Pair4<T0, T1> other;
        // The same instance returns true at once; an argument of any other type leaves other null
        // and fails the next check.
        if ((object)this == (object)(other = obj as Pair4<T0, T1>))
        {
            return true;
        }

        if (other != null && EqualityComparer<T0>.Default.Equals(_model, other._model))
        {
            return EqualityComparer<T1>.Default.Equals(_items, other._items);
        }

        return false;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The hashes are combined in order, so swapping the two components generally yields a
        // different hash.
        return (328423523 + EqualityComparer<T0>.Default.GetHashCode(_model)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(_items);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        object model = _model;
        object items = _items;
        // Null components are passed to the format as null arguments.
        return string.Format(EmbeddedStringLoader.Lookup(1805336229), model?.ToString(), items?.ToString());
    }

    public T0 Model => _model;

    public T1 Items => _items;
}
