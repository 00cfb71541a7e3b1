/*
 * Declares an attribute that stamps a module at most once with one integer, kept in the read-only
 * Value field.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleStampAttribute : Attribute {
  public readonly int Value;

  public ModuleStampAttribute(int value) {
    this.Value = value;
  }
}
