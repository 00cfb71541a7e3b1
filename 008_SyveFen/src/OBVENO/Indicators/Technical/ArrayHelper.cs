/*
 * Returns the first element of an array, or the element type's default when the array is empty; a
 * null array throws ArgumentNullException.
 */
namespace OBVENO.Indicators.Technical
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal static class ArrayHelper {
        internal static T GetFirstOrDefault<T>(T[] items) {
            var array = items ?? throw new ArgumentNullException();
            return array.Length == 0 ? default : array[0];
        }
    }
}
