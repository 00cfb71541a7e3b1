/*
 * Marks a module with a single integer version, stored in the public Version field.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace BRARIVIA.GainFutures.Network;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleVersionAttribute : Attribute
{
    public readonly int Version;

    public ModuleVersionAttribute(int version)
    {
        Version = version;
    }
}
