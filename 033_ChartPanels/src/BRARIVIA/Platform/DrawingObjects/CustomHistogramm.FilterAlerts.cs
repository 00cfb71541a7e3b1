/*
 * Exposes the histogram's candle-bar, cumulative-values, filter and alert settings as
 * serializable, display-annotated properties, and restores theme-based defaults. Most properties
 * store into backing fields whose names differ from the property names, so the getter and setter
 * pair is the only link between them. Filter-object properties route assignments through a small
 * handler passed to SetTrackedProperty. Plain Color, decimal and bool twins read and write the
 * Value of those filter objects. ResetToDefaults draws every default color from one
 * GetChartParameters call.
 */
namespace BRARIVIA.Platform.DrawingObjects
{
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.Runtime.Serialization;
  using static SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings;
  using OBVENO.Indicators;
  using BRARIVIA.Controls.Chart;
  using BRARIVIA.Localization;
  using Color = System.Windows.Media.Color;
  using DefaultColors = OBVENO.Indicators.Drawing.DefaultColors;

  public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement, IExternalChartElement, ICustomTypeDescriptor
  {
    #region UpCandleColor

    /// <summary>
    /// Hidden from the property grid by Browsable(false) but still serialized through DataMember,
    /// this is a plain-Color view of UpCandleColorFilter; reads and writes go straight to that
    /// filter object's Value.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = nameof(Strings.UpCandle),
      Order = 650)]
    [Browsable(false)]
    public Color UpCandleColor
    {
      get => UpCandleColorFilter.Value;
      set => UpCandleColorFilter.Value = value;
    }

    #endregion

    #region DnCandleColor

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = nameof(Strings.DnCandle), Order = 660)]
    [Browsable(false)]
    public Color DnCandleColor
    {
      get => DnCandleColorFilter.Value;
      set => DnCandleColorFilter.Value = value;
    }

    #endregion

    /// <summary>
    /// The getter returns the ProfileFillFilter field, so DnCandleColor and ResetToDefaults both
    /// change that same object's Value. A new filter object is only swapped in through this setter.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CandleBar", Name = nameof(Strings.DnCandle), Order = 660)]
    public FilterColor DnCandleColorFilter
    {
      get => ProfileFillFilter;
      set
      {
        // The handler carries this instance as Owner and the incoming filter as Setting.
        // SetTrackedProperty gets both the value to store and handler.Apply as its callback.
        var handler = new AccentColorHandler { Owner = this, Setting = value };
        SetTrackedProperty(ref ProfileFillFilter, handler.Setting, handler.Apply);
      }
    }

    #region SummaryTextColor

    /// <summary>
    /// The stored field keeps the converted form, so each get converts back with To(). Unlike the
    /// SetProperty-based colors below, this setter marks a redraw and raises the change
    /// notification explicitly.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CumulativeValues", Name = nameof(Strings.TextColor),
      Order = 670)]
    public Color SummaryTextColor
    {
      get => finishedLineColor.To();
      set
      {
        // The redraw flag is raised before the field changes and before listeners are notified of
        // SummaryTextColor.
        SetRedrawRequired(true);
        finishedLineColor = value.To();
        OnChangeProperty(nameof(SummaryTextColor));
      }
    }

    #endregion

    #region  Location of Cumulative Values

    /// <summary>
    ///   Bid/Ask summary location.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CumulativeValues", Name = nameof(Strings.CumulativeValues),
      Order = 680)]
    public Location CumulativeVauesLocation
    {
      get => anchorLocation;
      set
      {
        // Any location other than Hide turns cumulativeValuesVisible on. Assigning Hide leaves
        // that flag at whatever it already held.
        anchorLocation = value;
        if (anchorLocation != Location.Hide)
          cumulativeValuesVisible = true;

        OnChangeProperty(nameof(CumulativeVauesLocation));
      }
    }

    /// <summary>
    ///   Show the Bid/Ask Summary Pane.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CumulativeValues", Name = nameof(Strings.ShowBidAsk),
      Order = 690)]
    public bool ShowBidAsk
    {
      // The value is kept in the isDrawingChanged field via SetProperty, which handles storage and
      // change notification.
      get => isDrawingChanged;
      set => SetProperty(ref isDrawingChanged, value);
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CumulativeValues", Name = nameof(Strings.ShowHighLowPrices),
      Order = 700)]
    public bool ShowHighLowPrices
    {
      // The value is kept in the isSelecting field via SetProperty.
      get => isSelecting;
      set => SetProperty(ref isSelecting, value);
    }

    #endregion

    #region  BidSummaryColor

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CumulativeValues", Name = nameof(Strings.Bid), Order = 710)]
    public Color BidSummaryColor
    {
      // Bid, ask and values summary colors share one pattern: convert with To() on set, store
      // through SetProperty, and convert back with To() on get.
      get => bidColor.To();
      set => SetProperty(ref bidColor, value.To());
    }

    #endregion

    #region   AskSummaryColor

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CumulativeValues", Name = nameof(Strings.Ask), Order = 720)]
    public Color AskSummaryColor
    {
      get => askColor.To();
      set => SetProperty(ref askColor, value.To());
    }

    #endregion

    #region   ValuesSummaryColor

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "CumulativeValues", Name = nameof(Strings.ValuesColor),
      Order = 730)]
    public Color ValuesSummaryColor
    {
      get => cumulativeTextColor.To();
      set => SetProperty(ref cumulativeTextColor, value.To());
    }

    #endregion

    #region Format

    [Display(ResourceType = typeof(Strings), GroupName = "Filter", Name = nameof(Strings.Enabled), Order = 740)]
    [DataMember]
    public bool UseFilter
    {
      // The flag is stored in isCalculating. The setter also enables or disables the filters as a
      // group.
      get => isCalculating;
      set
      {
        isCalculating = value;
        // The chained assignment gives MinDecimalFilter, MaxDecimalFilter, ColorFilter and
        // FullLineFilter the same Enabled state. Setting UseFilter to false, for example, disables
        // all four at once before the redraw is requested.
        MinDecimalFilter.Enabled = MaxDecimalFilter.Enabled = ColorFilter.Enabled = FullLineFilter.Enabled = value;
        SetRedrawRequired(true);
        OnChangeProperty(nameof(UseFilter));
      }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Filter", Name = nameof(Strings.Minimum), Order = 750)]
    public Filter MinDecimalFilter
    {
      // Backed by the CandleModeFilter field. The setter swaps the whole filter object, while
      // MinFilter below only edits its Value.
      get => CandleModeFilter;
      set
      {
        var handler = new DecimalHandler { Owner = this, Setting = value };
        SetTrackedProperty(ref CandleModeFilter, handler.Setting, handler.Apply);
      }
    }

    /// <summary>
    /// A non-browsable decimal twin of MinDecimalFilter.Value, so the bound can be serialized and
    /// set as a plain number.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Filter", Name = nameof(Strings.Minimum), Order = 750)]
    [Browsable(false)]
    public decimal MinFilter
    {
      get => MinDecimalFilter.Value;
      set => MinDecimalFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Filter", Name = nameof(Strings.Maximum), Order = 760)]
    public Filter MaxDecimalFilter
    {
      // Backed by the DrawingModeFilter field. Its setter uses a DecimalSettingHandler, where the
      // minimum filter uses a DecimalHandler.
      get => DrawingModeFilter;
      set
      {
        var handler = new DecimalSettingHandler { Owner = this, Setting = value };
        SetTrackedProperty(ref DrawingModeFilter, handler.Setting, handler.Apply);
      }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Filter", Name = nameof(Strings.Maximum), Order = 760)]
    [Browsable(false)]
    public decimal MaxFilter
    {
      // A non-browsable decimal twin of MaxDecimalFilter.Value.
      get => MaxDecimalFilter.Value;
      set => MaxDecimalFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Filter", Name = nameof(Strings.Color), Order = 770)]
    public FilterColor ColorFilter
    {
      // Backed by the CumulativeColorFilter field, with a ColorFilterScope handler supplying the
      // Apply callback on replacement.
      get => CumulativeColorFilter;
      set
      {
        var handler = new ColorFilterScope { Owner = this, Setting = value };
        SetTrackedProperty(ref CumulativeColorFilter, handler.Setting, handler.Apply);
      }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Filter", Name = nameof(Strings.Color), Order = 770)]
    [Browsable(false)]
    public Color FilterColor
    {
      // A non-browsable Color twin of ColorFilter.Value.
      get => ColorFilter.Value;
      set => ColorFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Filter", Name = nameof(Strings.FullLines), Order = 780)]
    public FilterBool FullLineFilter
    {
      // Backed by the UseFilterToggle field, with a BoolFlagHandler supplying the Apply callback
      // on replacement.
      get => UseFilterToggle;
      set
      {
        var handler = new BoolFlagHandler { Owner = this, Setting = value };
        SetTrackedProperty(ref UseFilterToggle, handler.Setting, handler.Apply);
      }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Filter", Name = nameof(Strings.FullLines), Order = 780)]
    [Browsable(false)]
    public bool FullLine
    {
      // A non-browsable bool twin of FullLineFilter.Value.
      get => FullLineFilter.Value;
      set => FullLineFilter.Value = value;
    }

    #endregion

    /// <summary>
    /// The attributes above the region directive still apply to the property declared inside it.
    /// Alert settings only store into their fields, with no SetProperty call, redraw or
    /// OnChangeProperty notification.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "PocAlert", Name = nameof(Strings.UseAlert), Order = 800)]
    #region UsePocAlert

    public bool UsePocAlert
    {
      // Stored in the isVisibleOnChart field.
      get => isVisibleOnChart;
      set
      {
        isVisibleOnChart = value;
      }
    }

    #endregion

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "PocAlert", Name = nameof(Strings.AlertFile), Order = 810)]
    #region PocAlertFile

    public string PocAlertFile
    {
      // The file path is kept exactly as given. No check or normalization happens here.
      get => pocAlertFile;
      set
      {
        pocAlertFile = value;
      }
    }

    #endregion

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "ValAlert", Name = nameof(Strings.UseAlert), Order = 900)]
    #region UseValAlert

    public bool UseValAlert
    {
      // Stored in the isHoverActive field.
      get => isHoverActive;
      set
      {
        isHoverActive = value;
      }
    }

    #endregion

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "ValAlert", Name = nameof(Strings.RepetitiveAlert),
      Order = 905)]
    #region RepeatValAlert

    public bool RepeatValAlert
    {
      // Stored in the isResizeActive field.
      get => isResizeActive;
      set
      {
        isResizeActive = value;
      }
    }

    #endregion

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "ValAlert", Name = nameof(Strings.AlertFile), Order = 910)]
    #region ValAlertFile

    public string ValAlertFile
    {
      // Stored in the pocLabel field.
      get => pocLabel;
      set
      {
        pocLabel = value;
      }
    }

    #endregion

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "VahAlert", Name = nameof(Strings.UseAlert), Order = 1000)]
    #region UseVahAlert

    public bool UseVahAlert
    {
      // Stored in the isTpoDrawn field.
      get => isTpoDrawn;
      set
      {
        isTpoDrawn = value;
      }
    }

    #endregion

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "VahAlert", Name = nameof(Strings.RepetitiveAlert),
      Order = 1005)]
    #region RepeatVahAlert

    public bool RepeatVahAlert
    {
      // Stored in the isPocDrawn field.
      get => isPocDrawn;
      set
      {
        isPocDrawn = value;
      }
    }

    #endregion

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "VahAlert", Name = nameof(Strings.AlertFile), Order = 1010)]
    #region VahAlertFile

    public string VahAlertFile
    {
      get => vahAlertFile;
      set
      {
        vahAlertFile = value;
      }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Restores colors, labels and layout options from the current chart parameters. Filter
    /// defaults are written into the existing filter objects' Value, not by replacing the objects.
    /// The summary colors go through their property setters, so their notifications fire.
    /// </summary>
    protected override void ResetToDefaults()
    {
      // The parameters are fetched once, so every default below comes from the same snapshot.
      var chartTheme = GetChartParameters();

      // The area starts fully transparent, leaving only the border drawn in the chart's
      // drawing-object color.
      AreaColor = System.Drawing.Color.Transparent.To();
      BorderColor = chartTheme.DrawingObjectColor.To();

      // The main, bid and ask colors get the same SetTransparency(5) adjustment. The values text
      // color is used unchanged.
      Color = chartTheme.FootprintMainColor.SetTransparency(5).To();
      BidColor = chartTheme.FootprintBidColor.SetTransparency(5).To();
      AskColor = chartTheme.FootprintAskColor.SetTransparency(5).To();
      ValuesColor = chartTheme.FootprintTextColor.To();

      LinesColorFilter.Value = DefaultColors.Gray.To();

      // Point Of Control
      MaxLevelColorFilter.Value = chartTheme.FootprintMaximumVolumeTextColor.To();
      MaxLevelDescriptionFilter.Value = "POC";

      // Value Area
      ValueAreaColorFilter.Value = DefaultColors.Gray.To();
      ValueAreTextColorFilter.Value = chartTheme.FootprintMaximumVolumeTextColor.To();

      // Candle Bar
      UpCandleColorFilter.Value = chartTheme.UpCandleColor.To();
      // This writes ProfileFillFilter's Value through the DnCandleColorFilter getter.
      DnCandleColorFilter.Value = chartTheme.DownCandleColor.To();

      // Filter
      ColorFilter.Value = DefaultColors.Navy.To();

      // Initial Balance
      InitialBalanceColorFilter.Value = DefaultColors.Orange.To();

      // Cumulative Volume
      SummaryTextColor = chartTheme.FootprintMaximumVolumeTextColor.To();
      BidSummaryColor = chartTheme.DownCandleColor.To();
      AskSummaryColor = chartTheme.UpCandleColor.To();
      ValuesSummaryColor = chartTheme.FootprintMaximumVolumeTextColor.To();

      // TPO POC
      TPOPOCDescriptionFilter.Value = "POC";
      TPOVAHDescriptionFilter.Value = "VAH";
      TPOVALDescriptionFilter.Value = "VAL";
      TPOPocColorFilter.Value = DefaultColors.Gray.To();
      TPOPOCTextColorFilter.Value = chartTheme.FootprintMaximumVolumeTextColor.To();

      ValueAreaVisualMode = ValueAreaVisualModes.Area;
      TPOVAColorFilter.Value = DefaultColors.Gray.To();
      TPOValueAreTextColorFilter.Value = chartTheme.FootprintMaximumVolumeTextColor.To();

      // Layout defaults run left to right, with the profile placed on the left.
      LeftToRight = true;

      ProfileLocation = ProfileLocations.Left;
    }
    #endregion

    /// <summary>
    /// Each accessor indexes levels directly with a fixed position. GetLevel0 needs at least one
    /// entry, and the indexer fails when levels is shorter than the position asked for.
    /// </summary>
    private ProfileLevel GetLevel0() => levels[0];

    private ProfileLevel GetLevel1() => levels[1];

    private ProfileLevel GetLevel2() => levels[2];

    private ProfileLevel GetLevel3() => levels[3];

    private ProfileLevel GetLevel4() => levels[4];

    /// <summary>
    /// GetLevel5 needs levels to hold at least six entries.
    /// </summary>
    private ProfileLevel GetLevel5() => levels[5];
  }
}
