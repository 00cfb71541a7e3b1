/*
 * Puts the chart panel's commands into effect: the view binds to each command property, and each
 * property is paired with a CanExecute check and an action. Every CanExecute check here requires
 * both DataVisibleBehavior.IsDataVisible and IsMenuEnabled. Trading actions write a trace entry,
 * some also an info log entry, and then pass the work to Core.tradingContext. View actions call
 * View directly. Dialog actions get a service by key, and the indicator and strategy dialogs open
 * inside a ReplayStateListener.BeginUpdate scope. Chart export writes the exported candle lines to
 * a file the user picks.
 */
using System;
using System.IO;
using OBVENO.DataFeedsCore;
using OBVENO.Strategies.Chart;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common.Logging;
using Strings = BRARIVIA.Localization.Strings;

namespace ChartPanels;

internal sealed partial class ChartPanelViewModel2 :
	LazyContentPanelViewModelBase<ChartSettings>,
	IWithDisplayTitle, IWithPanelTitle, IContractHolder, IGroupChangedListener, IVisibleChangeListener,
	IPortfolioSelector, IEventListener, IChangeNotifier, IBooleanSetter, ISecuritySubscriber, IStartable, IContentVisibility
{
	/// <summary>
	/// The command parameter d is passed unchanged into the IndicatorsViewModel factory lambda, so
	/// the dialog's view model is built from the panel's shared collaborators plus that argument.
	/// </summary>
	private void ShowIndicatorsDialog(object d)
	{
		// The update scope stays open while the dialog call runs and is disposed when that call
		// returns or throws.
		using (this.ReplayStateListener.BeginUpdate())
			this.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805348252)).ShowDialogAndCreateViewModel<IndicatorsViewModel>(
				Strings.Indicators, IoCExtension.GetViewKey(typeof(IndicatorSelector)),
				() => new IndicatorsViewModel(Core, View, serializationBinder, accountInfoProvider, serializer, chartStrategyManager, d), null, this, CreateLoButtons, null, null);
	}

	public IDelegateCommand ChartStrategiesCommand => this.chartStrategiesCommand;

	/// <summary>
	/// The strategy argument d is not used here, so whether the command is enabled depends only on
	/// panel state, not on which strategy is passed.
	/// </summary>
	private bool CanExecuteChartStrategies(ChartStrategy d) => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	/// <summary>
	/// Follows the same steps as ShowIndicatorsDialog, but builds a StrategiesViewModel that also
	/// gets contractWatcher, uses the SearchGridView2 view key and builds its buttons with
	/// CreateAtnButtons.
	/// </summary>
	private void ShowChartStrategiesDialog(ChartStrategy d)
	{
		using (this.ReplayStateListener.BeginUpdate())
			this.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805348252)).ShowDialogAndCreateViewModel<StrategiesViewModel>(
				Strings.ChartStrategies, IoCExtension.GetViewKey(typeof(SearchGridView2)),
				() => new StrategiesViewModel(Core, serializationBinder, chartStrategyManager, contractWatcher, accountInfoProvider, d), null, this, CreateAtnButtons, null, null);
	}

	public IDelegateCommand SettingsCommand => this.settingsCommand;

	private bool CanExecuteSettings() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	/// <summary>
	/// The panel has no settings action of its own; it runs the parent IPanelViewModel's
	/// SettingsCommand with a null parameter.
	/// </summary>
	private void OpenSettings() => this.GetParentViewModel<IPanelViewModel>().SettingsCommand.Execute(null);

	public IDelegateCommand PageUpCommand => this.pageUpCommand;

	private bool CanExecutePageUp() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void PageUp() => this.View.ShowSettings();

	public IDelegateCommand PageDownCommand => this.pageDownCommand;

	private bool CanExecutePageDown() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void PageDown() => this.View.RefreshChart();

	public IDelegateCommand SellMarketCommand => this.sellMarketCommand;

	private bool CanExecuteSellMarket() => this.DataVisibleBehavior.IsDataVisible
		&& this.IsMenuEnabled;

	private void SellMarket()
	{
		// Tracing and logging come before the order call, so the request is recorded even if
		// SellMarket throws.
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378100));
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805378060));

		this.Core.tradingContext.SellMarket();
	}

	public IDelegateCommand BuyAskCommand => this.buyAskCommand;

	private bool CanExecuteBuyAsk() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void BuyAsk()
	{
		// The bid and ask variants only write a trace entry, with no info log, before calling the
		// trading context.
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378276));
		this.Core.tradingContext.BuyAtAsk();
	}

	public IDelegateCommand BuyBidCommand => this.buyBidCommand;

	private bool CanExecuteBuyBid() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void BuyBid()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378296));
		this.Core.tradingContext.BuyAtBid();
	}

	public IDelegateCommand BuyMarketCommand => this.buyMarketCommand;

	private bool CanExecuteBuyMarket() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void BuyMarket()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378252));
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805378215));

		this.Core.tradingContext.BuyMarket();
	}

	public IDelegateCommand SellAskCommand => this.sellAskCommand;

	private bool CanExecuteSellAsk() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void SellAsk()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378238));
		this.Core.tradingContext.SellAtAsk();
	}

	public IDelegateCommand SellBidCommand => this.sellBidCommand;

	private bool CanExecuteSellBid() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void SellBid()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378195));
		this.Core.tradingContext.SellAtBid();
	}

	public IDelegateCommand CancelAsksCommand => this.cancelAsksCommand;

	private bool CanExecuteCancelAsks() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	/// <summary>
	/// Each cancel command traces and logs first, then cancels one side of the orders through the
	/// trading context.
	/// </summary>
	private void CancelAsks()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378404));
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805378428));

		this.Core.tradingContext.CancelAskOrders();
	}

	public IDelegateCommand CancelBidsCommand => this.cancelBidsCommand;

	private bool CanExecuteCancelBids() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void CancelBids()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378388));
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805378348));

		this.Core.tradingContext.CancelBidOrders();
	}

	public IDelegateCommand CancelAllCommand => this.cancelAllCommand;

	private bool CanExecuteCancelAll() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void CancelAll()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378308));
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805378335));

		// Unlike the side-specific cancels, this call takes a boolean argument, which is passed as
		// true.
		this.Core.tradingContext.CancelAllOrders(true);
	}

	public IDelegateCommand ClosePositionCommand => this.closePositionCommand;

	private bool CanExecuteClosePosition() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void ClosePosition()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378550));
		// Position is read once into a local, so the null check and ClosePosition2 act on the same
		// object even if the context's Position changes in between. When there is no position, the
		// command does nothing.
		Position position = this.Core.tradingContext.Position;
		if (position != null)
			this.Core.tradingContext.ClosePosition2(position);
	}

	public IDelegateCommand ReverseCommand => this.reverseCommand;

	private bool CanExecuteReverse() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void Reverse()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378509));
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805378470));
		// Returns early when there is no position or its Volume is zero, so EvaluatePositionState
		// runs only when a nonzero position exists. Logging still happens in both cases.
		if (this.Core.tradingContext.Position == null || this.Core.tradingContext.Position.Volume == 0)
			return;

		this.Core.tradingContext.EvaluatePositionState();
	}

	public IDelegateCommand CloseAllCommand => this.closeAllCommand;

	private bool CanExecuteCloseAll() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void CloseAll()
	{
		TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805378490));
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805378444));

		// Has no position guard, unlike Reverse; the trading context is called each time the
		// command runs.
		this.Core.tradingContext.EvaluateStopState();
	}

	public IDelegateCommand PressTradingChartCommand => this.pressTradingChartCommand;

	private bool CanExecutePressTradingChart() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void PressTradingChart() => this.View.ResetZoom();

	public IDelegateCommand UnpressTradingChartCommand => this.unpressTradingChartCommand;

	private bool CanExecuteUnpressTradingChart() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void UnpressTradingChart() => this.View.ClearChart();

	public IDelegateCommand ExportChartCommand => this.exportChartCommand;

	private bool CanExecuteExportChart() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void ExportChart()
	{
		// The service is looked up by the command's name. Its default file name is set before the
		// dialog opens.
		var service = this.GetService<ISaveFileDialogService>(nameof(ExportChartCommand));
		service.DefaultFileName = EmbeddedStringLoader.Lookup(1805348428);

		// If the dialog is cancelled, the method returns before any export work.
		if (!service.ShowDialog())
			return;

		try
		{
			// Candles.Export gets FormatPrice for formatting prices and returns a sequence of
			// strings; each string becomes one line. For example, three strings give a three-line
			// file.
			var file = Core.Engine.Candles.Export(FormatPrice);
			// The using block closes the writer whether the loop finishes or throws.
			using (StreamWriter sw = service.File.CreateText())
				foreach (string value in file)
					sw.WriteLine(value);
		}
		catch (Exception ex)
		{
			// Errors from exporting or writing are caught and logged here instead of being passed
			// to the caller.
			LoggerHelper.LogError(this, "Chart export error", ex, true);
		}
	}

	public IDelegateCommand TimeFramesSettingsCommand => this.timeFramesSettingsCommand;

	private bool CanExecuteTimeFramesSettings() => this.DataVisibleBehavior.IsDataVisible && this.IsMenuEnabled;

	private void TimeFramesSettings()
	{
		// The groups dialog works on the panel's current TimeFrameViewModel, which is passed
		// straight into TimeFrameGroupsViewModel.
		var vm = new TimeFrameGroupsViewModel(this.TimeFrameViewModel);
		// Uses the plain IDialogService with the GridView view key and no ReplayStateListener
		// update scope, unlike the indicator and strategy dialogs.
		this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805348252)).ShowDialog(
			null,
			Strings.Settings, IoCExtension.GetViewKey(typeof(GridView)), vm, null, this
		);
	}
}
