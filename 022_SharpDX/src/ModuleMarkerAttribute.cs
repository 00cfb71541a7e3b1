/*
 * A module-level attribute, allowed once per module, that carries one integer fixed at
 * construction.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleMarkerAttribute : Attribute
{
    public readonly int Value;

    public ModuleMarkerAttribute(int value) => Value = value;
}
