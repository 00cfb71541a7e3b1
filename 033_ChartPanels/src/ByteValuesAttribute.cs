using System;

/// <summary>
/// A mark of byte values on a type, kept as given; nothing reads it.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
internal sealed class ByteValuesAttribute : Attribute
{
    public readonly byte[] Values;

    public ByteValuesAttribute(byte value) => Values = new[] { value };
}
