/*
 * Plain settings containers for the positions list, rendering, replay player, statistics, time
 * zones and volume selector items. Every property is a get/set pair over a backing field with no
 * validation, so null, negative or zero values are stored exactly as given. Defaults come only
 * from field initializers and constructors. The two record types compare by field values, while
 * the classes compare by reference.
 */
using System;
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.DataFeedManager.Replay;
using BRARIVIA.Rendering.Context;

namespace BRARIVIA.Platform.Settings.Common;

public class PositionsListSettings
{
	private string? _gridLayout;
	/// <summary>
	/// Initialized here so CommonSettings is non-null on a freshly constructed instance; the setter
	/// still accepts null, because nullable annotations only produce warnings.
	/// </summary>
	private PositionsCommonSettings _commonSettings = new PositionsCommonSettings();

	public string? GridLayout
	{
		get => _gridLayout;
		set => _gridLayout = value;
	}

	public PositionsCommonSettings CommonSettings
	{
		get => _commonSettings;
		set => _commonSettings = value;
	}
}

public class RenderingSettings
{
	private bool _useProfiler;
	private RenderContextType _chartRendererType;
	private RenderContextType _smartDomRendererType;
	private int _fontAntiAliasingMinSize;
	/// <summary>
	/// These frame caps come from field initializers rather than the constructor, so a new instance
	/// starts at 50 and 10 before any setter runs. _videoAdapterId is left at 0.
	/// </summary>
	private int _maxFps = 50;
	private int _maxNotInteractiveFps = 10;
	private int _videoAdapterId;

	/// <summary>
	/// Both renderer types are set to Default through their setters. The UseProfiler assignment
	/// repeats the field's default of false.
	/// </summary>
	public RenderingSettings()
	{
		ChartRendererType = RenderContextType.Default;
		SmartDomRendererType = RenderContextType.Default;
		FontAntiAliasingMinSize = 12;
		UseProfiler = false;
	}

	public bool UseProfiler
	{
		get => _useProfiler;
		set => _useProfiler = value;
	}

	public RenderContextType ChartRendererType
	{
		get => _chartRendererType;
		set => _chartRendererType = value;
	}

	public RenderContextType SmartDomRendererType
	{
		get => _smartDomRendererType;
		set => _smartDomRendererType = value;
	}

	public int FontAntiAliasingMinSize
	{
		get => _fontAntiAliasingMinSize;
		set => _fontAntiAliasingMinSize = value;
	}

	public int MaxFps
	{
		get => _maxFps;
		set => _maxFps = value;
	}

	public int MaxNotInteractiveFps
	{
		get => _maxNotInteractiveFps;
		set => _maxNotInteractiveFps = value;
	}

	public int VideoAdapterId
	{
		get => _videoAdapterId;
		set => _videoAdapterId = value;
	}
}

/// <summary>
/// Record equality compares SelectedContracts by array reference, so two instances holding equal
/// contracts in separate arrays are not equal.
/// </summary>
public record ReplayPlayerSettings
{
	private DateTime? _fromDate;
	private DateTime? _toDate;
	private ReplayMarketDataTypes _marketDataType;
	private double _speed;
	private string? _gridLayout;
	/// <summary>
	/// Starts as an empty array so callers can enumerate the contracts without a null check until
	/// someone assigns null.
	/// </summary>
	private ContractIdentifier[] _selectedContracts = Array.Empty<ContractIdentifier>();
	private string? _selectedTimeZone;

	/// <summary>
	/// Only the speed gets an explicit default of 10. The dates and strings start null, and
	/// MarketDataType starts at the enum's zero value.
	/// </summary>
	public ReplayPlayerSettings()
	{
		_speed = 10;
	}

	public DateTime? FromDate
	{
		get => _fromDate;
		set => _fromDate = value;
	}

	public DateTime? ToDate
	{
		get => _toDate;
		set => _toDate = value;
	}

	public ReplayMarketDataTypes MarketDataType
	{
		get => _marketDataType;
		set => _marketDataType = value;
	}

	public double Speed
	{
		get => _speed;
		set => _speed = value;
	}

	public string? GridLayout
	{
		get => _gridLayout;
		set => _gridLayout = value;
	}

	public ContractIdentifier[] SelectedContracts
	{
		get => _selectedContracts;
		set => _selectedContracts = value;
	}

	public string? SelectedTimeZone
	{
		get => _selectedTimeZone;
		set => _selectedTimeZone = value;
	}
}

/// <summary>
/// The nullable bools and dates let "never set" (null) be told apart from false or a real date. The
/// four grid layout strings are non-nullable but never initialized, so they are null until
/// assigned.
/// </summary>
public class StatisticsSettings
{
	private bool?       _isRealTime;
	private DateTime?   _dateFrom;
	private DateTime?   _dateTo;
	private string[]?   _selectedPortfolios;
	private string[]?   _selectedInstruments;
	private string      _journalGridLayout;
	private string      _executionsGridLayout;
	private string      _ordersGridLayout;
	private string      _statisticsGridLayout;
	private bool?		_allowSelectPortfolios;
	private bool?		_allowSelectInstruments;
	
	public bool? IsRealTime
	{
		get => _isRealTime;
		set => _isRealTime = value;
	}

	public DateTime? DateFrom
	{
		get => _dateFrom;
		set => _dateFrom = value;
	}

	public DateTime? DateTo
	{
		get => _dateTo;
		set => _dateTo = value;
	}

	public bool? AllowSelectPortfolios
	{
		get => _allowSelectPortfolios;
		set => _allowSelectPortfolios = value;
	}

	public string[]? SelectedPortfolios
	{
		get => _selectedPortfolios;
		set => _selectedPortfolios = value;
	}

	public bool? AllowSelectInstruments
	{
		get => _allowSelectInstruments;
		set => _allowSelectInstruments = value;
	}

	public string[]? SelectedInstruments
	{
		get => _selectedInstruments;
		set => _selectedInstruments = value;
	}

	public string JournalGridLayout
	{
		get => _journalGridLayout;
		set => _journalGridLayout = value;
	}

	public string ExecutionsGridLayout
	{
		get => _executionsGridLayout;
		set => _executionsGridLayout = value;
	}

	public string OrdersGridLayout
	{
		get => _ordersGridLayout;
		set => _ordersGridLayout = value;
	}

	public string StatisticsGridLayout
	{
		get => _statisticsGridLayout;
		set => _statisticsGridLayout = value;
	}
}

public class TimeZoneSettings
{
	/// <summary>
	/// Target and Exchange stay null, and TimeZone stays 0, until they are set.
	/// </summary>
	private string _target;
	private int _timeZone;
	private string _exchange;

	public string Target
	{
		get => _target;
		set => _target = value;
	}

	public int TimeZone
	{
		get => _timeZone;
		set => _timeZone = value;
	}

	public string Exchange
	{
		get => _exchange;
		set => _exchange = value;
	}
}

/// <summary>
/// Two items are equal when currency, code and volume match. Decimal equality is numeric, so
/// volumes of 1.0 and 1.00 count as equal.
/// </summary>
public record VolumeSelectorItemSettings
{
	private string? _currency;
	private string? _instrumentCode;
	private decimal? _volume;

	public string? Currency
	{
		get => _currency;
		set => _currency = value;
	}

	public string? InstrumentCode
	{
		get => _instrumentCode;
		set => _instrumentCode = value;
	}

	public decimal? Volume
	{
		get => _volume;
		set => _volume = value;
	}
}
