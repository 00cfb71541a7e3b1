/*
 * An attribute carrying one integer version, applied at most once per module and not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleVersionAttribute : Attribute
{
	public readonly int Version;

	public ModuleVersionAttribute(int version)
	{
		Version = version;
	}
}
