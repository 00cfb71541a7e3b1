/*
 * Module-level attribute holding a single integer version set by its constructor.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleIdAttribute : Attribute
{
    public readonly Int32 Version;

    public ModuleIdAttribute(Int32 version)
    {
        Version = version;
    }
}
