/*
 * Exposes the TPO value-area label, single-print, initial-balance and candle-bar settings of the
 * custom histogram, each as a filter object paired with a plain value property that reads and
 * writes that filter's Value. Each filter setter wraps the incoming filter in a small handler
 * object and passes the filter, the handler's apply callback and a property name from
 * EmbeddedStringLoader.Lookup to SetTrackedProperty, which stores it in a shared backing field.
 * The three switch properties (ShowSinglePrints, ShowInitialBalance, CandleMode) store their flag,
 * enable or disable the filters that depend on it, ask for a redraw and raise a property change.
 */
using OBVENO.Indicators;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Localization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using static SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings;

namespace BRARIVIA.Platform.DrawingObjects;

/// <summary>
/// Represents custom histogram object
/// </summary>
public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement
{
    // should not be transfer to settings
    /// <summary>
    /// Description for VAH label
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "TPOValueArea", Name = "VAHLabel", Order = 520)]
    public string TPOVAHDescription
    {
        // Forwards to the filter's Value, so TPOVALDescriptionFilter's sibling filter must already
        // be assigned; a null filter throws NullReferenceException here.
        get => TPOVAHDescriptionFilter.Value;
        set => TPOVAHDescriptionFilter.Value = value;
    }

    /// <summary>
    /// Visible counterpart of TPOVALDescription; the plain string property below is hidden from the
    /// property grid and only proxies this filter's Value.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "TPOValueArea", Name = "VALLabel", Order = 530)]
    public FilterString TPOVALDescriptionFilter
    {
        // The VAL label filter is kept in the TimeLabelFilter field, so anything else reading or
        // writing that field sees this same object.
        get => TimeLabelFilter;
        set
        {
            // The handler carries both the owner and the new filter, so its ApplyValue callback
            // can act on this histogram without capturing locals.
            var handler = new TextSettingHandler { owner = this, filter = value };
            // SetTrackedProperty receives the handler's copy of the filter, which is the same
            // reference as value, and stores it into TimeLabelFilter.
            SetTrackedProperty(ref TimeLabelFilter, handler.filter, handler.ApplyValue, EmbeddedStringLoader.Lookup(1805323965));
        }
    }

    // should not be transfer to settings
    /// <summary>
    /// Description for VAL label
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "TPOValueArea", Name = "VALLabel", Order = 530)]
    public string TPOVALDescription
    {
        get => TPOVALDescriptionFilter.Value;
        set => TPOVALDescriptionFilter.Value = value;
    }

    /// <summary>
    /// Switch for the single-print group; unlike ShowInitialBalance and CandleMode it does not call
    /// UpdateCandle, only a redraw.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "SinglePrints", Name = "Show", Order = 540)]
        // ReSharper disable once IdentifierTypo
    public bool ShowSinglePrints { 
		// The flag is kept in isSinglePrintDrawn, the field the single-print state is read from
		// elsewhere in the class.
		get => isSinglePrintDrawn;
		set 
        { 
            // The flag is stored before the filters are toggled and before the change
            // notification, so listeners reading ShowSinglePrints already see the new value.
            isSinglePrintDrawn = value;

            // All three single-print filters follow the switch: setting false disables text color,
            // color and extend together, and true re-enables them. Each filter must be non-null at
            // this point.
            TPOSinglePrintsTextColorFilter.Enabled = value;
            SinglePrintsColorFilter.Enabled = value;
			ExtendSinglePrintsFilter.Enabled = value;
			// The redraw is requested before OnChangeProperty, so a handler reacting to the
			// notification finds the redraw flag already set.
			SetRedrawRequired(true);
            OnChangeProperty(EmbeddedStringLoader.Lookup(1805321638));
        }
    }

    /// <summary>
    /// The extend filter lives in the ShowInitialBalanceFilter field; its Enabled state is driven
    /// by ShowSinglePrints, not by ShowInitialBalance.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "SinglePrints", Name = "Extend", Order = 550)]
    public FilterBool ExtendSinglePrintsFilter
    {
        get => ShowInitialBalanceFilter;
        set
        {
            // Same pattern as the other filter setters: an updater object holds owner and filter,
            // and its Apply method is handed to SetTrackedProperty.
            var updater = new ExtendSinglePrintsUpdater { Owner = this, Setting = value };
            SetTrackedProperty(ref ShowInitialBalanceFilter, updater.Setting, updater.Apply, EmbeddedStringLoader.Lookup(1805323935));
        }
    }

    // should not be transfer to settings
    /// <summary>
    /// TPO single prints extend to right/left
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "SinglePrints", Name = "Extend", Order = 550)]
    public bool ExtendSinglePrints
    {
        // Reads and writes the Value of the extend filter; the filter itself keeps its Enabled
        // state separately.
        get => ExtendSinglePrintsFilter.Value;
        set => ExtendSinglePrintsFilter.Value = value;
    }

    /// <summary>
    /// Single-print fill color, stored in the TextColorFilter field and enabled only while
    /// ShowSinglePrints is true.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "SinglePrints", Name = "Color", Order = 560)]
    public FilterColor SinglePrintsColorFilter
    {
        get => TextColorFilter;
        set
        {
            // A handler instance is created on each assignment, so no state is carried over
            // between successive filter assignments.
            var handler = new SecondColorSettingHandler { owner = this, filter = value };
            SetTrackedProperty(ref TextColorFilter, handler.filter, handler.ApplyValue, EmbeddedStringLoader.Lookup(1805324158));
        }
    }
    // should not be transfer to settings
    /// <summary>
    /// TPO single prints color
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "SinglePrints", Name = "Color", Order = 560)]
    public Color SinglePrintsColor
    {
        get => SinglePrintsColorFilter.Value;
        set => SinglePrintsColorFilter.Value = value;
    }

    // ReSharper disable IdentifierTypo
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "SinglePrints", Name = "TextColor", Order = 570)]
    public FilterColor TPOSinglePrintsTextColorFilter
    {
        // The single-prints text color filter is kept in the BorderColorFilter field.
        get => BorderColorFilter;
        set
        {
            // DeltaColorHandler is the handler used here; its Apply callback goes to
            // SetTrackedProperty along with the new filter.
            var handler = new DeltaColorHandler { Owner = this, Setting = value };
            SetTrackedProperty(ref BorderColorFilter, handler.Setting, handler.Apply, EmbeddedStringLoader.Lookup(1805324120));
        }
    }

    
    /// <summary>
    /// TPO single prints text color
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "SinglePrints", Name = "TextColor", Order = 570)]
    public Color TPOSinglePrintsTextColor
    {
        get => TPOSinglePrintsTextColorFilter.Value;
        set => TPOSinglePrintsTextColorFilter.Value = value;
    }

    /// <summary>
    /// Switch for the initial-balance group, kept in the isCandleDrawn field.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "InitialBalance", Name = "Show", Order = 570)]
    public bool ShowInitialBalance
    {
        get => isCandleDrawn;
        set
        {
            isCandleDrawn = value;
            // Chained assignment: the four initial-balance filters (start period, range, color,
            // width) all receive the same Enabled value in one statement.
            InitialBalanceStartPeriodFilter.Enabled = InitialBalanceRangeFilter.Enabled = InitialBalanceColorFilter.Enabled = InitialBalanceWidthFilter.Enabled = value;

            // UpdateCandle runs after the flag and filter states change, so it sees the new
            // setting, and the redraw request follows it.
            UpdateCandle();
            SetRedrawRequired(true);
            OnChangeProperty(EmbeddedStringLoader.Lookup(1805321657));
        }
    }

    /// <summary>
    /// Range(1, 10000) declares the allowed period count as validation metadata; the setter below
    /// does not check it itself.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "InitialBalance", Name = "InitialBalanceStartPeriod", Description = "InitialBalanceStartPeriodDescription", Order = 580)]
    [Range(1, 10000)]
    public FilterInt InitialBalanceStartPeriodFilter
    {
        get => TimePeriodFilter;
        set
        {
            // The start-period filter is stored in TimePeriodFilter through a FilterUpdater whose
            // Apply method is the callback.
            var updater = new FilterUpdater { Histogram = this, Filter = value };
            SetTrackedProperty(ref TimePeriodFilter, updater.Filter, updater.Apply, EmbeddedStringLoader.Lookup(1805324093));
        }
    }
    // should not be transfer to settings
    /// <summary>
    /// N periods to calculate initial balance
    /// </summary> 
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "InitialBalance", Name = "InitialBalanceStartPeriod", Description = "InitialBalanceStartPeriodDescription", Order = 580)]
    public int InitialBalanceStartPeriod
    {
        get => InitialBalanceStartPeriodFilter.Value;
        set => InitialBalanceStartPeriodFilter.Value = value;
    }

    /// <summary>
    /// Range in pips or ticks for the initial balance, declared as 1 to 10000, stored in the
    /// ScaleFilter field.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "InitialBalance", Name = "InitialBalanceRange", Order = 585)]
    [Range(1, 10000)]
    public FilterInt InitialBalanceRangeFilter
    {
        get => ScaleFilter;
        set
        {
            // CandleIntSettingHandler wraps the integer filter; its ApplyValue method is handed to
            // SetTrackedProperty.
            var handler = new CandleIntSettingHandler { owner = this, filter = value };
            SetTrackedProperty(ref ScaleFilter, handler.filter, handler.ApplyValue, EmbeddedStringLoader.Lookup(1805324263));
        }
    }

    /// <summary>
    /// N pips(ticks) to calculate initial balance 
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "InitialBalance", Name = "InitialBalanceRange", Order = 585)]
    public int InitialBalanceRange
    {
        get => InitialBalanceRangeFilter.Value;
        set => InitialBalanceRangeFilter.Value = value;
    }

    /// <summary>
    /// Initial-balance line color, stored in the AreaColorFilter field and enabled only while
    /// ShowInitialBalance is true.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "InitialBalance", Name = "Color", Order = 590)]
    public FilterColor InitialBalanceColorFilter
    {
        get => AreaColorFilter;
        set
        {
            // The handler exposes the filter as ColorFilter2, and that property is what gets
            // stored in AreaColorFilter.
            var handler = new ColorFilterHandler { Owner = this, ColorFilter2 = value };
            SetTrackedProperty(ref AreaColorFilter, handler.ColorFilter2, handler.ApplyColorFilter, EmbeddedStringLoader.Lookup(1805324231));
        }
    }
    // should not be transfer to settings
    /// <summary>
    /// Initial balance line color
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "InitialBalance", Name = "Color", Order = 590)]
    public Color InitialBalanceColor
    {
        get => InitialBalanceColorFilter.Value;
        set => InitialBalanceColorFilter.Value = value;
    }

    /// <summary>
    /// Line thickness filter; unlike its neighbours it has no Range attribute and is stored in
    /// initialBalanceWidthFilter.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "InitialBalance", Name = "Width", Order = 600)]
    public FilterInt InitialBalanceWidthFilter
    {
        get => initialBalanceWidthFilter;
        set
        {
            // InitialBalanceWidthUpdater supplies the Apply callback for this filter.
            var updater = new InitialBalanceWidthUpdater { Owner = this, Setting = value };
            SetTrackedProperty(ref initialBalanceWidthFilter, updater.Setting, updater.Apply, EmbeddedStringLoader.Lookup(1805324199));
        }
    }
    // should not be transfer to settings
    /// <summary>
    /// Initial balance line thickness
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "InitialBalance", Name = "Width", Order = 600)]
    public int InitialBalanceWidth
    {
        get => InitialBalanceWidthFilter.Value;
        set => InitialBalanceWidthFilter.Value = value;
    }
    // ReSharper restore IdentifierTypo

    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = "Mode", Order = 610)]
    public CandleModes CandleMode
    {
        // The mode value is kept in candleMode and read back unchanged.
        get => candleMode;
        set
        {
            candleMode = value;
            // The candle filters are enabled for any mode other than the enum's default value:
            // assigning default disables width, border, border width and both candle colors at
            // once.
            CandleWidthFilter.Enabled = BorderFilter.Enabled = BorderWidthFilter.Enabled = UpCandleColorFilter.Enabled = DnCandleColorFilter.Enabled = value != default;
            UpdateCandle();
            SetRedrawRequired(true);
            OnChangeProperty(EmbeddedStringLoader.Lookup(1805321622));
        }
    }

    /// <summary>
    /// Candle width declares a minimum of 3, unlike the minimum of 1 used by the other integer
    /// filters; it is stored in InitialBalanceStartFilter.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = "Width", Order = 620)]
    [Range(3, 10000)]
    public FilterInt CandleWidthFilter
    {
        get => InitialBalanceStartFilter;
        set
        {
            // CandleWidthUpdater holds owner and filter; its Apply method is passed to
            // SetTrackedProperty.
            var updater = new CandleWidthUpdater { Owner = this, Setting = value };
            SetTrackedProperty(ref InitialBalanceStartFilter, updater.Setting, updater.Apply, EmbeddedStringLoader.Lookup(1805324167));
        }
    }
    // should not be transfer to settings
    /// <summary>
    /// Candlestick thickness
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = "Width", Order = 620)]
    public int CandleWidth
    {
        get => CandleWidthFilter.Value;
        set => CandleWidthFilter.Value = value;
    }

    /// <summary>
    /// Candle frame color, stored in the CandleColorFilter field through a BorderColorUpdater.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = "Border", Order = 630)]
    public FilterColor BorderFilter
    {
        get => CandleColorFilter;
        set
        {
            var updater = new BorderColorUpdater { owner = this, filter = value };
            SetTrackedProperty(ref CandleColorFilter, updater.filter, updater.ApplyValue, EmbeddedStringLoader.Lookup(1805324191));
        }
    }
    // should not be transfer to settings
    /// <summary>
    /// Candlestick frame color
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = "Border", Order = 630)]
    public Color Border
    {
        get => BorderFilter.Value;
        set => BorderFilter.Value = value;
    }

    /// <summary>
    /// Candle frame thickness, declared as 1 to 10000 and stored in the ProfileOffsetFilter field.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = "BorderWidth", Order = 640)]
    [Range(1, 10000)]
    public FilterInt BorderWidthFilter
    {
        get => ProfileOffsetFilter;
        set
        {
            // BorderWidthUpdater uses the lower-case owner and filter members and an ApplyValue
            // callback, like the other handlers of that style.
            var updater = new BorderWidthUpdater { owner = this, filter = value };
            SetTrackedProperty(ref ProfileOffsetFilter, updater.filter, updater.ApplyValue, EmbeddedStringLoader.Lookup(1805322354));
        }
    }
    // should not be transfer to settings
    /// <summary>
    /// Candlestick frame thickness
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = "BorderWidth", Order = 640)]
    public int BorderWidth
    {
        get => BorderWidthFilter.Value;
        set => BorderWidthFilter.Value = value;
    }
    /// <summary>
    /// Up-candle color, stored in ProfileBorderFilter; it is one of the five filters that
    /// CandleMode enables or disables.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = "UpCandle", Order = 650)]
    public FilterColor UpCandleColorFilter
    {
        get => ProfileBorderFilter;
        set
        {
            // SubtitleColorHandler provides the Apply callback; the Setting it carries is the
            // filter stored in ProfileBorderFilter.
            var handler = new SubtitleColorHandler { Owner = this, Setting = value };
            SetTrackedProperty(ref ProfileBorderFilter, handler.Setting, handler.Apply, EmbeddedStringLoader.Lookup(1805322314));
        }
    }

}
