#region using

using System;

#endregion

namespace BRARIVIA.Docking.Extensions
{
    /// <summary>
    /// Helpers that treat a null array as a caller error rather than as empty.
    /// </summary>
    internal static class ArrayExtension
    {
        /// <summary>
        /// Checks that an array of elements is not null and has at least one element
        /// </summary>
        /// <typeparam name="T">The type of the elements</typeparam>
        /// <param name="array">Array of elements to check</param>
        /// <returns><see langword="true" /> if array has at least one element, otherwise <see langword="false" /></returns>
        /// <exception cref="ArgumentNullException"><paramref name="array" /> is <see langword="null" /></exception>
        internal static bool HasElements<T>(this T[] array)
        {
            // The exception has no parameter name, so its message does not say which argument was
            // null.
            if (array == null) throw new ArgumentNullException();
            return array.Length > 0;
        }

        /// <summary>
        /// Gets the value of the first element if <paramref name="array" /> has at least one element and 
        /// the default value of <typeparamref name="T" /> otherwise
        /// </summary>
        /// <typeparam name="T">Element type</typeparam>
        /// <param name="array">Array</param>
        /// <exception cref="ArgumentNullException"><paramref name="array" /> is <see langword="null" /></exception>
        internal static T GetFirst<T>(this T[] array) => array == null
            ? throw new ArgumentNullException()
            : array.Length == 0
                ? default
                : array[0];
    }
}
