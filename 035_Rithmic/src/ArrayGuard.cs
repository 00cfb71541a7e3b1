/*
 * Checks that an array is non-null and reports whether it holds any element.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class ArrayGuard
{
	internal static bool IsNonEmpty<T>(T[] value)
	{
		if (value == null)
		{
			throw new ArgumentNullException();
		}
		return value.Length != 0;
	}
}
