/*
 * Holds the look and layout options of a time-and-sales tape: colors, font size, row height, a
 * visibility flag and a width for each column, and two interval values. Every setter stores its
 * value and then calls OnChangeProperty with an empty name, except that FontSize ignores values
 * that are not positive. SetSettings copies another instance into this one. SetStartingState and
 * ResetDefault each read an XML file, deserialize it and pass the result to SetSettings, while
 * SetAsDefault serializes this instance into the file that SetStartingState reads.
 * GetTruthTotalWidth adds up the widths of the visible columns, and GetTotalWidth adds a fixed
 * margin when the speed column is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.ComponentModel;
using BRARIVIA.Localization;
using SyveFen;
using FileHelper = SyveFen.FileHelper;
using Utils.Common.Localization;
using Utils.Common.Logging;
using Utils.Common.Serialization;

namespace BRARIVIA.Platform.Settings.OldSettings.NewTape
{
	/// <summary>
	/// Derives from SyveFen.Settings and overrides its SetAsDefault and ResetDefault to save and
	/// load this type's own XML files.
	/// </summary>
	[DisplayName("Color Settings")]
	[Level(1)]
	[ByteValues(0)]
	public class TapeColorSettings : SyveFen.Settings
	{
		/// <summary>
		/// Backs H1ShowMMColumn and is off by default, so GetTruthTotalWidth adds _mmWidth only
		/// once it has been turned on.
		/// </summary>
		private bool _showMM;

		private Color _aboveAskBelowBelowBidColor = Colors.MidnightBlue;

		/// <summary>
		/// Alpha is byte.MaxValue, so this dark gray is fully opaque.
		/// </summary>
		private Color _headerColor = Color.FromArgb(byte.MaxValue, 42, 42, 42);

		private Color _headerTextColor = Colors.Gray;

		private Color _buyColor = Colors.Lime;

		private Color _sellColor = Colors.Red;

		private Color _betweenColor = Colors.Gray;

		private Color _backGroundColor = Colors.Black;

		/// <summary>
		/// Alternative background: opaque and slightly lighter than the black of _backGroundColor.
		/// </summary>
		private Color _backGroundColor2 = Color.FromArgb(byte.MaxValue, 20, 20, 20);

		private Color _speedColor = Colors.CornflowerBlue;

		/// <summary>
		/// Default size 9; the setter keeps this field above zero.
		/// </summary>
		private double _fontSize = 9.0;

		/// <summary>
		/// Defaults to 0 and is never negative, because the setter clamps at 0.
		/// </summary>
		private int _priceDigits;

		private int _rowHeight = 15;

		private bool _showmillisecinds;

		private bool _showTime = true;

		private bool _showPrice = true;

		private bool _showUpDown = true;

		private bool _showVolume = true;

		private bool _showBidAskPrice = true;

		private bool _showIcebergs = true;

		private bool _showAverage = true;

		private bool _showBuySell = true;

		/// <summary>
		/// Default column widths, used as is by GetTruthTotalWidth; none of their setters applies a
		/// limit.
		/// </summary>
		private int _timeWidth = 60;

		private int _priceWidth = 60;

		private int _mmWidth = 40;

		private int _upDownWidth = 30;

		private int _volumeWidth = 40;

		private int _bidAskWidth = 60;

		private int _icebergsWidth = 40;

		private int _averageWidth = 40;

		private bool _showSpeed = true;

		private int _speedWidth = 8;

		private bool _showLevelI;

		/// <summary>
		/// Default 5000; the property description marks it as milliseconds, and the setter keeps it
		/// at 1 or more.
		/// </summary>
		private int _speedInterval = 5000;

		/// <summary>
		/// Default 20; the property description marks it as seconds, and the setter keeps it at 1
		/// or more.
		/// </summary>
		private int _buySellInterval = 20;

		private int _buySellWidth = 16;

		/// <summary>
		/// Public field rather than a property, so changes to the list raise no OnChangeProperty
		/// call.
		/// </summary>
		public List<string> DisabledMarkets = new List<string>();

		private bool _showBidAskSizes = true;

		[LocalizedCategory(typeof(Strings), "TapeColors")]
		[LocalizedDisplayName(typeof(Strings), "SpeedColor")]
		public Color SpeedColor
		{
			get
			{
				return _speedColor;
			}
			set
			{
				_speedColor = value;
				// Passes an empty name instead of this property's name, as every setter in this
				// class does.
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeColors")]
		[LocalizedDisplayName(typeof(Strings), "HeaderColor")]
		public Color HeaderColor
		{
			get
			{
				return _headerColor;
			}
			set
			{
				_headerColor = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeColors")]
		[LocalizedDisplayName(typeof(Strings), "HeaderTextColor")]
		public Color HeaderTextColor
		{
			get
			{
				return _headerTextColor;
			}
			set
			{
				_headerTextColor = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeColors")]
		[LocalizedDisplayName(typeof(Strings), "AboveAskandBelowBid")]
		public Color AboveAskBelowBid
		{
			get
			{
				return _aboveAskBelowBelowBidColor;
			}
			set
			{
				_aboveAskBelowBelowBidColor = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeColors")]
		[LocalizedDisplayName(typeof(Strings), "BackGround")]
		public Color BackGround
		{
			get
			{
				return _backGroundColor;
			}
			set
			{
				_backGroundColor = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeColors")]
		[LocalizedDisplayName(typeof(Strings), "AlternativeBackGroundColor")]
		public Color BackGround2
		{
			get
			{
				return _backGroundColor2;
			}
			set
			{
				_backGroundColor2 = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeColors")]
		[LocalizedDisplayName(typeof(Strings), "BuyColor")]
		public Color BuyColor
		{
			get
			{
				return _buyColor;
			}
			set
			{
				_buyColor = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeColors")]
		[LocalizedDisplayName(typeof(Strings), "SellColor")]
		public Color SellColor
		{
			get
			{
				return _sellColor;
			}
			set
			{
				_sellColor = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeColors")]
		[LocalizedDisplayName(typeof(Strings), "Betweencolor")]
		public Color BetweenColor
		{
			get
			{
				return _betweenColor;
			}
			set
			{
				_betweenColor = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeFont")]
		[LocalizedDisplayName(typeof(Strings), "FontSize")]
		public double FontSize
		{
			get
			{
				return _fontSize;
			}
			set
			{
				// Zero, negative values and NaN (for which the comparison is false) are dropped
				// without notice, and no change is raised.
				if (value > 0.0)
				{
					_fontSize = value;
					OnChangeProperty(string.Empty);
				}
			}
		}

		/// <summary>
		/// How many digits after decimal point for price
		/// </summary>
		[LocalizedCategory(typeof(Strings), "TapeOtherParameters")]
		[LocalizedDisplayName(typeof(Strings), "PriceDigits")]
		public int PriceDigits
		{
			get
			{
				return _priceDigits;
			}
			set
			{
				// Negative input is stored as 0, so -2 becomes 0.
				_priceDigits = Math.Max(0, value);
				OnChangeProperty(string.Empty);
			}
		}

		/// <summary>
		/// Whether milliseconds should be shown within time
		/// </summary>
		[LocalizedCategory(typeof(Strings), "TapeOtherParameters")]
		[LocalizedDisplayName(typeof(Strings), "ShowMilliseconds")]
		public bool ShowMilliseconds
		{
			get
			{
				return _showmillisecinds;
			}
			set
			{
				_showmillisecinds = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeOtherParameters")]
		[LocalizedDisplayName(typeof(Strings), "RowsHeight")]
		public int RowsHeight
		{
			get
			{
				return _rowHeight;
			}
			set
			{
				// Clamped at 0, so a negative height is stored as 0.
				_rowHeight = Math.Max(0, value);
				OnChangeProperty(string.Empty);
			}
		}

		/// <summary>
		/// Whether previous level I data should be shown
		/// </summary>
		[LocalizedCategory(typeof(Strings), "TapeOtherParameters")]
		[LocalizedDisplayName(typeof(Strings), "ShowPrevL1Data")]
		public bool ShowLevelI
		{
			get
			{
				return _showLevelI;
			}
			set
			{
				_showLevelI = value;
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeOtherParameters")]
		[LocalizedDisplayName(typeof(Strings), "SpeedInterval")]
		[LocalizedDescription(typeof(Strings), "InMilliseconds")]
		public int SpeedInterval
		{
			get
			{
				return _speedInterval;
			}
			set
			{
				// Clamped to at least 1, so 0 or -5 becomes 1.
				_speedInterval = Math.Max(1, value);
				OnChangeProperty(string.Empty);
			}
		}

		[LocalizedCategory(typeof(Strings), "TapeOtherParameters")]
		[LocalizedDisplayName(typeof(Strings), "BuySellInterval")]
		[LocalizedDescription(typeof(Strings), "InSeconds")]
		public int BuySellInterval
		{
			get
			{
				return _buySellInterval;
			}
			set
			{
				// Clamped to at least 1, as SpeedInterval is.
				_buySellInterval = Math.Max(1, value);
				OnChangeProperty(string.Empty);
			}
		}

		/// <summary>
		/// These column flags and the widths below carry no localized category or display name,
		/// unlike the properties above.
		/// </summary>
		public bool AShowTimeColumn
		{
			get
			{
				return _showTime;
			}
			set
			{
				_showTime = value;
				OnChangeProperty(string.Empty);
			}
		}

		public bool BShowPriceColumn
		{
			get
			{
				return _showPrice;
			}
			set
			{
				_showPrice = value;
				OnChangeProperty(string.Empty);
			}
		}

		public bool CShowUpDownColumn
		{
			get
			{
				return _showUpDown;
			}
			set
			{
				_showUpDown = value;
				OnChangeProperty(string.Empty);
			}
		}

		public bool DShowVolumeColumn
		{
			get
			{
				return _showVolume;
			}
			set
			{
				_showVolume = value;
				OnChangeProperty(string.Empty);
			}
		}

		public bool EShowBidAskPriceColumn
		{
			get
			{
				return _showBidAskPrice;
			}
			set
			{
				_showBidAskPrice = value;
				OnChangeProperty(string.Empty);
			}
		}

		public bool FShowBidAskSizesColumn
		{
			get
			{
				return _showBidAskSizes;
			}
			set
			{
				_showBidAskSizes = value;
				OnChangeProperty(string.Empty);
			}
		}

		public bool GShowIcebergsColumn
		{
			get
			{
				return _showIcebergs;
			}
			set
			{
				_showIcebergs = value;
				OnChangeProperty(string.Empty);
			}
		}

		public bool HShowAverageColumn
		{
			get
			{
				return _showAverage;
			}
			set
			{
				_showAverage = value;
				OnChangeProperty(string.Empty);
			}
		}
		/// <summary>
		/// Copied by SetSettings along with the other column flags when settings are copied from
		/// another instance.
		/// </summary>
		public bool H1ShowMMColumn
		{
			get
			{
				return _showMM;
			}
			set
			{
				_showMM = value;
				OnChangeProperty(string.Empty);
			}
		}

		/// <summary>
		/// Besides its own width, this flag also decides the extra 5 that GetTotalWidth adds.
		/// </summary>
		public bool HShowSpeedColumn
		{
			get
			{
				return _showSpeed;
			}
			set
			{
				_showSpeed = value;
				OnChangeProperty(string.Empty);
			}
		}

		public bool IshowBuySell
		{
			get
			{
				return _showBuySell;
			}
			set
			{
				_showBuySell = value;
				OnChangeProperty(string.Empty);
			}
		}

		/// <summary>
		/// Any int is accepted here, including negatives, and GetTruthTotalWidth adds it unchanged.
		/// </summary>
		public int ATimeColumnWidth
		{
			get
			{
				return _timeWidth;
			}
			set
			{
				_timeWidth = value;
				OnChangeProperty(string.Empty);
			}
		}

		public int BPriceColumnWidth
		{
			get
			{
				return _priceWidth;
			}
			set
			{
				_priceWidth = value;
				OnChangeProperty(string.Empty);
			}
		}

		public int CUpDownColumnWidth
		{
			get
			{
				return _upDownWidth;
			}
			set
			{
				_upDownWidth = value;
				OnChangeProperty(string.Empty);
			}
		}

		public int DVolumeColumnWidth
		{
			get
			{
				return _volumeWidth;
			}
			set
			{
				_volumeWidth = value;
				OnChangeProperty(string.Empty);
			}
		}

		public int EBidAskColumnWidth
		{
			get
			{
				return _bidAskWidth;
			}
			set
			{
				_bidAskWidth = value;
				OnChangeProperty(string.Empty);
			}
		}

		public int FIcebergsColumnWidth
		{
			get
			{
				return _icebergsWidth;
			}
			set
			{
				_icebergsWidth = value;
				OnChangeProperty(string.Empty);
			}
		}

		public int GAverageColumnWidth
		{
			get
			{
				return _averageWidth;
			}
			set
			{
				_averageWidth = value;
				OnChangeProperty(string.Empty);
			}
		}
		public int G1MMColumnWidth
		{
			get
			{
				return _mmWidth;
			}
			set
			{
				_mmWidth = value;
				OnChangeProperty(string.Empty);
			}
		}

		public int HSpeedColumnWidth
		{
			get
			{
				return _speedWidth;
			}
			set
			{
				_speedWidth = value;
				OnChangeProperty(string.Empty);
			}
		}

		public int IbuySellWidth
		{
			get
			{
				return _buySellWidth;
			}
			set
			{
				_buySellWidth = value;
				OnChangeProperty(string.Empty);
			}
		}

		public TapeColorSettings()
		{
		}

		/// <summary>
		/// Copies every setting from the given instance. Members assigned straight to backing
		/// fields raise no notification and skip the setters' checks. Members assigned through
		/// properties raise OnChangeProperty once each and pass through the setters, so a source
		/// FontSize of 0 leaves this instance's font size as it was.
		/// </summary>
		public void SetSettings(TapeColorSettings settings)
		{
			if (settings == null)
			{
				// A null source is rejected before any member changes.
				throw new ArgumentNullException("settings");
			}
			_buySellWidth = settings.IbuySellWidth;
			_buySellInterval = settings.BuySellInterval;
			IshowBuySell = settings.IshowBuySell;
			_showSpeed = settings.HShowSpeedColumn;
			_speedWidth = settings.HSpeedColumnWidth;
			_speedColor = settings.SpeedColor;
			_speedInterval = settings.SpeedInterval;
			_timeWidth = settings.ATimeColumnWidth;
			BPriceColumnWidth = settings.BPriceColumnWidth;
			CUpDownColumnWidth = settings.CUpDownColumnWidth;
			DVolumeColumnWidth = settings.DVolumeColumnWidth;
			EBidAskColumnWidth = settings.EBidAskColumnWidth;
			FIcebergsColumnWidth = settings.FIcebergsColumnWidth;
			GAverageColumnWidth = settings.GAverageColumnWidth;
			G1MMColumnWidth = settings.G1MMColumnWidth;
			H1ShowMMColumn = settings.H1ShowMMColumn;
			PriceDigits = settings.PriceDigits;
			ShowMilliseconds = settings.ShowMilliseconds;
			ShowLevelI = settings.ShowLevelI;
			EShowBidAskPriceColumn = settings.EShowBidAskPriceColumn;
			FShowBidAskSizesColumn = settings.FShowBidAskSizesColumn;
			GShowIcebergsColumn = settings.GShowIcebergsColumn;
			HShowAverageColumn = settings.HShowAverageColumn;
			_showTime = settings.AShowTimeColumn;
			_showPrice = settings.BShowPriceColumn;
			CShowUpDownColumn = settings.CShowUpDownColumn;
			DShowVolumeColumn = settings.DShowVolumeColumn;
			AboveAskBelowBid = settings.AboveAskBelowBid;
			HeaderColor = settings.HeaderColor;
			HeaderTextColor = settings.HeaderTextColor;
			RowsHeight = settings.RowsHeight;
			BackGround = settings.BackGround;
			BackGround2 = settings.BackGround2;
			BuyColor = settings.BuyColor;
			SellColor = settings.SellColor;
			BetweenColor = settings.BetweenColor;
			FontSize = settings.FontSize;
			// Assigns the reference, so afterwards both instances hold one and the same list
			// object.
			DisabledMarkets = settings.DisabledMarkets;
		}

		/// <summary>
		/// Loads the saved tape settings from the file written by SetAsDefault. If deserializing
		/// gives null, nothing changes. Any exception from reading or deserializing is logged at
		/// debug level and the current values stay.
		/// </summary>
		public void SetStartingState()
		{
			try
			{
				TapeColorSettings settings = FileHelper.ReadTextFile("obveno_timeandSalesColorSettings.xml", string.Empty).Deserialize<TapeColorSettings>(false);
				if (settings != null)
				{
					SetSettings(settings);
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogDebug(this, ex.Message);
			}
		}

		/// <summary>
		/// Writes this instance to the file that SetStartingState reads, so these values become the
		/// starting state on the next load. Exceptions are logged and not thrown.
		/// </summary>
		public override void SetAsDefault()
		{
			try
			{
				string text = this.Serialize(false);
				FileHelper.WriteTextToFile("obveno_timeandSalesColorSettings.xml", string.Empty, text);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogDebug(this, ex.Message);
			}
		}

		/// <summary>
		/// Reads a separate file, whose name ends in Default, and does not overwrite the
		/// SetAsDefault file. A null result or an exception leaves the current values in place.
		/// </summary>
		public override void ResetDefault()
		{
			try
			{
				TapeColorSettings settings = FileHelper.ReadTextFile("obveno_timeandSalesColorSettingsDefault.xml", string.Empty).Deserialize<TapeColorSettings>(false);
				if (settings != null)
				{
					SetSettings(settings);
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogDebug(this, ex.Message);
			}
		}

		/// <summary>
		/// Sums the widths of the visible columns. With the defaults: time 60, price 60, volume 40,
		/// up/down 30, bid/ask price 2×60 = 120, bid/ask sizes 60, icebergs 40, average 40, speed 8
		/// and buy/sell 16 give 474. The MM column is off by default and adds nothing.
		/// </summary>
		public int GetTruthTotalWidth()
		{
			int totalWidth = 0;
			if (AShowTimeColumn)
			{
				totalWidth += _timeWidth;
			}
			if (BShowPriceColumn)
			{
				totalWidth += _priceWidth;
			}
			if (_showVolume)
			{
				totalWidth += _volumeWidth;
			}
			if (_showUpDown)
			{
				totalWidth += _upDownWidth;
			}
			if (_showBidAskPrice)
			{
				// The bid/ask price flag adds _priceWidth twice; _bidAskWidth is added under the
				// bid/ask sizes flag below.
				totalWidth = totalWidth + _priceWidth + _priceWidth;
			}
			if (_showBidAskSizes)
			{
				// Reads through the property, which returns _bidAskWidth.
				totalWidth += EBidAskColumnWidth;
			}
			if (_showIcebergs)
			{
				totalWidth += _icebergsWidth;
			}
			if (_showAverage)
			{
				totalWidth += _averageWidth;
			}
			if (_showSpeed)
			{
				totalWidth += _speedWidth;
			}
			if (_showBuySell)
			{
				totalWidth += _buySellWidth;
			}
			if (_showMM)
			{
				totalWidth += _mmWidth;
			}
			return totalWidth;
		}

		public int GetTotalWidth()
		{
			// Adds 5 when the speed column is shown, so the defaults give 474 + 5 = 479.
			return GetTruthTotalWidth() + (_showSpeed ? 5 : 0);
		}
	}
}
