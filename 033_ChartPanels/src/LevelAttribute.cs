/*
 * Attribute storing one byte level per target; it can be applied once, and derived types don't
 * inherit it.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct |
    AttributeTargets.Method | AttributeTargets.Interface |
    AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
[Marker]
internal sealed class LevelAttribute : Attribute
{
    public readonly byte Level;

    public LevelAttribute(byte type) => Level = type;
}
