using System.Linq;

/// <summary>
/// Checks on arrays that callers make before reading their items.
/// </summary>
internal static partial class ArrayValidator
{
	/// <summary>
	/// Whether the array is there and holds at least one item.
	/// </summary>
	internal static bool HasItems<T>(T[] array) => array != null && array.Length > 0;

	/// <summary>
	/// Whether the array is there and no item stands in it twice.
	/// </summary>
	internal static bool AreUnique<T>(T[] array) => array != null && array.Distinct().Count() == array.Length;
}
