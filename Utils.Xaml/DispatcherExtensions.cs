namespace Utils.Xaml
{
	using System;
	using System.Windows.Threading;

	public static class DispatcherExtensions
	{
		/// <summary>
		/// Runs the action on the dispatcher's thread without waiting for it; with checkAccess, a
		/// call made on that thread runs it at once.
		/// </summary>
		public static void GuiAsync(this Dispatcher dispatcher, Action action, bool checkAccess = false)
		{
			if (checkAccess && dispatcher.CheckAccess())
				action();
			else
				dispatcher.BeginInvoke(action);
		}
	}
}
