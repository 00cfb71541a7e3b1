using System;

/// <summary>
/// Marks an attribute class as a plain marker; nothing reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class MarkerAttribute : Attribute
{
}
