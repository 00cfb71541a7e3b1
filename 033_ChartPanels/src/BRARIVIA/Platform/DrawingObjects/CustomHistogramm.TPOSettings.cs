/*
 * Exposes the TPO settings of CustomHistogramm as serializable properties, grouped for a property
 * grid under TPO, SubPeriods, TPOPoc and TPOValueArea by their Display attributes. Settings that
 * shape the profile data (color mode, colors, period length, value-area mode) are written into
 * tpoProfile and then rebuilt with UpdateCandle. Settings that only change appearance set a
 * backing field and call SetRedrawRequired. Each FilterColor, FilterBool or FilterString property
 * goes through SetTrackedProperty, and a hidden scalar twin reads and writes that filter's Value
 * or Enabled. Every setter that notifies calls OnChangeProperty last, so listeners read the
 * updated state.
 */
using OBVENO.Indicators;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Localization;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using static SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings;


namespace BRARIVIA.Platform.DrawingObjects
{    
    public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement, IExternalChartElement, ICustomTypeDescriptor
    {
        /// <summary>
        /// Описывает, как будет визуализироваться показатель по буквам TPO
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), 
        GroupName = "TPO",
        Name = "TPOColorMode",
        Order = 350)]
        public TPOColorModes TPOColorMode
        {
            // The getter reads the mode back from tpoProfile, so tpoProfile holds the current
            // value and colorModeSettings only receives a copy.
            get => 
          tpoProfile.GetColorMode();
            set
            {
                var @new = value;
                // The same mode is written to both colorModeSettings and tpoProfile, which keeps
                // the two in agreement for later reads.
                colorModeSettings.SetColorMode(@new);
                tpoProfile.SetColorMode(@new);
                // The color mode changes how letters are colored in the profile data, so the
                // candle is rebuilt instead of only being marked for redraw.
                UpdateCandle();
                OnChangeProperty(nameof(TPOColorMode));
            }
        }
        /// <summary>
        /// Цвета по умолчанию в режиме  <see cref="TPOColorModes"/> равном  <see cref="TPOColorModes.Standard"/>
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPO",
            Name = "Colors",
            Order = 360)]
        public ColorsList Colors
        {
            // The list is stored on tpoProfile and not in a field of this class.
            get => 
          tpoProfile.Colors2;
            set
            {
                // A null assignment returns early, so the previous list and its handler stay as
                // they are and no notification is raised.
                if (value == null)
                    return;
                tpoProfile.Colors2 = value;
                // Edits made later inside the list (adding, removing or replacing colors) reach
                // OnLevelsChanged through this subscription, not through this setter.
                tpoProfile.Colors2.CollectionChanged += OnLevelsChanged;
                // A new list can change the profile's coloring, so the candle is rebuilt before a
                // redraw is requested.
                UpdateCandle();
                SetRedrawRequired(true);
                OnChangeProperty(nameof(Colors));
            }
        }

        /// <summary>
        /// Минимальная ширина буквы
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), 
        GroupName = "TPO",
        Name = "MinimumLitterWidth",
        Order = 370)]
        public System.Int32 MinimumLitterWidth
        {
            // The width is stored in the field lastTickIndex under that name.
            get => 
          lastTickIndex;
            set
            {
                // Values below 3 are raised to 3. Setting 1 stores 3, and setting 10 stores 10.
                // Only a redraw follows, because the width affects rendering and not profile data.
                lastTickIndex = Math.Max(3, value);
                SetRedrawRequired(true);
                OnChangeProperty(nameof(MinimumLitterWidth));
            }
        }
        
        [DataMember]
        [Display(ResourceType = typeof(Strings), 
        GroupName = "TPO",
        Name = "DrawingMode",
        Order = 380)]
        public DrawingModes DrawingMode
        {
            // The mode is stored in a plain field. A change requests a redraw without rebuilding
            // the candle.
            get => 
          drawingMode;
            set
            {
                drawingMode = value;
                SetRedrawRequired(true);
                OnChangeProperty(nameof(DrawingMode));
            }
        }
        
        /// <summary>
        /// Получает или задает time period.
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), 
        GroupName = "SubPeriods",
        Name = "SubPeriod",
        Order = 390)]
        public System.Int32 TimePeriod
        {
            // The period is kept in minutes on tpoProfile. This property adds no field of its own.
            get => 
          tpoProfile.GetPeriodMinutes();
            set
            {
                // Values below 1 are raised to 1. Setting 0 or -5 stores 1, and setting 30 stores
                // 30. This keeps the period positive.
                tpoProfile.SetPeriodMinutes(Math.Max(1, value));
                // The sub-period length changes how the profile is split, so the candle data is
                // rebuilt.
                UpdateCandle();
                OnChangeProperty(nameof(TimePeriod));
            }
        }
        
        /// <summary>
        /// Показывать ли подпериоды по умолчанию
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), 
        GroupName = "SubPeriods",
        Name = "SplitPeriods",
        Order = 400)]
        public System.Boolean SplitPeriods
        {
            // The flag is stored in the field isCumulativeDrawn. A change only affects drawing.
            get => 
          isCumulativeDrawn;
            set
            {
                isCumulativeDrawn = value;
                SetRedrawRequired(true);
                OnChangeProperty(nameof(SplitPeriods));
            }
        }
        
        /// <summary>
        /// Фильтр для подсветки подпериодов
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
        GroupName = "SubPeriods",
        Name = "HighlightOpens",
        Order = 410)]
        public FilterColor HighlightColorFilter
        {
            // The filter is held in the field TpoValColorFilter. The hidden HighlightEveryOpen and
            // HighlightColor properties read and write this same object.
            get => 
           TpoValColorFilter;
            // The redraw and notification are passed to SetTrackedProperty as a callback instead
            // of running directly in the setter.
            set =>
            SetTrackedProperty(ref TpoValColorFilter, value, v =>
            {
                SetRedrawRequired(true);
                OnChangeProperty(nameof(HighlightColorFilter));
            });
        }

        /// <summary>
        /// Highlight opens enabled
        /// </summary>
        [DataMember]
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings),
            GroupName = "SubPeriods",
            Name = "HighlightOpens",
            Order = 410)]
        public System.Boolean HighlightEveryOpen
        {
            // This is a pass-through to the filter's Enabled flag. It does not call
            // SetRedrawRequired or OnChangeProperty itself.
            get => HighlightColorFilter.Enabled;
            set => HighlightColorFilter.Enabled = value;
        }

        /// <summary>
        /// Цвет подсветки подпериода
        /// </summary>
        [DataMember]
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings),
            GroupName = "SubPeriods",
            Name = "HighlightsOpenColor",
            Order = 420)]
        public System.Windows.Media.Color HighlightColor
        {
            // This is a pass-through to the filter's Value. Like HighlightEveryOpen, it has no
            // redraw or notification of its own.
            get => HighlightColorFilter.Value;
            set => HighlightColorFilter.Value = value;
        }

        /// <summary>
        /// Подсвечивать ли каждую закрывающуюся свечу
        /// </summary>
        [Browsable(false)]
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "SubPeriods",
            Name = "HighlightCloses",
            Order = 422)]
        public System.Boolean HighlightEveryClose
        {
            // This reads and writes HighlightCloseColorFilter, which is backed by the field
            // ProfileValColorFilter.
            get => HighlightCloseColorFilter.Enabled;
            set => HighlightCloseColorFilter.Enabled = value;
        }

        /// <summary>
        /// Цвет подсветки закрытия подпериода
        /// </summary>
        [Browsable(false)]
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "SubPeriods",
            Name = "HighlightsCloseColor",
            Order = 424)]
        public System.Windows.Media.Color HighlightCloseColor
        {
            // This is a pass-through to the close-highlight filter's color, with no redraw or
            // notification of its own.
            get => HighlightCloseColorFilter.Value;
            set => HighlightCloseColorFilter.Value = value;
        }
        
        /// <summary>
        /// Фильтр для подсветки закрытия подпериодов
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
        GroupName = "SubPeriods",
        Name = "HighlightsCloseColor",
        Order = 424)]
        public FilterColor HighlightCloseColorFilter
        {
            // The close-highlight filter is stored in the field ProfileValColorFilter.
            get => 
           ProfileValColorFilter;
            // It uses the same tracked-assignment pattern as the open-highlight filter. The
            // callback requests a redraw and then raises the change.
            set => 
            SetTrackedProperty(ref ProfileValColorFilter, value, v =>
            {
                SetRedrawRequired(true);
                OnChangeProperty(nameof(HighlightCloseColorFilter));
            });
        }
        /// <summary>
        /// Отобразить ли ПОК
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), 
        GroupName = "TPOPoc",
        Name = "ShowTPOPoc",
        Order = 430)]
        public System.Boolean ShowTPOPoc
        {
            // The flag is stored in the field isInitialBalanceDrawn.
            get => 
          isInitialBalanceDrawn;
            set
            {
                isInitialBalanceDrawn = value;
                // This chained assignment sets Enabled on the four POC filters (color, extend,
                // text color, description) to the same value. Turning ShowTPOPoc off disables all
                // of them, and turning it on enables all of them.
                TPOPocColorFilter.Enabled =
            ExtendTPOPocFilter.Enabled =
            TPOPOCTextColorFilter.Enabled =
            TPOPOCDescriptionFilter.Enabled = value;
                SetRedrawRequired(true);
                OnChangeProperty(nameof(ShowTPOPoc));
            }
        }

        /// <summary>
        /// Цвет ПОК
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOPoc",
            Name = "TPOPocColor",
            Order = 440)]
        public FilterColor TPOPocColorFilter
        {
            // The POC color filter is stored in the field MarkerColorFilter.
            get => 
           MarkerColorFilter;
            set =>
            SetTrackedProperty(ref MarkerColorFilter, value, v =>
             {
                 SetRedrawRequired(true);
            OnChangeProperty(nameof(TPOPocColorFilter));
             });
        }


        /// <summary>
        /// Цвет ПОК
        /// </summary>
        [DataMember]
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOPoc",
            Name = "TPOPocColor",
            Order = 440)]
        public System.Windows.Media.Color TPOPocColor
        {
            // This hidden scalar view reads and writes the Value of TPOPocColorFilter. ShowTPOPoc
            // controls that filter's Enabled flag.
            get => 
            TPOPocColorFilter.Value;
            set => 
            TPOPocColorFilter.Value = value;
        }

        /// <summary>
        /// Растягивать ли ПОК
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOPoc",
            Name = "ExtendPoc",
            Order = 450)]
        public FilterBool ExtendTPOPocFilter
        {
            // The extend-POC filter is stored in the field ExtendTpoPocFilter.
            get => 
           ExtendTpoPocFilter;
            set =>
            SetTrackedProperty(ref ExtendTpoPocFilter, value, v =>
             {
                 SetRedrawRequired(true);
            OnChangeProperty(nameof(ExtendTPOPocFilter));
             });
        }

        /// <summary>
        /// Растягивать ли ПОК
        /// </summary>
        [DataMember]
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOPoc",
            Name = "ExtendPoc",
            Order = 450)]
        public System.Boolean ExtendTPOPoc
        {
            // This returns the filter's boolean Value, which is separate from its Enabled flag
            // that ShowTPOPoc sets.
            get => 
            ExtendTPOPocFilter.Value;
            set => 
           ExtendTPOPocFilter.Value = value;
        }

        /// <summary>
        /// Color описания ПОК
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOPoc",
            Name = "TextColor",
            Order = 460)]
        public FilterColor TPOPOCTextColorFilter
        {
            // The POC text color filter is stored in the field ValueAreaColorFilter2.
            get => 
           ValueAreaColorFilter2;
            set => 
            SetTrackedProperty(ref ValueAreaColorFilter2, value, v =>
                {
                    SetRedrawRequired(true);
            OnChangeProperty(nameof(TPOPOCTextColorFilter));
                });
        }

        /// <summary>
        /// Color описания ПОК
        /// </summary>
        [DataMember]
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOPoc",
            Name = "TextColor",
            Order = 460)]
        public System.Windows.Media.Color TPOPOCTextColor
        {
            // This hidden scalar twin of TPOPOCTextColorFilter has no redraw or notification of
            // its own.
            get => 
            TPOPOCTextColorFilter.Value;
            set => 
            TPOPOCTextColorFilter.Value = value;
        }

        /// <summary>
        /// Фильтр описания ПОК
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOPoc",
            Name = "Label",
            Order = 470)]
        public FilterString TPOPOCDescriptionFilter
        {
            // The POC label filter is stored in the field CumulativeLabelFilter.
            get => 
           CumulativeLabelFilter;
            set =>
            SetTrackedProperty(ref CumulativeLabelFilter, value, v =>
             {
                 SetRedrawRequired(true);
            OnChangeProperty(nameof(TPOPOCDescriptionFilter));
             });
        }

        /// <summary>
        /// Описание ПОК
        /// </summary>
        [DataMember]
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOPoc",
            Name = "Label",
            Order = 470)]
        public System.String TPOPOCDescription
        {
            // This reads and writes the label text held in TPOPOCDescriptionFilter.Value.
            get => 
            TPOPOCDescriptionFilter.Value;
            set => 
            TPOPOCDescriptionFilter.Value = value;
        }

        /// <summary>
        /// Описывает, как отображать область, когда "вставлены" две буквы с одинаковой
        /// ценой (это бывает и тогда, когда буквы имеют одинаковую или очень близкую
        /// (меньшую) ширину
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
        GroupName = "TPOValueArea",
        Name = "ValueAreaVisualMode",
        Order = 480)]
        public ValueAreaVisualModes ValueAreaVisualMode
        {
            // The current mode is read from tpoProfile, which is also what the equality check
            // below compares against.
            get => 
          tpoProfile.GetValueAreaMode();
            set
            {
                // Every value-area dependent filter is enabled for any mode except
                // Hide. This runs before the equality check, so the filters follow the
                // chosen mode even when the mode itself is unchanged.
                TPOVAColorFilter.SetEnabled(value != ValueAreaVisualModes.Hide);
                ExtendTPOValueAreaFilter.SetEnabled(value != ValueAreaVisualModes.Hide);
                ExtendTPOValueAreaFilter.SetEnabled(value != ValueAreaVisualModes.Hide);
                TPOValueAreTextColorFilter.SetEnabled(value != ValueAreaVisualModes.Hide);
                TPOVAHDescriptionFilter.SetEnabled(value != ValueAreaVisualModes.Hide);
                TPOVALDescriptionFilter.SetEnabled(value != ValueAreaVisualModes.Hide);
                // When the mode is unchanged, this returns before UpdateCandle and
                // OnChangeProperty. A repeated assignment therefore only refreshes the filters'
                // enabled state.
                if (tpoProfile.GetValueAreaMode() == value) return;
                // A new value-area mode changes the profile data, so it is stored and the candle
                // is rebuilt before listeners are notified.
                tpoProfile.SetValueAreaMode(value);
                UpdateCandle();
                OnChangeProperty(nameof(ValueAreaVisualMode));
            }
        }
        

        /// <summary>
        /// Цвет TPO Value Area
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOValueArea",
            Name = "TPOVAColor",
            Order = 490)]
        public FilterColor TPOVAColorFilter
        {
            // The value-area color filter is stored in the field MaxLevelColorFilter2. Its enabled
            // state is driven by ValueAreaVisualMode.
            get => 
           MaxLevelColorFilter2;
            set =>
            SetTrackedProperty(ref MaxLevelColorFilter2, value, v =>
             {
                 SetRedrawRequired(true);
            OnChangeProperty(nameof(TPOVAColorFilter));
             });
        }
        
        /// <summary>
        /// Цвет TPO Value Area
        /// </summary>
        [DataMember]
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOValueArea",
            Name = "TPOVAColor",
            Order = 490)]
        public System.Windows.Media.Color TPOVAColor
        {
            // This hidden scalar twin of TPOVAColorFilter reads and writes only the color Value.
            get => 
            TPOVAColorFilter.Value;
            set => 
            TPOVAColorFilter.Value = value;
        }

        /// <summary>
        /// Растягивать ли Value Area
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOValueArea",
            Name = "ExtendValueArea",
            Order = 500)]
        public FilterBool ExtendTPOValueAreaFilter
        {
            // The extend-value-area filter is stored in the field ExtendValueAreaFilter2.
            get => 
           ExtendValueAreaFilter2;
            set =>
            SetTrackedProperty(ref ExtendValueAreaFilter2, value, v =>
            {
                SetRedrawRequired(true);
                OnChangeProperty(nameof(ExtendTPOValueAreaFilter));
            });
        }

        /// <summary>
        /// Растягивать ли Value Area
        /// </summary>
        [DataMember]
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOValueArea",
            Name = "ExtendValueArea",
            Order = 500)]
        public System.Boolean ExtendTPOValueArea
        {
            // This returns the filter's boolean Value. ValueAreaVisualMode controls the filter's
            // enabled state separately.
            get => 
            ExtendTPOValueAreaFilter.Value;
            set => 
           ExtendTPOValueAreaFilter.Value = value;
        }

        /// <summary>
        /// Цвет описания для Value Area
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOValueArea",
            Name = "TextColor",
            Order = 510)]
        public FilterColor TPOValueAreTextColorFilter
        {
            // The value-area text color filter is stored in the field LinesColorFilter2.
            get => 
           LinesColorFilter2;
            set =>
            SetTrackedProperty(ref LinesColorFilter2, value, v =>
             {
                 SetRedrawRequired(true);
                 OnChangeProperty(nameof(TPOValueAreTextColorFilter));
             });
            
        }
        /// <summary>
        /// Цвет описания для Value Area
        /// </summary>
        [DataMember]
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOValueArea",
            Name = "TextColor",
            Order = 510)]
        public System.Windows.Media.Color TPOValueAreTextColor
        {
            // This hidden scalar twin of TPOValueAreTextColorFilter has no redraw or notification
            // of its own.
            get => 
            TPOValueAreTextColorFilter.Value;
            set => 
            TPOValueAreTextColorFilter.Value = value;
        }
        
        /// <summary>
        /// Фильтр описания Value Area
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings),
            GroupName = "TPOValueArea",
            Name = "VAHLabel",
            Order = 520)]
        public FilterString TPOVAHDescriptionFilter
        {
            // The value-area-high label filter is stored in the field PeriodLabelFilter.
            // ValueAreaVisualMode disables it when the mode is Hide.
            get => 
           PeriodLabelFilter;
            // As with the other filters, the redraw and change notification run inside the
            // callback given to SetTrackedProperty.
            set =>
            SetTrackedProperty(ref PeriodLabelFilter, value, v =>
             {
                 SetRedrawRequired(true);
            OnChangeProperty(nameof(TPOVAHDescriptionFilter));
             });
        }
    }
}
