/*
 * Edits a TradingSettings model through bindable properties that carry display, grouping, ordering
 * and range attributes. OnModelChanged loads every model field into these properties, and
 * ToTradingSettings builds a new TradingSettings from their current values. Several setters clamp
 * their input, so loaded values can come back changed. The custom update-rate range lives in a
 * FilterRangeInt made in the constructor, and its Enabled flag is driven by
 * UseCustomUpdateIntervals.
 */
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.SmartDOM;
using BRARIVIA.Rendering.Settings;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;

/// <summary>
/// OnModelChanged is the override that receives a TradingSettings model, and ToTradingSettings is
/// its counterpart that writes the values back.
/// </summary>
internal sealed class SmartDomSettingsViewModel : ModelViewModelBase<TradingSettings>
{
    private bool _showOrders;
    private bool _simpleOrderEntry;
    private bool _oneClickMode;
    private bool _closeOutstandingOrders;
    private int _stopLimitSlippage;
    private bool _isStopLimit;
    /// <summary>
    /// Starts at 15, which already satisfies the minimum of 10 that the RowHeight setter enforces.
    /// </summary>
    private int _rowHeight = 15;
    private Color _backColor;
    private bool _showEmptyPricelevels;
    /// <summary>
    /// Both auto-center defaults lie inside the ranges their setters clamp to: 1 to 60000 and 1 to
    /// 30.
    /// </summary>
    private int _autoCenterIntervalSec = 60;
    private int _autoCenterSpeed = 30;
    private bool _showCenterLine;
    private int _centerLineWidth;
    private Color _centerLineColor;
    private bool _useAutoScale = true;
    private int _customScale = 1;
    private FilterRangeInt _customFPS;
    /// <summary>
    /// Default pen until OnModelChanged replaces the whole instance with the model's
    /// ActiveOrdersPen.
    /// </summary>
    private PenSettings _activeOrdersBorder = new() { Color = Colors.Black };
    private bool _useCustomUpdateIntervals;
    private int _digitsAfterComma;
    private bool _minimizeValues;

    public SmartDomSettingsViewModel()
    {
        // The CustomFPS setter raises no change notification, so this callback is what reports
        // edits to the range's value as a change of CustomFPS.
        CustomFPS = new FilterRangeInt(false, false).ValueOnChanged(_ => RaisePropertyChanged(nameof(CustomFPS)));
    }

