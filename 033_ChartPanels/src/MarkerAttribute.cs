using System;

/// <summary>
/// Marks an attribute class whose only use is to tag other types.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class MarkerAttribute : Attribute
{
}
