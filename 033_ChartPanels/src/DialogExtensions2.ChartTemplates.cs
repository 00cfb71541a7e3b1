using System;
using System.Windows;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common.Logging;
using Utils.Common.Settings;

/// <summary>
/// The chart settings kept as templates and snapshots in the platform's settings folders.
/// </summary>
internal static partial class DialogExtensions2
{
	/// <summary>
	/// A chart template (the chart's look), by name, from the templates folder of the settings.
	/// </summary>
	public static ChartSettings SelectTemplate(SettingsGroup settings, string name, IDialogService dialogService, object parentViewModel, bool showWarning)
		=> LoadChartSettings(settings.GetTemplatesGroup(), name, dialogService, parentViewModel, showWarning);

	/// <summary>
	/// A chart snapshot (all of a chart's settings), by name, from the snapshots folder.
	/// </summary>
	public static ChartSettings SelectSnapshot(SettingsGroup settings, string name, IDialogService dialogService, object parentViewModel, bool showWarning)
		=> LoadChartSettings(settings.GetStrategySubGroup(), name, dialogService, parentViewModel, showWarning);

	/// <summary>
	/// The chart settings stored under the name in the folder; null where there are none or they
	/// can't be read, which is logged and, with <paramref name="showWarning"/>, shown.
	/// </summary>
	public static ChartSettings LoadChartSettings(SettingsGroup settings, string name, IDialogService dialogService, object parentViewModel, bool showWarning)
	{
		try
		{
			return settings.Load<ChartSettings>(name);
		}
		catch (Exception e)
		{
			parentViewModel.LogError(name, e);
			if (showWarning)
			{
				dialogService?.ShowMessageBox(parentViewModel, message => message
					.Message(e.Message)
					.Buttons(MessageBoxButton.OK)
					.Icon(MessageBoxImage.Warning));
			}
			return null;
		}
	}
}
