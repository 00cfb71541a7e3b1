/*
 * Marks whether an item is pending addition, pending deletion or has no change.
 */
namespace ChartPanels;

internal enum PendingChange
{
	None,
	Adding,
	Deleting
}
