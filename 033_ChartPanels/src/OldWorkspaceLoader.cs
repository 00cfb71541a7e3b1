/*
 * Loads a workspace saved in an older XML format into a live WorkspaceViewModel. LoadToAsync reads
 * the file, rewrites old type and namespace names in the text, and deserializes it into a
 * WorkSpace. It then applies the window placement, rebuilds the layouts and resolves each saved
 * instrument name to a data-feed instrument. After waiting for uninitialized instruments, it opens
 * the single panels and the per-instrument windows. Three handler fields, changed through
 * lock-free add and remove helpers, let callers watch the start, layout-applied and finish points
 * of a load. The other private methods convert old settings objects, enum values and screen
 * coordinates to their current forms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using SyveFen;
using OBVENO.DataFeedsCore;
using OBVENO.View;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using BRARIVIA.Core.Candles;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.BidAskTape;
using BRARIVIA.Platform.Settings.Charting.OldSettings;
using BRARIVIA.Platform.Settings.OldSettings;
using BRARIVIA.Platform.Settings.OldSettings.NewTape;
using BRARIVIA.Platform.Settings.SmartTape;
using BRARIVIA.Platform.ViewModels.SmartTape;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using LayoutSettings = BRARIVIA.Docking.Settings.LayoutSettings;

internal sealed partial class OldWorkspaceLoader : IOldWorkspaceLoader
{
	/// <summary>
	/// Used both for the workspace file and for the nested settings text stored inside styled
	/// window entries.
	/// </summary>
	private readonly ISerializer _xmlStrategySerializer;

	private readonly ICurrentDockLayoutManagerService _currentDockLayoutManagerService;

	private readonly HistoryMarketDataSource _historyMarketDataSource;

	private readonly OldTemplateConverter _oldTemplateConverter;

	private readonly ChartSettingsMapper _chartSettingsMapper;

	/// <summary>
	/// Raised by LoadToAsync after the window placement is set and before layouts are built;
	/// changed only through CombineHandler and RemoveHandler.
	/// </summary>
	private EventHandler _layoutApplied;

	private EventHandler _loadStarted;

	private EventHandler _loadFinished;

	/// <summary>
	/// Maps old futures symbols to current instrument names. InstrumentToTradingInstrument also
	/// matches these keys as a prefix followed by a two-character suffix.
	/// </summary>
	private readonly IDictionary<string, string> _supportedInstrumentsDict = new Dictionary<string, string>
	{
		{ "GLOBEX.E;MINI:ES", "SPX500$:C1_OBVENO" },
		{ "GLOBEX.E;MINI:NQ", "NAS100$:C1_OBVENO" },
		{ "GLOBEX.E;MINI:RTY", "US2000x:C1_OBVENO" }
	};

	/// <summary>
	/// File-dialog filter text for old workspace files, taken from the localized strings.
	/// </summary>
	public string OldFileFilter => Strings.OldWorkspaceFilter;

	public OldWorkspaceLoader(ISerializer xmlStrategySerializer, ICurrentDockLayoutManagerService currentDockLayoutManagerService, HistoryMarketDataSource historyMarketDataSource, OldTemplateConverter oldTemplateConverter, ChartSettingsMapper chartSettingsMapper)
	{
		// Every dependency is checked before any field is assigned, so a null argument leaves no
		// object behind.
		if (xmlStrategySerializer == null)
		{
			throw new ArgumentNullException("xmlStrategySerializer");
		}
		if (currentDockLayoutManagerService == null)
		{
			throw new ArgumentNullException("currentDockLayoutManagerService");
		}
		if (historyMarketDataSource == null)
		{
			throw new ArgumentNullException("contractService");
		}
		if (oldTemplateConverter == null)
		{
			throw new ArgumentNullException("supportedInstrumentProvider");
		}
		if (chartSettingsMapper == null)
		{
			throw new ArgumentNullException("settingsMigrationService");
		}
		_xmlStrategySerializer = xmlStrategySerializer;
		_currentDockLayoutManagerService = currentDockLayoutManagerService;
		_historyMarketDataSource = historyMarketDataSource;
		_oldTemplateConverter = oldTemplateConverter;
		_chartSettingsMapper = chartSettingsMapper;
	}

	public void AddLayoutAppliedHandler(EventHandler handler)
	{
		CombineHandler(ref _layoutApplied, handler);
	}

	public void RemoveLayoutAppliedHandler(EventHandler handler)
	{
		RemoveHandler(ref _layoutApplied, handler);
	}

	public void AddLoadStartedHandler(EventHandler handler)
	{
		CombineHandler(ref _loadStarted, handler);
	}

	public void RemoveLoadStartedHandler(EventHandler handler)
	{
		RemoveHandler(ref _loadStarted, handler);
	}

	public void AddLoadFinishedHandler(EventHandler handler)
	{
		CombineHandler(ref _loadFinished, handler);
	}

	public void RemoveLoadFinishedHandler(EventHandler handler)
	{
		RemoveHandler(ref _loadFinished, handler);
	}

	/// <summary>
	/// Adds a handler without a lock: it combines against a snapshot and retries if another thread
	/// replaced the field between the read and the compare-exchange.
	/// </summary>
	private static void CombineHandler(ref EventHandler field, EventHandler handler)
	{
		EventHandler current = field;
		EventHandler previous;
		do
		{
			previous = current;
			// Combining with a null handler returns the previous list unchanged, so adding null is
			// a no-op.
			EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref field, combined, previous);
		}
		while (current != previous);
	}

	/// <summary>
	/// Same retry loop as CombineHandler. Delegate.Remove takes out the last matching occurrence
	/// and yields null once the list is empty.
	/// </summary>
	private static void RemoveHandler(ref EventHandler field, EventHandler handler)
	{
		EventHandler current = field;
		EventHandler previous;
		do
		{
			previous = current;
			EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref field, remaining, previous);
		}
		while (current != previous);
	}

	public async Task LoadToAsync(WorkspaceViewModel workspace, string fileName)
	{
		if (workspace == null)
		{
			throw new ArgumentNullException(nameof(workspace));
		}
		// These argument checks sit outside the try block, so a null argument throws without
		// raising either the start or the finish event.
		if (fileName == null)
		{
			throw new ArgumentNullException(nameof(fileName));
		}
		try
		{
			// Raised inside the try block so the finally block always pairs it with the finish
			// event, even on the early return for an empty file.
			_loadStarted?.Invoke(this, EventArgs.Empty);
			WorkSpace oldWorkspace = DeserializeWorkspace(fileName);
			if (oldWorkspace == null)
			{
				LoggerHelper.LogWarn(workspace, "Old workspace file is missing or empty.", Array.Empty<object>());
				return;
			}
			// Window state is applied first, and DoEvents lets the dispatcher process it before
			// the layouts and panels are built.
			workspace.WindowTopmost = oldWorkspace.TopMost;
			workspace.WindowNormalRect = new Rect(new Point(oldWorkspace.Left, oldWorkspace.Top), new Size(oldWorkspace.Width, oldWorkspace.Height));
			_layoutApplied?.Invoke(this, EventArgs.Empty);
			DispatcherHelper.DoEvents(1);
			// views maps each layout name to the Id of its LayoutViewModel, and every later step
			// uses it to place panels.
			IDictionary<string, string> views = CreateLayouts(workspace, oldWorkspace.Layouts, oldWorkspace.LayoutName);
			List<InstrumentFeed> instruments = new List<InstrumentFeed>();
			// Each window kind feeds the same instrument list and layout map. A window whose
			// layout name is not in the saved list gets a new layout here.
			foreach (ChartWindowSetting chart in oldWorkspace.charts)
			{
				AddNewInstrumentChart(workspace, chart.instrument, chart.IsContinious, chart.LayoutName, instruments, views);
			}
			foreach (TapeWindowSetting tape in oldWorkspace.tapes)
			{
				AddNewInstrumentChart(workspace, tape.instrument, false, tape.LayoutName, instruments, views);
			}
			foreach (SpreadTapeWindowSettings spreadTape in oldWorkspace.sTapes)
			{
				AddNewInstrumentChart(workspace, spreadTape.instrument, false, spreadTape.LayoutName, instruments, views);
			}
			foreach (AllPriceWindowSettings allPrice in oldWorkspace.aPrices)
			{
				AddNewInstrumentChart(workspace, allPrice.instrument, false, allPrice.LayoutName, instruments, views);
			}
			foreach (TradingDOMSettings tradingDom in oldWorkspace.TradingDOMs)
			{
				AddNewInstrumentChart(workspace, tradingDom.instrument, false, tradingDom.LayoutName, instruments, views);
			}
			// Only feeds not yet initialized are awaited, and the panel-creating calls below run
			// after this completes.
			await InstrumentExtensions2.WhenAllInstrumentsReadyAsync(instruments.Where((InstrumentFeed x) => !x.IsInitialized()), _historyMarketDataSource);
			LoadLayoutsListPanel(workspace, oldWorkspace.LayoutsSettings);
			LoadNewsPanel(workspace, oldWorkspace.NewsWindows);
			if (oldWorkspace.ShowAlert)
			{
				LoadAlertPanel(workspace, oldWorkspace.AlertWindow);
			}
			LoadAllPriceWindows(workspace, views, oldWorkspace.aPrices);
			// Only styled window entries whose type name marks them as smart-tape background
			// settings are passed on.
			CreateNewChart(workspace, views, SmartTapeBackGroundSetings(oldWorkspace.WindowSettings));
			CreateSpreadTape(workspace, views, oldWorkspace.sTapes);
			LoadTradingDoms(workspace, views, oldWorkspace.TradingDOMs);
			LoadChartWindows(workspace, views, oldWorkspace.charts);
			// Non-single panels are shown only when they belong to the current layout. When
			// CurrentLayout is null, because the saved current layout name was not among the
			// layout names, panel visibility is left as it is.
			foreach (IPanelViewModel panel in workspace.PanelsSource)
			{
				if (!(panel is ISinglePanelViewModel) && workspace.CurrentLayout != null)
				{
					panel.IsVisible = workspace.CurrentLayout.Id == panel.LayoutId;
				}
			}
		}
		finally
		{
			// Runs on success, on the early return and on an exception alike.
			_loadFinished?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Resolves the instrument, adds it once (checked by Contains) and skips it when no feed
	/// matches. It then makes sure the layout name has an entry in viewByLayoutName. A null
	/// layoutName makes the dictionary lookup throw ArgumentNullException.
	/// </summary>
	private void AddNewInstrumentChart(WorkspaceViewModel workspace, string instrument, bool isContinious, string layoutName, IList<InstrumentFeed> instruments, IDictionary<string, string> viewByLayoutName)
	{
		InstrumentFeed instrumentFeed = InstrumentToTradingInstrument(instrument, isContinious);
		if (instrumentFeed != null && !instruments.Contains(instrumentFeed))
		{
			instruments.Add(instrumentFeed);
		}
		if (!viewByLayoutName.ContainsKey(layoutName))
		{
			LayoutViewModel newLayoutViewModel = CreateLayout(layoutName).SetParentViewModel(workspace);
			workspace.LayoutsSource.Add(newLayoutViewModel);
			viewByLayoutName.Add(layoutName, newLayoutViewModel.Id);
		}
	}

	/// <summary>
	/// With a saved window placement, the rectangle comes from its normal-position corners, shifted
	/// into the working area and converted from screen coordinates. Without one, only the position
	/// is scaled and converted, and lastSize is kept as given.
	/// </summary>
	private Rect UpdateRect(ISupportServices viewModel, WindowPlacementPosition windowPlacement, Point normalPosition, Size lastSize)
	{
		if (windowPlacement != null)
		{
			RECT placementRect = windowPlacement.Placement.normalPosition;
			return new Rect(_currentDockLayoutManagerService.PointFromScreen(GetWorkingAreaPoint(placementRect.Left, placementRect.Top)), _currentDockLayoutManagerService.PointFromScreen(GetWorkingAreaPoint(placementRect.Right, placementRect.Bottom)));
		}
		System.Windows.Point scale = _currentDockLayoutManagerService.GetScaleToScreen();
		return new Rect(_currentDockLayoutManagerService.PointFromScreen(new System.Windows.Point(normalPosition.X * scale.X, normalPosition.Y * scale.Y)), lastSize);
	}

	/// <summary>
	/// Shifts a point by the offset of the monitor's working area from its bounds. Example: a
	/// 40-pixel bar at the top gives working Y 40 and bounds Y 0, so (10,100) becomes (10,140).
	/// </summary>
	private System.Windows.Point GetWorkingAreaPoint(int x, int y)
	{
		System.Drawing.Point point = new System.Drawing.Point(x, y);
		Rectangle workingArea = Screen.GetWorkingArea(point);
		Rectangle bounds = Screen.GetBounds(point);
		return new System.Windows.Point((double)x + (double)(workingArea.X - bounds.X), (double)y + (double)(workingArea.Y - bounds.Y));
	}

	private IEnumerable<StyledWindowSettings> SmartTapeBackGroundSetings(IEnumerable<StyledWindowSettings> settingsList)
	{
		// The `== true` comparison drops entries whose SettingsType is null.
		return settingsList.Where((StyledWindowSettings x) => x.SettingsType?.Contains("BRARIVIA.Platform.Work.SmartTape.ViewModels.SmartTapeBackgroundSettingsViewModel, BRARIVIA.Platform.Work.SmartTape") == true);
	}

	/// <summary>
	/// Maps the three WPF window states one to one; any other value throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private FloatState WindowToFloatState(WindowState state)
	{
		return state switch
		{
			WindowState.Normal => FloatState.Normal, 
			WindowState.Minimized => FloatState.Minimized, 
			WindowState.Maximized => FloatState.Maximized, 
			_ => throw new ArgumentOutOfRangeException("state", state, null), 
		};
	}

	private InstrumentFeed InstrumentToTradingInstrument(string instrument, bool isContinuous)
	{
		// A null instrument makes TryGetValue throw ArgumentNullException.
		if (_supportedInstrumentsDict.TryGetValue(instrument, out var value))
		{
			instrument = value;
		}
		else if (instrument.Length >= 4)
		{
			string baseName = instrument.Substring(0, instrument.Length - 2);
			string suffix = instrument.Substring(instrument.Length - 2, 2);
			if (_supportedInstrumentsDict.TryGetValue(baseName, out value))
			{
				instrument = value + suffix;
			}
		}
		// Matches on either the feed name or its contract key and takes the first hit in
		// collection order.
		InstrumentFeed instrumentFeed = ((IEnumerable<InstrumentFeed>)_historyMarketDataSource.Instruments).FirstOrDefault((InstrumentFeed x) => x.Name == instrument || x.ContractKey() == instrument);
		// For continuous charts, a feed with the same contract instrument and a unique name is
		// preferred. The exact match is the fallback.
		if (!isContinuous || instrumentFeed == null)
		{
			return instrumentFeed;
		}
		return ((IEnumerable<InstrumentFeed>)_historyMarketDataSource.Instruments).FirstOrDefault((InstrumentFeed x) => x.GetContract().Instrument == instrumentFeed.GetContract().Instrument && x.IsUniqueNameEnabled()) ?? instrumentFeed;
	}

	/// <summary>
	/// Returns null when no feed matches; otherwise returns the contract of the resolved feed.
	/// </summary>
	private BRARIVIA.Core.Models.Contract ConverInstrument(string instrument, bool isContinuous)
	{
		InstrumentFeed instrumentFeed = InstrumentToTradingInstrument(instrument, isContinuous);
		if (instrumentFeed == null)
		{
			return null;
		}
		return instrumentFeed.GetContract();
	}

	private string LoadXmlFromFile(string fileName)
	{
		// A missing file yields an empty string, which DeserializeWorkspace treats as no
		// workspace.
		if (!File.Exists(fileName))
		{
			return string.Empty;
		}
		return File.ReadAllText(fileName);
	}

	/// <summary>
	/// The replacements run in sequence, and each one sees the output of the ones before it.
	/// Example: "BRARIVIA.Platform.Settings.OldSettings.NewTape.Settings" first becomes
	/// "BRARIVIA.Platform.Settings.NewTape.Settings" and then
	/// "BRARIVIA.Platform.Settings.Tape.Settings". Text produced by the later NewTape rename is not
	/// touched by that earlier step.
	/// </summary>
	private string RenameSettings(string xml)
	{
		string oldValue = "BRARIVIA.Platform.Settings.OldSettings";
		string newValue = "BRARIVIA.Platform.Settings";
		xml = xml.Replace(oldValue, newValue);
		oldValue = "BRARIVIA.Platform.Settings.NewTape.Settings";
		newValue = "BRARIVIA.Platform.Settings.Tape.Settings";
		xml = xml.Replace(oldValue, newValue);
		oldValue = "AdvancedAllPriceSettings";
		newValue = "BRARIVIA.Platform.Work.AdvancedAllPrice.Settings";
		xml = xml.Replace(oldValue, newValue);
		oldValue = "AT.NewTape.";
		newValue = "BRARIVIA.Platform.Work.SmartTape.";
		xml = xml.Replace(oldValue, newValue);
		oldValue = "Solradex.NewTape";
		newValue = "BRARIVIA.Platform.Settings.NewTape";
		xml = xml.Replace(oldValue, newValue);
		// This replaces only the opening tag form ending in '>'. The self-closing form, which has
		// a space after the name, is handled by the next pair.
		oldValue = "<d3p1:iFilterType>";
		newValue = "<d3p1:FilterType>";
		xml = xml.Replace(oldValue, newValue);
		oldValue = "<d3p1:iFilterType xmlns:d7p1=\"http://schemas.microsoft.com/2003/10/Serialization/\" />";
		newValue = "<d3p1:FilterType d5p1:nil=\"true\" xmlns:d). BRARIVIA.Platform.Settings=\"http://schemas.microsoft.com/2003/10/Serialization/\" />";
		return xml.Replace(oldValue, newValue);
	}

	private WorkSpace DeserializeWorkspace(string path)
	{
		string xml = LoadXmlFromFile(path);
		// An empty or whitespace-only file returns null instead of throwing, and LoadToAsync then
		// logs a warning.
		if (xml.IsNullOrWhiteSpace())
		{
			return null;
		}
		// The text is rewritten before conversion to bytes, so the serializer sees only the
		// renamed type and element names.
		xml = RenameSettings(xml);
		byte[] bytes = xml.ToBytes();
		return _xmlStrategySerializer.Deserialize<WorkSpace>(bytes);
	}

	/// <summary>
	/// Scales before converting. Example: a scale of (1.25, 1.25) turns (100,200) into (125,250) in
	/// screen terms, which is then converted to a point relative to the dock layout.
	/// </summary>
	private System.Windows.Point GetScaledPoint(ISupportServices viewModel, System.Windows.Point point)
	{
		System.Windows.Point scale = _currentDockLayoutManagerService.GetScaleToScreen();
		return _currentDockLayoutManagerService.PointFromScreen(new System.Windows.Point(point.X * scale.X, point.Y * scale.Y));
	}

	/// <summary>
	/// The Settings string is serialized text nested inside the workspace file and is deserialized
	/// separately into the requested type.
	/// </summary>
	private TSettings GetSettingsFromStyledWindow<TSettings>(StyledWindowSettings setting)
	{
		return _xmlStrategySerializer.Deserialize<TSettings>(setting.Settings.ToBytes());
	}

	/// <summary>
	/// Each call creates a fresh Id (32 hex digits, no hyphens), so the same name called twice
	/// gives two distinct layouts. New layouts are neither main nor active.
	/// </summary>
	private LayoutViewModel CreateLayout(string layoutName)
	{
		Guid id = Guid.NewGuid();
		LayoutSettings layoutSettings = new LayoutSettings
		{
			Name = layoutName,
			IsMain = false,
			IsActive = false,
			Id = id.ToString("N")
		};
		return new LayoutViewModel(layoutSettings);
	}

	/// <summary>
	/// A view model is created for every name, but for duplicate names only the first is registered
	/// and can become current. If no name equals currentLayoutName, CurrentLayout is not assigned.
	/// </summary>
	private IDictionary<string, string> CreateLayouts(WorkspaceViewModel workspace, IEnumerable<string> layoutNames, string currentLayoutName)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		foreach (string layoutName in layoutNames)
		{
			LayoutViewModel layoutViewModel = CreateLayout(layoutName).SetParentViewModel(workspace);
			if (!dictionary.ContainsKey(layoutName))
			{
				dictionary.Add(layoutName, layoutViewModel.Id);
				workspace.LayoutsSource.Add(layoutViewModel);
				if (layoutName == currentLayoutName)
				{
					workspace.CurrentLayout = layoutViewModel;
				}
			}
		}
		return dictionary;
	}

	private void LoadLayoutsListPanel(WorkspaceViewModel target, LayoutsPanelSettings source)
	{
		// Shown only when visible, so the IsVisible passed below is always true here.
		if (source != null && source.Visible)
		{
			target.ShowSinglePanel<LayoutsListViewModel>(null, new PanelParameter
			{
				FloatLocation = GetScaledPoint(target, new System.Windows.Point(source.Left, source.Top)),
				FloatSize = new Size(source.Width, source.Height),
				IsVisible = source.Visible,
				Topmost = source.Topmost
			});
		}
	}

	/// <summary>
	/// LoadToAsync calls this only when ShowAlert is set; a null settings object opens nothing.
	/// </summary>
	private void LoadAlertPanel(WorkspaceViewModel target, AlertWindowSettings source)
	{
		if (source == null)
		{
			return;
		}
		target.ShowSinglePanel<AlertsListViewModel>(null, new PanelParameter
		{
			FloatLocation = GetScaledPoint(target, new System.Windows.Point(source.Left, source.Top)),
			FloatSize = new Size(source.Width, source.Height),
			Topmost = source.TopMost
		});
	}

	private void LoadNewsPanel(WorkspaceViewModel target, IEnumerable<NewsWindowSetting> source)
	{
		// Only the first news window is restored. A null or empty list opens no panel.
		NewsWindowSetting settings = source?.FirstOrDefault();
		if (settings != null)
		{
			target.ShowSinglePanel<NewsListViewModel>(null, new PanelParameter
			{
				FloatLocation = GetScaledPoint(target, new System.Windows.Point(settings.Left, settings.Top)),
				FloatSize = new Size(settings.Width, settings.Height),
				Topmost = settings.TopMost
			});
		}
	}

	/// <summary>
	/// Unknown or null period text falls back to the current day; the old periods of a length map
	/// to the last day, week or month that covers them.
	/// </summary>
	private AllPriceIntervals GetTimeframeAllpric(string timeframePeriod)
	{
		// Matching is exact and case-sensitive, so "1 day" falls to the default CurrentDay.
		return timeframePeriod switch
		{
			"Start of day" => AllPriceIntervals.CurrentDay, 
			"Previous" => AllPriceIntervals.LastDay, 
			"Custom" => AllPriceIntervals.Custom, 
			"1 Day" => AllPriceIntervals.LastDay, 
			"Three Days" => AllPriceIntervals.LastWeek, 
			"Week" => AllPriceIntervals.LastWeek, 
			"Month" => AllPriceIntervals.LastMonth, 
			"Full" => AllPriceIntervals.All, 
			_ => AllPriceIntervals.CurrentDay, 
		};
	}

	/// <summary>
	/// Each setting is loaded with null as the last argument, in input order.
	/// </summary>
	private void CreateNewChart(WorkspaceViewModel workspace, IDictionary<string, string> views, IEnumerable<StyledWindowSettings> chartsBarSettings)
	{
		foreach (StyledWindowSettings chartsBarSetting in chartsBarSettings)
		{
			LoadChart(workspace, views, chartsBarSetting, null);
		}
	}

	/// <summary>
	/// Copies seven filter fields; any other property of the new type keeps its default. A null
	/// setting throws NullReferenceException.
	/// </summary>
	private BRARIVIA.Platform.Settings.SmartTape.SmartTapeFiltersSettings GetNewTapeTrapeFilterSettings(BRARIVIA.Platform.Settings.OldSettings.NewTape.SmartTapeFiltersSettings setting)
	{
		return new BRARIVIA.Platform.Settings.SmartTape.SmartTapeFiltersSettings
		{
			MinFilter = setting.MinFilter,
			MaxFilter = setting.MaxFilter,
			MaxPrintFilter = setting.MaxPrintFilter,
			MinAsk = setting.MinAsk,
			MinPrintFilter = setting.MinPrintFilter,
			ShowCumulativeTicks = setting.ShowCumulativeTicks,
			MinBid = setting.MinBid
		};
	}

	/// <summary>
	/// Converts all four alert slots; an alert type outside the six mapped values throws and fails
	/// the whole conversion.
	/// </summary>
	private SmartTapeAlertSettings GetNewTapeAlertSettings(TapeAlertSettings setting)
	{
		return new SmartTapeAlertSettings
		{
			ZSoundFile = setting.ZSoundFile,
			MinFilter = setting.MinFilter,
			MaxFilter = setting.MaxFilter,
			XEnableSoundCumTrades = setting.XEnableSoundCumTrades,
			AFilterType = GetNewTapeTrapeAlertType(setting.AFilterType),
			CumTradesColor = setting.CumTradesColor,
			ZSoundFile2 = setting.ZSoundFile2,
			AFilterType2 = GetNewTapeTrapeAlertType(setting.AFilterType2),
			MinFilter2 = setting.MinFilter2,
			MaxFilter2 = setting.MaxFilter2,
			CumTradesColor2 = setting.CumTradesColor2,
			XEnableSoundCumTrades2 = setting.XEnableSoundCumTrades2,
			AFilterType3 = GetNewTapeTrapeAlertType(setting.AFilterType3),
			XEnableSoundCumTrades3 = setting.XEnableSoundCumTrades3,
			CumTradesColor3 = setting.CumTradesColor3,
			MinFilter3 = setting.MinFilter3,
			MaxFilter3 = setting.MaxFilter3,
			ZSoundFile3 = setting.ZSoundFile3,
			MinFilter4 = setting.MinFilter4,
			MaxFilter4 = setting.MaxFilter4,
			XEnableSoundCumTrades4 = setting.XEnableSoundCumTrades4,
			AFilterType4 = GetNewTapeTrapeAlertType(setting.AFilterType4),
			CumTradesColor4 = setting.CumTradesColor4,
			ZSoundFile4 = setting.ZSoundFile4
		};
	}

	/// <summary>
	/// Name-for-name mapping; an undefined value throws ArgumentOutOfRangeException.
	/// </summary>
	private SmartTapeAlertType GetNewTapeTrapeAlertType(TapeAlertType type)
	{
		return type switch
		{
			TapeAlertType.CumulativeTrade => SmartTapeAlertType.CumulativeTrade, 
			TapeAlertType.Bid => SmartTapeAlertType.Bid, 
			TapeAlertType.Ask => SmartTapeAlertType.Ask, 
			TapeAlertType.Best_Bid => SmartTapeAlertType.Best_Bid, 
			TapeAlertType.Best_Ask => SmartTapeAlertType.Best_Ask, 
			TapeAlertType.Best_BidAsk => SmartTapeAlertType.Best_BidAsk, 
			_ => throw new ArgumentOutOfRangeException("type", type, null), 
		};
	}

	/// <summary>
	/// Several properties change names along the way, for example BackGround to Background,
	/// ShowLevelI to ShowLevel1 and IshowBuySell to ShowBuySell.
	/// </summary>
	private SmartTapeColorSettings GetSmartTapeColorSettings(WPFTapeColorSettings setting)
	{
		return new SmartTapeColorSettings
		{
			SpeedColor = setting.SpeedColor,
			Background = setting.BackGround,
			ShowDoi = setting.ShowDoi,
			Level1Color = setting.LevelOneColor,
			AboveAskBelowBid = setting.AboveAskBelowBid,
			BuySellInterval = setting.BuySellInterval,
			DigitsAfterComma = setting.DigitsAfterComma,
			SellColor = setting.SellColor,
			Background2 = setting.BackGround2,
			BetweenColor = setting.BetweenColor,
			BuyColor = setting.BuyColor,
			FontSize = setting.FontSize,
			PriceDigits = setting.PriceDigits,
			ShowLevel1 = setting.ShowLevelI,
			ShowCurrentLevel1 = setting.ShowCurrentLevelOne,
			ShowMilliseconds = setting.ShowMilliseconds,
			ShowBuySell = setting.IshowBuySell,
			BuySellWidth = setting.IbuySellWidth
		};
	}

	private void CreateSpreadTape(WorkspaceViewModel workspace, IDictionary<string, string> views, IEnumerable<SpreadTapeWindowSettings> sTapesSetings)
	{
		foreach (SpreadTapeWindowSettings sTapesSeting in sTapesSetings)
		{
			LoadSpreadTape(workspace, views, sTapesSeting, null);
		}
	}

	/// <summary>
	/// Changes dest in place and copies only background, between, buy and sell colors and font
	/// size.
	/// </summary>
	private void UpdateBidAskTapeSettings(BidAskTapeSettings dest, STapeSettings source)
	{
		dest.Background = source.BackGround;
		dest.BetweenColor = source.BetweenColor;
		dest.BuyColor = source.BuyColor;
		dest.SellColor = source.SellColor;
		dest.FontSize = source.FontSize;
	}

	/// <summary>
	/// Index 0 is Day and 1 is GoodTillCancel; any other index throws IndexOutOfRangeException.
	/// </summary>
	private OBVENO.DataFeedsCore.TimeInForce GetTimeInForce(int index)
	{
		switch (index)
		{
		case 0:
			return OBVENO.DataFeedsCore.TimeInForce.Day;
		case 1:
			return OBVENO.DataFeedsCore.TimeInForce.GoodTillCancel;
		default:
			throw new IndexOutOfRangeException();
		}
	}
}
