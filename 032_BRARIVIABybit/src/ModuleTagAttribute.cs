/*
 * Module-level attribute carrying one integer tag fixed at construction.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
sealed class ModuleTagAttribute : Attribute
{
    public readonly int Tag;

    public ModuleTagAttribute(int number)
    {
        Tag = number;
    }
}
