/*
 * Maps between pixel positions and bars or price levels on a price chart, and holds layout
 * rectangles plus mouse and keyboard state. Most read-only properties pass straight through to the
 * shared ChartParameters, so offset, row height and LowerPrice changes made there show up at once.
 * Bar X positions count leftward from RightTop.X minus the cached offset and are memoised by bar
 * number only, so ClearBarsCache has to run after widths, spacing, offset or RightTop change or
 * stale positions are returned. Y positions count rows up from LowerPrice against
 * ChartArea.Height, shifted by the sub-row AdditionalY. The scroll and zoom methods turn
 * auto-scale off and move LowerPrice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Input;
using OBVENO.Indicators;

namespace SyveFen.Chartingg;

public class ChartCoordinates : IChart, IContainer, IMouseLocationInfo,
	IKeyboardInfo, IChartContainer, IChartCoordinatesManager, IClustersCoordinate
{
	public enum FButtonModes
	{
		None = 0,
		EnableAutoScale = 1,
		ResetChartOffset = 2,
		ResetCustomRowHeight = 3
	}

	private readonly ChartParameters _parameters;

	/// <summary>
	/// Memo of X by bar number counted from the last visible bar; guarded by locking on itself in
	/// GetXByBarNumber and ClearBarsCache.
	/// </summary>
	private readonly Dictionary<int, int> _cashedXByBars = new Dictionary<int, int>();

	private readonly IContainer _container = new Container();

	private bool _isMouseLeave = true;

	[Obsolete]
	public int HistLeftX;

	private int _firstBarX = -1;

	public ChartCoordinates(ChartParameters parameters)
	{
		_parameters = parameters;
	}

	public FButtonModes FButtonMode { get; set; }

	public Rectangle FButton { get; set; } = Rectangle.Empty;


	public Rectangle CollapseIndicatorsButton { get; set; } = Rectangle.Empty;


	public Rectangle ScrollToTheStartButton { get; set; } = Rectangle.Empty;


	public Rectangle PriceAxis { get; set; } = Rectangle.Empty;


	public Point RightTop { get; set; }

	public Point RightBottom { get; set; }

	public int FirstBarX
	{
		get
		{
			return _firstBarX;
		}
		set
		{
			_firstBarX = value;
		}
	}

	public int DeafaultOffset
	{
		get
		{
			// Before the region has a width, the setting is used as is.
			if (Width <= 0)
			{
				return _parameters.Settings.PriceOffset;
			}
			// Keeps the offset at least 100 pixels short of the axis; with PriceOffset 300, axis
			// 60 and width 400 this gives 240 instead of 300.
			return Math.Min(_parameters.Settings.PriceOffset, Width - _parameters.RealAxisWidth - 100);
		}
	}

	public int AdditionalY { get; set; }

	public Rectangle ChartArea { get; set; }

	public IContainer ChartContainer => _container;

	public IChart Chart => this;

	public IChartColorsStore ColorsStore => _parameters;

	public IChartCoordinatesManager CoordinatesManager => this;

	public IMouseLocationInfo MouseLocationInfo => this;

	public IKeyboardInfo KeyboardInfo => this;

	public IChartContainer PriceChartContainer => this;

	public int Height
	{
		get
		{
			return ChartContainer.Region.Height;
		}
		set
		{
			((Container)ChartContainer).SetRegion(new Rectangle(0, 0, Width, value));
		}
	}

	public int Width
	{
		get
		{
			return ChartContainer.Region.Width;
		}
		set
		{
			((Container)ChartContainer).SetRegion(new Rectangle(0, 0, value, Height));
		}
	}

	public bool IsMouseLeave
	{
		get
		{
			return _isMouseLeave;
		}
		set
		{
			_isMouseLeave = value;
		}
	}

	public bool IsMovingChartUsingMouse { get; set; }

	public bool IsMouseAboveAnyObject { get; set; }

	public decimal Step => (decimal)_parameters.Step;

	public int ChartScale => _parameters.ChartScale;

	public string StringFormat => _parameters.PriceFormat;

	public string ChartType => _parameters.TimeFrame.Period.ToString();

	public string TimeFrame => _parameters.Period;

	public ChartVisualModes ChartVisualMode => _parameters.BarsType;

	public decimal PriceRowHeight => (decimal)_parameters.RowsHeight;

	public decimal BarsWidth => _parameters.BarsWidth;

	public decimal BarSpacing => _parameters.SpacingBetweenBars;

	/// <summary>
	/// Convert.ToInt32 rounds to nearest (400 / 15 = 26.67 gives 27), and the floor of 1 keeps
	/// callers from dividing by zero.
	/// </summary>
	public int PriceLevelsCount => Math.Max(1, Convert.ToInt32(ChartArea.Height / _parameters.RowsHeight));

	/// <summary>
	/// With RightTop.X 1000, offset 100, width 8 and spacing 2: 900 / 10 - 1 = 89 bars.
	/// </summary>
	public int GetVisibleBarsCount => (int)((decimal)(RightTop.X - _parameters.CachedOffsetX) / (_parameters.BarsWidth + _parameters.SpacingBetweenBars) - decimal.One);

	public int FirstVisibleBarNumber => _parameters.FirstVisibleBar;

	public int LastVisibleBarNumber => _parameters.CachedLastVisibleBarNumber;

	public int TotalBars => _parameters.TotalCandles;

	public decimal DpiY => _parameters.DpiY;

	public decimal DpiX => _parameters.DpiY;

	public string TryGetMinimizedVolumeString(decimal value)
	{
		// The magnitude picks the unit, so negative volumes are shortened too; exactly 1000 is
		// left unshortened.
		decimal magnitude = Math.Abs(value);
		if (_parameters.Settings.MinimizeValues)
		{
			if (magnitude > 1000m)
			{
				if (magnitude < 1000000m)
				{
					return string.Format(_parameters.Settings.VolumeValuesFormat + al.hf(2067423386), value / 1000m);
				}
				return string.Format(_parameters.Settings.VolumeValuesFormat + al.hf(2067423378), value / 1000000m);
			}
		}
		return string.Format(_parameters.Settings.VolumeValuesFormat, value);
	}

	/// <summary>
	/// Prices are stored in ticks, so multiplying by Step gives the real price.
	/// </summary>
	public decimal High => (Convert.ToDecimal(_parameters.HigherPrice) * Step);

	public decimal Low => (Convert.ToDecimal(_parameters.LowerPrice) * Step);

	public Point LastPosition => _parameters.LastMousePosition;

	public decimal PriceBelowMouse => (Convert.ToDecimal(_parameters.CurrentPriceBelowMouse) * Step);

	public int BarBelowMouse => _parameters.CurrentBarBelowMouse;

	public KeyEventArgs PressedKey { get; private set; }

	private void SetPressedKey1(KeyEventArgs arg)
	{
		PressedKey = arg;
	}

	public int GetXByBarInTheVisibleRegion(int bar, bool isStartOfBar = true)
	{
		// The bar is turned into a distance from the last visible bar, as GetXByBarNumber expects;
		// anything not strictly inside 0 to RightTop.X gives -1.
		int x = GetXByBarNumber(_parameters.CachedLastVisibleBarNumber - bar);
		if (x > 0 && x < RightTop.X)
		{
			if (isStartOfBar)
			{
				return x;
			}
			// Middle of the bar: with x 100 and width 7, 101 + 3.5 = 104.5, which Math.Round's
			// default to-even rounding takes to 104.
			return Convert.ToInt32(Math.Round(Convert.ToDouble((decimal)(x + 1) + _parameters.BarsWidth / 2m), 0));
		}
		return -1;
	}

	public int GetXByBarNumber(int barNumber)
	{
		int value;
		lock (_cashedXByBars)
		{
			if (!_cashedXByBars.TryGetValue(barNumber, out value))
			{
				// Bar 0 is the rightmost; with RightTop.X 1000, offset 100, width 8 and spacing 2,
				// bar 0 starts at 890 and bar 3 at 860.
				decimal exactX = (decimal)(RightTop.X - _parameters.CachedOffsetX) - (decimal)(barNumber + 1) * (_parameters.BarsWidth + _parameters.SpacingBetweenBars);
				// Clamping before the int cast stops far-off bars from overflowing.
				exactX = Math.Max(int.MinValue, exactX);
				int clampedX = (int)Math.Min(int.MaxValue, exactX);
				_cashedXByBars.Add(barNumber, value = clampedX);
			}
		}
		return value;
	}

	public int GetMiddleOfBody(int x)
	{
		return (int)(((decimal)(2 * x) + _parameters.BarsWidth) / 2M);
	}

	public int GetYByValue(double value, bool onlyInsideOfChartArea = false)
	{
		// The value is in ticks, and the +0.5 centres it in its row: height 400, LowerPrice 100,
		// rows 10 and value 105 give 400 - 55 = 345.
		double exactY = (double)ChartArea.Height - (value - (double)_parameters.LowerPrice + 0.5) * _parameters.RowsHeight + (double)AdditionalY;
		int y = ((exactY < int.MinValue) ? int.MinValue : ((!(exactY > int.MaxValue)) ? Convert.ToInt32(exactY) : int.MaxValue));
		// Points below the area are pushed to Height + 10 so they fall off-screen.
		if (onlyInsideOfChartArea && y > ChartArea.Height)
		{
			y = Height + 10;
		}
		return y;
	}

	public int GetYByPrice(decimal price, bool isStartOfPriceLevel)
	{
		// The decimal overload converts price to ticks and, unlike the int one, never hides
		// off-area points.
		return GetYByPrice(Convert.ToInt32(price / Step), isStartOfPriceLevel, hideInvisibleElements: false);
	}

	public int GetYByPrice(int price, bool isStartOfPriceLevel)
	{
		return GetYByPrice(price, isStartOfPriceLevel, hideInvisibleElements: true);
	}

	/// <summary>
	/// The Y of the middle of a price level, where the drawing objects put a point set at a price.
	/// </summary>
	public int GetYByPrice(int price)
	{
		return GetYByPrice(price, isStartOfPriceLevel: false);
	}

	public int GetYByPrice(int price, bool isStartOfPriceLevel, bool hideInvisibleElements)
	{
		int rowsAboveLowerPrice = price - _parameters.LowerPrice;
		// Top edge of the row: height 400, LowerPrice 100, row 10 and price 105 give 340; the
		// middle below gives 400 - 50 - 5 = 345.
		double exactY = (double)(ChartArea.Height - (rowsAboveLowerPrice + 1) * _parameters.RowsHeight) + (double)AdditionalY;
		if (!isStartOfPriceLevel)
		{
			exactY = (double)(ChartArea.Height - rowsAboveLowerPrice * _parameters.RowsHeight) - _parameters.RowsHeight / 2.0 + (double)AdditionalY;
		}
		// The cast truncates toward zero.
		int y = (int)exactY;
		if (hideInvisibleElements && y > ChartArea.Height)
		{
			y = Height + 10;
		}
		return y;
	}

	public void ClearBarsCache()
	{
		lock (_cashedXByBars)
		{
			_cashedXByBars.Clear();
		}
	}

	public int GetXByBar(int bar, bool isStartOfBar)
	{
		int x = GetXByBarNumber(_parameters.CachedLastVisibleBarNumber - bar);
		if (!isStartOfBar)
		{
			return Convert.ToInt32(Math.Round(Convert.ToDouble((decimal)(x + 1) + _parameters.BarsWidth / 2m), 0));
		}
		return x;
	}

	/// <summary>
	/// The X of the middle of a bar, where the drawing objects put a point set at a bar.
	/// </summary>
	public int GetXByBar(int bar)
	{
		return GetXByBar(bar, isStartOfBar: false);
	}

	public void SetPressedKey(KeyEventArgs arg)
	{
		SetPressedKey1(arg);
	}

	public Rectangle Region => ChartArea;

	public void ScrollPrice(int ticksCount)
	{
		// A positive count raises LowerPrice, which moves the visible price range up.
		_parameters.IsAutoScaleDisabled = true;
		_parameters.LowerPrice += ticksCount;
	}

	public void ChangeRowsHeight(decimal newHeight)
	{
		double visibleLevels = (double)ChartArea.Height / _parameters.RowsHeight;
		_parameters.IsAutoScaleDisabled = true;
		// Zooming keeps the visible centre in place. With a height of 400 and rows going from 10
		// to 20 pixels, visible levels drop from 40 to 20, so levelShift is -10 and LowerPrice rises by
		// 10. Half the lost rows come off each side.
		int levelShift = (int)(((double)ChartArea.Height / (double)newHeight - visibleLevels) / 2.0);
		_parameters.RowsHeight = (double)newHeight;
		_parameters.IsAutoScaleDisabled = true;
		_parameters.LowerPrice -= levelShift;
	}

	public void MoveChartUpAndDown(int offset)
	{
		_parameters.IsAutoScaleDisabled = true;
		AdditionalY += offset;
		// Pixel drags build up in AdditionalY and whole rows move into LowerPrice; with rows of
		// 10, a 25 pixel drag moves 2 rows and leaves 5 pixels.
		int wholeRows = (int)((double)AdditionalY / _parameters.RowsHeight);
		_parameters.LowerPrice += wholeRows;
		AdditionalY -= (int)((double)wholeRows * _parameters.RowsHeight);
	}

	public void EnableAutoScale()
	{
		// Only clears the flag; the scale itself is left for whatever reads IsAutoScaleDisabled.
		_parameters.IsAutoScaleDisabled = false;
	}
}
