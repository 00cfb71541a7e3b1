/*
 * Adds a helper that scrolls a DevExpress property grid back to its top, and event arguments that
 * carry an old and a new hot key with a Cancel flag for handlers to set.
 */
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.PropertyGrid;
using BRARIVIA.Docking.Behaviors.Keys;
using System;
using System.Windows.Controls;

internal static class PropertyGridExtensions
{
	public static bool ScrollToTop(this PropertyGridControl control)
	{
		// Finds the grid's view and then the scroll viewer inside it; it returns false when the
		// viewer is not found.
		ScrollViewer val = LayoutHelper.FindElementByType<ScrollViewer>(LayoutHelper.FindElementByType<PropertyGridView>(control, null), null);
		if (val == null)
		{
			return false;
		}
		val.ScrollToVerticalOffset(0.0);
		return true;
	}
}

internal sealed class HotKeyEventArgs : EventArgs
{
	private readonly HotKeyData? _oldHotKeyData;

	private readonly HotKeyData? _newHotKeyData;

	public bool Cancel { get; set; }

	/// <summary>
	/// Returns the old hot key, while the second getter returns the new one.
	/// </summary>
	public HotKeyData? GetFirstHotKey()
	{
		return _oldHotKeyData;
	}

	public HotKeyData? GetSecondHotKey()
	{
		return _newHotKeyData;
	}

	public HotKeyEventArgs(HotKeyData? oldHotKeyData, HotKeyData? newHotKeyData)
	{
		_oldHotKeyData = oldHotKeyData;
		_newHotKeyData = newHotKeyData;
	}
}
