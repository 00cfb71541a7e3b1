namespace BRARIVIA.Docking.Extensions
{
  using global::DevExpress.Mvvm;
  using global::System;
  using global::System.Windows;
  using global::System.Windows.Threading;

	/// <summary>
	/// View model Dispatcher extension.
	/// </summary>
	public static class ViewModelThreadExtensions
	{
		/// <summary>
		/// Executes the specified delegate asynchronously on the
		/// <see cref="T:System.Windows.Threading.Dispatcher" /> thread.
		/// </summary>
		/// <param name="viewModel">View model.</param>
		/// <param name="action">The delegate to call.</param>
		public static void GuiAsync(this object viewModel, Action action)
		{
			// A view model that exposes its own dispatcher service is served by it, so tests or
			// hosts that replace the service take effect; otherwise the application dispatcher is
			// used.
			if (viewModel is ISupportServices supportServices &&
			    supportServices.ServiceContainer.GetService<IDispatcherService>(ServiceSearchMode.PreferLocal) is
				    { } dispatcherService)
			{
				dispatcherService.BeginInvoke(action);
			}
			else
			{
				// Throws if called outside a running WPF application, since Application.Current is
				// then null.
				Application.Current.Dispatcher.BeginInvoke(action);
			}
		}

		/// <summary>
		/// Executes the specified delegate asynchronously on the
		/// <see cref="T:System.Windows.Threading.Dispatcher" /> thread with background priority.
		/// </summary>
		/// <typeparam name="TParameter">Parameter type.</typeparam>
		/// <param name="viewModel">View model.</param>
		/// <param name="action">The delegate to call.</param>
		/// <param name="parameter">Delegate parameter.</param>
		public static void GuiAsync<TParameter>(this object viewModel, Action<TParameter> action, TParameter parameter)
		{
			// Unlike the other overload, this one ignores the view model's services and always
			// goes through the application dispatcher.
			var dispatcher = Application.Current.Dispatcher;
			var operation = dispatcher.BeginInvoke(action, DispatcherPriority.Background,
				parameter);
		}

		/// <summary>
		/// Processes all UI messages currently in the message queue.
		/// </summary>
		/// <param name="dispatcher">The dispatcher to process.</param>
		[System.Security.Permissions.SecurityPermission(
			System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void DoEvents(this Dispatcher dispatcher)
		{
			var frame = new DispatcherFrame();
			// The exit callback is queued at Background priority, so every message of higher
			// priority already queued runs before the nested frame stops.
			dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrameOperation), frame);
			// Blocks here in a nested message loop until ExitFrameOperation clears Continue;
			// queued input and rendering run re-entrantly during this call.
			Dispatcher.PushFrame(frame);
		}

		private static object ExitFrameOperation(object f)
		{
			((DispatcherFrame)f).Continue = false;

			// The callback's result is ignored by the dispatcher.
			return null!;
		}
	}
}
