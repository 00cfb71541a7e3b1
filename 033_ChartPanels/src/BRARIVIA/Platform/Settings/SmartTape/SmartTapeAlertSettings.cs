/*
 * Holds four independent alert slots for the smart tape, each made of a filter type, a decimal
 * lower and upper bound, a highlight color, a full-row highlight flag, a sound switch and a sound
 * file name. The class has no logic of its own: every property reads or writes its backing field
 * unchanged, so any checks on the values fall to the code that uses them. Slot 1 uses unsuffixed
 * names, and slots 2 to 4 repeat the same seven members with a 2, 3 or 4 suffix, so a setting
 * added to one slot must be added to all four to keep them parallel.
 */
using System.Windows.Media;
using BRARIVIA.Platform.ViewModels.SmartTape;

namespace BRARIVIA.Platform.Settings.SmartTape;

public class SmartTapeAlertSettings
{
	/// <summary>
	/// First slot's backing fields; the filter type keeps the enum's default value because the
	/// constructor never sets it.
	/// </summary>
	private SmartTapeAlertType _filterType;

	/// <summary>
	/// Both bounds start at 0 and no setter compares them, so nothing keeps MinFilter at or below
	/// MaxFilter.
	/// </summary>
	private decimal _minFilter;

	private decimal _maxFilter;

	private Color _cumTradesColor;

	private bool _highlightFullRow;

	private bool _enableSoundCumTrades;

	private string _soundFile;

	/// <summary>
	/// Second slot, with the same layout and defaults as the first.
	/// </summary>
	private SmartTapeAlertType _filterType2;

	private decimal _minFilter2;

	private decimal _maxFilter2;

	private Color _cumTradesColor2;

	private bool _highlightFullRow2;

	private bool _enableSoundCumTrades2;

	private string _soundFile2;

	/// <summary>
	/// Third slot, laid out like the first.
	/// </summary>
	private SmartTapeAlertType _filterType3;

	private decimal _minFilter3;

	private decimal _maxFilter3;

	private Color _cumTradesColor3;

	private bool _highlightFullRow3;

	private bool _enableSoundCumTrades3;

	private string _soundFile3;

	/// <summary>
	/// Fourth slot, laid out like the first.
	/// </summary>
	private SmartTapeAlertType _filterType4;

	private decimal _minFilter4;

	private decimal _maxFilter4;

	private Color _cumTradesColor4;

	private bool _highlightFullRow4;

	private bool _enableSoundCumTrades4;

	private string _soundFile4;

	public SmartTapeAlertType AFilterType
	{
		get
		{
			return _filterType;
		}
		set
		{
			_filterType = value;
		}
	}

	public decimal MinFilter
	{
		get
		{
			return _minFilter;
		}
		set
		{
			_minFilter = value;
		}
	}

	public decimal MaxFilter
	{
		get
		{
			return _maxFilter;
		}
		set
		{
			_maxFilter = value;
		}
	}

	public Color CumTradesColor
	{
		get
		{
			return _cumTradesColor;
		}
		set
		{
			_cumTradesColor = value;
		}
	}

	/// <summary>
	/// Starts false in every slot, since the constructor leaves all four full-row flags untouched.
	/// </summary>
	public bool HighlightFullRow
	{
		get
		{
			return _highlightFullRow;
		}
		set
		{
			_highlightFullRow = value;
		}
	}

	public bool XEnableSoundCumTrades
	{
		get
		{
			return _enableSoundCumTrades;
		}
		set
		{
			_enableSoundCumTrades = value;
		}
	}

	/// <summary>
	/// Accepts null or any string without checking; the constructor replaces the field's null
	/// default with a looked-up name.
	/// </summary>
	public string ZSoundFile
	{
		get
		{
			return _soundFile;
		}
		set
		{
			_soundFile = value;
		}
	}

	public SmartTapeAlertType AFilterType2
	{
		get
		{
			return _filterType2;
		}
		set
		{
			_filterType2 = value;
		}
	}

