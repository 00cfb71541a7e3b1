/*
 * Abstract key whose equality and hash code come from subclasses through OnEquals and
 * OnGetHashCode; Name and Description are left out of JSON.
 */
using OBVENO.Indicators;
using OBVENO.Indicators.Other;
using System;
using Newtonsoft.Json;
using BRARIVIA.Platform.Settings.Common;

public abstract class ValueKey : IEquatable<ValueKey>
{
	[JsonIgnore]
    public abstract string Name { get; }

	[JsonIgnore]
    public abstract string Description { get; }

    protected abstract int OnGetHashCode();
    protected abstract bool OnEquals(ValueKey other);

    #region Overrides of Object

    public override int GetHashCode()
    {
        var hashCode = OnGetHashCode();
        return hashCode;
    }

    public override bool Equals(object obj)
    {
        var other = obj as ValueKey;
        // Null or a non-ValueKey object is never equal, but Equals(ValueKey) passes null straight
        // to OnEquals.
        if (other == null)
            return false;
        return Equals(other);
    }

    public bool Equals(ValueKey other)
    {
        var result = OnEquals(other);
        return result;
    }
    #endregion Overrides of Object
}
