using System;
using System.Linq;
using System.Threading.Tasks;

using Utils.Common.Logging;

internal sealed partial class TabbedWindowViewModel
{
	/// <summary>
	/// Applies every tab's edits and leaves the window open; a failure is logged.
	/// </summary>
	private async void OnApplyCommandAsync()
	{
		try
		{
			await Task.WhenAll(TabsSource.Select(t => t.ApplyChanges()));
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, "ApplyCommand_Execute", ex, true);
		}
	}
}
