/*
 * Declares an attribute that attaches one integer to a module, at most once per module.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleMarkerAttribute : Attribute
{
    /// <summary>
    /// Readonly, so only the constructor sets it.
    /// </summary>
    public readonly int Value;

    public ModuleMarkerAttribute(int value)
    {
        Value = value;
    }
}
