/*
 * Holds an editable copy of smart tape display settings for a property editor, whose Display and
 * Range attributes give each value its label, group, order and bounds. OnModelChanged loads a
 * SmartTapeColorSettings object through the public setters, and CreateItem builds a new one from
 * the current values. Three format strings are never loaded directly; they are recomputed as side
 * effects of the PriceDigits, DigitsAfterComma and ShowMilliseconds setters. The remaining
 * editable properties store through SetProperty, which raises a change notification only when the
 * value differs.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.SmartTape;

[Guid("AE4DB366-E5AB-46BA-B841-67E28521CC94")]
internal sealed class ColorSettingsModel : ItemFactoryBase<SmartTapeColorSettings>
   {
	   private Color _background;
	   private Color _alternativeBackground;
	   private Color _headerColor;
	   private Color _headerTextColor;
	   private Color _speedColor;
	   private Color _aboveAskBelowBidColor;
	   private Color _buyColor;
	   private Color _sellColor;
	   private Color _betweenColor;
	   private double _fontSize;
	   private int _digitsAfterComma;
	   private bool _minimizeVolume;
	   private bool _showMilliseconds;
	   private double _rowsHeight;
	   private bool _showLevel1;
	   private int _speedInterval;
	   private int _buySellInterval;
	   private bool _level1;
	   private Color _level1Color;
	   private int _priceDigits;
	   /// <summary>
	   /// The constructor assigns all three format fields, so the null-forgiving initializers only
	   /// satisfy the nullable check until it runs.
	   /// </summary>
	   private string _priceStringFormat = null!;
	   private string _volumeStringFormat = null!;
	   private string _timeStringFormat = null!;

       /// <summary>
       /// GroupName sets the editor section and Order sets the position within it; Name is read as
       /// a property of the Strings resource type.
       /// </summary>
       [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BackGround), GroupName = "SmartTapeColors", Order = 1)]
	   public Color Background
	   {
		   get => _background;
		   set => SetProperty(ref _background, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AlternativeBackgroundColor), GroupName = "SmartTapeColors", Order = 2)]
	   public Color Background2
	   {
		   get => _alternativeBackground;
		   set => SetProperty(ref _alternativeBackground, value);
	   }

	   /// <summary>
	   /// Where Name uses nameof on this class's own property, Strings must contain an entry with
	   /// exactly that name, or the label cannot be resolved.
	   /// </summary>
	   [Display(ResourceType = typeof(Strings), Name = nameof(HeaderColor), GroupName = "SmartTapeColors", Order = 3)]
	   public Color HeaderColor
	   {
		   get => _headerColor;
		   set => SetProperty(ref _headerColor, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(HeaderTextColor), GroupName = "SmartTapeColors", Order = 4)]
	   public Color HeaderTextColor
	   {
		   get => _headerTextColor;
		   set => SetProperty(ref _headerTextColor, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(SpeedColor), GroupName = "SmartTapeColors", Order = 5)]
	   public Color SpeedColor
	   {
		   get => _speedColor;
		   set => SetProperty(ref _speedColor, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AboveAskandBelowBid), GroupName = "SmartTapeColors", Order = 6)]
	   public Color AboveAskBelowBid
	   {
		   get => _aboveAskBelowBidColor;
		   set => SetProperty(ref _aboveAskBelowBidColor, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(BuyColor), GroupName = "SmartTapeColors", Order = 7)]
	   public Color BuyColor
	   {
		   get => _buyColor;
		   set => SetProperty(ref _buyColor, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(SellColor), GroupName = "SmartTapeColors", Order = 8)]
	   public Color SellColor
	   {
		   get => _sellColor;
		   set => SetProperty(ref _sellColor, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(BetweenColor), GroupName = "SmartTapeColors", Order = 9)]
	   public Color BetweenColor
	   {
		   get => _betweenColor;
		   set => SetProperty(ref _betweenColor, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(FontSize), GroupName = "SmartTapeFont", Order = 10)]
	   [NumericMask(Mask = "F1", UseAsDisplayFormat = true)]
	   [Range(8d, 50d)]
	   public double FontSize
	   {
		   get => _fontSize;
		   // The setter does not clamp, so direct assignments such as those in OnModelChanged can
		   // store values outside the 8 to 50 range, which the Range attribute only describes to
		   // validating editors.
		   set => SetProperty(ref _fontSize, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(PriceDigits), GroupName = "TapeOtherParameters", Order = 11)]
	   [Range(0, 100)]
	   public int PriceDigits
	   {
		   get => _priceDigits;
		   set
		   {
			   // Returning early also skips the format rebuild, so loading 0 into a fresh model,
			   // whose field starts at 0, keeps the constructor's Formats.PriceNumericFormat
			   // rather than a format built from 0.
			   if (Equals(_priceDigits, value))
				   return;

			   _priceDigits = value;

			   // The format property raises no notification of its own, so listeners learn of the
			   // new format only through the PriceDigits notification below.
			   PriceStringFormat = MakePriceStringFormat(value);

			   RaisePropertiesChanged(nameof(PriceDigits));
		   }
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(ShowMilliseconds), GroupName = "TapeOtherParameters", Order = 12)]
	   public bool ShowMilliseconds
	   {
		   get => _showMilliseconds;
		   set
		   {
			   if (Equals(_showMilliseconds, value))
				   return;

			   _showMilliseconds = value;
			   // A time format is picked rather than built, so it switches between the two Formats
			   // constants on each real change of the flag.
			   TimeStringFormat = value ? Formats.TimeStringFormatWithMilliseconds : Formats.TimeStringFormat;

			   RaisePropertyChanged(nameof(ShowMilliseconds));
		   }
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(RowsHeight), GroupName = "TapeOtherParameters", Order = 13)]
	   [Range(7, 100)]
	   public double RowsHeight
	   {
		   get => _rowsHeight;
		   set => SetProperty(ref _rowsHeight, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowPrevL1Data), Description = nameof(Strings.ShowPrevL1DataDescription), GroupName = "TapeOtherParameters", Order = 14)]
	   public bool ShowLevel1
	   {
		   get => _showLevel1;
		   set => SetProperty(ref _showLevel1, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(SpeedInterval), Description = nameof(Strings.InMilliseconds), GroupName = "TapeOtherParameters", Order = 14)]
	   [Range(0, 999999)]
	   public int SpeedInterval
	   {
		   get => _speedInterval;
		   set => SetProperty(ref _speedInterval, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(MinimizeValues), Description = nameof(Strings.MinimizeValuesDescription), GroupName = "VolumeVisualization", Order = 10)]
	   public bool MinimizeValues
	   {
		   get => _minimizeVolume;
		   set => SetProperty(ref _minimizeVolume, value);
	   }

	   [Range(0, 10)]
	   [Display(ResourceType = typeof(Strings), Name = nameof(DigitsAfterComma), Description = nameof(Strings.DigitsAfterCommaDescription), GroupName = "VolumeVisualization", Order = 11)]
	   public int DigitsAfterComma
		{
			get => _digitsAfterComma;
			set
			{
				if (Equals(_digitsAfterComma, value))
					return;
    
				_digitsAfterComma = value;
    
				// The volume format reuses the price format builder with the volume digit count.
				// As with PriceDigits, loading 0 into a fresh model keeps
				// Formats.VolumeStringFormat1, because the equal-value check returns first.
				VolumeFormat = MakePriceStringFormat(value);
    
				RaisePropertiesChanged(nameof(DigitsAfterComma));
			}
		}
	   
	   private static string MakePriceStringFormat(int d)
	   {
		   // Prefixes "0" to d copies of ".0" joined with no separator, so d = 0 gives just "0". A
		   // negative d makes Enumerable.Repeat throw ArgumentOutOfRangeException, and the Range
		   // attributes on the callers do not prevent that.
		   return $"0{string.Join(string.Empty, Enumerable.Repeat(".0", d))}";
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(BuySellInterval), Description = nameof(Strings.InSeconds), GroupName = "BuySellIndicator",	Order = 17)]
	   [Range(0, 100)]
	   public int BuySellInterval
	   {
		   get => _buySellInterval;
		   set => SetProperty(ref _buySellInterval, value);
	   }
	   
	   [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Show), GroupName = "ShowCurrentLevelOne", Order = 21)]
	   public bool ShowCurrentLevel1
	   {
		   get => _level1;
		   set => SetProperty(ref _level1, value);
	   }

	   [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = "ShowCurrentLevelOne", Order = 22)]
	   public Color Level1Color
	   {
		   get => _level1Color;
		   set => SetProperty(ref _level1Color, value);
	   }

	   [Browsable(false)]
	   public string PriceStringFormat { get => _priceStringFormat; private set => _priceStringFormat = value; }

	   [Browsable(false)]
	   public string VolumeFormat { get => _volumeStringFormat; private set => _volumeStringFormat = value; }

	   [Browsable(false)]
	   public string TimeStringFormat { get => _timeStringFormat; private set => _timeStringFormat = value; }

	   /// <summary>
	   /// Starts from the shared Formats defaults, which stay in place until a digit or
	   /// milliseconds setter sees a value different from its field.
	   /// </summary>
	   public ColorSettingsModel()
	   {
		   TimeStringFormat = Formats.TimeStringFormat;
		   PriceStringFormat = Formats.PriceNumericFormat;
		   VolumeFormat = Formats.VolumeStringFormat1;
	   }

	   /// <summary>
	   /// Assigning through the properties rather than the fields makes change notifications fire
	   /// and lets the three format strings be recomputed. Each assignment is independent of the
	   /// others, so their order does not affect the result.
	   /// </summary>
	   protected override void OnModelChanged(SmartTapeColorSettings o)
	   {
		   DigitsAfterComma = o.DigitsAfterComma;
		   AboveAskBelowBid = o.AboveAskBelowBid;
		   Background = o.Background;
		   Background2 = o.Background2;
		   BetweenColor = o.BetweenColor;
		   BuyColor = o.BuyColor;
		   BuySellInterval = o.BuySellInterval;
		   FontSize = o.FontSize;
		   HeaderColor = o.HeaderColor;
		   HeaderTextColor = o.HeaderTextColor;
		   Level1Color = o.Level1Color;
		   PriceDigits = o.PriceDigits;
		   RowsHeight = o.RowsHeight;
		   SellColor = o.SellColor;
		   ShowCurrentLevel1 = o.ShowCurrentLevel1;
		   ShowLevel1 = o.ShowLevel1;
		   ShowMilliseconds = o.ShowMilliseconds;
		   SpeedColor = o.SpeedColor;
		   SpeedInterval = o.SpeedInterval;
	   }

	   /// <summary>
	   /// Copies the editable values into a new settings object. The format strings are left out; a
	   /// model that loads this item rebuilds them from PriceDigits, DigitsAfterComma and
	   /// ShowMilliseconds.
	   /// </summary>
	   public override SmartTapeColorSettings CreateItem() =>
		   new() {
			   DigitsAfterComma = DigitsAfterComma,
			   AboveAskBelowBid = AboveAskBelowBid,
			   Background = Background,
			   Background2 = Background2,
			   BetweenColor = BetweenColor,
			   BuyColor = BuyColor,
			   BuySellInterval = BuySellInterval,
			   FontSize = FontSize,
			   HeaderColor = HeaderColor,
			   HeaderTextColor = HeaderTextColor,
			   Level1Color = Level1Color,
			   PriceDigits = PriceDigits,
			   RowsHeight = RowsHeight,
			   SellColor = SellColor,
			   ShowCurrentLevel1 = ShowCurrentLevel1,
			   ShowLevel1 = ShowLevel1,
			   ShowMilliseconds = ShowMilliseconds,
			   SpeedColor = SpeedColor,
			   SpeedInterval = SpeedInterval
		   };
   }
