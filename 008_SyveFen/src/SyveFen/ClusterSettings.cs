/*
 * Holds the user-editable settings for drawing price clusters on a chart and keeps a set of
 * render-ready objects (fonts, System.Drawing colors, pens and string formats) in step with them.
 * Most settings live in Filter* objects. Each is exposed directly and, for older callers, through
 * a hidden wrapper property that reads or writes its Value or Enabled. Setters hand callbacks to
 * SetProperty or SetTrackedProperty that rebuild the derived render objects. Several setters also
 * switch the Enabled flag of dependent filters, so only options relevant to the current choice
 * stay active. The constructor must create every filter before it writes defaults through the
 * wrappers. After deserialization, legacy fixed filter slots are moved into the observable Filters
 * collection, whose adds, removals and item changes are all reported as a change of Filters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using SyveFen.Chartingg;
using OBVENO.Indicators;
using Newtonsoft.Json;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Controls.Chart.enums;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using Color = System.Windows.Media.Color;

namespace SyveFen;

/// <summary>
/// Derives from ChartSettingsBase and relies on its SetProperty, SetTrackedProperty and
/// OnChangeProperty for storing values, running follow-up callbacks and raising change
/// notifications. The [JsonIgnore] members below are caches computed from the persisted settings,
/// so they are rebuilt rather than saved.
/// </summary>
[DisplayName("Cluster Settings")]
public class ClusterSettings : ChartSettingsBase
{
    /// <summary>
    /// General cell text format: left-aligned, vertically centred, single line. Its Trimming is
    /// switched between ellipsis and none by the CutLongTextFilter callback, because the readonly
    /// field only fixes the reference while the object itself stays mutable.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public readonly RenderStringFormat StringFormat = new RenderStringFormat
    {
        Alignment = StringAlignment.Near,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.EllipsisCharacter,
        FormatFlags = StringFormatFlags.NoWrap
    };

    /// <summary>
    /// Regular and bold fonts are both recreated in the FontSizeFilter callback, so they always
    /// share the size held in that filter.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public RenderFont ClustersFont { get; private set; }

    [JsonIgnore]
    [Browsable(false)]
    public RenderFont ClustersBoldFont { get; private set; }

    /// <summary>
    /// Drawing-side copy of the text colour, produced with To() from ForegroundFilter. It also
    /// feeds the gradient used for ClustersContentBorderPen.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public System.Drawing.Color ForegroundBrush { get; private set; }

    [JsonIgnore]
    [Browsable(false)]
    public System.Drawing.Color VolumeBrush { get; private set; }

    /// <summary>
    /// Drawing-side copy of ValueAreaColorFilter.Value, refreshed in that filter's callback.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public System.Drawing.Color ValueAreaCl { get; private set; }

    [JsonIgnore]
    [Browsable(false)]
    public System.Drawing.Color BidBrush { get; private set; }

    /// <summary>
    /// The initial Red here and the Green on AskImbalanceBrush match the colours the constructor
    /// gives ImbalanceBidFilter and ImbalanceAskFilter.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public System.Drawing.Color BidImbalanceBrush { get; private set; } = System.Drawing.Color.Red;

    [JsonIgnore]
    [Browsable(false)]
    public System.Drawing.Color AskImbalanceBrush { get; private set; } = System.Drawing.Color.Green;

    /// <summary>
    /// Drawing-side copy of ClusterBG, set in the ClusterBG setter callback.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public System.Drawing.Color ClusterBGCl { get; private set; }

    /// <summary>
    /// Rebuilt from a gradient between ClusterBGCl and ForegroundBrush at 50 whenever either the
    /// background or the text colour changes. Until then it is plain black.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public RenderPen ClustersContentBorderPen { get; private set; } = new(System.Drawing.Color.Black);

    [JsonIgnore]
    [Browsable(false)]
    public System.Drawing.Color AskBrush { get; private set; }

    [JsonIgnore]
    private PenSettings _gridPen = new PenSettings();

    /// <summary>
    /// Rebuilt from both MaxVolColor and MaxVolSelectionWidth whenever either changes. The black
    /// pen is only the value before the constructor sets them.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public RenderPen MaxVolPen { get; private set; } = new(System.Drawing.Color.Black);

    [JsonIgnore]
    [Browsable(false)]
    public System.Drawing.Color MaxVolBrush { get; private set; }

    /// <summary>
    /// Unlike the other formats, this one has no NoWrap flag, so axis text may wrap. Its Trimming
    /// is also driven by CutLongTextFilter.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public readonly RenderStringFormat StringAxisFormat = new RenderStringFormat
    {
        Alignment = StringAlignment.Near,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.EllipsisCharacter
    };

    [JsonIgnore]
    [Browsable(false)]
    public readonly RenderStringFormat StringLeftFormat = new RenderStringFormat
    {
        Alignment = StringAlignment.Near,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.EllipsisCharacter,
        FormatFlags = StringFormatFlags.NoWrap
    };

    [JsonIgnore]
    [Browsable(false)]
    public readonly RenderStringFormat StringRightFormat = new RenderStringFormat
    {
        Alignment = StringAlignment.Far,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.EllipsisCharacter,
        FormatFlags = StringFormatFlags.NoWrap
    };

    /// <summary>
    /// CutLongTextFilter does not touch this centred format, so it keeps the ellipsis trimming it
    /// was created with.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public readonly RenderStringFormat StringCenterFormat = new RenderStringFormat
    {
        Alignment = StringAlignment.Center,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.EllipsisCharacter,
        FormatFlags = StringFormatFlags.NoWrap
    };

    /// <summary>
    /// Hidden plain-colour view of VolumeColor.Value. The constructor writes defaults through views
    /// like this one, so VolumeColor must already exist.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.MainColor), Order = 40)]
    [Browsable(false)]
    public Color Volumes { get => VolumeColor.Value; set => VolumeColor.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.BidsColor), Order = 50)]
    [Browsable(false)]
    public Color Bid { get => BidColor.Value; set => BidColor.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.AsksColor), Order = 60)]
    [Browsable(false)]
    public Color Ask { get => AskColor.Value; set => AskColor.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersOuterBorder", Name = "BorderWidth", Order = 110)]
    [Range(1, int.MaxValue)]
    [NumericEditor(NumericEditorTypes.TrackBar, 1, 10)]
    [Browsable(false)]
    public int ClusterBorderWidth { get => _gridPen.Width; set => SetProperty(ref _clusterBorderWidth, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = nameof(Strings.TextColor), Order = 160)]
    [Browsable(false)]
    public Color Foreground { get => ForegroundFilter.Value; set => ForegroundFilter.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = nameof(Strings.AutoFontSize), Order = 170)]
    [Browsable(false)]
    public bool AutoSize { get => AutoSizeFilter.Value; set => AutoSizeFilter.Value = value; }

    /// <summary>
    /// FontSizeFilter stores a decimal, so values pass through decimal in both directions. For
    /// example, the constructor's 9d is stored as 9m, and the getter returns 9.0.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = nameof(Strings.FontSize), Order = 180)]
    [Range(3, 500)]
    [Browsable(false)]
    public double FontSize { get => (double)(decimal)FontSizeFilter.Value; set => FontSizeFilter.Value = (decimal)value; }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = nameof(Strings.Cuttoolongtext), Order = 210)]
    [Browsable(false)]
    public bool CutLongText { get => CutLongTextFilter.Value; set => CutLongTextFilter.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = nameof(Strings.Widthtoshowtext), Order = 220)]
    [Range(10, int.MaxValue)]
    [Browsable(false)]
    public int MinimumClusterWidthToShowText { get => MinimumClusterWidthToShowTextFilter.Value; set => MinimumClusterWidthToShowTextFilter.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "ValueArea", Name = nameof(Strings.ValueAreaColor), Order = 290)]
    [Browsable(false)]
    public Color ValueAreaColor { get => ValueAreaColorFilter.Value; set => ValueAreaColorFilter.Value = value; }

    /// <summary>
    /// Showing the value area is the Enabled flag of ValueAreaColorFilter, not a separate field.
    /// Its colour is that filter's Value.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "ValueArea", Name = nameof(Strings.ShowValueArea), Order = 280)]
    [Browsable(false)]
    public bool ShowValueArea { get => ValueAreaColorFilter.Enabled; set => ValueAreaColorFilter.Enabled = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.BidsColor), Order = 410)]
    [Browsable(false)]
    public Color ImbalanceBid { get => ImbalanceBidFilter.Value; set => ImbalanceBidFilter.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.AsksColor), Order = 420)]
    [Browsable(false)]
    public Color ImbalanceAsk { get => ImbalanceAskFilter.Value; set => ImbalanceAskFilter.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.ImbalanceDifference), Order = 450)]
    [Range(0, int.MaxValue)]
    [Browsable(false)]
    public int MinimumImbalanceDifference { get => MinimumImbalanceDifferenceFilter.Value; set => MinimumImbalanceDifferenceFilter.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.IgnoreZeroValues), Order = 460)]
    [Browsable(false)]
    public bool IgnoreZeroValues { get => IgnoreZeroValuesFilter.Value; set => IgnoreZeroValuesFilter.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.VolumeFilter), Order = 440)]
    [Range(0, int.MaxValue)]
    [Browsable(false)]
    public int ImbalanceVolumeFilter { get => ImbalanceVolumeFilterInt.Value; set => ImbalanceVolumeFilterInt.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.ImbalanceRate), Order = 430)]
    [Range(0, int.MaxValue)]
    [Browsable(false)]
    public int ImbalanceRate { get => ImbalanceRateFilter.Value; set => ImbalanceRateFilter.Value = value; }

    /// <summary>
    /// ShowDirectionMarker and DirectionMakerWidth share one filter: the first is its Enabled flag
    /// and the second its Value.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "ClustersOuterBorder", Name = "ShowDirectionMarker", Order = 130)]
    [Browsable(false)]
    public bool ShowDirectionMarker { get => ShowDirectionMarkerFilter.Enabled; set => ShowDirectionMarkerFilter.Enabled = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersOuterBorder", Name = "DirectionMakerWidth", Order = 140)]
    [NumericEditor(NumericEditorTypes.TrackBar, 0, 30)]
    [Browsable(false)]
    public int DirectionMakerWidth { get => ShowDirectionMarkerFilter.Value; set => ShowDirectionMarkerFilter.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersOuterBorder", Name = nameof(Strings.Border), Order = 110)]
    [Browsable(false)]
    public PenSettings ClusterBorderPen { get => ClusterBorderPenFilter.Value; set => ClusterBorderPenFilter.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersOuterBorder", Name = nameof(Strings.Bordercolorbydirection), Order = 120)]
    [Browsable(false)]
    public bool BorderColorByDirection
    {
        get => BorderColorByDirectionFilter.Value;
        set => BorderColorByDirectionFilter.Value = value;
    }

    /// <summary>
    /// The three ClustersContent settings below are plain values stored through SetProperty, with
    /// no derived render objects.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "ClustersContent", Name = "Content", Order = 10)]
    public ClustersContentModes ClustersContentMode { get => _clustersContentMode; set => SetProperty(ref _clustersContentMode, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersContent", Name = "Mode", Order = 20)]
    public ClustersVisualModes ClustersMode { get => _clustersMode; set => SetProperty(ref _clustersMode, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersContent", Name = "DrawBorders", Order = 30)]
    public bool UseBorderOfEachPriceLevel { get => _useBorderOfEachPriceLevel; set => SetProperty(ref _useBorderOfEachPriceLevel, value); }

    /// <summary>
    /// Switches which colour-related filters are active for the current ColorScheme, so the editor
    /// only offers options that scheme uses. It is called only from the ColorScheme setter, after
    /// the new value has been stored.
    /// </summary>
    private void UpdatePropertiesVisibility()
    {
        // The gradient cut-off is active only for Delta, VolumeProportion and TradesProportion,
        // independent of the switch below. TimeProportion, for instance, leaves it disabled.
        UpperCutOffGradient.Enabled = ColorScheme is ClustersColorSchemes.Delta or ClustersColorSchemes.VolumeProportion or ClustersColorSchemes.TradesProportion;

        switch (ColorScheme)
        {
            // Delta and VolumeBasedBidAsk colour by bid and ask only. The single volume colour and
            // all heatmap controls are turned off.
            case ClustersColorSchemes.Delta:
            case ClustersColorSchemes.VolumeBasedBidAsk:
                VolumeColor.Enabled = false;
                (BidColor.Enabled, AskColor.Enabled) = (true, true);
                // A chained assignment: all three heatmap-related filters get false.
                HeatmapType.Enabled = Contrast.Enabled = UpperCutOff.Enabled = false;
                break;
            // Solid enables all three base colours and disables the heatmap controls.
            case ClustersColorSchemes.Solid:
                (VolumeColor.Enabled, BidColor.Enabled, AskColor.Enabled) = (true, true, true);
                HeatmapType.Enabled = Contrast.Enabled = UpperCutOff.Enabled = false;
                break;
            // The proportion schemes use the single volume colour, so bid and ask colours are
            // disabled.
            case ClustersColorSchemes.VolumeProportion:
            case ClustersColorSchemes.TradesProportion:
            case ClustersColorSchemes.TimeProportion:
                VolumeColor.Enabled = true;
                (BidColor.Enabled, AskColor.Enabled) = (false, false);
                HeatmapType.Enabled = Contrast.Enabled = UpperCutOff.Enabled = false;
                break;
            // Heatmap schemes turn off all three base colours and turn on heatmap type, contrast
            // and upper cut-off.
            case ClustersColorSchemes.HeatMapVolume:
            case ClustersColorSchemes.HeatMapTrades:
            case ClustersColorSchemes.HeatMapDelta:
                (VolumeColor.Enabled, BidColor.Enabled, AskColor.Enabled) = (false, false, false);
                (HeatmapType.Enabled, Contrast.Enabled, UpperCutOff.Enabled) = (true, true, true);
                break;
            // None changes no Enabled flag, so each filter keeps the state left by the previous
            // scheme. Only UpperCutOffGradient, set above, is updated.
            case ClustersColorSchemes.None:
                break;
            default:
                // Reached only for a value outside the declared cases. The setter has already
                // stored that value in _scheme when this throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.ColorScheme), Order = 20)]
    public ClustersColorSchemes ColorScheme
    { 
        get => _scheme; 
        set
        {
			// The value is stored first so that UpdatePropertiesVisibility reads the new scheme
			// through ColorScheme.
			SetProperty(ref _scheme, value);

			UpdatePropertiesVisibility();
		} 
    }

    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.Backgroundofclusters), Order = 30)]
    public Color ClusterBG
    {
        get => _clusterBG;
        // The callback refreshes the drawing colour and rebuilds the content border pen, which
        // mixes this background with the current ForegroundBrush.
        set => SetProperty(ref _clusterBG, value, () =>
        {
            ClusterBGCl = _clusterBG.To();
            ClustersContentBorderPen = new(ClusterBGCl.GetGradientBrush(ForegroundBrush, 50));
        });
    }

    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.MainColor), Order = 40)]
    public FilterColor VolumeColor
    {
        get => _volumeColor;
        // The callback converts the filter's colour into VolumeBrush. It reads the property, which
        // already holds the new filter when the callback runs. BidColor and AskColor follow the
        // same pattern for BidBrush and AskBrush.
        set => SetTrackedProperty(ref _volumeColor, value, _ => VolumeBrush = VolumeColor.Value.To());
    }

    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.BidsColor), Order = 50)]
    public FilterColor BidColor
    {
        get => _bidColor;
        set => SetTrackedProperty(ref _bidColor, value, _ => BidBrush = BidColor.Value.To());
    }

    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.AsksColor), Order = 50)]
    public FilterColor AskColor
    {
        get => _askColor;
        set => SetTrackedProperty(ref _askColor, value, _ => AskBrush = AskColor.Value.To());
    }

    /// <summary>
    /// HeatmapType, UpperCutOff and Contrast are enabled only by the heatmap colour schemes in
    /// UpdatePropertiesVisibility.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.Heatmap), Order = 70)]
    public FilterHeatmapTypes HeatmapType { get => _heatmapType; set => SetTrackedProperty(ref _heatmapType, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.UpperCutOff), Description = nameof(Strings.UpperCutOffDescriptionHeatmap), Order = 80)]
    [NumericEditor(NumericEditorTypes.TrackBar, 0, 80)]
    public FilterInt UpperCutOff { get => _upperCutOff; set => SetTrackedProperty(ref _upperCutOff, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "ColorScheme", Name = nameof(Strings.Contrast), Order = 90)]
    [NumericEditor(NumericEditorTypes.TrackBar, 0, 80)]
    public FilterInt Contrast { get => _contrast; set => SetTrackedProperty(ref _contrast, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersOuterBorder", Name = nameof(Strings.BorderType), Order = 100)]
    public ClusterBorderType BorderType
    {
        get => _borderType;
        set
        {
            // After storing the type, both border filters are enabled for Body and Candle and
            // disabled for None.
            SetProperty(ref _borderType, value);
            
            ClusterBorderPenFilter.Enabled = BorderColorByDirectionFilter.Enabled = BorderType != ClusterBorderType.None;
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersOuterBorder", Name = nameof(Strings.Bordercolorbydirection), Order = 110)]
    public FilterBool BorderColorByDirectionFilter
    {
        get => _borderColorByDirectionFilter;
        // UpdateBorderPenEnabled recomputes the pen filter's Enabled from _borderType alone. It
        // does not use this flag's value, and it dereferences ClusterBorderPenFilter, so that
        // filter has to be assigned first, as the constructor does.
        set => SetTrackedProperty(ref _borderColorByDirectionFilter, value, UpdateBorderPenEnabled);
    }

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersOuterBorder", Name = nameof(Strings.Border), Order = 120)]
    public FilterRenderPen ClusterBorderPenFilter { get => _borderPenFilter; set => SetTrackedProperty(ref _borderPenFilter, value); }

    FilterRenderPen _borderPenFilter;

    [Display(ResourceType = typeof(Strings), GroupName = "ClustersOuterBorder", Name = "DirectionMakerWidth", Order = 140)]
    [NumericEditor(NumericEditorTypes.TrackBar, 0, 30)]
    public FilterInt ShowDirectionMarkerFilter { get => _directionMakerWidthFilter; set => SetTrackedProperty(ref _directionMakerWidthFilter, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = "ShowText", Order = 150)]
    public bool Showtext
    {
        get => _showText;
        set
        {
            // The new value is stored first, and then the six text-related filters (colour, auto
            // size, font size, cut text, minimum width, divider) are enabled or disabled together
            // with it. All six must already exist, which is why the constructor sets Showtext only
            // after creating them.
            SetProperty(ref _showText, value);

            ForegroundFilter.Enabled = AutoSizeFilter.Enabled = FontSizeFilter.Enabled = CutLongTextFilter.Enabled = MinimumClusterWidthToShowTextFilter.Enabled = Divider.Enabled = Showtext;
        }
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = "TextColor", Order = 160)]
    public FilterColor ForegroundFilter
    {
        get => _foregroundFilter;
        // Refreshes ForegroundBrush and then rebuilds ClustersContentBorderPen, because that pen
        // depends on the text colour as well as ClusterBGCl.
        set => SetTrackedProperty(ref _foregroundFilter, value, property =>
        {
            ForegroundBrush = _foregroundFilter.Value.To();
            ClustersContentBorderPen = new(ClusterBGCl.GetGradientBrush(ForegroundBrush, 50));
        });
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = "AutoFontSize", Order = 170)]
    public FilterBool AutoSizeFilter { get => _autosizeFilter; set => SetTrackedProperty(ref _autosizeFilter, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = "FontSize", Order = 180)]
    [Range(3, 500)]
    public Filter FontSizeFilter
    {
        get => _fontSizeFilter;
        // Both fonts are rebuilt from the filter's decimal value cast to float, in points, so a
        // size of 9 gives 9-point regular and bold fonts.
        set => SetTrackedProperty(ref _fontSizeFilter, value, a =>
        {
            ClustersFont = new("Arial", (float)_fontSizeFilter.Value, FontStyle.Regular, GraphicsUnit.Point, 204);
            ClustersBoldFont = new("Arial", (float)_fontSizeFilter.Value, FontStyle.Bold, GraphicsUnit.Point, 204);
        });
    }

    /// <summary>
    /// The divider's Value is constrained by the ValueOnChanging rule attached in the constructor,
    /// not only by the 0–1000000 range attribute.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = nameof(Strings.Divider), Description = nameof(Strings.DividerDescription), Order = 190)]
    [Range(0, 1000000)]
    public Filter Divider
    {
        get => _divider;
        set => SetTrackedProperty(ref _divider, value);
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = "Cuttoolongtext", Order = 210)]
    [Browsable(false)]
    public FilterBool CutLongTextFilter
    {
        get => _ñutLongTextFilter;
        // Applies one trimming mode to the axis, left, right and general formats: ellipsis when
        // the flag is true and no trimming when it is false.
        set => SetTrackedProperty(ref _ñutLongTextFilter, value, a =>
        {
            if (_ñutLongTextFilter.Value)
                StringAxisFormat.Trimming = StringLeftFormat.Trimming = StringRightFormat.Trimming = StringFormat.Trimming = StringTrimming.EllipsisCharacter;
            else
                StringAxisFormat.Trimming = StringLeftFormat.Trimming = StringRightFormat.Trimming = StringFormat.Trimming = StringTrimming.None;
        });
    }

    [Display(ResourceType = typeof(Strings), GroupName = "Text", Name = "Widthtoshowtext", Order = 220)]
    [Range(10, int.MaxValue)]
    public FilterInt MinimumClusterWidthToShowTextFilter { get => _minimumClusterWidthToShowTextFilter; set => SetTrackedProperty(ref _minimumClusterWidthToShowTextFilter, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "MaxLevel", Name = "MaximumVolumeType", Order = 230)]
    public MaxVolSelectionType MaxVolType { get => _maxVolType; set => SetProperty(ref _maxVolType, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "MaxLevel", Name = "BorderColor", Order = 240)]
    public Color MaxVolColor
    {
        get => _maxVolColor;
        // MaxVolColor and MaxVolSelectionWidth each rebuild MaxVolPen from both values, so the pen
        // reflects the latest of each whichever is set last.
        set => SetProperty(ref _maxVolColor, value, () => MaxVolPen = new(_maxVolColor.To(), MaxVolSelectionWidth));
    }

    [Display(ResourceType = typeof(Strings), GroupName = "MaxLevel", Name = "BorderWidth", Order = 250)]
    [Range(1, int.MaxValue)]
    [NumericEditor(NumericEditorTypes.TrackBar, 1, 10)]
    public int MaxVolSelectionWidth
    {
        get => _maxVolSelectionWidth;
        set => SetProperty(ref _maxVolSelectionWidth, value, () => MaxVolPen = new(_maxVolColor.To(), MaxVolSelectionWidth));
    }

    [Display(ResourceType = typeof(Strings), GroupName = "MaxLevel", Name = "TextColor", Order = 260)]
    public Color MaxVolTextColor
    {
        get => _maxVolTextColor;
        // Keeps MaxVolBrush as the drawing-side copy of the maximum-level text colour.
        set => SetProperty(ref _maxVolTextColor, value, () => MaxVolBrush = _maxVolTextColor.To());
    }

    [Display(ResourceType = typeof(Strings), GroupName = "MaxLevel", Name = "BoldText", Order = 270)]
    public bool MaxLevelBold { get => _maxLevelIsBold; set => SetProperty(ref _maxLevelIsBold, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "ValueArea", Name = "Color", Order = 290)]
    public FilterColor ValueAreaColorFilter
    {
        get => _valueAreaColorFilter;
        // Keeps ValueAreaCl in step with the filter's colour. Whether the area is shown is the
        // filter's Enabled flag, exposed as ShowValueArea.
        set => SetTrackedProperty(ref _valueAreaColorFilter, value, a => ValueAreaCl = _valueAreaColorFilter.Value.To());
    }

    [Display(ResourceType = typeof(Strings), GroupName = "ProportionSettings2", Name = "Mode", Order = 300)]
    public ProportionalModes ProportionalMode
    {
        get => _proportionalMode;
        set
        {
            // When its callback runs, the callback clears the obsolete ProportionalHistogram to
            // null, so a later SetProportionMode call keeps this mode. CustomProportionValue is
            // then enabled only for the Custom mode.
            SetProperty(ref _proportionalMode, value, () => ProportionalHistogram = default);

            CustomProportionValue.Enabled = ProportionalMode == ProportionalModes.Custom;
        }
    }

    /// <summary>
    /// Backing value of the obsolete three-state flag. Null means the flag carries no mode of its
    /// own.
    /// </summary>
    bool? _proportionalHist;

    [Obsolete]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "ProportionSettings2", Name = "UseProportion", Order = 300)]
    public bool? ProportionalHistogram { get => _proportionalHist; set => SetProperty(ref _proportionalHist, value, SetProportionMode); }

    bool _proportionByAllBars;

    [Obsolete]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "ProportionSettings2", Name = "Proportionbyallbars", Order = 310)]
    public bool ProportionByAllBars
    {
        get => _proportionByAllBars;
        set
        {
            SetProperty(ref _proportionByAllBars, value);

            SetProportionMode();
        }
    }

    /// <summary>
    /// Holds the gradient cut-off that GradientRate exposes in inverted form. It is enabled only
    /// for the schemes listed at the top of UpdatePropertiesVisibility.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "ProportionSettings2", Name = "UpperCutOff", Description = nameof(Strings.UpperCutOffDescription), Order = 335)]
    [NumericEditor(NumericEditorTypes.TrackBar, 0, 100)]
    public FilterInt UpperCutOffGradient
    {
        get => _upperCutOffGradient;

        set => SetTrackedProperty(ref _upperCutOffGradient, value);
    }

    [Browsable(false)]
    [Range(1, 100)]
    [Display(ResourceType = typeof(Strings), GroupName = "ProportionSettings2", Name = "ProportoinGradientRate", Order = 320)]
    [NumericEditor(NumericEditorTypes.TrackBar, 1, 100)]
    public int GradientRate
    {
        get { const int max = 100; return max - UpperCutOffGradient.Value; }
        set { const int max = 100; UpperCutOffGradient.Value = max - value; }
    }

    [Range(0, 1000000)]
    [Display(ResourceType = typeof(Strings), GroupName = "ProportionSettings2", Name = nameof(Strings.Customproportionhistogramvolume), Description = nameof(Strings.Customproportionhistogramvolumedesc), Order = 330)]
    public Filter CustomProportionValue
    {
        get => _customProportionValue;
        set => SetTrackedProperty(ref _customProportionValue, value);
    }

    [Obsolete]
    [Browsable(false)]
    [Range(0d, double.MaxValue)]
    [Display(ResourceType = typeof(Strings), GroupName = "ProportionSettings2", Name = nameof(Strings.Customproportionhistogramvolume), Description = nameof(Strings.Customproportionhistogramvolumedesc), Order = 330)]
    public decimal CustomproportionVolume { get => CustomProportionValue.Value; set => CustomProportionValue.Value = value; }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.Enabled), Order = 400)]
    [Range(0, int.MaxValue)]
    public bool EnableBidAskImbalance
    {
        get => _enableBidAskImbalance;
        set
        {
            // Stores the flag and then enables or disables all seven imbalance filters (both
            // colours, rate, volume filter, minimum difference, ignore zeros, bold font) together
            // with it.
            SetProperty(ref _enableBidAskImbalance, value);

            ImbalanceBidFilter.Enabled = ImbalanceAskFilter.Enabled = ImbalanceRateFilter.Enabled = ImbalanceVolumeFilterInt.Enabled = MinimumImbalanceDifferenceFilter.Enabled = IgnoreZeroValuesFilter.Enabled = BoldFontForImbalances.Enabled = _enableBidAskImbalance;
        }
    }

    bool _enableBidAskImbalance;

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.BidsColor), Order = 410)]
    public FilterColor ImbalanceBidFilter
    {
        get => _imbalanceBidFilter;
        set => SetTrackedProperty(ref _imbalanceBidFilter, value, a => BidImbalanceBrush = ImbalanceBidFilter.Value.To());
    }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.AsksColor), Order = 420)]
    public FilterColor ImbalanceAskFilter
    {
        get => _imbalanceAskFilter;
        set => SetTrackedProperty(ref _imbalanceAskFilter, value, a => AskImbalanceBrush = ImbalanceAskFilter.Value.To());
    }

    [Range(0, int.MaxValue)]
    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.ImbalanceRate), Order = 430)]
    public FilterInt ImbalanceRateFilter { get => _imbalanceRateFilter; set => SetTrackedProperty(ref _imbalanceRateFilter, value); }

    [Range(0, int.MaxValue)]
    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.VolumeFilter), Order = 440)]
    public FilterInt ImbalanceVolumeFilterInt { get => _imbalanceVolumeFilterInt; set => SetTrackedProperty(ref _imbalanceVolumeFilterInt, value); }

    [Range(0, int.MaxValue)]
    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.ImbalanceDifference), Order = 450)]
    public FilterInt MinimumImbalanceDifferenceFilter { get => _minimumImbalanceDifferenceFilter; set => SetTrackedProperty(ref _minimumImbalanceDifferenceFilter, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.IgnoreZeroValues), Order = 460)]
    public FilterBool IgnoreZeroValuesFilter { get => _ignoreZeroValuesFilter; set => SetTrackedProperty(ref _ignoreZeroValuesFilter, value); }

    [Display(ResourceType = typeof(Strings), GroupName = "BidAskImbalancesettings", Name = nameof(Strings.BidAskImbalanceBoldFont), Order = 470)]
    public FilterBool BoldFontForImbalances { get => _boldFontForImbalancesFilter; set => SetTrackedProperty(ref _boldFontForImbalancesFilter, value); }

    /// <summary>
    /// Defaults to 16 in the constructor. The range attribute requires at least 1.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Advanced), Name = nameof(Strings.CustomRowHeight), Order = 1460)]
    [Range(1, int.MaxValue)]
    public FilterInt CustomRowHeight { get => _customRowHeight; set => SetTrackedProperty(ref _customRowHeight, value); }

    [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Filters), Name = nameof(Strings.Filters), Description = nameof(Strings.FiltersDescription), Order = 500)]
    [IsExpanded]
    public ObservableCollection<ClusterFilter> Filters { get => _filters; private set => SetProperty(ref _filters, value); }

    /// <summary>
    /// Filters are created first and defaults are written afterwards through the wrapper properties
    /// and Showtext/BorderType setters, which dereference those filters. Swapping these two blocks
    /// would fail on null filters. BorderColorByDirectionFilter comes after ClusterBorderPenFilter
    /// because its callback uses that filter.
    /// </summary>
    public ClusterSettings()
    {
        Caption = "Cluster Settings";
        ClusterBorderPenFilter = new(false, false);
        BorderColorByDirectionFilter = new(false, false);
        ShowDirectionMarkerFilter = new();
        IgnoreZeroValuesFilter = new(false, false);
        BoldFontForImbalances = new(false, false);
        MinimumImbalanceDifferenceFilter = new(false, false);
        ImbalanceVolumeFilterInt = new(false, false);
        ImbalanceRateFilter = new(false, false);
        // The imbalance colours start as red and green, matching the initial values of
        // BidImbalanceBrush and AskImbalanceBrush.
        ImbalanceBidFilter = new(false, false) { Value = Colors.Red };
        ImbalanceAskFilter = new(false, false) { Value = Colors.Green };
        ValueAreaColorFilter = new FilterColor();
        MinimumClusterWidthToShowTextFilter = new(false, false);
        CutLongTextFilter = new FilterBool(false, false);
        FontSizeFilter = new Filter(false, false);
        ForegroundFilter = new FilterColor(false, false);
        AutoSizeFilter = new FilterBool(false, false);
        VolumeColor = new FilterColor(false, false);
        BidColor = new FilterColor(false, false);
        AskColor = new FilterColor(false, false);
        Contrast = new FilterInt(false, false);
        CustomProportionValue = new Filter(false, false);
        CustomRowHeight = new FilterInt { Value = 16 };
        // The heatmap upper cut-off defaults to 20 and the gradient cut-off to 0. GradientRate =
        // 100 below writes that same 0 again.
        UpperCutOff = new FilterInt(false, false) { Value = 20 };
        UpperCutOffGradient = new FilterInt(false, false) { Value = 0 };
        HeatmapType = new FilterHeatmapTypes(false, false);  

        // The divider moves in powers of ten. Zero is rejected and the old value is kept. A
        // multiple of 10 is accepted as typed. Any other value counts as one step up (old × 10) or
        // down (old ÷ 10), truncated to a whole number and never below 1. Examples: old 10, new 11
        // gives 100. Old 100, new 99 gives 10. Old 1, new 0.5 gives 0.1, which is raised to 1. Old
        // 1000, new 30 gives 30.
        Divider = new Filter(false, true) { Value = 1 }.ValueOnChanging(x =>
        {
            if (x.NewValue == 0)
                return x.OldValue;

            if (x.NewValue % 10 == 0)
                return x.NewValue;

            var a = x.OldValue;

            if (x.NewValue > x.OldValue)
                a *= 10;
            else if (x.NewValue < x.OldValue)
                a /= 10;

            // Guards against a step down that yields zero by falling back to the old value.
            if (a == 0)
                a = x.OldValue;

            // Values of 1 or more lose any fraction, so a step from 15 down gives 1.5 and then 1.
            if (a >= 1)
                a = (int)a;

            if (a < 1)
                a = 1;

            return a;
        });

        MinimumClusterWidthToShowText = 10;
        FontSize = 9d;
        BorderType= ClusterBorderType.Body;
        ImbalanceRate = 150;
        MaxLevelBold = true;
        GradientRate = 100;
        MaxVolSelectionWidth = 1;
        AutoSize = true;
        Showtext = true;
        ShowDirectionMarker= true;
        CutLongText = true;
        MaxVolTextColor = Colors.Black;
        // ClusterBG is set before Foreground, so the content border pen is built twice. The second
        // build, triggered by Foreground, uses the white text colour.
        ClusterBG = Color.FromArgb(255, 0, 20, 50);
        MaxVolType = MaxVolSelectionType.Volume;
        MaxVolColor = Color.FromArgb(255, 209, 210, 212);
        Bid = Colors.Red;
        ValueAreaColor = Color.FromArgb(100, 200, 216, 255);
        Ask = Colors.Green;
        Volumes = Colors.Gray;
        Foreground = Colors.White;
        // The collection is created and observed last, and it is non-null before any
        // deserialization callback adds converted legacy filters to it.
        Filters = new ObservableCollection<ClusterFilter>();
        Filters.CollectionChanged += FiltersOnCollectionChanged;
    }

    /// <summary>
    /// Maps the obsolete flags onto ProportionalMode. True gives WholeChart when
    /// ProportionByAllBars is set and VisibleRegion otherwise. False gives Bar. Null reassigns the
    /// current mode, so it changes nothing.
    /// </summary>
    private void SetProportionMode()
    {
        var mode = _proportionalHist switch
        {
            true => _proportionByAllBars ? ProportionalModes.WholeChart : ProportionalModes.VisibleRegion,
            false => ProportionalModes.Bar,
            _ => ProportionalMode
        };
        
        ProportionalMode = mode;
    }

    /// <summary>
    /// Only Add and Remove change the PropertyChanged subscriptions of items. For every action,
    /// including the others, a change of Filters is still reported.
    /// </summary>
    private void FiltersOnCollectionChanged(
        object sender, 
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                FilterOnAdded(e.NewItems.OfType<ClusterFilter>());
                break;
                
            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                FilterOnRemoved(e.OldItems.OfType<ClusterFilter>());
                break;
        }
        
        OnChangeProperty(nameof(Filters));
    }
    
    private void FilterOnRemoved(IEnumerable<ClusterFilter> filters)
    {
        foreach (var filter in filters)
            filter.PropertyChanged -= FilterOnPropertyChanged;
    }

    private void FilterOnAdded(IEnumerable<ClusterFilter> filters)
    {
        foreach (var filter in filters)
            filter.PropertyChanged += FilterOnPropertyChanged;
    }

    /// <summary>
    /// Any property change on any subscribed filter item is reported as a change of the whole
    /// Filters property.
    /// </summary>
    private void FilterOnPropertyChanged(object sender, PropertyChangedEventArgs e) 
        => OnChangeProperty(nameof(Filters));

    #region OldFilters

    /// <summary>
    /// Legacy storage of up to six filters, each as four separate nullable values (type, threshold,
    /// background, foreground). These are read once after deserialization and then cleared.
    /// </summary>
    [Browsable(false)]
    public EjectoinClusterType? Type1 { get; set; }

    [Browsable(false)]
    public decimal? Filter1 { get; set; }

    [Browsable(false)]
    public Color? BackGround1 { get; set; }

    [Browsable(false)]
    public Color? ForeGround1 { get; set; }

    [Browsable(false)]
    public EjectoinClusterType? Type2 { get; set; }

    [Browsable(false)]
    public decimal? Filter2 { get; set; }

    [Browsable(false)]
    public Color? BackGround2 { get; set; }

    [Browsable(false)]
    public Color? ForeGround2 { get; set; }

    [Browsable(false)]
    public EjectoinClusterType? Type3 { get; set; }

    [Browsable(false)]
    public decimal? Filter3 { get; set; }

    [Browsable(false)]
    public Color? BackGround3 { get; set; }

    [Browsable(false)]
    public Color? ForeGround3 { get; set; }

    [Browsable(false)]
    public EjectoinClusterType? Type4 { get; set; }

    [Browsable(false)]
    public decimal? Filter4 { get; set; }

    [Browsable(false)]
    public Color? BackGround4 { get; set; }

    [Browsable(false)]
    public Color? ForeGround4 { get; set; }

    [Browsable(false)]
    public EjectoinClusterType? Type5 { get; set; }

    [Browsable(false)]
    public decimal? Filter5 { get; set; }

    [Browsable(false)]
    public Color? BackGround5 { get; set; }

    [Browsable(false)]
    public Color? ForeGround5 { get; set; }

    [Browsable(false)]
    public EjectoinClusterType? Type6 { get; set; }

    [Browsable(false)]
    public decimal? Filter6 { get; set; }

    [Browsable(false)]
    public Color? BackGround6 { get; set; }

    [Browsable(false)]
    public Color? ForeGround6 { get; set; }

    /// <summary>
    /// Runs after deserialization and turns each of the six legacy slots into a ClusterFilter in
    /// Filters. It then sets all legacy values to null, leaving the Filters entries as the only
    /// copy on this object.
    /// </summary>
    [OnDeserialized]
    private void OnDeserializedMethod(StreamingContext context)
    {
        DeserializeOldFilter(Type1, Filter1, BackGround1, ForeGround1);
        DeserializeOldFilter(Type2, Filter2, BackGround2, ForeGround2);
        DeserializeOldFilter(Type3, Filter3, BackGround3, ForeGround3);
        DeserializeOldFilter(Type4, Filter4, BackGround4, ForeGround4);
        DeserializeOldFilter(Type5, Filter5, BackGround5, ForeGround5);
        DeserializeOldFilter(Type6, Filter6, BackGround6, ForeGround6);

        Type1 = Type2 = Type3 = Type4 = Type5 = Type6 = default;
        Filter1 = Filter2 = Filter3 = Filter4 = Filter5 = Filter6 = default;
        BackGround1 = BackGround2 = BackGround3 = BackGround4 = BackGround5 = BackGround6 = default;
        ForeGround1 = ForeGround2 = ForeGround3 = ForeGround4 = ForeGround5 = ForeGround6 = default;
    }

    /// <summary>
    /// A slot is converted only if all four parts are present and the threshold is non-zero.
    /// Otherwise it is skipped silently. Adding to Filters raises CollectionChanged, which
    /// subscribes the new item and reports Filters as changed.
    /// </summary>
    private void DeserializeOldFilter(
        EjectoinClusterType? type, 
        decimal? filter, 
        Color? background, 
        Color? foreground)
    {
        if (type is null || filter is null || filter == 0 || background is null || foreground is null)
            return;

        Filters.Add(new ClusterFilter { Type = type.Value, Filter = filter.Value, Background = background.Value, Foreground = foreground.Value });
    }
    #endregion

    FilterInt _upperCutOff;
    FilterHeatmapTypes _heatmapType;
    int _clusterBorderWidth = 1;
    FilterInt _contrast;
    Filter _customProportionValue;
    FilterColor _imbalanceBidFilter;
    FilterColor _imbalanceAskFilter;
    ClustersColorSchemes _scheme;
    ClustersVisualModes _clustersMode;
    ClustersContentModes _clustersContentMode;
    bool _useBorderOfEachPriceLevel;
    FilterColor _volumeColor;
    FilterColor _bidColor;
    FilterColor _askColor;
    FilterInt _upperCutOffGradient;
    FilterColor _foregroundFilter;
    FilterBool _autosizeFilter;
    Filter _fontSizeFilter;
    FilterBool _ñutLongTextFilter;
    FilterInt _minimumClusterWidthToShowTextFilter;
    FilterInt _customRowHeight;
    Filter _divider;
    ClusterBorderType _borderType;
    bool _maxLevelIsBold;
    int _maxVolSelectionWidth;
    Color _maxVolTextColor;
    Color _clusterBG;
    MaxVolSelectionType _maxVolType;
    Color _maxVolColor;
    bool _showText;
    ObservableCollection<ClusterFilter> _filters;
    ProportionalModes _proportionalMode;
    FilterColor _valueAreaColorFilter;
    FilterInt _minimumImbalanceDifferenceFilter;
    FilterBool _ignoreZeroValuesFilter;
    FilterBool _boldFontForImbalancesFilter;
    FilterInt _imbalanceVolumeFilterInt;
    FilterInt _imbalanceRateFilter;
    FilterInt _directionMakerWidthFilter;
    FilterBool _borderColorByDirectionFilter;

    /// <summary>
    /// The parameter is required by the callback signature and is not used. The result depends only
    /// on the stored border type.
    /// </summary>
    void UpdateBorderPenEnabled(string propertyName)
    {
        ClusterBorderPenFilter.Enabled = _borderType != ClusterBorderType.None;
    }

    /// <summary>
    /// Any value other than None enables the border pen and colour-by-direction filters in the
    /// BorderType setter.
    /// </summary>
    public enum ClusterBorderType
    {
        [Display(ResourceType = typeof(Strings), Name = "Body")]
        Body = 0,

        [Display(ResourceType = typeof(Strings), Name = "Candle")]
        Candle = 1,

        [Display(ResourceType = typeof(Strings), Name = "None")]
        None = 2
    }

    /// <summary>
    /// Selects which per-level quantity marks the maximum level drawn with MaxVolPen, MaxVolBrush
    /// and, when MaxLevelBold is set, bold text.
    /// </summary>
    public enum MaxVolSelectionType
    {
        [Display(ResourceType = typeof(Strings), Name = "Volume")]
        Volume = 0,

        [Display(ResourceType = typeof(Strings), Name = "Trades")]
        Trades = 1,

        [Display(ResourceType = typeof(Strings), Name = "Bid")]
        Bid = 2,

        [Display(ResourceType = typeof(Strings), Name = "Ask")]
        Ask = 3,

        [Display(ResourceType = typeof(Strings), Name = "NegativeDelta")]
        NegativeDelta = 4,

        [Display(ResourceType = typeof(Strings), Name = "PositiveDelta")]
        PositiveDelta = 5,

        [Display(ResourceType = typeof(Strings), Name = "Time")]
        Time = 6
    }

    /// <summary>
    /// Selected directly through ProportionalMode, or derived from the obsolete flags by
    /// SetProportionMode, which yields only Bar, VisibleRegion or WholeChart. Custom also enables
    /// CustomProportionValue.
    /// </summary>
    public enum ProportionalModes
    {
        [Display(ResourceType = typeof(Strings), Name = "Bar")]
        Bar = 0,

        [Display(ResourceType = typeof(Strings), Name = "VisibleRegion")]
        VisibleRegion = 1,

        [Display(ResourceType = typeof(Strings), Name = "WholeChart")]
        WholeChart = 2,

        [Display(ResourceType = typeof(Strings), Name = "Custom")]
        Custom = 3,

        /// <summary>
        /// Unlike the other members, One has no Display attribute.
        /// </summary>
        One = 4
    }
}
