using System;
using System.Collections.Generic;
using System.Net;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.Providers;
using BRARIVIA.Platform.Settings.Connectors;
using System.Windows;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common;

namespace ChartPanels;

internal sealed partial class MainViewModel
{
	/// <summary>
	/// The workspace being switched to while its panels' instruments are checked: asks the user
	/// whether to go on when some of them are missing.
	/// </summary>
	private sealed class WorkspaceContext
	{
		public MainViewModel Owner;

		public WorkspaceSettings Settings;

		/// <summary>
		/// With every panel skipped the workspace cannot be used and the switch stops; otherwise
		/// the user may go on without the missing instruments.
		/// </summary>
		public bool ApplyNamedSetting(bool allSkipped) => Owner.ConfirmWorkspaceInstruments(allSkipped, Settings.Name);
	}

	/// <summary>
	/// Hands a trading core state change to the UI thread.
	/// </summary>
	private sealed class ConnectionStateNotifier
	{
		public MainViewModel Owner;

		public TradingCoreConnectionState State;

		public string Message;

		public void Notify() => Owner.OnDataFeedStateChanged(State, Message);
	}

	/// <summary>
	/// Hands a server connector state change to the UI thread: the server info is read again, and
	/// a maintenance notice is shown with its text.
	/// </summary>
	private sealed class ServerStateDispatch
	{
		public MainViewModel Owner;

		public ServerConnectorStates ConnectorState;

		public string MaintenanceText;

		public void ShowConnectionStateMessage()
		{
			Owner.UpdateServerInfo();
			if (ConnectorState == ServerConnectorStates.MaintenanceMode && !string.IsNullOrEmpty(MaintenanceText))
			{
				Owner.notificationService2.ShowConfirmation(Owner.AppConfig.ProgramName, MaintenanceText, true, null);
			}
		}
	}

	/// <summary>
	/// Finds the configured server with the connector's address.
	/// </summary>
	private sealed class EndPointMatcher
	{
		public EndPoint endPoint;

		public bool Matches(ServerItem server) => Equals(server.EndPoint, endPoint);
	}

	/// <summary>
	/// Shows the server's system messages on the UI thread and marks each as shown.
	/// </summary>
	private sealed class MarkSystemMessagesHandler
	{
		public MainViewModel owner;

		public IEnumerable<SystemMessage> messages;

		public void MarkMessagesRead()
		{
			foreach (SystemMessage message in messages)
			{
				DialogExtensions2.ShowSystemMessage(owner.GetService<IDialogService>(), message, owner);
				owner.serverConnector.MarkMessage(message, SystemMessageStates.Shown);
			}
		}
	}

	/// <summary>
	/// Shows a requested notification on the UI thread, as a Windows 8 style toast or, below
	/// Windows 8, as a tray balloon.
	/// </summary>
	private sealed class NotificationDispatch
	{
		public MainViewModel Owner;

		public DialogMessage Notification;

		public void Dispatch()
		{
			if (Owner.IsWin8Notification)
			{
				Owner.ShowNotificationAsync(Notification);
			}
			else
			{
				Owner.ShowBalloonNotification(Notification);
			}
		}
	}

	/// <summary>
	/// The selectors the panel queries hand to LINQ.
	/// </summary>
	private sealed class DelegateCache
	{
		public static readonly DelegateCache Instance = new DelegateCache();

		public object GetPanelDataContextObject(IPanelViewModel panel) => panel.DataContext;

		public IReplayPlayer GetReplayStateListener(IChangeNotifier notifier) => notifier.ReplayStateListener;
	}
}
