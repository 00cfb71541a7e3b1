/*
 * Immutable generic pair that exposes its key as Volume and its value as Count, with value
 * equality so pairs can be compared or used as dictionary keys.
 */
using System;
using System.Collections.Generic;

internal sealed class VolumeCountPair<TKey, TValue>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TKey key;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TValue value;

    [System.Diagnostics.DebuggerHidden]
    public VolumeCountPair(TKey key, TValue value)
    {
        this.key = key;
        this.value = value;
    }

    public TKey Volume => this.key;

    public TValue Count => this.value;

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object? obj)
    {
        // Any other type, including a pair with different type arguments, casts to null and
        // compares unequal.
        var other = obj as VolumeCountPair<TKey, TValue>;

        if (ReferenceEquals(this, other))
            return true;

        return other != null
            && EqualityComparer<TKey>.Default.Equals(this.key, other.key)
            && EqualityComparer<TValue>.Default.Equals(this.value, other.value);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Mixes the key and value hashes with fixed multipliers. Default comparers give 0 for
        // null, and equal pairs always hash alike because Equals uses the same comparers.
        var result =
            (-143964383 + EqualityComparer<TKey>.Default.GetHashCode(this.key)) * -1521134295 +
            EqualityComparer<TValue>.Default.GetHashCode(this.value);

        return result;
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Doubled braces print literally, so key 5 and value 3 give { Key = 5, Value = 3 }.
        return string.Format((IFormatProvider?)null, "{{ Key = {0}, Value = {1} }}",
            new object?[2]
            {
                this.key is null ? null : this.key.ToString(),
                this.value is null ? null : this.value.ToString()
            });
    }
}
