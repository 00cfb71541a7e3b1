/*
 * Moves chart state between the live chart core and a ChartSettings object, and handles toolbar
 * actions that change scale, cluster display and settings. LoadSettings and RestoreDrawingObjects
 * copy a saved ChartSettings onto Core.Parameters, the engine and the trading context, and
 * SaveSettings reads the same places back into a ChartSettings. An end date of 2000-01-01 written
 * on save, and the year test on load, together mean "no custom end date". Strategies pass through
 * selectedInstruments: StopStrategies records the names of running strategies there before
 * detaching them, and RestoreStrategies rebuilds from those names when the rendering host has none
 * for this chart. The explicit IChartView members forward to these methods, and both custom events
 * keep their handler lists with lock-free compare-and-swap loops.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using global::SyveFen;
using global::SyveFen.Chartingg;
using global::SyveFen.Indicators.IndicatorsParameters;
using global::SyveFen.Indicators.other;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Bars;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.Charting;
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using OBVENO.Strategies.Chart;
using OBVENO.Types;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

namespace ChartPanels;

internal sealed partial class Chart : UserControl, IChartView, SyveFen.Chartingg.IChart, ILoggerSource, INotifyPropertyChanged
{
	/// <summary>
	/// Copies the spin edit and both check boxes into Core.Parameters before the popup closes and
	/// the chart reloads, so the reload sees the new scale values. Any exception is logged, not
	/// rethrown.
	/// </summary>
	public void OnScaleOptionChanged(object sender, RoutedEventArgs e)
	{
		try
		{
			// Convert.ToInt32 rounds a fractional spin value to the nearest integer, with halves
			// going to the even one: 2.5 becomes 2 and 3.5 becomes 4.
			Core.Parameters.CustomScale = Convert.ToInt32(GetSpinEdit().Value);
			// IsChecked is a nullable bool, so an indeterminate (null) check box counts as
			// unchecked.
			Core.Parameters.ScaleByLowerValue = checkBox02.IsChecked == true;
			Core.Parameters.UseAutoScale = checkBox01.IsChecked == true;
			TraceExtensions.TraceAction(chartViewModel, "_ybtqp_");
			splitButton03.PopupControl?.ClosePopup();
			ReloadChart(true, null);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(chartViewModel, EmbeddedStringLoader.Lookup(1805282440), ex, true);
		}
	}

	/// <summary>
	/// Only forwards the instrument to OnInstrumentChanged with false; it does not go through the
	/// bool/template ReloadChart overload.
	/// </summary>
	public void ReloadChart(InstrumentFeed instrument)
	{
		OnInstrumentChanged(instrument, false);
	}

	/// <summary>
	/// A menu item carries the cluster mode number in its Name. Removing the fixed marker text and
	/// parsing what is left gives the ClusterVisualizationType value, which is applied and then
	/// redrawn. If the remainder does not parse, Convert throws, the empty catch drops the
	/// exception, and the click changes nothing.
	/// </summary>
	private void OnClusterModeItemClick(object sender, ItemClickEventArgs e)
	{
		try
		{
			// For example, a name made of the marker and the digits 3 parses to 3, which is cast
			// to the enum member whose value is 3.
			int int32 = Convert.ToInt32(((BarItem)sender).Name.Replace("_olrpyh_", string.Empty));
			SetClusterVisualization((ClusterVisualizationType)int32);
			Core.DrawNow(ChartControl.ChartChangedArgs.ParametersChanged);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Applies a saved ChartSettings to this chart and is reached through
	/// IChartView.ApplyChartSettings. The template is applied to Core.Parameters first, so the
	/// individual fields written after it win wherever both set the same value.
	/// </summary>
	public void LoadSettings(ChartSettings settings)
	{
		if (Core.Engine.HasMarketFeed())
		{
			isMouseDown = false;
		}
		SettingsExtensions2.ApplyChartTemplate(Core.Parameters, settings.Template);
		chartViewModel.ChartTraderIsEnabled = settings.ChartTraderIsEnabled;
		tooltipText = settings.SelectedAccount;
		Core.tradingContext.TPlusLimit = settings.TPlusLimit;
		Core.Engine.lll = settings.IsContinious;
		Core.Parameters.BarsWidth = settings.Width;
		ApplyChartSettings(settings);
		// A year of 2001 or earlier means no custom end date; SaveSettings writes 2000-01-01 in
		// that case, and that date fails this test. When the test fails, LoadCustomEndDate keeps
		// its current value.
		if (settings.EndDate.Year > 2001)
		{
			Core.Parameters.TimeFrame.LoadCustomEndDate = true;
			// Local and Unspecified dates keep their tick count and are only relabelled as UTC,
			// with no time-zone shift: 10:00 local becomes 10:00 UTC. The new value is written
			// back into settings, so the caller's object changes.
			if (settings.EndDate.Kind == DateTimeKind.Local || settings.EndDate.Kind == DateTimeKind.Unspecified)
			{
				settings.EndDate = new DateTime(settings.EndDate.Ticks, DateTimeKind.Utc);
			}
			Core.Parameters.TimeFrame.CustomEndDate = settings.EndDate;
		}
		// The copy, not the saved instance, is attached and added to the engine. The saved
		// instance still has its ChartCore set to Core afterwards.
		foreach (DrawingObject drawingObjects in settings.DrawingObjectses)
		{
			drawingObjects.ChartCore = Core;
			DrawingObject drawingObject = drawingObjects.CreateCopy();
			drawingObject.AttachToChart(Core);
			Core.Engine.DrawingObjects.AddObject(drawingObject, false);
		}
		// A null or whitespace layout string skips the layout restore.
		string layoutString = settings?.Template?.LayoutString;
		if (layoutString != null && !string.IsNullOrWhiteSpace(layoutString))
		{
			SerializationHelper.DeserializeFromString(layoutString, LoadLayout);
		}
		ChartTemplate = null;
		activeTemplate = settings.Template;
		chartViewModel.PanelsHidden = settings.PanelsIsHidden;
		// Keeps the saved strategy names. RestoreStrategies later rebuilds from these through
		// CreateStrategiesFromSettings when the host reports no strategies for this chart.
		selectedInstruments = settings.StrategySettings;
		DoNothing();
		chartViewModel.IsMenuEnabled = false;
	}

	/// <summary>
	/// When the template asks for a histogram, every CustomHistogramm on the chart is replaced with
	/// one built from the template. The ShowHistogram flags on both the parameters and the template
	/// are cleared, so a second call with the same template returns at the first check and adds no
	/// further copy. A period or cluster type with no case below throws ArgumentOutOfRangeException
	/// after the old histograms are removed and the flags cleared, so no histogram is left.
	/// </summary>
	private void AddHistogram(ChartTemplate chartTemplate)
	{
		if (!chartTemplate.ShowHistogram)
		{
			return;
		}
		DrawingObjectManager drawingObjects = Core.Engine.DrawingObjects;
		// ToArray takes a snapshot before the loop, so RemoveObject never changes the sequence
		// being iterated.
		CustomHistogramm[] array = drawingObjects.GetCachedObjects().OfType<CustomHistogramm>().ToArray();
		foreach (CustomHistogramm customHistogramm in array)
		{
			drawingObjects.RemoveObject(customHistogramm);
		}
		Core.Parameters.ShowHistogram = false;
		chartTemplate.ShowHistogram = false;
		CustomHistogramm histogram = new CustomHistogramm(Core, true);
		histogram.Selected = false;
		histogram.TPOMode = MarketProfiliesSettings.TPOModes.VolumeProfile;
		histogram.ProfileLocation = CustomHistogramm.ProfileLocations.Left;
		histogram.LeftToRight = true;
		// An alpha of 1 out of 255 makes the area colour almost fully transparent.
		histogram.AreaColor = System.Windows.Media.Color.FromArgb(1, 128, 128, 255);
		histogram.ProfileWidth = 300;
		// Session has no period of its own and maps to CurrentDay, the same as CurrentDay.
		histogram.ProfilePeriod = chartTemplate.histogramInterval switch
		{
			AllPriceInterval.Contract => CustomHistogramm.ProfilePeriods.Contract, 
			AllPriceInterval.CurrentMonth => CustomHistogramm.ProfilePeriods.CurrentMonth, 
			AllPriceInterval.CurrentWeek => CustomHistogramm.ProfilePeriods.CurrentWeek, 
			AllPriceInterval.CurrentDay => CustomHistogramm.ProfilePeriods.CurrentDay, 
			AllPriceInterval.LastDay => CustomHistogramm.ProfilePeriods.LastDay, 
			AllPriceInterval.LastWeek => CustomHistogramm.ProfilePeriods.LastWeek, 
			AllPriceInterval.LastMonth => CustomHistogramm.ProfilePeriods.LastMonth, 
			AllPriceInterval.Session => CustomHistogramm.ProfilePeriods.CurrentDay, 
			_ => throw new ArgumentOutOfRangeException(), 
		};
		// Several cluster types share a profile type: Bid and Ask map to Volume like Volume
		// itself, and Imbalance maps to BidAsk.
		histogram.Type = chartTemplate.typeHistogram switch
		{
			ClusterType.Delta => CustomHistogramm.ProfileType.DeltaV2, 
			ClusterType.Volume => CustomHistogramm.ProfileType.Volume, 
			ClusterType.Bid => CustomHistogramm.ProfileType.Volume, 
			ClusterType.Ask => CustomHistogramm.ProfileType.Volume, 
			ClusterType.Tick => CustomHistogramm.ProfileType.Trades, 
			ClusterType.BidAsk => CustomHistogramm.ProfileType.BidAsk, 
			ClusterType.Imbalance => CustomHistogramm.ProfileType.BidAsk, 
			_ => throw new ArgumentOutOfRangeException(), 
		};
		histogram.ShowValueArea = chartTemplate.ShowValueArea;
		histogram.ShowMaximumLevel = chartTemplate.ShowPoc;
		histogram.MaxLevelColor = chartTemplate.colorsettings.HistogramLinesColor;
		histogram.Color = chartTemplate.colorsettings.HistogramColor;
		histogram.Gradient = chartTemplate.UseOpacility;
		histogram.CumulativeVauesLocation = chartTemplate.colorsettings.ShowCumulativeValues ? CustomHistogramm.Location.BottomLeft : CustomHistogramm.Location.Hide;
		histogram.BidColor = chartTemplate.colorsettings.BidColor;
		histogram.AskColor = chartTemplate.colorsettings.AskColor;
		histogram.ValueAreaColor = chartTemplate.colorsettings.ValueAreaColor;
		histogram.ValuesColor = chartTemplate.colorsettings.HistogramTextColor;
		// ExtendLines is only ever set to true here. If neither extension is wanted, the value
		// from the constructor stays.
		if (chartTemplate.colorsettings.ExtendPoc || chartTemplate.colorsettings.ExtendValueArea)
		{
			histogram.ExtendLines = true;
		}
		histogram.BidSummaryColor = chartTemplate.colorsettings.BidColor;
		histogram.AskSummaryColor = chartTemplate.colorsettings.AskColor;
		histogram.ValuesSummaryColor = chartTemplate.colorsettings.BackGround;
		drawingObjects.AddObject(histogram, false);
		Core.Engine.RaiseRefreshed();
	}

	/// <summary>
	/// Re-applies saved settings and reloads with the saved template; reached through
	/// IChartView.SaveChartSettings. Unlike LoadSettings, it hands the saved drawing objects
	/// themselves to the engine rather than copies, does not itself set the end date, strategies or
	/// layout, and logs any exception instead of throwing.
	/// </summary>
	public void RestoreDrawingObjects(ChartSettings settings)
	{
		try
		{
			// The width is clamped to at least 1, so a saved width of 0 or -2 becomes 1.
			// LoadSettings takes the width as it is.
			Core.Parameters.BarsWidth = Math.Max(settings.Width, 1m);
			SettingsExtensions2.ApplyChartTemplate(Core.Parameters, settings.Template);
			Core.Engine.AddDrawingObjects(settings.DrawingObjectses);
			ApplyChartSettings(settings);
			foreach (DrawingObject drawingObjects in settings.DrawingObjectses)
			{
				drawingObjects.AttachToChart(Core);
			}
			ReloadChart(false, settings.Template);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(chartViewModel, string.Empty, ex, true);
		}
	}

	/// <summary>
	/// The inverse of LoadSettings: reads the chart's current state into settings, reached through
	/// IChartView.SetChartSettings. SyncPanelsToDrawings runs before the drawing objects are read.
	/// Objects for which IsNotUnderCursor returns false are left out of the saved list.
	/// </summary>
	public void SaveSettings(ChartSettings settings)
	{
		Core.Engine.SyncPanelsToDrawings();
		// canCancelOperation is true, and isTemporary is true exactly when no instrument is
		// loaded.
		ChartTemplate chartTemplate = GetChartTemplate(true, Core.Engine.Instrument == null);
		settings.ChartTraderIsEnabled = chartViewModel.ChartTraderIsEnabled;
		settings.SelectedAccount = chartViewModel.SelectedPortfolio?.AccountID;
		settings.IsContinious = Core.Engine.lll;
		settings.PanelsIsHidden = chartViewModel.PanelsHidden;
		settings.DrawingObjectses = Core.Engine.DrawingObjects.GetCachedObjects().Where(ChartDelegateCache.Instance.IsNotUnderCursor).ToList();
		settings.Template = chartTemplate;
		settings.Width = Core.Parameters.BarsWidth;
		settings.TimeFrame = Core.Parameters.TimeFrame;
		// Without a custom end date, 2000-01-01 is stored. LoadSettings treats any year up to 2001
		// as unset, so this reloads as "no custom end date".
		settings.EndDate = (Core.Parameters.TimeFrame.LoadCustomEndDate ? Core.Parameters.TimeFrame.CustomEndDate : new DateTime(2000, 1, 1));
		settings.StrategySettings = GetStrategySettings();
		settings.TPlusLimit = Core.tradingContext.TPlusLimit;
	}

	/// <summary>
	/// Content mode, colour scheme and visual mode all come from the one enum value. The per-level
	/// border flag is first reset to false and turned back on only for VolumeMap and the two
	/// BidAskComparison modes, so switching away from them clears it. Only VolumeMap sets
	/// ProportionalMode; other modes leave it as it was.
	/// </summary>
	private void SetClusterVisualization(ClusterVisualizationType visualizationType)
	{
		Core.Parameters.ClusterSettings.ClustersContentMode = ChartRenderExtensions.ToContentMode(visualizationType);
		Core.Parameters.ClusterSettings.ColorScheme = ChartRenderExtensions.ToColorScheme(visualizationType);
		Core.Parameters.ClusterSettings.ClustersMode = ChartRenderExtensions.ToVisualMode(visualizationType);
		Core.Parameters.ClusterSettings.UseBorderOfEachPriceLevel = false;
		if (visualizationType == ClusterVisualizationType.VolumeMap)
		{
			Core.Parameters.ClusterSettings.ProportionalMode = ClusterSettings.ProportionalModes.One;
			Core.Parameters.ClusterSettings.UseBorderOfEachPriceLevel = true;
		}
		if (visualizationType == ClusterVisualizationType.BidAskComparisonWitMaxLevel || visualizationType == ClusterVisualizationType.BidAskComparisonWitMaxVolume)
		{
			Core.Parameters.ClusterSettings.UseBorderOfEachPriceLevel = true;
		}
	}

	/// <summary>
	/// Runs the panel's settings command with the argument 2 only if the command exists and
	/// CanExecute allows it. Exceptions are swallowed.
	/// </summary>
	private void OnSettingsItemClick(object sender, ItemClickEventArgs e)
	{
		try
		{
			if (panelViewModel.SettingsCommand != null && panelViewModel.SettingsCommand.CanExecute(2))
			{
				panelViewModel.SettingsCommand.Execute(2);
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// The portfolio is always stored. With no instrument loaded the method returns there;
	/// otherwise the security is looked up for the new portfolio before the notify and refresh
	/// calls run.
	/// </summary>
	public void OnPortfolioChanged(Portfolio portfolio)
	{
		try
		{
			Core.tradingContext.Portfolio = portfolio;
			if (Core.Engine.Instrument == null)
			{
				return;
			}
			Core.tradingContext.Security = dataSource.FindSecurity(Core.Engine.Instrument, Core.tradingContext.Portfolio);
			Core.tradingContext.NotifyPortfolioSelected();
			Core.tradingContext.RefreshPosition();
			Core.tradingContext.RefreshMyTradeObjects();
			Core.tradingContext.RaiseRefresh();
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(chartViewModel, string.Empty, ex, true);
		}
	}

	/// <summary>
	/// Sets the flag on the trading context, then passes the same value to ScheduleStateUpdate.
	/// </summary>
	public void EnableFastOrderEntry()
	{
		Core.tradingContext.FastOrderEntryEnabled = true;
		ScheduleStateUpdate(true);
	}

	public void DisableFastOrderEntry()
	{
		Core.tradingContext.FastOrderEntryEnabled = false;
		ScheduleStateUpdate(false);
	}

	/// <summary>
	/// Stores the state on the parameters and redraws at once with ParametersChanged.
	/// </summary>
	private void SetState(string state)
	{
		Core.Parameters.State = state;
		Core.DrawNow(ChartControl.ChartChangedArgs.ParametersChanged);
	}

	/// <summary>
	/// Each loop combines the handler with the value it read, and CompareExchange stores the result
	/// only if no other thread changed the field in between. Otherwise the loop retries with the
	/// newer value, so concurrent subscriptions are not lost.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			PropertyChangedEventHandler current = propertyChangedHandlers;
			PropertyChangedEventHandler expected;
			do
			{
				expected = current;
				PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(expected, value);
				current = Interlocked.CompareExchange(ref propertyChangedHandlers, updated, expected);
			}
			while ((object)current != expected);
		}
		remove
		{
			PropertyChangedEventHandler current = propertyChangedHandlers;
			PropertyChangedEventHandler expected;
			do
			{
				expected = current;
				PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(expected, value);
				current = Interlocked.CompareExchange(ref propertyChangedHandlers, updated, expected);
			}
			while ((object)current != expected);
		}
	}

	/// <summary>
	/// The field is read into a local before the null check, so an unsubscribe on another thread
	/// between the check and the call cannot leave a null delegate to invoke.
	/// </summary>
	protected void RaisePropertyChanged(string propertyName)
	{
		PropertyChangedEventHandler propertyChangedEventHandler = propertyChangedHandlers;
		if (propertyChangedEventHandler == null)
		{
			return;
		}
		propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
	}

	/// <summary>
	/// LoggerId and LoggerName expose layoutGuid and currentLayout directly.
	/// </summary>
	public Guid LoggerId
	{
		get
		{
			return layoutGuid;
		}
		set
		{
			layoutGuid = value;
		}
	}

	public string LoggerName
	{
		get
		{
			return currentLayout;
		}
		set
		{
			currentLayout = value;
		}
	}

	public LoggingLevel LoggingLevel
	{
		get
		{
			return logLevel;
		}
		set
		{
			logLevel = value;
		}
	}

	public ILoggerSource ParentLoggerSource
	{
		get
		{
			return parentLogger;
		}
		set
		{
			parentLogger = value;
		}
	}

	public ICachedCollection<ILoggerSource> ChildLoggerSources
	{
		get
		{
			return loggerSources;
		}
	}

	/// <summary>
	/// The same compare-and-swap loop as PropertyChanged, here over updateAction.
	/// </summary>
	public event Action LoggerSettingsChanged
	{
		add
		{
			Action current = updateAction;
			Action expected;
			do
			{
				expected = current;
				Action updated = (Action)Delegate.Combine(expected, value);
				current = Interlocked.CompareExchange(ref updateAction, updated, expected);
			}
			while (current != expected);
		}
		remove
		{
			Action current = updateAction;
			Action expected;
			do
			{
				expected = current;
				Action updated = (Action)Delegate.Remove(expected, value);
				current = Interlocked.CompareExchange(ref updateAction, updated, expected);
			}
			while (current != expected);
		}
	}

	/// <summary>
	/// StopStrategies saves the running strategies' names into selectedInstruments before disposing
	/// them. If the host then reports none for this chart, RestoreStrategies rebuilds them from
	/// those names, each with a new data provider.
	/// </summary>
	public void ResetStrategies()
	{
		StopStrategies(Strings.ChartStrategyStoppenOnReloadingStrategyTypes);
		RestoreStrategies();
	}

	/// <summary>
	/// Builds one strategy per saved name. A name that fails to resolve or create is logged and
	/// skipped, so the rest still load; an empty list creates nothing.
	/// </summary>
	private void CreateStrategiesFromSettings()
	{
		foreach (string setting in selectedInstruments)
		{
			try
			{
				Type type = renderingHost.ResolveStrategyType(setting);
				IndicatorDataProvider dataProvider = Core.Engine.CreateDataProvider(type, true);
				AddStrategyToPanel(renderingHost.CreateStrategy(setting, dataProvider));
			}
			catch (Exception error)
			{
				LoggerHelper.LogError(this, "ota", error, true);
			}
		}
	}

	/// <summary>
	/// Strategies the host already has for this chart are added back to panels. Only when there are
	/// none does it fall back to the saved names.
	/// </summary>
	private void RestoreStrategies()
	{
		ChartStrategy[] array = Utils.Common.Collections.CollectionExtensions.CastToArray<ChartStrategy>(renderingHost.GetStrategiesFor(Core));
		if (ArrayValidator.HasItems(array))
		{
			foreach (ChartStrategy chartStrategy in array)
			{
				AddStrategyToPanel(chartStrategy);
			}
		}
		else
		{
			CreateStrategiesFromSettings();
		}
	}

	/// <summary>
	/// Writes a message for the user to the chart's log.
	/// </summary>
	public void AddEndUserLog(string message)
	{
		LoggerHelper.LogInfo(this, message);
	}

	/// <summary>
	/// With no strategies running, it returns early and leaves selectedInstruments unchanged.
	/// Otherwise the names are captured before the loop renames, detaches and disposes each
	/// strategy, clearing its DataProvider before Dispose.
	/// </summary>
	public void StopStrategies(string message)
	{
		ChartStrategy[] array = Utils.Common.Collections.CollectionExtensions.CastToArray<ChartStrategy>(renderingHost.GetStrategiesFor(Core));
		if (!ArrayValidator.HasItems(array))
		{
			return;
		}
		selectedInstruments = GetStrategySettings();
		foreach (ChartStrategy chartStrategy in array)
		{
			renderingHost.RenameStrategy(chartStrategy, message);
			renderingHost.DetachStrategy(Core, chartStrategy);
			chartStrategy.DataProvider = null;
			chartStrategy.Dispose();
		}
	}

	/// <summary>
	/// First registers the strategy's panel with its data provider, once only because of the
	/// Contains check. It then takes the first engine panel PanelMatcher accepts, or creates and
	/// adds an IndicatorPanel when none matches, and adds the strategy to that panel. Both
	/// collections are read under a lock on the collection object itself.
	/// </summary>
	private void AddStrategyToPanel(ChartStrategy strategy)
	{
		PanelMatcher matcher = new PanelMatcher();
		matcher.Strategy = strategy;
		IIndicatorDataProvider dataProvider = matcher.Strategy.DataProvider;
		lock (dataProvider.Panels)
		{
			if (!dataProvider.Panels.Contains(matcher.Strategy.Panel))
			{
				dataProvider.Panels.Add(matcher.Strategy.Panel);
			}
		}
		IPanel panel;
		lock (Core.Engine.Panels)
		{
			panel = Core.Engine.Panels.FirstOrDefault(matcher.MatchesPanel);
		}
		if (panel == null)
		{
			panel = new IndicatorPanel(matcher.Strategy.Panel, chartSettings, renderingHost, Core);
			Core.Engine.AddPanel(panel);
		}
		panel.AddIndicator(matcher.Strategy);
	}

	/// <summary>
	/// Returns one name per strategy the host reports for this chart, in the host's order, and an
	/// empty array when there are none.
	/// </summary>
	private string[] GetStrategySettings()
	{
		return Enumerable.ToArray<string>(Enumerable.Select<ChartStrategy, string>(renderingHost.GetStrategiesFor(Core), GetStrategyName));
	}

	/// <summary>
	/// Each explicit IChartView member forwards to one method of this class and adds no logic of
	/// its own.
	/// </summary>
	void IChartView.OnLoadClick(object sender, RoutedEventArgs e)
	{
		OnScaleOptionChanged(sender, e);
	}

	void IChartView.ApplyChartSettings(ChartSettings settings)
	{
		LoadSettings(settings);
	}

	void IChartView.SaveChartSettings(ChartSettings settings)
	{
		RestoreDrawingObjects(settings);
	}

	void IChartView.SetChartSettings(ChartSettings settings)
	{
		SaveSettings(settings);
	}

	void IChartView.SetPortfolio(Portfolio portfolio)
	{
		OnPortfolioChanged(portfolio);
	}

	void IChartView.ResetZoom()
	{
		EnableFastOrderEntry();
	}

	void IChartView.ClearChart()
	{
		DisableFastOrderEntry();
	}

	void IChartView.OnSaveClick(object sender, RoutedEventArgs e)
	{
		OnEmptyEventHandler(sender, e);
	}

	void IChartView.SetDataSource(InstrumentFeed instrument)
	{
		ReloadChart(instrument);
	}

	void IChartView.ShowSettings()
	{
		ScrollForward();
	}

	void IChartView.RefreshChart()
	{
		ScrollBack();
	}

	ChartTemplate IChartView.GetTemplate(bool canCancelOperation, bool isTemporary)
	{
		return GetChartTemplate(canCancelOperation, isTemporary);
	}

	Task IChartView.LoadChartAsync()
	{
		return GetDisplayTitleAsync();
	}

	void IChartView.SetAutoScale(bool value)
	{
		SetLoadingFlag(value);
	}

	void IChartView.SetBarCount(int count)
	{
		SetOpenedWindowCount(count);
	}

	void IChartView.HideCrosshair()
	{
		ResetGridSettings();
	}

	void IChartView.Invalidate()
	{
		CheckVisibility();
	}

	bool IChartView.TryApplyTemplate(bool loadDefault, ChartTemplate template)
	{
		return ReloadChart(loadDefault, template);
	}

	Size IChartView.GetChartSize()
	{
		return GetRenderSize();
	}

	/// <summary>
	/// Puts the template's scale, auto-scale and histogram values on the toolbar, then reloads the
	/// chart with it.
	/// </summary>
	public void ApplyTemplate(ChartTemplate template, bool isTemporary)
	{
		ChartTemplateApplier applier = new ChartTemplateApplier();
		applier.Owner = this;
		applier.Template = template;
		// The toolbar update goes through RunOnGui with the applier, while ApplyChartTemplate is
		// called directly by this method.
		RunOnGui(applier.ApplyTemplate);
		ApplyChartTemplate(template);
	}
}
