using System.Windows.Media;
using BRARIVIA.Platform.ViewModels.SmartTape;

namespace BRARIVIA.Platform.Settings.SmartTape;

/// <summary>
/// Settings for four independent alert slots, kept as parallel fields with suffixes none, 2, 3 and
/// 4 rather than a collection. A change to one slot's shape has to be repeated for all four.
/// </summary>
public class SmartTapeAlertSettings
{
	private SmartTapeAlertType znx;

	private decimal zny;

	private decimal znz;

	private Color zoa;

	private bool zob;

	private bool zoc;

	private string zod;

	private SmartTapeAlertType zoe;

	private decimal zof;

	private decimal zog;

	private Color zoh;

	private bool zoi;

	private bool zoj;

	private string zok;

	private SmartTapeAlertType zol;

	private decimal zom;

	private decimal zon;

	private Color zoo;

	private bool zop;

	private bool zoq;

	private string zor;

	private SmartTapeAlertType zos;

	private decimal zot;

	private decimal zou;

	private Color zov;

	private bool zow;

	private bool zox;

	private string zoy;

	public SmartTapeAlertType AFilterType
	{
		get
		{
			return znx;
		}
		set
		{
			znx = value;
		}
	}

	/// <summary>
	/// Setters store any value. Nothing here requires MinFilter to be at most MaxFilter, or either
	/// to be non-negative, so consumers must handle an inverted or empty range.
	/// </summary>
	public decimal MinFilter
	{
		get
		{
			return zny;
		}
		set
		{
			zny = value;
		}
	}

	public decimal MaxFilter
	{
		get
		{
			return znz;
		}
		set
		{
			znz = value;
		}
	}

	public Color CumTradesColor
	{
		get
		{
			return zoa;
		}
		set
		{
			zoa = value;
		}
	}

	public bool HighlightFullRow
	{
		get
		{
			return zob;
		}
		set
		{
			zob = value;
		}
	}

	public bool XEnableSoundCumTrades
	{
		get
		{
			return zoc;
		}
		set
		{
			zoc = value;
		}
	}

	/// <summary>
	/// This may be null if it is assigned after construction. Playback code should not assume it
	/// holds a path.
	/// </summary>
	public string ZSoundFile
	{
		get
		{
			return zod;
		}
		set
		{
			zod = value;
		}
	}

	public SmartTapeAlertType AFilterType2
	{
		get
		{
			return zoe;
		}
		set
		{
			zoe = value;
		}
	}

	public decimal MinFilter2
	{
		get
		{
			return zof;
		}
		set
		{
			zof = value;
		}
	}

	public decimal MaxFilter2
	{
		get
		{
			return zog;
		}
		set
		{
			zog = value;
		}
	}

	public Color CumTradesColor2
	{
		get
		{
			return zoh;
		}
		set
		{
			zoh = value;
		}
	}

	public bool HighlightFullRow2
	{
		get
		{
			return zoi;
		}
		set
		{
			zoi = value;
		}
	}

	public bool XEnableSoundCumTrades2
	{
		get
		{
			return zoj;
		}
		set
		{
			zoj = value;
		}
	}

	public string ZSoundFile2
	{
		get
		{
			return zok;
		}
		set
		{
			zok = value;
		}
	}

	public SmartTapeAlertType AFilterType3
	{
		get
		{
			return zol;
		}
		set
		{
			zol = value;
		}
	}

	public decimal MinFilter3
	{
		get
		{
			return zom;
		}
		set
		{
			zom = value;
		}
	}

	public decimal MaxFilter3
	{
		get
		{
			return zon;
		}
		set
		{
			zon = value;
		}
	}

	public Color CumTradesColor3
	{
		get
		{
			return zoo;
		}
		set
		{
			zoo = value;
		}
	}

	public bool HighlightFullRow3
	{
		get
		{
			return zop;
		}
		set
		{
			zop = value;
		}
	}

	public bool XEnableSoundCumTrades3
	{
		get
		{
			return zoq;
		}
		set
		{
			zoq = value;
		}
	}

	public string ZSoundFile3
	{
		get
		{
			return zor;
		}
		set
		{
			zor = value;
		}
	}

	public SmartTapeAlertType AFilterType4
	{
		get
		{
			return zos;
		}
		set
		{
			zos = value;
		}
	}

	public decimal MinFilter4
	{
		get
		{
			return zot;
		}
		set
		{
			zot = value;
		}
	}

	public decimal MaxFilter4
	{
		get
		{
			return zou;
		}
		set
		{
			zou = value;
		}
	}

	public Color CumTradesColor4
	{
		get
		{
			return zov;
		}
		set
		{
			zov = value;
		}
	}

	public bool HighlightFullRow4
	{
		get
		{
			return zow;
		}
		set
		{
			zow = value;
		}
	}

	public bool XEnableSoundCumTrades4
	{
		get
		{
			return zox;
		}
		set
		{
			zox = value;
		}
	}

	public string ZSoundFile4
	{
		get
		{
			return zoy;
		}
		set
		{
			zoy = value;
		}
	}

	/// <summary>
	/// Each slot starts with an opaque colour (alpha 255) that differs from the other slots, and
	/// with its sound enabled. The filter type, bounds and full-row highlight are left at their
	/// defaults: the enum's zero value, 0 and false. With both bounds at 0, a slot's size range is
	/// a single point until it is configured.
	/// </summary>
	public SmartTapeAlertSettings()
	{
		CumTradesColor = Color.FromArgb(byte.MaxValue, 44, 44, 96);
		CumTradesColor2 = Color.FromArgb(byte.MaxValue, 80, 88, 45);
		CumTradesColor3 = Color.FromArgb(byte.MaxValue, 108, 60, 90);
		CumTradesColor4 = Color.FromArgb(byte.MaxValue, 57, 99, 90);
		// Each slot gets its own looked-up default sound. Keep each key paired with its slot when
		// reordering these lines.
		ZSoundFile = EmbeddedStringLoader.Lookup2(1805337729);
		XEnableSoundCumTrades = true;
		ZSoundFile2 = EmbeddedStringLoader.Lookup2(1805383509);
		XEnableSoundCumTrades2 = true;
		ZSoundFile3 = EmbeddedStringLoader.Lookup2(1805383462);
		XEnableSoundCumTrades3 = true;
		ZSoundFile4 = EmbeddedStringLoader.Lookup2(1805383475);
		XEnableSoundCumTrades4 = true;
	}
}
