/*
 * Pairs a window count with a check state as one immutable value whose equality and hash follow
 * both members, so equal pairs stand in for each other.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Immutable pair of a window count and a check state, with value equality over both members.
/// </summary>
internal sealed class WindowCountCheckPair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _first;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _isChecked;

    [DebuggerHidden]
    public WindowCountCheckPair(T0 first, T1 isChecked)
    {
        _first = first;
        _isChecked = isChecked;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        WindowCountCheckPair<T0, T1> other;
        // The cast is null for null or another type; the same reference returns true at once.
        if ((object)this == (object)(other = obj as WindowCountCheckPair<T0, T1>))
        {
            return true;
        }

        // The check state is compared only after the counts match; any other case gives false.
        if (other != null && EqualityComparer<T0>.Default.Equals(_first, other._first))
        {
            return EqualityComparer<T1>.Default.Equals(_isChecked, other._isChecked);
        }

        return false;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Mixes the count's hash into a seed, then the check state's, so pairs equal by Equals
        // hash alike.
        return (328423523 + EqualityComparer<T0>.Default.GetHashCode(_first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(_isChecked);
    }

    public T0 GetFirst() => _first;

    public T1 IsChecked => _isChecked;
}
