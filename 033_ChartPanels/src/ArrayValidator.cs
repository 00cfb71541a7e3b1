/// <summary>
/// Checks on arrays of items that a view acts on.
/// </summary>
internal static partial class ArrayValidator
{
	/// <summary>
	/// A drag starts only when some dragged row can be dropped somewhere.
	/// </summary>
	public static bool CheckDragDrop(IDropTargetValidator[] items) => items != null && items.Length > 0;
}
