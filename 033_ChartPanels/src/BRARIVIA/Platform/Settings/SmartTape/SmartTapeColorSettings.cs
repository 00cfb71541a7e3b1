using System.Windows.Media;

namespace BRARIVIA.Platform.Settings.SmartTape;

/// <summary>
/// Display settings for the tape. Members not set in the constructor keep the CLR default: false,
/// 0, or an all-zero Color, which is fully transparent.
/// </summary>
public class SmartTapeColorSettings
{
	private bool? zoz;

	private bool? zpa;

	private int? zpb;

	private double zpc;

	private Color zpd;

	private Color zpe;

	private Color zpf;

	private Color zpg;

	private Color zph;

	private Color zpi;

	private Color zpj;

	private Color zpk;

	private Color zpl;

	private int zpm;

	private int zpn;

	private bool zpo;

	private double zpp;

	private bool zpq;

	private int zpr;

	private int zps;

	private bool zpt;

	private Color zpu;

	/// <summary>
	/// Nullable so an unset value (null) can be told apart from an explicit false. This one is
	/// never set here, so it starts as null.
	/// </summary>
	public bool? ShowDoi
	{
		get
		{
			return zoz;
		}
		set
		{
			zoz = value;
		}
	}

	public bool? ShowBuySell
	{
		get
		{
			return zpa;
		}
		set
		{
			zpa = value;
		}
	}

	public int? BuySellWidth
	{
		get
		{
			return zpb;
		}
		set
		{
			zpb = value;
		}
	}

	public double FontSize
	{
		get
		{
			return zpc;
		}
		set
		{
			zpc = value;
		}
	}

	public Color SpeedColor
	{
		get
		{
			return zpd;
		}
		set
		{
			zpd = value;
		}
	}

	public Color HeaderColor
	{
		get
		{
			return zpe;
		}
		set
		{
			zpe = value;
		}
	}

	public Color HeaderTextColor
	{
		get
		{
			return zpf;
		}
		set
		{
			zpf = value;
		}
	}

	public Color AboveAskBelowBid
	{
		get
		{
			return zpg;
		}
		set
		{
			zpg = value;
		}
	}

	public Color Background
	{
		get
		{
			return zph;
		}
		set
		{
			zph = value;
		}
	}

	public Color Background2
	{
		get
		{
			return zpi;
		}
		set
		{
			zpi = value;
		}
	}

	public Color BuyColor
	{
		get
		{
			return zpj;
		}
		set
		{
			zpj = value;
		}
	}

	public Color SellColor
	{
		get
		{
			return zpk;
		}
		set
		{
			zpk = value;
		}
	}

	public Color BetweenColor
	{
		get
		{
			return zpl;
		}
		set
		{
			zpl = value;
		}
	}

	public int PriceDigits
	{
		get
		{
			return zpm;
		}
		set
		{
			zpm = value;
		}
	}

	public int DigitsAfterComma
	{
		get
		{
			return zpn;
		}
		set
		{
			zpn = value;
		}
	}

	public bool ShowMilliseconds
	{
		get
		{
			return zpo;
		}
		set
		{
			zpo = value;
		}
	}

	public double RowsHeight
	{
		get
		{
			return zpp;
		}
		set
		{
			zpp = value;
		}
	}

	public bool ShowLevel1
	{
		get
		{
			return zpq;
		}
		set
		{
			zpq = value;
		}
	}

	public int SpeedInterval
	{
		get
		{
			return zpr;
		}
		set
		{
			zpr = value;
		}
	}

	public int BuySellInterval
	{
		get
		{
			return zps;
		}
		set
		{
			zps = value;
		}
	}

	public bool ShowCurrentLevel1
	{
		get
		{
			return zpt;
		}
		set
		{
			zpt = value;
		}
	}

	public Color Level1Color
	{
		get
		{
			return zpu;
		}
		set
		{
			zpu = value;
		}
	}

	public SmartTapeColorSettings()
	{
		Background = Color.FromRgb(21, 27, 38);
		// ColorConverter throws if the looked-up string cannot be parsed. The cast assumes the
		// converter returns a Color.
		Background2 = (Color)ColorConverter.ConvertFromString(EmbeddedStringLoader.Lookup2(1805383484));
		PriceDigits = 10;
		SpeedColor = Colors.CornflowerBlue;
		// Alpha 125 of 255 makes this fill about 49% opaque, so the row beneath stays visible.
		AboveAskBelowBid = Color.FromArgb(125, 41, 98, byte.MaxValue);
		BuyColor = Color.FromRgb(8, 153, 129);
		SellColor = Color.FromRgb(242, 56, 90);
		// This starts identical to BuyColor, so in-between trades look like buys until a user
		// changes it.
		BetweenColor = Color.FromRgb(8, 153, 129);
		BuySellInterval = 20;
		BuySellWidth = 10;
		ShowBuySell = true;
		RowsHeight = 26.0;
		FontSize = 14.0;
		Level1Color = Colors.Gray;
		ShowCurrentLevel1 = true;
		DigitsAfterComma = 2;
	}
}
