/*
 * Holds the settings of a big trades indicator: alert options, buy, sell and between colors, the
 * size and transparency of the visual objects, volume thresholds with a calculation mode, and a
 * time-of-day filter. Most visual and filter setters call the inherited CreateEvent.
 * CalculationMode and AutoFilter raise INotifyPropertyChanged.PropertyChanged instead. The alert
 * settings, BetweenColor, MinVol and MaxVol raise nothing when set. CalculationMode and AutoFilter
 * together keep auto filtering off whenever trades are counted separately. GetPanel asks for a
 * panel overlaid on the price.
 */
namespace SyveFen.Indicators.IndicatorsParameters;

using BRARIVIA.Attributes;
using BRARIVIA.Rendering.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection.PortableExecutable;
using Utils;
using Utils.Windows.Input;
using Color = System.Drawing.Color;
using Indicators.other;
using BRARIVIA.Attributes;
using Chartingg;
using BRARIVIA.Localization;
using OBVENO.Indicators;
using System.ComponentModel.DataAnnotations;

[HelpLink("https://support.vendor.example/knowledge-bases/2/articles/335-big-trades")]
public class BigTradesSettings : IndicatorSettings, INotifyPropertyChanged
{
    #region Fields

    /// <summary>
    /// Stored as System.Drawing colors; buycolor and sellcolor expose them to the editor as WPF
    /// colors.
    /// </summary>
    public Color BuyColor = Color.Green;
    public Color SellColor = Color.Red;

    #endregion

    #region Events

    public event EventHandler onChanging;

    #endregion

    #region Properties

    #region Alert settings

