/*
 * Holds the display defaults shared by news views: how many items to keep, how often to refresh,
 * and the font to draw with. The constructor fills every property, so a new instance is usable
 * without further setup, and the setters accept any value without checks.
 */
using System;
using System.Drawing;
using System.Drawing.Text;

namespace BRARIVIA.Platform.Settings.Common;

public class CommonNewsSettings
{
	private int _maximumCount;

	private TimeSpan _intervalRefresh;

	private string _fontFamily;

	private float _fontSize;

	private FontStyle _fontStyle;

	public int MaximumCount
	{
		get
		{
			return _maximumCount;
		}
		set
		{
			_maximumCount = value;
		}
	}

	public TimeSpan IntervalRefresh
	{
		get
		{
			return _intervalRefresh;
		}
		set
		{
			_intervalRefresh = value;
		}
	}

	public string FontFamily
	{
		get
		{
			return _fontFamily;
		}
		set
		{
			_fontFamily = value;
		}
	}

	public float FontSize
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

	public FontStyle FontStyle
	{
		get
		{
			return _fontStyle;
		}
		set
		{
			_fontStyle = value;
		}
	}

	public CommonNewsSettings()
	{
		GenericFontFamilies fontFamilyName = GenericFontFamilies.Serif;
		MaximumCount = 1000;
		IntervalRefresh = TimeSpan.FromHours(1.0);
		// Enum ToString yields the member name, so FontFamily holds the generic family name
		// "Serif" rather than a concrete installed font name.
		FontFamily = fontFamilyName.ToString();
		FontSize = 14f;
		FontStyle = FontStyle.Regular;
	}
}
