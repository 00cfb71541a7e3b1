/*
 * Marks a module, at most once, with an integer protocol version readable from Version.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ProtocolVersionAttribute : Attribute
{
    public readonly int Version;

    public ProtocolVersionAttribute(int version) 
        => Version = version;
}
