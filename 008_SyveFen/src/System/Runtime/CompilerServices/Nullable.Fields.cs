namespace System.Runtime.CompilerServices;

// The fields of the nullability attributes, as the compiler reads them.

internal sealed partial class NullableAttribute
{
    public readonly byte[] NullableFlags;
}

internal sealed partial class NullableContextAttribute
{
    public readonly byte Flag;
}
