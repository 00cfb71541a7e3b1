/*
 * Moves a grid layout string between a view model and its settings object. Saving tries three
 * sources in turn: a grid reached through IGridHost, then a layout serialization service from the
 * view model's service container, then the string already held on the host. The result goes to a
 * caller factory that wraps it in a settings type.
 */
using System;
using System.IO;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Grid;

namespace BRARIVIA.Platform.Settings.Common;

internal static class GridControlStoreSettingsExtensions
{
	public static void RestoreGridControl(this GridControlStoreHost vm, string store)
	{
		// Only stores the string on the host; nothing here applies it to a grid, so the host must
		// do that when the grid exists.
		vm.GridControlSettings = store;
	}

	public static TSettings SaveGridControl<TSettings>(this GridControlStoreHost vm, Func<string, TSettings> settings)
	{
		GridControl grid = (vm as IGridHost)?.GridControl;
		string text;
		if (grid != null)
		{
			text = Serialize(grid);
		}
		else
		{
			// Local services are searched first; a host without ISupportServices yields null here
			// and falls through to the stored string.
			ILayoutSerializationService service = (vm as ISupportServices)?.ServiceContainer.GetService<ILayoutSerializationService>(ServiceSearchMode.PreferLocal);
			text = service != null ? service.Serialize() : vm.GridControlSettings;
		}
		// The caller decides how the string is wrapped, e.g. settings(text) could build a list
		// settings object with its layout field set to text.
		return settings(text);
	}

	private static string Serialize(GridControl grid)
	{
		// The grid writes its layout to a stream, which the helper turns into a string.
		return SerializationHelper.SerializeToString(new Action<Stream>(grid.SaveLayoutToStream));
	}
}