	public decimal MinFilter2
	{
		get
		{
			return _minFilter2;
		}
		set
		{
			_minFilter2 = value;
		}
	}

	public decimal MaxFilter2
	{
		get
		{
			return _maxFilter2;
		}
		set
		{
			_maxFilter2 = value;
		}
	}

	public Color CumTradesColor2
	{
		get
		{
			return _cumTradesColor2;
		}
		set
		{
			_cumTradesColor2 = value;
		}
	}

	public bool HighlightFullRow2
	{
		get
		{
			return _highlightFullRow2;
		}
		set
		{
			_highlightFullRow2 = value;
		}
	}

	public bool XEnableSoundCumTrades2
	{
		get
		{
			return _enableSoundCumTrades2;
		}
		set
		{
			_enableSoundCumTrades2 = value;
		}
	}

	public string ZSoundFile2
	{
		get
		{
			return _soundFile2;
		}
		set
		{
			_soundFile2 = value;
		}
	}

	public SmartTapeAlertType AFilterType3
	{
		get
		{
			return _filterType3;
		}
		set
		{
			_filterType3 = value;
		}
	}

	public decimal MinFilter3
	{
		get
		{
			return _minFilter3;
		}
		set
		{
			_minFilter3 = value;
		}
	}

	public decimal MaxFilter3
	{
		get
		{
			return _maxFilter3;
		}
		set
		{
			_maxFilter3 = value;
		}
	}

	public Color CumTradesColor3
	{
		get
		{
			return _cumTradesColor3;
		}
		set
		{
			_cumTradesColor3 = value;
		}
	}

	public bool HighlightFullRow3
	{
		get
		{
			return _highlightFullRow3;
		}
		set
		{
			_highlightFullRow3 = value;
		}
	}

	public bool XEnableSoundCumTrades3
	{
		get
		{
			return _enableSoundCumTrades3;
		}
		set
		{
			_enableSoundCumTrades3 = value;
		}
	}

	public string ZSoundFile3
	{
		get
		{
			return _soundFile3;
		}
		set
		{
			_soundFile3 = value;
		}
	}

	public SmartTapeAlertType AFilterType4
	{
		get
		{
			return _filterType4;
		}
		set
		{
			_filterType4 = value;
		}
	}

	public decimal MinFilter4
	{
		get
		{
			return _minFilter4;
		}
		set
		{
			_minFilter4 = value;
		}
	}

	public decimal MaxFilter4
	{
		get
		{
			return _maxFilter4;
		}
		set
		{
			_maxFilter4 = value;
		}
	}

	public Color CumTradesColor4
	{
		get
		{
			return _cumTradesColor4;
		}
		set
		{
			_cumTradesColor4 = value;
		}
	}

	public bool HighlightFullRow4
	{
		get
		{
			return _highlightFullRow4;
		}
		set
		{
			_highlightFullRow4 = value;
		}
	}

	public bool XEnableSoundCumTrades4
	{
		get
		{
			return _enableSoundCumTrades4;
		}
		set
		{
			_enableSoundCumTrades4 = value;
		}
	}

	public string ZSoundFile4
	{
		get
		{
			return _soundFile4;
		}
		set
		{
			_soundFile4 = value;
		}
	}

	/// <summary>
	/// Sets only each slot's color, sound switch and sound file; filter types, bounds and full-row
	/// flags keep their default enum, zero or false values.
	/// </summary>
	public SmartTapeAlertSettings()
	{
		// Each slot gets a different fully opaque color (alpha 255); slot 1, for example, is red
		// 44, green 44, blue 96.
		CumTradesColor = Color.FromArgb(byte.MaxValue, 44, 44, 96);
		CumTradesColor2 = Color.FromArgb(byte.MaxValue, 80, 88, 45);
		CumTradesColor3 = Color.FromArgb(byte.MaxValue, 108, 60, 90);
		CumTradesColor4 = Color.FromArgb(byte.MaxValue, 57, 99, 90);
		// Default file names come from EmbeddedStringLoader.Lookup2 with a distinct integer key
		// per slot, and sound is switched on for all four slots.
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
