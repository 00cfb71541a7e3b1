/*
 * Carries display defaults for the smart tape: background, buy, sell and level-one colors, row
 * height, font size, digit counts, intervals and visibility switches. Each property passes
 * straight through to its field with no range checks or change notification, and only the
 * constructor sets starting values.
 */
using System.Windows.Media;

namespace BRARIVIA.Platform.Settings.SmartTape;

public class SmartTapeColorSettings
{
	/// <summary>
	/// Nullable, so null is a third state; ShowDoi stays null after construction while ShowBuySell
	/// and BuySellWidth get values.
	/// </summary>
	private bool? _showDoi;

	private bool? _showBuySell;

	private int? _buySellWidth;

	private double _fontSize;

	private Color _speedColor;

	/// <summary>
	/// Never set by the constructor, so both header colors start as default(Color) with all
	/// channels 0, which is fully transparent.
	/// </summary>
	private Color _headerColor;

	private Color _headerTextColor;

	private Color _aboveAskBelowBid;

	private Color _background;

	private Color _background2;

	private Color _buyColor;

	private Color _sellColor;

	private Color _betweenColor;

	private int _priceDigits;

	private int _digitsAfterComma;

	private bool _showMilliseconds;

	private double _rowsHeight;

	private bool _showLevel1;

	/// <summary>
	/// Stays 0 because the constructor never assigns it, unlike BuySellInterval, which gets 20.
	/// </summary>
	private int _speedInterval;

	private int _buySellInterval;

	private bool _showCurrentLevel1;

	private Color _level1Color;

	public bool? ShowDoi
	{
		get
		{
			return _showDoi;
		}
		set
		{
			_showDoi = value;
		}
	}

	public bool? ShowBuySell
	{
		get
		{
			return _showBuySell;
		}
		set
		{
			_showBuySell = value;
		}
	}

	public int? BuySellWidth
	{
		get
		{
			return _buySellWidth;
		}
		set
		{
			_buySellWidth = value;
		}
	}

	public double FontSize
	{
		get
		{
			return _fontSize;
		}
		set
		{
			_fontSize = value;
		}
	}

	public Color SpeedColor
	{
		get
		{
			return _speedColor;
		}
		set
		{
			_speedColor = value;
		}
	}

	public Color HeaderColor
	{
		get
		{
			return _headerColor;
		}
		set
		{
			_headerColor = value;
		}
	}

	public Color HeaderTextColor
	{
		get
		{
			return _headerTextColor;
		}
		set
		{
			_headerTextColor = value;
		}
	}

	public Color AboveAskBelowBid
	{
		get
		{
			return _aboveAskBelowBid;
		}
		set
		{
			_aboveAskBelowBid = value;
		}
	}

	public Color Background
	{
		get
		{
			return _background;
		}
		set
		{
			_background = value;
		}
	}

	public Color Background2
	{
		get
		{
			return _background2;
		}
		set
		{
			_background2 = value;
		}
	}

	public Color BuyColor
	{
		get
		{
			return _buyColor;
		}
		set
		{
			_buyColor = value;
		}
	}

	public Color SellColor
	{
		get
		{
			return _sellColor;
		}
		set
		{
			_sellColor = value;
		}
	}

	public Color BetweenColor
	{
		get
		{
			return _betweenColor;
		}
		set
		{
			_betweenColor = value;
		}
	}

	public int PriceDigits
	{
		get
		{
			return _priceDigits;
		}
		set
		{
			_priceDigits = value;
		}
	}

	public int DigitsAfterComma
	{
		get
		{
			return _digitsAfterComma;
		}
		set
		{
			_digitsAfterComma = value;
		}
	}

	public bool ShowMilliseconds
	{
		get
		{
			return _showMilliseconds;
		}
		set
		{
			_showMilliseconds = value;
		}
	}

	public double RowsHeight
	{
		get
		{
			return _rowsHeight;
		}
		set
		{
			_rowsHeight = value;
		}
	}

	public bool ShowLevel1
	{
		get
		{
			return _showLevel1;
		}
		set
		{
			_showLevel1 = value;
		}
	}

	public int SpeedInterval
	{
		get
		{
			return _speedInterval;
		}
		set
		{
			_speedInterval = value;
		}
	}

	public int BuySellInterval
	{
		get
		{
			return _buySellInterval;
		}
		set
		{
			_buySellInterval = value;
		}
	}

	public bool ShowCurrentLevel1
	{
		get
		{
			return _showCurrentLevel1;
		}
		set
		{
			_showCurrentLevel1 = value;
		}
	}

	public Color Level1Color
	{
		get
		{
			return _level1Color;
		}
		set
		{
			_level1Color = value;
		}
	}

	public SmartTapeColorSettings()
	{
		Background = Color.FromRgb(21, 27, 38);
		// ConvertFromString returns an object that is unboxed to Color; if the looked-up string is
		// not a color format, this throws and construction fails.
		Background2 = (Color)ColorConverter.ConvertFromString(EmbeddedStringLoader.Lookup2(1805383484));
		PriceDigits = 10;
		SpeedColor = Colors.CornflowerBlue;
		// Alpha 125 of 255 makes this about 49% opaque, while the other fixed colors here are
		// fully opaque.
		AboveAskBelowBid = Color.FromArgb(125, 41, 98, byte.MaxValue);
		BuyColor = Color.FromRgb(8, 153, 129);
		SellColor = Color.FromRgb(242, 56, 90);
		// Same RGB values as BuyColor, so the two look identical until one is changed.
		BetweenColor = Color.FromRgb(8, 153, 129);
		BuySellInterval = 20;
		BuySellWidth = 10;
		ShowBuySell = true;
		RowsHeight = 26.0;
		FontSize = 14.0;
		Level1Color = Colors.Gray;
		ShowCurrentLevel1 = true;
		// ShowMilliseconds and ShowLevel1 are not set here and stay false, while ShowCurrentLevel1
		// is turned on.
		DigitsAfterComma = 2;
	}
}
