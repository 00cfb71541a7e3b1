/*
 * Holds the max-level, value-area and TPO settings of a custom histogram profile drawing object,
 * which a property grid shows through localized Display attributes and DataMember serializes. Most
 * settings come in pairs: a Filter* property shown in the grid, and a hidden plain-value property
 * whose getter and setter both go through that filter's Value. Each Filter* setter builds a small
 * binder or handler object that holds the owner and the incoming setting. It then passes the
 * backing field, the setting, the object's apply method and a looked-up string to
 * SetTrackedProperty. MaxLeveltype and ValueAreaVisualType act as mode selectors that turn the
 * dependent filters of their group on or off. The TPO settings write into tpoProfile and then call
 * UpdateCandle.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using OBVENO.Indicators;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Localization;
using Utils.Common;
using Color = System.Windows.Media.Color;

namespace BRARIVIA.Platform.DrawingObjects;

/// <summary>
/// Пользовательский профиль
/// </summary>
public sealed partial class CustomHistogramm : RectangleObj,
                                               IMarketProfilesElement,
                                               IExternalChartElement,
                                               ICustomTypeDescriptor
{
    /// <summary>
    /// The colour is stored in _textcolor and passes through To() in both directions, so the public
    /// type is a System.Windows.Media Color while the field keeps whatever type To() produces.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.ColorsProfile),
        Name = nameof(Strings.ValuesColor),
        Order = 170)]
    public Color ValuesColor
    {
        get => _textcolor.To();
        set {
            SetRedrawRequired(true);
            _textcolor = value.To();
            OnChangeProperty(nameof(ValuesColor));
        }
    }

    /// <summary>
    /// Hidden from the grid, because isMaxLevelExtended is shared with MaxLeveltype, and
    /// MaxLeveltype is the visible control for the max-level group.
    /// </summary>
    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.ShowMaximumLevel),
        Order = 180)]
    public bool ShowMaximumLevel
    {
        get => isMaxLevelExtended;
        set
        {
            isMaxLevelExtended = value;
            SetRedrawRequired(true);
            // Turning the flag off goes through the MaxLeveltype setter, which recomputes the
            // flag, disables the dependent filters and raises the change notification. Turning it
            // on only sets the flag and leaves MaxLeveltype as it was, so no dependent filter is
            // enabled here.
            if (!isMaxLevelExtended)
                MaxLeveltype = MaxLevelType.None;
        }
    }

    /// <summary>
    /// This is the value that decides whether the max-level group is active; isMaxLevelExtended and
    /// the enabled state of six filters are derived from it on every assignment.
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.Type),
        Order = 190)]
    public MaxLevelType MaxLeveltype
    {
        get => maxLevelKind;
        set
        {
            maxLevelKind = value;
            lastProcessedIndex = -1;
            // For example, assigning None yields false and disables the six filters below, while
            // any other value yields true and enables them all.
            isMaxLevelExtended = maxLevelKind != MaxLevelType.None;
            ExtendMaximumLevel.SetEnabled(isMaxLevelExtended);
            LinesColorFilter.SetEnabled(isMaxLevelExtended);
            MaxLevelColorFilter.SetEnabled(isMaxLevelExtended);
            ShowMaxLevelValueFilter.SetEnabled(isMaxLevelExtended);
            ShowMaxLevelDateFilter.SetEnabled(isMaxLevelExtended);
            MaxLevelDescriptionFilter.SetEnabled(isMaxLevelExtended);
            // Item positions are recomputed only after the new type, the flag and the filter
            // states are all in place, so the layout reads the updated settings.
            UpdateItemPositions();
            SetRedrawRequired(true);
            OnChangeProperty(nameof(MaxLeveltype));
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.ExtendMaximumLevel),
        Order = 200)]
    public FilterBool ExtendMaximumLevel
    {
        get { return ExtendMaxLevelFilter; }
        set
        {
            // The binder captures the owner and the new setting. Its Apply method is the callback
            // given to SetTrackedProperty, together with a reference to the backing field
            // ExtendMaxLevelFilter and the looked-up string. The other Filter* setters in this
            // file follow the same shape with their own binder types.
            var binder = new ExtendMaximumLevelBinder { Owner = this, Setting = value };
            SetTrackedProperty(ref ExtendMaxLevelFilter, binder.Setting, binder.Apply, EmbeddedStringLoader.Lookup(1805325239));
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.MaxLevelColor),
        Order = 210)]
    public FilterColor LinesColorFilter
    {
        get { return ProfilePocColorFilter; }
        set
        {
            var binder = new LinesColorBinder { Owner = this, Setting = value };
            SetTrackedProperty(ref ProfilePocColorFilter, binder.Setting, binder.Apply, EmbeddedStringLoader.Lookup(1805323619));
        }
    }

    /// <summary>
    /// Hidden mirror of LinesColorFilter with the same display name and Order. Reads and writes
    /// both use the filter's Value, so this property can never disagree with the filter.
    /// </summary>
    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.MaxLevelColor),
        Order = 210)]
    public Color LinesColor
    {
        get => LinesColorFilter.Value;
        set => LinesColorFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.TextColor),
        Order = 220)]
    public FilterColor MaxLevelColorFilter
    {
        get { return ProfileVahColorFilter; }
        set
        {
            var binder = new MaxLevelColorBinder { Owner = this, Setting = value };
            SetTrackedProperty(ref ProfileVahColorFilter, binder.Setting, binder.Apply, EmbeddedStringLoader.Lookup(1805323642));
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.TextColor),
        Order = 220)]
    public Color MaxLevelColor
    {
        get => MaxLevelColorFilter.Value;
        set => MaxLevelColorFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.ShowValue),
        Order = 230)]
    public FilterBool ShowMaxLevelValueFilter
    {
        // The filter shown as ShowMaxLevelValueFilter is kept in the field SplitPeriodsFilter;
        // serialization and the grid reach it only through this property.
        get { return SplitPeriodsFilter; }
        set
        {
            var binder = new ShowMaxLevelValueBinder { Owner = this, Setting = value };
            SetTrackedProperty(ref SplitPeriodsFilter, binder.Setting, binder.Apply, EmbeddedStringLoader.Lookup(1805323600));
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.ShowValue),
        Order = 230)]
    public bool ShowMaxLevelValue
    {
        get => ShowMaxLevelValueFilter.Value;
        set => ShowMaxLevelValueFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.ShowDate),
        Order = 235)]
    public FilterBool ShowMaxLevelDateFilter
    {
        get { return ShowTpoPocFilter; }
        set
        {
            // Same pattern as the binders, but BoolSettingHandler uses the lower-case members
            // owner and filter and the callback ApplyValue.
            var handler = new BoolSettingHandler { owner = this, filter = value };
            SetTrackedProperty(ref ShowTpoPocFilter, handler.filter, handler.ApplyValue, EmbeddedStringLoader.Lookup(1805323570));
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.ShowDate),
        Order = 235)]
    public bool ShowMaxLevelDate
    {
        get => ShowMaxLevelDateFilter.Value;
        set => ShowMaxLevelDateFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.Label),
        Order = 240)]
    public FilterString MaxLevelDescriptionFilter
    {
        get { return TpoCharsFilter; }
        set
        {
            // CaptionTextHandler keeps its setting in Setting and applies it through Apply; the
            // backing field here is TpoCharsFilter.
            var handler = new CaptionTextHandler { Owner = this, Setting = value };
            SetTrackedProperty(ref TpoCharsFilter, handler.Setting, handler.Apply, EmbeddedStringLoader.Lookup(1805323535));
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.MaxLevelProfile),
        Name = nameof(Strings.Label),
        Order = 240)]
    public string MaxLevelDescription
    {
        get => MaxLevelDescriptionFilter.Value;
        set => MaxLevelDescriptionFilter.Value = value;
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.ShowValueArea),
        Order = 250)]
    public bool ShowValueArea
    {
        // Visibility is derived from ValueAreaVisualType, not from isTouched. After setting this
        // to true while the type is None, the getter still returns false.
        get => ValueAreaVisualType != ValueAreaVisualizationTypes.None;
        set
        {
            // isTouched is written both here and in the ValueAreaVisualType setter. Because of the
            // second write, setting false below ends with isTouched equal to false either way.
            isTouched = value;
            // Value-area levels are taken from profileCandle only when it exists. Without it the previous
            // levels and item positions stay as they were.
            if (isTouched)
                if (profileCandle is not null)
                {
                    valueAreaLevels = profileCandle.GetValueArea();
                    UpdateItemPositions();
                }

            // Forcing None goes through the ValueAreaVisualType setter, which disables the five
            // value-area filters. A true value never changes the type here.
            if (!value)
                ValueAreaVisualType = ValueAreaVisualizationTypes.None;

            SetRedrawRequired(true);
            OnChangeProperty(nameof(ShowValueArea));
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.FillType),
        Order = 260)]
    public ValueAreaVisualizationTypes ValueAreaVisualType
    {
        get => valueAreaVisualKind;
        set
        {
            // Unlike MaxLeveltype, this setter does not call UpdateItemPositions; value-area
            // positions are recomputed only in the ShowValueArea setter.
            valueAreaVisualKind = value;
            isTouched = valueAreaVisualKind != ValueAreaVisualizationTypes.None;
            var showVA = valueAreaVisualKind != ValueAreaVisualizationTypes.None;
            // A chained assignment evaluates from right to left, so all five filters receive the
            // same showVA value through their Enabled property directly, not through SetEnabled as
            // in MaxLeveltype.
            ExtendValueAreaFilter.Enabled =
            ValueAreaColorFilter.Enabled =
            ValueAreTextColorFilter.Enabled =
            VAHDescriptionFilter.Enabled =
            VALDescriptionFilter.Enabled = showVA;
            SetRedrawRequired(true);
            OnChangeProperty(nameof(ValueAreaVisualType));
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.ExtendMaximumLevel),
        Order = 270)]
    public FilterBool ExtendValueAreaFilter
    {
        get { return ShowSinglePrintsFilter; }
        set
        {
            // The extend flag of the value-area group is stored in ShowSinglePrintsFilter and
            // applied through ExtendValueAreaBinder.Apply.
            var binder = new ExtendValueAreaBinder { Owner = this, Setting = value };
            SetTrackedProperty(ref ShowSinglePrintsFilter, binder.Setting, binder.Apply, EmbeddedStringLoader.Lookup(1805325196));
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.ExtendMaximumLevel),
        Order = 270)]
    public bool ExtendValueArea
    {
        get => ExtendValueAreaFilter.Value;
        set => ExtendValueAreaFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.Color),
        Order = 280)]
    public FilterColor ValueAreaColorFilter
    {
        get { return TpoPocColorFilter; }
        set
        {
            var binder = new ValueAreaColorBinder { Owner = this, Setting = value };
            SetTrackedProperty(ref TpoPocColorFilter, binder.Setting, binder.Apply, EmbeddedStringLoader.Lookup(1805323759));
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.Color),
        Order = 280)]
    public Color ValueAreaColor
    {
        get => ValueAreaColorFilter.Value;
        set => ValueAreaColorFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.TextColor),
        Order = 290)]
    public FilterColor ValueAreTextColorFilter
    {
        get { return TpoVahColorFilter; }
        set
        {
            // ThirdColorSettingHandler uses the same lower-case owner, filter and ApplyValue
            // members as BoolSettingHandler; the backing field is TpoVahColorFilter.
            var handler = new ThirdColorSettingHandler { owner = this, filter = value };
            SetTrackedProperty(ref TpoVahColorFilter, handler.filter, handler.ApplyValue, EmbeddedStringLoader.Lookup(1805323722));
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.TextColor),
        Order = 290)]
    public Color ValueAreTextColor
    {
        get => ValueAreTextColorFilter.Value;
        set => ValueAreTextColorFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.VAHLabel),
        Order = 300)]
    public FilterString VAHDescriptionFilter
    {
        get { return InitialBalanceLabelFilter; }
        set
        {
            // StringFilterHandler names its members Filter and ApplyStringFilter; the backing
            // field is InitialBalanceLabelFilter.
            var handler = new StringFilterHandler { Owner = this, Filter = value };
            SetTrackedProperty(ref InitialBalanceLabelFilter, handler.Filter, handler.ApplyStringFilter, EmbeddedStringLoader.Lookup(1805323684));
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.VAHLabel),
        Order = 300)]
    public string VAHDescription
    {
        get => VAHDescriptionFilter.Value;
        set => VAHDescriptionFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.VALLabel),
        Order = 310)]
    public FilterString VALDescriptionFilter
    {
        get { return ScaleLabelFilter; }
        set
        {
            // LabelTextHandler applies the VAL label through Apply; the backing field is
            // ScaleLabelFilter.
            var handler = new LabelTextHandler { Owner = this, Setting = value };
            SetTrackedProperty(ref ScaleLabelFilter, handler.Setting, handler.Apply, EmbeddedStringLoader.Lookup(1805323651));
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.Value_AreaProfile),
        Name = nameof(Strings.VALLabel),
        Order = 310)]
    public string VALDescription
    {
        get => VALDescriptionFilter.Value;
        set => VALDescriptionFilter.Value = value;
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.TPO),
        Name = nameof(Strings.TPOChars),
        Order = 320)]
    public string TPOChars
    {
        // The character set is not kept in this class. It is read from and written to tpoProfile
        // through GetSourceName and SetSourceName.
        get => tpoProfile.GetSourceName();
        set
        {
            // A value rejected by IsNullOrWhiteSpace is ignored without a rebuild or a change
            // notification, so the previous characters stay in use.
            if (value.IsNullOrWhiteSpace())
                return;

            tpoProfile.SetSourceName(value);
            UpdateCandle();
            OnChangeProperty(nameof(TPOChars));
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.TPO),
        Name = nameof(Strings.PricesPerRow),
        Order = 330)]
    public int Scale
    {
        get => tpoProfile.Scale;
        set
        {
            // The row size is clamped to at least one price per row. For example, 0 or -5 becomes
            // 1, while 4 stays 4. The rebuild and the notification use the clamped value, so the
            // getter may return something different from what was assigned.
            tpoProfile.Scale = Math.Max(1, value);
            // Each TPO setting calls UpdateCandle right after changing tpoProfile, so the profile
            // is rebuilt with the new parameters before listeners are notified.
            UpdateCandle();
            OnChangeProperty(nameof(Scale));
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings),
        GroupName = nameof(Strings.TPO),
        Name = nameof(Strings.MarkerLetters),
        Order = 340)]
    public Color MarkerLetters
    {
        // The marker colour is stored in tpoProfile and converted with To() on the way in and on
        // the way out, the same way as ValuesColor.
        get => tpoProfile.GetColor().To();
        set
        {
            tpoProfile.SetColor(value.To());
            UpdateCandle();
            OnChangeProperty(nameof(MarkerLetters));
        }
    }
}