    /// <summary>
    /// Hidden from the editor but still copied in both directions by OnModelChanged and
    /// ToTradingSettings.
    /// </summary>
    [Browsable(false)]
    public bool ShowOrders { get => _showOrders; set => SetProperty(ref _showOrders, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.Tradingfunctions), Description = nameof(Strings.SimpleOrderEntryDescription), Name = nameof(Strings.SimpleOrderEntry), Order = 10)]
    public bool SimpleOrderEntry { get => _simpleOrderEntry; set => SetProperty(ref _simpleOrderEntry, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.Tradingfunctions), Description = nameof(Strings.EnableTradeOnOneClickDescription), Name = nameof(Strings.OneClickMode), Order = 20)]
    public bool OneClickMode { get => _oneClickMode; set => SetProperty(ref _oneClickMode, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.Tradingfunctions), Name = nameof(Strings.CloseOutstandingOrders), Order = 30)]
    public bool CloseOutstandingOrders { get => _closeOutstandingOrders; set => SetProperty(ref _closeOutstandingOrders, value); }

    /// <summary>
    /// The setter stores any value unchanged; only the editor attribute describes its format.
    /// </summary>
    [NumericEditor(DisplayFormat = "F0")]
    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.StopSettings), Name = nameof(Strings.StopLimitSlippage), Order = 40)]
    public int StopLimitSlippage { get => _stopLimitSlippage; set => SetProperty(ref _stopLimitSlippage, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.StopSettings), Name = nameof(Strings.StopasStopLimit), Order = 50)]
    public bool IsStopLimit { get => _isStopLimit; set => SetProperty(ref _isStopLimit, value); }

    /// <summary>
    /// The setter raises anything below 10 to 10, matching the editor minimum; for example, 4 is
    /// stored as 10.
    /// </summary>
    [NumericEditor(10, DisplayFormat = "F0")]
    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.VisualSettings), Name = nameof(Strings.RowsHeight), Order = 60)]
    public int RowHeight { get => _rowHeight; set => SetProperty(ref _rowHeight, Math.Max(10, value)); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.VisualSettings), Name = nameof(Strings.BackGround), Order = 70)]
    public Color BackColor { get => _backColor; set => SetProperty(ref _backColor, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.VisualSettings), Name = nameof(Strings.ActiveOrdersBorder), Order = 710)]
    public PenSettings ActiveOrdersBorder { get => _activeOrdersBorder; set => SetProperty(ref _activeOrdersBorder, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.VisualSettings), Name = nameof(Strings.ShowEmptyPricelevels), Order = 80)]
    public bool ShowEmptyPricelevels { get => _showEmptyPricelevels; set => SetProperty(ref _showEmptyPricelevels, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.VolumeVisualization), Name = nameof(Strings.MinimizeValues), Description = nameof(Strings.MinimizeValuesDescription), Order = 81)]
    public bool MinimizeValues { get => _minimizeValues; set => SetValue(ref _minimizeValues, value); }

    /// <summary>
    /// The 0 to 100 range is declared only as an attribute; the setter itself stores any integer.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.VolumeVisualization), Name = nameof(Strings.DigitsAfterComma), Description = nameof(Strings.DigitsAfterCommaDescription), Order = 82)]
    [CryptoParameter]
    [Range(0, 100)]
    public int DigitsAfterComma { get => _digitsAfterComma; set => SetProperty(ref _digitsAfterComma, value); }

    [NumericEditor(1, 60000, DisplayFormat = "F0")]
    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.AutoCenterSettings), Name = nameof(Strings.AutoCenterInterval), Order = 90)]
    public int AutoCenterIntervalSec
    {
        get => _autoCenterIntervalSec;
        // Clamped to 1..60000 before storing; for example, 0 becomes 1 and 90000 becomes 60000.
        set => SetProperty(ref _autoCenterIntervalSec, Math.Max(1, Math.Min(value, 60000)));
    }

    [NumericEditor(1, 30, DisplayFormat = "F0")]
    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.AutoCenterSettings), Name = nameof(Strings.AutoCenterSpeed), Order = 100)]
    public int AutoCenterSpeed
    {
        get => _autoCenterSpeed;
        // Clamped to 1..30; for example, 45 is stored as 30 and -2 as 1.
        set => SetProperty(ref _autoCenterSpeed, Math.Max(1, Math.Min(value, 30)));
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.CenterLineSettings), Name = nameof(Strings.Show), Order = 120)]
    public bool ShowCenterLine { get => _showCenterLine; set => SetProperty(ref _showCenterLine, value); }

    /// <summary>
    /// The 1 to 5 range is only declared; the setter does not clamp, and the field starts at 0.
    /// </summary>
    [Range(1, 5)]
    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.CenterLineSettings), Name = nameof(Strings.Width), Order = 130)]
    public int CenterLineWidth { get => _centerLineWidth; set => SetProperty(ref _centerLineWidth, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.CenterLineSettings), Name = nameof(Strings.Color), Order = 140)]
    public Color CenterLineColor { get => _centerLineColor; set => SetProperty(ref _centerLineColor, value); }

    /// <summary>
    /// Hidden from the editor, this flag and CustomScale travel together in the model's nested
    /// ScaleSettings object.
    /// </summary>
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.Scale), Name = nameof(Strings.Auto), Order = 200)]
    public bool UseAutoScale { get => _useAutoScale; set => SetProperty(ref _useAutoScale, value); }

    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.Scale), Name = nameof(Strings.CustomScale), Order = 210)]
    public int CustomScale { get => _customScale; set => SetProperty(ref _customScale, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.UpdateIntervals), Name = nameof(Strings.UseCustomUpdateIntervals), Description = nameof(Strings.UseCustomUpdateIntervalsDescription))]
    public bool UseCustomUpdateIntervals
    {
        get => _useCustomUpdateIntervals;
        // The callback copies the new flag into CustomFPS.Enabled, so the range's enabled state
        // follows this property whenever it is set.
        set => SetValue(ref _useCustomUpdateIntervals, value, () => CustomFPS.Enabled = UseCustomUpdateIntervals);
    }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(GroupName.UpdateIntervals), Name = nameof(Strings.SmartDOMCustomFPS), Description = nameof(Strings.SmartDOMCustomFPSDescription))]
    [Range(1, 100)]
    public FilterRangeInt CustomFPS { get => _customFPS; set => _customFPS = value; }

    /// <summary>
    /// Returns a new TradingSettings on each call. If CustomFPS.Value is null, both FPS bounds fall
    /// back to 1; otherwise a range of 5 to 40 is written as MinCustomFPS 5 and MaxCUstomFPS 40.
    /// </summary>
    public TradingSettings ToTradingSettings()
    {
        return new TradingSettings
        {
            ShowOrders = ShowOrders,
            SimpleOrderEntry = SimpleOrderEntry,
            OneClickMode = OneClickMode,
            CloseOutstandingOrders = CloseOutstandingOrders,
            StopLimitSlippage = StopLimitSlippage,
            IsStopLimit = IsStopLimit,
            RowHeight = RowHeight,
            BackColor = BackColor,
            ShowEmptyPricelevels = ShowEmptyPricelevels,
            AutoCenterIntervalSec = AutoCenterIntervalSec,
            AutoCenterSpeed = AutoCenterSpeed,
            DigitsAfterComma = DigitsAfterComma,
            MinimizeValues = MinimizeValues,
            ShowCenterLine = ShowCenterLine,
            CenterLineWidth = CenterLineWidth,
            CenterLineColor = CenterLineColor,
            ScaleSettings = new ScaleSettings
            {
                UseAutoScale = UseAutoScale,
                CustomScale = CustomScale
            },
            UseCustomUpdateIntervals = UseCustomUpdateIntervals,
            MinCustomFPS = CustomFPS.Value?.Start ?? 1,
            MaxCUstomFPS = CustomFPS.Value?.End ?? 1,
            ActiveOrdersPen = ActiveOrdersBorder
        };
    }

    /// <summary>
    /// Each value goes through its property setter, so clamps apply on load: a stored RowHeight of
    /// 5 arrives as 10. The method dereferences settings and settings.ScaleSettings without checks,
    /// so a null model or a null ScaleSettings throws a NullReferenceException.
    /// </summary>
    protected override void OnModelChanged(TradingSettings settings)
    {
        ShowOrders = settings.ShowOrders;
        SimpleOrderEntry = settings.SimpleOrderEntry;
        OneClickMode = settings.OneClickMode;
        CloseOutstandingOrders = settings.CloseOutstandingOrders;
        StopLimitSlippage = settings.StopLimitSlippage;
        IsStopLimit = settings.IsStopLimit;
        RowHeight = settings.RowHeight;
        BackColor = settings.BackColor;
        ShowEmptyPricelevels = settings.ShowEmptyPricelevels;
        AutoCenterIntervalSec = settings.AutoCenterIntervalSec;
        AutoCenterSpeed = settings.AutoCenterSpeed;
        DigitsAfterComma = settings.DigitsAfterComma;
        MinimizeValues = settings.MinimizeValues;
        ShowCenterLine = settings.ShowCenterLine;
        CenterLineWidth = settings.CenterLineWidth;
        CenterLineColor = settings.CenterLineColor;
        UseAutoScale = settings.ScaleSettings.UseAutoScale;
        CustomScale = settings.ScaleSettings.CustomScale;
        // Setting this flag also updates CustomFPS.Enabled through the setter's callback before
        // the range bounds are written below.
        UseCustomUpdateIntervals = settings.UseCustomUpdateIntervals;

        // The bounds are written into the existing CustomFPS.Value, so Value must already be
        // non-null here, whereas ToTradingSettings tolerates null. Values below 1 are raised to 1
        // (0 becomes 1), and no upper limit is applied at this point.
        CustomFPS.Value.Start = Math.Max(settings.MinCustomFPS, 1);
        CustomFPS.Value.End = Math.Max(settings.MaxCUstomFPS, 1);
        // Replaces the default black pen with the model's pen instance.
        ActiveOrdersBorder = settings.ActiveOrdersPen;
    }
}
