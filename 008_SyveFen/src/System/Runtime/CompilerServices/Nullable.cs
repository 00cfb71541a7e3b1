/*
 * Defines locally the two attributes the C# compiler emits to record nullable reference
 * annotations. NullableAttribute carries a byte array of flags, and NullableContextAttribute
 * carries one flag.
 */
namespace System.Runtime.CompilerServices;

#nullable enable
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
internal sealed partial class NullableAttribute : Attribute
{
    public NullableAttribute(byte flag)
    {
        // A single flag is wrapped in a one-element array, so both constructors leave
        // NullableFlags as an array.
        NullableFlags = new byte[]{flag};
    }

    public NullableAttribute(byte[] flags)
    {
        // The array is stored exactly as passed, with no copy and no null check.
        NullableFlags = flags;
    }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
internal sealed partial class NullableContextAttribute : Attribute
{
    public NullableContextAttribute(byte flag)
    {
        Flag = flag;
    }
}
