/*
 * Marks a module with a single integer version number, set once at construction.
 */
using System;

[AttributeUsage(AttributeTargets.Module, Inherited = false, AllowMultiple = false)]
internal sealed class ModuleVersionAttribute : Attribute
{
    public readonly int Version;

    public ModuleVersionAttribute(int version) => Version = version;
}
