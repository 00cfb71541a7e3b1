/*
 * Feeds ticks and candles into the histogram's profile builders, keeps them aligned to session,
 * week or month boundaries, and defines the small helper classes that its settings and drawing
 * use. For LastDay, LastWeek and LastMonth, data builds up in colorModeSettings. When a new period
 * starts, CopyProfile moves the finished levels into tpoProfile and empties colorModeSettings. For
 * every other period, data goes straight into tpoProfile, which ResetLevels clears at CurrentDay,
 * CurrentWeek or CurrentMonth boundaries. Most settings handlers hold an Owner and a Setting;
 * their Apply copies the setting's value into one owner field, requests a redraw and raises a
 * property change.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Logging;
using static SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings;

namespace BRARIVIA.Platform.DrawingObjects;

public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement, IExternalChartElement, ICustomTypeDescriptor
{
	/// <summary>
	/// Returns true when any of the TPO mode, initial balance or candle mode options would draw
	/// something; a TPO mode equal to the enum's default value counts as off.
	/// </summary>
	private bool ShowsProfileBars()
	{
		return this.TPOMode != default(TPOModes)
			|| this.ShowInitialBalance
			|| this.CandleMode != CandleModes.None;
	}

	/// <summary>
	/// Adds one tick to the profile that matches profilePeriod. For the Last periods, a tick that
	/// opens a new session, week or month first hands the collected period to tpoProfile, so
	/// tpoProfile shows the completed period while colorModeSettings builds the current one.
	/// </summary>
	private void ProcessTick(Tick tick)
	{
		if ((this.profilePeriod == ProfilePeriods.LastDay) || (this.profilePeriod == ProfilePeriods.LastWeek) || (this.profilePeriod == ProfilePeriods.LastMonth))
		{
			// A candle time in year 1, the year of default(DateTime), is taken to mean the builder
			// has no data yet, so the very first tick also runs CopyProfile before accumulation
			// begins.
			if
				(
				(this.colorModeSettings.GetCandleTime().Year == 1) ||
				((this.profilePeriod == ProfilePeriods.LastDay) && this.GetChartSource().Instrument.IsNewSession(tick.Time, colorModeSettings.GetCandleTime())) ||
				((this.profilePeriod == ProfilePeriods.LastWeek) && this.GetChartSource().Instrument.IsNewWeek(tick.Time, colorModeSettings.GetCandleTime())) ||
				((this.profilePeriod == ProfilePeriods.LastMonth) && this.GetChartSource().Instrument.IsNewMonth(tick.Time, colorModeSettings.GetCandleTime()))
				)
			{
				CopyProfile(this.colorModeSettings, this.tpoProfile);
			}

			// The tick is added after the boundary check, so a tick that opens a new period lands
			// in the emptied builder and not in the profile just handed over.
			this.colorModeSettings.AddPrice(tick.Time, tick.Price);
		}
		else
		{
			// Unlike ProcessCandle, resets here depend on IsFixedMode and have no year-1 check; a
			// period not listed below never resets, and the tick is added either way.
			if(this.IsFixedMode)
			{
				if (this.profilePeriod == ProfilePeriods.CurrentDay)
				{
					if (this.GetChartSource().Instrument.IsNewSession(tick.Time, tpoProfile.GetCandleTime()))
						ResetLevels();
				}
				else if (this.profilePeriod == ProfilePeriods.CurrentMonth)
				{
					if (this.GetChartSource().Instrument.IsNewMonth(tick.Time, tpoProfile.GetCandleTime()))
						ResetLevels();
				}
				else if (this.profilePeriod == ProfilePeriods.CurrentWeek)
				{
					if (this.GetChartSource().Instrument.IsNewWeek(tick.Time, tpoProfile.GetCandleTime()))
						ResetLevels();
				}
			}

			this.tpoProfile.AddPrice(tick.Time, tick.Price);
		}
	}

	/// <summary>
	/// Candle counterpart of ProcessTick. It uses BeginTime for boundary checks and adds the whole
	/// High, Low, Open and Close range in one call, with the same hand-over for the Last periods.
	/// </summary>
	private void ProcessCandle(Candle candle)
	{
		if ((this.profilePeriod == ProfilePeriods.LastDay) || (this.profilePeriod == ProfilePeriods.LastWeek) || (this.profilePeriod == ProfilePeriods.LastMonth) )
		{
			if
				(
				(this.colorModeSettings.GetCandleTime().Year == 1) ||
				((this.profilePeriod == ProfilePeriods.LastDay) && this.GetChartSource().Instrument.IsNewSession(candle.BeginTime, colorModeSettings.GetCandleTime())) ||
				((this.profilePeriod == ProfilePeriods.LastWeek) && this.GetChartSource().Instrument.IsNewWeek(candle.BeginTime, colorModeSettings.GetCandleTime())) ||
				((this.profilePeriod == ProfilePeriods.LastMonth) && this.GetChartSource().Instrument.IsNewMonth(candle.BeginTime, colorModeSettings.GetCandleTime()))
				)
			{
				CopyProfile(this.colorModeSettings, this.tpoProfile);
			}

			this.colorModeSettings.AddPriceRange(candle.BeginTime, candle.High, candle.Low, candle.Open, candle.Close, true, false);
		}
		else
		{
			// Current periods reset whether or not IsFixedMode is set, and a tpoProfile whose
			// candle time is still in year 1 is also reset before its first candle.
			if (this.profilePeriod == ProfilePeriods.CurrentDay)
			{
				if (this.tpoProfile.GetCandleTime().Year == 1 || this.GetChartSource().Instrument.IsNewSession(candle.BeginTime, tpoProfile.GetCandleTime()))
					ResetLevels();
			}
			else if (this.profilePeriod == ProfilePeriods.CurrentMonth)
			{
				if (this.tpoProfile.GetCandleTime().Year == 1 || this.GetChartSource().Instrument.IsNewMonth(candle.BeginTime, tpoProfile.GetCandleTime()))
					ResetLevels();
			}
			else if (this.profilePeriod == ProfilePeriods.CurrentWeek)
			{
				if (this.tpoProfile.GetCandleTime().Year == 1 || this.GetChartSource().Instrument.IsNewWeek(candle.BeginTime, tpoProfile.GetCandleTime()))
					ResetLevels();
			}

			this.tpoProfile.AddPriceRange(candle.BeginTime, candle.High, candle.Low, candle.Open, candle.Close, true, false);
		}
	}

	/// <summary>
	/// Moves the accumulated levels and summary values from destTPO into sourceTPO, then empties
	/// destTPO and copies display settings from sourceTPO back onto it. Both callers pass
	/// (colorModeSettings, tpoProfile), so tpoProfile receives the finished period and
	/// colorModeSettings starts over with the same scale, colors and period settings.
	/// </summary>
	private void CopyProfile(ProfileBuilder destTPO, ProfileBuilder sourceTPO)
	{
		// Resetting first means the copied levels go into a reset builder rather than on top of
		// the previous period's levels.
		sourceTPO.Reset();

		// destTPO's lock is held for the whole loop and sourceTPO's lock is taken once per level
		// inside it; any other code that takes both locks must use the same order to avoid a
		// deadlock.
		lock (destTPO.SyncRoot)
		{
			foreach (KeyValuePair<int, ProfileBuilder.ProfileLevel> profilePrice in destTPO.Levels)
			{
				// Any exception from adding one level is logged and the loop continues with the
				// remaining levels, so one failed entry does not stop the rest of the copy.
				try
				{
					lock (sourceTPO.SyncRoot)
					{
						sourceTPO.Levels.Add(profilePrice.Key, profilePrice.Value);
					}
				}
				catch (Exception ex)
				{
					this.LogError(EmbeddedStringLoader.Lookup(1805321757), ex, true);
				}
			}
		}
		// The summary figures are copied after both locks are released, one setter per value.
		sourceTPO.SetLevelCount(destTPO.GetLevelCount());
		sourceTPO.SetMaxVolume(destTPO.GetMaxVolume());
		sourceTPO.SetTotalVolume(destTPO.GetTotalVolume());
		sourceTPO.SetValueAreaVolume(destTPO.GetValueAreaVolume());
		sourceTPO.SetLow(destTPO.GetLow());
		sourceTPO.Open = destTPO.Open;
		sourceTPO.SetHigh(destTPO.GetHigh());
		sourceTPO.SetClose(destTPO.GetClose());
		sourceTPO.SetMaxPrice(destTPO.GetMaxPrice());
		sourceTPO.SetTickCount(destTPO.GetTickCount());
		sourceTPO.SetMinPrice(destTPO.GetMinPrice());
		sourceTPO.SetPocVolume(destTPO.GetPocVolume());
		// destTPO is reset only after every value has been read from it; moving this line earlier
		// would copy the totals of an emptied builder.
		destTPO.Reset();

		// These settings flow the other way, so the emptied builder keeps the scale, colors,
		// period minutes, POC, VAH and source name of the profile it handed over.
		destTPO.Scale = sourceTPO.Scale;
		destTPO.Colors2 = sourceTPO.Colors2;
		destTPO.SetPeriodMinutes(sourceTPO.GetPeriodMinutes());
		destTPO.SetPoc(sourceTPO.GetPoc());
		destTPO.SetVah(sourceTPO.GetVah());
		destTPO.SetSourceName(sourceTPO.GetSourceName());
	}

	/// <summary>
	/// Removes single-print entries from levels and resets tpoProfile if it is set. ProcessTick and
	/// ProcessCandle call it when a CurrentDay, CurrentWeek or CurrentMonth boundary passes.
	/// </summary>
	private void ResetLevels()
	{
		// The predicate is built once and stored in the static PredicateCache, so later calls
		// reuse it instead of allocating a new delegate each time.
		if (PredicateCache.SinglePrintPredicate == null)
		{
			PredicateCache.SinglePrintPredicate = new Predicate<ProfileLevel>(PredicateCache.Instance.IsSinglePrintFlag);
		}
		this.levels.RemoveAll(PredicateCache.SinglePrintPredicate);
		// The ?. lets this line run before tpoProfile is assigned; levels, by contrast, is
		// dereferenced without a check.
		this.tpoProfile?.Reset();
	}

	/// <summary>
	/// Runs for any kind of change to the levels collection: it rebuilds the candle data through
	/// UpdateCandle and then flags a redraw.
	/// </summary>
	private void OnLevelsChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		this.UpdateCandle();
		this.SetRedrawRequired(true);
	}

	/// <summary>
	/// Binds a FilterBool setting to the owner's gradient flag; Owner and Setting must both be
	/// assigned before Apply is called.
	/// </summary>
	private sealed class FilterChangeContext
	{
		public CustomHistogramm Owner;

		public FilterBool Setting;

		internal void Apply(string name)
		{
			Owner.gradient = Setting.Value;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323406));
		}
	}

	private sealed class TPOPOCDescriptionHandler
	{
		public CustomHistogramm Owner;

		public FilterString Setting;

		internal void Apply(string name)
		{
			// A null setting value becomes an empty string, so this handler never leaves the
			// owner's text field null.
			Owner.pocText = Setting.Value ?? string.Empty;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323785));
		}
	}

	private sealed class InitialBalanceWidthUpdater
	{
		public CustomHistogramm Owner;

		public FilterInt Setting;

		internal void Apply(string name)
		{
			Owner.pendingTickIndex = Setting.Value;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805324199));
		}
	}

	private sealed class LinesColorBinder
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			// To() converts the setting's color value into the form stored in the owner field.
			Owner._linesColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323619));
		}
	}

	private sealed class MaxLevelColorBinder
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner._maxLevelColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323642));
		}
	}

	/// <summary>
	/// Mutable record of bid, ask, volume and delta values. bidCount and askCount start at 1, while
	/// the decimal fields start at zero.
	/// </summary>
	private sealed class CandleProfile
	{
		private decimal bidPrice;

		private decimal askPrice;

		private decimal volumeTotal;

		private decimal delta;

		private decimal totalDelta;

		private int bidCount = 1;

		private int askCount = 1;

		public CandleProfile()
		{
		}

		public decimal Bid
		{
			get
			{
				return bidPrice;
			}
			set
			{
				bidPrice = value;
			}
		}

		public decimal Ask
		{
			get
			{
				return askPrice;
			}
			set
			{
				askPrice = value;
			}
		}

		public decimal Volume
		{
			get
			{
				return volumeTotal;
			}
			set
			{
				volumeTotal = value;
			}
		}

		public int GetBidCount()
		{
			return bidCount;
		}

		public void SetBidCount(int value)
		{
			bidCount = value;
		}

		public int GetAskCount()
		{
			return askCount;
		}

		public void SetAskCount(int value)
		{
			askCount = value;
		}

		public decimal GetDelta()
		{
			return delta;
		}

		public void SetDelta(decimal value)
		{
			delta = value;
		}

		public decimal GetTotalDelta()
		{
			return totalDelta;
		}

		public void SetTotalDelta(decimal value)
		{
			totalDelta = value;
		}
	}

	private sealed class ExtendTPOPocHandler
	{
		public CustomHistogramm Owner;

		public FilterBool Setting;

		internal void Apply(string name)
		{
			// The old flag is read before the new value is written, so UpdateCandle runs only when
			// the level-3 flag actually flips.
			bool changed = Owner.GetLevel3().GetSelected() != Setting.Value;
			Owner.GetLevel3().SetSelected(Setting.Value);
			if (changed)
			{
				Owner.UpdateCandle();
			}
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323328));
		}
	}

	private sealed class BorderColorHandler
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner.closeHighlightColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323893));
		}
	}

	private sealed class CandleWidthUpdater
	{
		public CustomHistogramm Owner;

		public FilterInt Setting;

		internal void Apply(string name)
		{
			Owner.barIndex = Setting.Value;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805324167));
		}
	}

	private sealed class BoolFlagHandler
	{
		public CustomHistogramm Owner;

		public FilterBool Setting;

		internal void Apply(string name)
		{
			Owner.hasSelection = Setting.Value;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805322494));
		}
	}

	private sealed class LabelTextHandler
	{
		public CustomHistogramm Owner;

		public FilterString Setting;

		internal void Apply(string name)
		{
			// Uses the same null-to-empty rule as the POC text handler.
			Owner.labelSuffix = Setting.Value ?? string.Empty;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323651));
		}
	}

	private sealed class ExtendValueAreaBinder
	{
		public CustomHistogramm Owner;

		public FilterBool Setting;

		internal void Apply(string name)
		{
			// Only level 1's old flag decides whether UpdateCandle runs, even though levels 1 and
			// 2 both get the new value; if the two differed beforehand, a change to level 2 alone
			// does not trigger UpdateCandle.
			bool changed = Owner.GetLevel1().GetSelected() != Setting.Value;
			ProfileLevel firstLevel = Owner.GetLevel1();
			ProfileLevel secondLevel = Owner.GetLevel2();
			bool value = Setting.Value;
			secondLevel.SetSelected(value);
			firstLevel.SetSelected(value);
			if (changed)
			{
				Owner.UpdateCandle();
			}
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805325196));
		}
	}

	private sealed class ProfileColorHandler
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner.areaFillColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323821));
		}
	}

	private sealed class PriceContext
	{
		public PriceInfo priceInfo;

		public ChartContext chart;

		/// <summary>
		/// Delegates to the owner's CreateLevel, passing this price info together with the chart's
		/// bounds width and row width.
		/// </summary>
		internal CandleProfile ResolveLevel(int index)
		{
			return chart.owner.CreateLevel(priceInfo, chart.bounds.Width, chart.rowWidth);
		}
	}

	private sealed class ShowMaxLevelValueBinder
	{
		public CustomHistogramm Owner;

		public FilterBool Setting;

		internal void Apply(string name)
		{
			Owner.hasLabels = Setting.Value;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323600));
		}
	}

	private sealed class ValueAreaColorBinder
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner._valueAreaColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323759));
		}
	}

	private sealed class CaptionTextHandler
	{
		public CustomHistogramm Owner;

		public FilterString Setting;

		internal void Apply(string name)
		{
			Owner.maxLevelText = Setting.Value ?? string.Empty;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323535));
		}
	}

	private sealed class ExtendTPOValueAreaHandler
	{
		public CustomHistogramm Owner;

		public FilterBool Setting;

		internal void Apply(string name)
		{
			// As in the value-area binder, level 4 alone decides whether UpdateCandle runs, while
			// levels 4 and 5 both receive the value.
			bool changed = Owner.GetLevel4().GetSelected() != Setting.Value;
			ProfileLevel firstLevel = Owner.GetLevel4();
			ProfileLevel secondLevel = Owner.GetLevel5();
			bool value = Setting.Value;
			secondLevel.SetSelected(value);
			firstLevel.SetSelected(value);
			if (changed)
			{
				Owner.UpdateCandle();
			}
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323353));
		}
	}

	private sealed class AccentColorHandler
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner.bearishColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805322272));
		}
	}

	private sealed class DecimalHandler
	{
		public CustomHistogramm Owner;

		public Filter Setting;

		internal void Apply(string name)
		{
			Owner.minPriceStep = Setting.Value;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805322302));
		}
	}

	private sealed class PocColorHandler
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner.pocColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323861));
		}
	}

	/// <summary>
	/// Batches horizontal runs of same-colored rectangles into single fills. Call Reset before a
	/// batch, then AddRectangle for each rectangle in left-to-right order, then Flush to draw the
	/// last pending run.
	/// </summary>
	private sealed class CalculationState
	{
		private bool pending;

		private Rectangle pendingRect = new Rectangle(0, 0, 0, 0);

		private bool isFirst = true;

		private Color pendingColor = System.Drawing.Color.Empty;

		public void AddRectangle(RenderContext context, Color color, Rectangle rect)
		{
			pending = true;
			if (!isFirst)
			{
				// A new run starts when the color changes or the rectangle begins past the pending
				// one's right edge; touching rectangles merge. Example: with pending X=10 and
				// Width=5 (right edge 15), a same-color rectangle at X=15 with Width=5 merges to
				// Width 20-10=10, while one at X=16 flushes the pending rectangle and becomes the
				// new pending one.
				if (!(color == pendingColor) || rect.X > pendingRect.X + pendingRect.Width)
				{
					context.FillRectangle(pendingColor, pendingRect);
					pendingRect = rect;
					pendingColor = color;
				}
				else
				{
					// Only the width grows; the pending rectangle keeps its first Y and Height, so
					// rectangles that merge are expected to share a row.
					int right = rect.X + rect.Width;
					pendingRect.Width = right - pendingRect.X;
				}
			}
			else
			{
				isFirst = false;
				pendingRect = rect;
				pendingColor = color;
			}
		}

		/// <summary>
		/// Draws the last pending rectangle if any was added since Reset. It does not clear that
		/// state, so a second Flush without a Reset draws the same rectangle again.
		/// </summary>
		public void Flush(RenderContext context)
		{
			if (!pending)
			{
				return;
			}
			context.FillRectangle(pendingColor, pendingRect);
		}

		/// <summary>
		/// Setting isFirst makes the next AddRectangle overwrite the stale pendingRect and
		/// pendingColor instead of comparing against them.
		/// </summary>
		public void Reset()
		{
			isFirst = true;
			pending = false;
		}
	}

	private sealed class ExtendMaximumLevelBinder
	{
		public CustomHistogramm Owner;

		public FilterBool Setting;

		internal void Apply(string name)
		{
			// The level-0 flag is compared before it is overwritten, so UpdateCandle runs only on
			// a real change, while a redraw is requested in every case.
			bool changed = Owner.GetLevel0().GetSelected() != Setting.Value;
			Owner.GetLevel0().SetSelected(Setting.Value);
			if (changed)
			{
				Owner.UpdateCandle();
			}
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805325239));
		}
	}

	private sealed class TPOValueAreTextColorHandler
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner.accentColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323970));
		}
	}

	private sealed class DeltaColorHandler
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner.labelColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805324120));
		}
	}

	private sealed class DecimalSettingHandler
	{
		public CustomHistogramm Owner;

		public Filter Setting;

		internal void Apply(string name)
		{
			Owner.maxPriceStep = Setting.Value;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805322257));
		}
	}

	/// <summary>
	/// Holds one label and its layout. Draw writes the label with the chart's render font and the
	/// owner's text color, so context and its chart must be set before Draw is called.
	/// </summary>
	private sealed class BarRenderState
	{
		public Rectangle bounds;

		public RenderStringFormat format;

		public string label;

		public PriceContext context;

		internal void Draw()
		{
			RenderContext renderContext = context.chart.renderContext;
			renderContext.DrawString(label, context.chart.renderFont, context.chart.owner._textcolor, bounds, format);
		}
	}

	private sealed class SubtitleTextHandler
	{
		public CustomHistogramm Owner;

		public FilterString Setting;

		internal void Apply(string name)
		{
			Owner.extendHighText = Setting.Value ?? string.Empty;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323939));
		}
	}

	private sealed class SubtitleColorHandler
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner.bullishColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805322314));
		}
	}

	/// <summary>
	/// Label entry whose text, color and level are fixed at construction, while the visible,
	/// highlighted, open and selected flags change later; all four flags start false.
	/// </summary>
	private sealed class ProfileBlock
	{
		private readonly string text;

		private readonly Color labelColor;

		private bool visible;

		private bool highlighted;

		private bool open;

		private bool selected;

		private readonly int level;

		public ProfileBlock(string text, Color labelColor, int level)
		{
			this.text = text;
			this.labelColor = labelColor;
			this.level = level;
		}

		public string GetText()
		{
			return text;
		}

		public Color Color
		{
			get
			{
				return labelColor;
			}
		}

		public bool GetVisible()
		{
			return visible;
		}

		public void SetVisible(bool value)
		{
			visible = value;
		}

		public bool GetHighlighted()
		{
			return highlighted;
		}

		public void SetHighlighted(bool value)
		{
			highlighted = value;
		}

		public bool IsOpen
		{
			get
			{
				return open;
			}
			set
			{
				open = value;
			}
		}

		public bool GetSelected()
		{
			return selected;
		}

		public void SetSelected(bool value)
		{
			selected = value;
		}

		public int GetLevel()
		{
			return level;
		}
	}

	private sealed class ExtendSinglePrintsUpdater
	{
		public CustomHistogramm Owner;

		public FilterBool Setting;

		internal void Apply(string name)
		{
			Owner.isValueAreaDrawn = Setting.Value;
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805323935));
		}
	}

	private sealed class ColorFilterScope
	{
		public CustomHistogramm Owner;

		public FilterColor Setting;

		internal void Apply(string name)
		{
			Owner.filteredRectangleColor = Setting.Value.To();
			Owner.SetRedrawRequired(true);
			Owner.OnChangeProperty(EmbeddedStringLoader.Lookup(1805322472));
		}
	}
}
