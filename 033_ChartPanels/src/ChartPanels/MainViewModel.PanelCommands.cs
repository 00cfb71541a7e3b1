/*
 * Exposes the main window's command properties and the private handlers that open docking panels,
 * dialogs and external links. Each command property only reads and writes its own private field.
 * The CanX methods return false while LockOpenPanelsByReplay is true. The template and snapshot
 * handlers ask the user through a dialog service to pick saved settings and stop early on a null
 * result. Otherwise they log and open a panel seeded with part of the chosen settings. The toggle
 * handlers pass a stored panel and a looked-up key to ToggleSinglePanel.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Positions;
using BRARIVIA.SystemStatistics.Amplitude;
using Utils.Common.Logging;
using Utils.Common.Settings;

namespace ChartPanels;

internal sealed partial class MainViewModel : DockingViewModelBase<PlatformSettings>
{
	/// <summary>
	/// This is the same check as CanShowChartByTemplate, CanSmartTape and CanShowAllPrices: it is
	/// true only when LockOpenPanelsByReplay is false.
	/// </summary>
	private bool CanShowChart()
	{
		return !LockOpenPanelsByReplay;
	}

	/// <summary>
	/// Despite its name, this logs and then opens a SmartDomViewModel panel, passing null for all
	/// three optional arguments, so no settings expression is given.
	/// </summary>
	private void OpenChartPanel()
	{
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265069), Array.Empty<object>());
		this.ShowPanelViewModel<SmartDomViewModel>(null, null, null);
	}

	/// <summary>
	/// It is typed as IDelegateCommand rather than ICommand, so holders can call
	/// RaiseCanExecuteChanged to make bindings re-run the CanShowChart check.
	/// </summary>
	public IDelegateCommand ShowChartCommand
	{
		get
		{
			return chartCommandField;
		}
		private set
		{
			chartCommandField = value;
		}
	}

	private bool CanShowChartByTemplate()
	{
		return !LockOpenPanelsByReplay;
	}

	/// <summary>
	/// This opens a ChartPanelViewModel2 panel with no settings expression.
	/// </summary>
	private void OpenChartTemplatePanel()
	{
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265033), Array.Empty<object>());
		this.ShowPanelViewModel<ChartPanelViewModel2>(null, null, null);
	}

	public ICommand ShowChartByTemplateCommand
	{
		get
		{
			return chartTemplateCommandField;
		}
		private set
		{
			chartTemplateCommandField = value;
		}
	}

	/// <summary>
	/// SelectChartTemplate chooses from settingsGroup, preselecting templateName. A null result
	/// ends the method before any logging or panel opening.
	/// </summary>
	private void ApplyChartTemplate(string templateName)
	{
		IDialogService service = this.GetService<IDialogService>();
		ChartSettings settings = DialogExtensions2.SelectChartTemplate(settingsGroup, templateName, service, this, true);
		if (settings == null)
		{
			return;
		}
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265249) + templateName + EmbeddedStringLoader.Lookup(1805377319), Array.Empty<object>());
		// Only DrawingObjectses and Template are copied into the new ChartSettings; every other
		// member keeps its constructor value.
		ShowChartSettingsPanel(() => new ChartSettings
		{
			DrawingObjectses = settings.DrawingObjectses,
			Template = settings.Template
		});
	}

	public ICommand ShowChartBySnapshotCommand
	{
		get
		{
			return chartSnapshotCommandField;
		}
		private set
		{
			chartSnapshotCommandField = value;
		}
	}

	private void ApplyChartSnapshot(string snapshotName)
	{
		IDialogService service = this.GetService<IDialogService>();
		ChartSettings settings = DialogExtensions2.SelectChartSnapshot(settingsGroup, snapshotName, service, this, true);
		if (settings == null)
		{
			return;
		}
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265227) + snapshotName + EmbeddedStringLoader.Lookup(1805343460), Array.Empty<object>());
		// Unlike the template path, a snapshot also carries TimeFrame, Width and ScaleByLowerValue
		// into the new panel's settings.
		ShowChartSettingsPanel(() => new ChartSettings
		{
			Template = settings.Template,
			DrawingObjectses = settings.DrawingObjectses,
			TimeFrame = settings.TimeFrame,
			Width = settings.Width,
			ScaleByLowerValue = settings.ScaleByLowerValue
		});
	}

	/// <summary>
	/// Its backing field is aboutCommand, which is a different field from the aboutCommandField
	/// behind AboutCommand.
	/// </summary>
	public ICommand ShowConnectionsListCommand
	{
		get
		{
			return aboutCommand;
		}
		private set
		{
			aboutCommand = value;
		}
	}

	/// <summary>
	/// The click is reported to amplitudeService before the dialog opens. The dialog service is
	/// fetched by the same lookup key used by the sounds and hot-keys handlers.
	/// </summary>
	private void ConnectPlatform()
	{
		amplitudeService.ClickedConnectPlatform();
		DialogExtensions2.ShowConnectionsList(this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171)), this, null);
	}

	/// <summary>
	/// Its backing field is showLogsCommand, which is separate from logsCommandField behind
	/// ShowLogsCommand.
	/// </summary>
	public IDelegateCommand SmartTapeCommand
	{
		get
		{
			return showLogsCommand;
		}
		private set
		{
			showLogsCommand = value;
		}
	}

	private bool CanSmartTape()
	{
		return !LockOpenPanelsByReplay;
	}

	/// <summary>
	/// This opens a SmartTapeViewModel panel after logging.
	/// </summary>
	private void OpenAllPricesPanel()
	{
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265197), Array.Empty<object>());
		this.ShowPanelViewModel<SmartTapeViewModel>(null, null, null);
	}

	public IDelegateCommand AllPricesCommand
	{
		get
		{
			return allPricesCommandField;
		}
		private set
		{
			allPricesCommandField = value;
		}
	}

	private bool CanShowAllPrices()
	{
		return !LockOpenPanelsByReplay;
	}

	/// <summary>
	/// This opens an AllPricesViewModel panel after logging.
	/// </summary>
	private void OpenSoundsPanel()
	{
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265166), Array.Empty<object>());
		this.ShowPanelViewModel<AllPricesViewModel>(null, null, null);
	}

	public ICommand SoundsSettingsCommand
	{
		get
		{
			return showAlertsCommand;
		}
		private set
		{
			showAlertsCommand = value;
		}
	}

	/// <summary>
	/// This asks for IDialogServiceEx instead of IDialogService, using the same key as the
	/// connections and hot-keys dialogs.
	/// </summary>
	private void ShowSoundsSettings()
	{
		DialogExtensions2.ShowSoundsSettings(this.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805349171)), this);
	}

	public ICommand ChangeLayoutCommand
	{
		get
		{
			return changeLayoutCommandField;
		}
		private set
		{
			changeLayoutCommandField = value;
		}
	}

	/// <summary>
	/// Precondition: ActiveWorkspace must be non-null, or the assignment throws
	/// NullReferenceException. The layout is applied by setting CurrentLayout directly.
	/// </summary>
	private void SetCurrentLayout(LayoutViewModel layout)
	{
		WorkspaceViewModel activeWorkspace = base.ActiveWorkspace;
		activeWorkspace.CurrentLayout = layout;
	}

	public ICommand HotKeysSettingsCommand
	{
		get
		{
			return hotKeysCommandField;
		}
		private set
		{
			hotKeysCommandField = value;
		}
	}

	private void ShowHotKeysSettings()
	{
		DialogExtensions2.ShowHotKeysSettings(this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171)), this);
	}

	public ICommand MakeScreenshotCommand
	{
		get
		{
			return screenshotCommandField;
		}
		private set
		{
			screenshotCommandField = value;
		}
	}

	public ICommand PlatformNewsCommand
	{
		get
		{
			return platformNewsCommandField;
		}
		private set
		{
			platformNewsCommandField = value;
		}
	}

	/// <summary>
	/// This traces the action, then opens the link from AppConfig.GetLicense() with false, whereas
	/// OpenSupport passes true for its link.
	/// </summary>
	private void OpenPlatformNews()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805265387), null);
		NetworkHelper.OpenLink(AppConfig.GetLicense(), false);
	}

	public ICommand SupportsCommand
	{
		get
		{
			return showPositionsCommand;
		}
		private set
		{
			showPositionsCommand = value;
		}
	}

	private void OpenSupport()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805265345), null);
		NetworkHelper.OpenLink(AppConfig.GetSupportLink(), true);
	}

	public ICommand AboutCommand
	{
		get
		{
			return aboutCommandField;
		}
		private set
		{
			aboutCommandField = value;
		}
	}

	private void ShowAbout()
	{
		// This uses a different dialog-service lookup key from the connections, sounds and
		// hot-keys dialogs.
		DialogExtensions2.ShowAbout(this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349594)), this);
	}

	public ICommand ShowLogsCommand
	{
		get
		{
			return logsCommandField;
		}
		private set
		{
			logsCommandField = value;
		}
	}

	/// <summary>
	/// LogsPanel is the instance kept on this view model, and the looked-up string goes with it to
	/// ToggleSinglePanel. ShowNewsPanel, ShowAlertsPanel, ShowLayoutsPanel, ShowOrdersPanel,
	/// ShowMyTradesPanel, ShowPortfoliosPanel and ShowStatisticsPanel follow the same pattern.
	/// </summary>
	private void ShowLogsPanel()
	{
		ToggleSinglePanel(LogsPanel, EmbeddedStringLoader.Lookup(1805347636));
	}

	public ICommand ShowNewsCommand
	{
		get
		{
			return exchangesSettingsCommand;
		}
		private set
		{
			exchangesSettingsCommand = value;
		}
	}

	private void ShowNewsPanel()
	{
		ToggleSinglePanel(NewsPanel, EmbeddedStringLoader.Lookup(1805345911));
	}

	public ICommand ShowAlertsCommand
	{
		get
		{
			return alertsCommandField;
		}
		private set
		{
			alertsCommandField = value;
		}
	}

	private void ShowAlertsPanel()
	{
		ToggleSinglePanel(AlertsPanel, EmbeddedStringLoader.Lookup(1805345898));
	}

	public ICommand ShowLayoutsCommand
	{
		get
		{
			return connectToServerCommand;
		}
		private set
		{
			connectToServerCommand = value;
		}
	}

	private void ShowLayoutsPanel()
	{
		ToggleSinglePanel(LayoutsPanel, EmbeddedStringLoader.Lookup(1805345858));
	}

	public ICommand ShowOrdersCommand
	{
		get
		{
			return ordersCommandField;
		}
		private set
		{
			ordersCommandField = value;
		}
	}

	private void ShowOrdersPanel()
	{
		ToggleSinglePanel(OrdersPanel, EmbeddedStringLoader.Lookup(1805347769));
	}

	/// <summary>
	/// Its backing field is named commonSettingsCommand.
	/// </summary>
	public ICommand ShowPositionsCommand
	{
		get
		{
			return commonSettingsCommand;
		}
		private set
		{
			commonSettingsCommand = value;
		}
	}

	/// <summary>
	/// This opens a positions list with no settings expression, unlike ApplyPositionsTemplate,
	/// which seeds one.
	/// </summary>
	private void ShowPositionsPanel()
	{
		this.ShowPanelViewModel<PositionsListViewModel>(null, null, null);
	}

	public ICommand ShowPositionsByTemplateCommand
	{
		get
		{
			return commissionsCommand;
		}
		private set
		{
			commissionsCommand = value;
		}
	}

	private void ApplyPositionsTemplate(string templateName)
	{
		IDialogService service = this.GetService<IDialogService>();
		// Candidates come from GetPositionTemplates(settingsGroup) rather than from settingsGroup
		// itself as with charts, and no trailing bool is passed. A null selection returns before
		// logging.
		PositionsListSettings settings = DialogExtensions2.SelectPositionsTemplate(PositionTemplatesExtensions.GetPositionTemplates(settingsGroup), templateName, service, this);
		if (settings == null)
		{
			return;
		}
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805265371) + templateName + EmbeddedStringLoader.Lookup(1805377319), Array.Empty<object>());
		// The explicit Expression<Func<object>> type is what ShowPanelViewModel takes here. Only
		// CommonSettings and GridLayout are copied from the chosen template.
		Expression<Func<object>> settingsExpression = () => new PositionsListSettings
		{
			CommonSettings = settings.CommonSettings,
			GridLayout = settings.GridLayout
		};
		this.ShowPanelViewModel<PositionsListViewModel>(settingsExpression, null, null);
	}

	/// <summary>
	/// Its backing field is named bidAskTapeCommand.
	/// </summary>
	public ICommand ShowMyTradesCommand
	{
		get
		{
			return bidAskTapeCommand;
		}
		private set
		{
			bidAskTapeCommand = value;
		}
	}

	private void ShowMyTradesPanel()
	{
		ToggleSinglePanel(MyTradesPanel, EmbeddedStringLoader.Lookup(1805265281));
	}

	public ICommand ShowPortfoliosCommand
	{
		get
		{
			return portfoliosCommandField;
		}
		private set
		{
			portfoliosCommandField = value;
		}
	}

	private void ShowPortfoliosPanel()
	{
		ToggleSinglePanel(PortfoliosPanel, EmbeddedStringLoader.Lookup(1805347752));
	}

	/// <summary>
	/// This is an IDelegateCommand like ShowChartCommand, so holders can raise CanExecuteChanged on
	/// it.
	/// </summary>
	public IDelegateCommand ShowStatisticsCommand
	{
		get
		{
			return statisticsCommandField;
		}
		private set
		{
			statisticsCommandField = value;
		}
	}

	/// <summary>
	/// StatisticsPanel is toggled rather than created anew, so repeated invocations act on the same
	/// stored panel.
	/// </summary>
	private void ShowStatisticsPanel()
	{
		ToggleSinglePanel(StatisticsPanel, EmbeddedStringLoader.Lookup(1805345868));
	}
}