    private bool _useAlerts;
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UseAlerts), GroupName = nameof(Strings.Alerts))]
    public bool UseAlerts
    {
        get => _useAlerts;
        set => _useAlerts = value;
    }

    private string _alertFile = "alert1.wav";

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AlertFile), GroupName = nameof(Strings.Alerts))]
    public string AlertFile
    {
        get => _alertFile;
        set => _alertFile = value;
    }

    /// <summary>
    /// Defaults to black and is converted with To() in both directions, like the other color
    /// properties.
    /// </summary>
    private Color _alertBGColor = Color.Black;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BackGround), GroupName = nameof(Strings.Alerts))]
    public System.Windows.Media.Color AlertBGColor
    {
        get => _alertBGColor.To();
        set => _alertBGColor = value.To();
    }
    #endregion

    #region Colors
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Buys), GroupName = nameof(Strings.Colors))]
    public System.Windows.Media.Color buycolor
    {
        get => BuyColor.To();
        set
        {
            BuyColor = value.To();
            CreateEvent();
        }
    }
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Sells), GroupName = nameof(Strings.Colors))]
    public System.Windows.Media.Color sellcolor
    {
        get => SellColor.To();
        set
        {
            SellColor = value.To();
            CreateEvent();
        }
    }
    #endregion

    #region Visualization

    private bool _fixedSizes;

    private decimal _minVol = 100;
    private ObjectType _visualType = ObjectType.Circle;

    /// <summary>
    /// Both are percentages in 0..100, defaulting to 70 for the visual objects and 20 for the
    /// cluster selection.
    /// </summary>
    private int _visualObjectsTransparency = 70;

    private int _transparency = 20;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.VisualObjectsTransparency), GroupName = nameof(Strings.Visualization))]
    [Range(0, 100)]
    public int VisualObjectsTransparency
    {
        get => _visualObjectsTransparency;
        set
        {
            // The setter clamps on its own, whatever the editor's Range attribute allows: -10
            // becomes 0, 150 becomes 100, and 45 stays 45.
            _visualObjectsTransparency = Math.Min(Math.Max(0, value), 100);
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ClusterSelectionTransparency), GroupName = nameof(Strings.Visualization))]
    [Range(0, 100)]
    public int Transparency
    {
        get => _transparency;
        set
        {
            _transparency = Math.Min(Math.Max(0, value), 100);
            CreateEvent();
        }
    }

    /// <summary>
    /// Public field behind BetweenColor; setting it through the property does not call CreateEvent.
    /// </summary>
    public Color betweencolor = Color.Gray;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BetweenColor), GroupName = nameof(Strings.Colors))]
    public System.Windows.Media.Color BetweenColor
    {
        get => betweencolor.To();
        set => betweencolor = value.To();
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FixedSizes), GroupName = nameof(Strings.Visualization))]
    public bool FixedSizes
    {
        get => _fixedSizes;
        set
        {
            _fixedSizes = value;
            CreateEvent();
        }
    }

    /// <summary>
    /// Size, MaxSize and MinSize default to 10, 50 and 5, and their setters store any value, so
    /// nothing here keeps MinSize below MaxSize.
    /// </summary>
    private int _size = 10;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Size), GroupName = nameof(Strings.Visualization))]
    public int Size
    {
        get => _size;
        set
        {
            _size = value;
            CreateEvent();
        }
    }

    private int _maxSize = 50;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaximumSize), GroupName = nameof(Strings.Visualization))]
    public int MaxSize
    {
        get => _maxSize;

        set
        {
            _maxSize = value;
            CreateEvent();
        }
    }

    private int _minSize = 5;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinimumSize), GroupName = nameof(Strings.Visualization))]
    public int MinSize
    {
        get => _minSize;
        set
        {
            _minSize = value;
            CreateEvent();
        }
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.VisualMode), GroupName = nameof(Strings.Visualization))]
    public ObjectType VisualType
    {
        get => _visualType;
        set
        {
            _visualType = value;
            CreateEvent();
        }
    }

    #endregion

    #region Calculations Settings

    /// <summary>
    /// Its Display names label the two ways trade volume is grouped before the thresholds apply.
    /// </summary>
    [Serializable]
    public enum BigTradeCalculationMode
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CumulativeTrades))]
        CumulativeTrades,

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SeparateTrades))]
        SeparateTrades
    }

    /// <summary>
    /// Starts as CumulativeTrades, the first member, which fits AutoFilter's default of true.
    /// </summary>
    private BigTradeCalculationMode _calculationMode;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CalculationMode), GroupName = nameof(Strings.Calculation))]
    public BigTradeCalculationMode CalculationMode
    {
        get => _calculationMode;
        set
        {
            _calculationMode = value;
            // The mode is stored before AutoFilter is set, so the AutoFilter setter already sees
            // SeparateTrades and raises its own notification before the one for CalculationMode.
            // Switching back to CumulativeTrades leaves AutoFilter false.
            if (_calculationMode == BigTradeCalculationMode.SeparateTrades)
            {
                AutoFilter = false;
            }
            OnPropertyChanged(nameof(CalculationMode));
        }
    }

    private bool _autoFilter = true;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AutoFilter), GroupName = nameof(Strings.Calculation), Description = nameof(Strings.SettingWorkOnlyInCumulativeMode))]
    public bool AutoFilter
    {
        get => _autoFilter;
        set
        {
            // Turning the filter on while in SeparateTrades is refused and false is stored. The
            // notification is raised anyway, so a bound editor reads back false.
            if (value && CalculationMode == BigTradeCalculationMode.SeparateTrades)
            {
                _autoFilter = false;
            }
            else
            {
                _autoFilter = value;
            }
            
            OnPropertyChanged(nameof(AutoFilter));
        }
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinVolume), GroupName = nameof(Strings.Calculation))]
    [Range(5, int.MaxValue)]
    public decimal MinVol
    {
        get => _minVol;
        // Values below 5 become 5, so 3 is stored as 5 and 100 stays 100; the setter sets no upper
        // bound.
        set => _minVol = Math.Max(value, 5);
    }

    /// <summary>
    /// Defaults to 0, and the constructor sets 0 again through the property.
    /// </summary>
    private decimal _maxVol;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxVol), GroupName = nameof(Strings.Calculation))]
    public decimal MaxVol
    {
        get => _maxVol;
        set => _maxVol = value;
    }

    /// <summary>
    /// Field initializers run before this body, so the defaults above are already in place when
    /// spread support is turned off.
    /// </summary>
    public BigTradesSettings()
    {
        MaxVol = 0;
        IsSupportedSpreadCharts = false;
    }

    #endregion

    #region Filtration

    private bool _useTimeFilter;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UseTimeFilter), GroupName = nameof(Strings.TimeFiltration), Order = 10)]
    public bool UseTimeFilter
    {
        get => _useTimeFilter;
        set
        {
            _useTimeFilter = value;
            CreateEvent();
        }
    }

    /// <summary>
    /// Both times default to TimeSpan.Zero, and their setters do not require TimeFrom to be earlier
    /// than TimeTo.
    /// </summary>
    private TimeSpan _timeFrom;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TimeFrom), GroupName = nameof(Strings.TimeFiltration), Order = 20)]
    public TimeSpan TimeFrom
    {
        get => _timeFrom;
        set
        {
            _timeFrom = value;
            CreateEvent();
        }
    }

    private TimeSpan _timeTo;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TimeTo), GroupName = nameof(Strings.TimeFiltration), Order = 30)]
    public TimeSpan TimeTo
    {
        get => _timeTo;
        set
        {
            _timeTo = value;
            CreateEvent();
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Builds a new overlay panel on each call, ignoring chartBox.
    /// </summary>
    public override Panel GetPanel(IChartCore chartBox)
    {
        return new Panel() { OverlayOnPrice = true };
    }


    public override string ToString()
    {
        // There is no space before the number, so instance 3 shows as "Big Trades3".
        return $"Big Trades{InstanceNumber}";
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Returns early when no handler is attached; otherwise it calls the handlers with this object
    /// as the sender and the given property name.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged is null) return;

        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
}
