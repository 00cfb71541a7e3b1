/*
 * Throws on a null array and otherwise reports whether the array holds at least one element.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class ArrayHelper
{
    internal static bool HasElements<T>(T[] value)
    {
        if (value is null)
            throw new ArgumentNullException();
        return value.Length > 0;
    }
}
