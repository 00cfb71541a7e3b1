/*
 * Holds two results and a selected item as one immutable value whose equality and hash follow all
 * three members, so triples built from equal members stand in for each other.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Immutable triple of two results and a selected item, with value equality over all three members.
/// </summary>
internal sealed class Triple<T0, T1, T2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _first;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _second;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 _selected;

    [DebuggerHidden]
    public Triple(T0 first, T1 second, T2 selected)
    {
        _first = first;
        _second = second;
        _selected = selected;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        Triple<T0, T1, T2> other;
        // The cast gives null for null or another type; the same reference returns true before any
        // member is compared.
        if ((object)this == (object)(other = obj as Triple<T0, T1, T2>))
        {
            return true;
        }

        // Each member is compared with its type's default comparer, so null equals null; the first
        // mismatch ends the check.
        return other != null
            && EqualityComparer<T0>.Default.Equals(_first, other._first)
            && EqualityComparer<T1>.Default.Equals(_second, other._second)
            && EqualityComparer<T2>.Default.Equals(_selected, other._selected);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Folds the members' hashes into a seed in order, so triples equal by Equals hash alike.
        return ((328423523 + EqualityComparer<T0>.Default.GetHashCode(_first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(_second)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(_selected);
    }

    public T0 GetFirst() => _first;

    public T1 GetSecond() => _second;

    public T2 Selected => _selected;
}
