/*
 * Draws a price histogram (market profile) over a range of candles as a chart object, and
 * recalculates it as ticks arrive or the user drags it. There are two modes: in fixed mode the
 * range is set by two bar positions, and the width and offset are dragged with handles; otherwise
 * the base rectangle handles the range and live ticks are added to the profile. The mouse handlers
 * share state: mouse down records `_pressedElement`, the last mouse point and the press point,
 * mouse move reads them, and mouse up clears them. Every recalculation goes through UpdateCandle,
 * which does nothing while the update lock is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using OBVENO.Indicators;
using OBVENO.Types;
using static SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings;
using VisualMode = SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings.VisualMode;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Localization;

using Color = System.Drawing.Color;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using MouseButtons = System.Windows.Forms.MouseButtons;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace BRARIVIA.Platform.DrawingObjects
{
	[DataContract]
	[ChartKind(1)]
	[MarketKind(0)]
	public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement, IExternalChartElement, ICustomTypeDescriptor
	{
		#region Свойства

		public bool IsOverlay;

		[DataMember]
		public int Clicks;

		[DataMember]
		public Color _color;

		[DataMember]
		public Color _valueAreaColor;

		[DataMember]
		public Color _maxLevelColor;

		[DataMember]
		public Color _textcolor;

		[DataMember]
		public Color _linesColor;

		#region Настройки фильтра

		private FilterString TpoCharsFilter;

		private FilterBool SplitPeriodsFilter;

		private FilterBool ShowTpoPocFilter;

		private FilterColor ProfilePocColorFilter;

		private FilterColor ProfileVahColorFilter;

		private FilterColor ProfileValColorFilter;

		private FilterBool ShowSinglePrintsFilter;

		private FilterColor TpoPocColorFilter;

		private FilterColor TpoVahColorFilter;

		private FilterString InitialBalanceLabelFilter;

		private FilterString ScaleLabelFilter;

		private FilterColor TpoValColorFilter;

		private FilterColor MarkerColorFilter;

		private FilterBool ExtendTpoPocFilter;

		private FilterColor ValueAreaColorFilter2;

		private FilterString CumulativeLabelFilter;

		private FilterColor MaxLevelColorFilter2;

		private FilterBool ExtendValueAreaFilter2;

		private FilterColor LinesColorFilter2;

		private FilterString PeriodLabelFilter;

		private FilterString TimeLabelFilter;

		private FilterBool ShowInitialBalanceFilter;

		private FilterColor TextColorFilter;

		private FilterColor BorderColorFilter;

		private FilterInt TimePeriodFilter;

		private FilterInt ScaleFilter;

		private FilterColor AreaColorFilter;

		private FilterInt InitialBalanceStartFilter;

		private FilterInt initialBalanceWidthFilter;

		private FilterColor CandleColorFilter;

		private FilterInt ProfileOffsetFilter;

		private FilterColor ProfileBorderFilter;

		private FilterColor ProfileFillFilter;

		private Filter CandleModeFilter;

		private Filter DrawingModeFilter;

		private FilterColor CumulativeColorFilter;

		private FilterBool UseFilterToggle;

		private FilterBool CalculateSelectionFilter;

		#endregion

		private bool IsLoaded;

		private Func<int, int> finishBarSelector;

		private ProfileType profileKind;

		private bool extendLines;

		private bool isDrawingLocked;

		private bool isTpoMode;

		private VisualMode visualModeValue;

		private bool gradient;

		private ValueAreaVisualizationTypes valueAreaVisualKind;

		private bool isMaxLevelExtended;

		private FilterBool ExtendMaxLevelFilter;

		private bool isCalculating;

		private decimal minPriceStep;

		private decimal maxPriceStep;

		private bool hasSelection;

		private LevelLabel firstProfileLine;

		private LevelLabel valueAreaHighLabel;

		private LevelLabel valueAreaLowLabel;

		private int firstPeriodIndex;

		private int lastAdditionalY;

		private double firstPriceValue;

		private double lastSecondPrice;

		private decimal customVolume;

		private bool mouseClickPending;

		private Color bidColor;

		private Color askColor;

		private Color cumulativeTextColor;

		private Point lastMousePoint;

		private RenderControlMouseEventArgs mouseDownArgs;

		private int offsetValue;

		private int profileWidthValue;

		private ProfileLocations profileLocation;

		private ProfilePeriods profilePeriod;

		private bool isDirty;

		private Tuple<decimal, PriceInfo> lastPriceInfo;

		private int lastPocPrice;

		private int endCandleIndex;

		private int lastVahAlertBar;

		private int highIndex;

		private double lastPocLevel;

		private Color filteredRectangleColor;

		private bool calculateBasedSelection;

		private int clickCount;

		private Candle profileCandle;

		private bool calculationSlow;

		private int[] valueAreaLevels;

		private MaxLevelType maxLevelKind;

		private int lastProcessedIndex;

		private bool cumulativeValuesVisible;

		private Location anchorLocation;

		private Color bidColor2;

		private Color askColor2;

		private Color areaColorBlended;

		private bool fixedModeFlag;

		private Color areaColorValue;

		private Color borderColorValue;

		private bool hasLabels;

		private bool isInitialized;

		private string maxLevelText;

		private Color finishedLineColor;

		private Color highlightFillColor;

		private string labelPrefix;

		private string labelSuffix;

		private Point pressPoint;

		private bool isPressing;

		private bool isTouched;

		private bool isUpdateLocked;

		private bool showFinishedLabels;

		private int areaOpacityValue;

		private bool indicatorModeFlag;

		private decimal customProportionValue;

		private Action afterRender;

		private Rectangle firstHandleRect;

		private long lastRenderMs;

		private int candleCount;

		private int profileBarWidth;

		private DateTime lastUpdateTime;

		private bool isBusy;

		private long lastLayoutMs;

		private bool isMinVolumeSet;

		private Rectangle periodRectangle;

		private int barHeight;

		private Rectangle renderBounds;

		private bool isDrawingChanged;

		private bool isSelecting;

		private bool customPeriodIsSet;

		private bool isVisibleOnChart;

		private bool isHoverActive;

		private bool isResizeActive;

		private bool isTpoDrawn;

		private bool isPocDrawn;

		private int drawOrder;

		private Color borderColor;

		private CandleModes candleMode;

		private int barIndex;

		private ProfileBuilder colorModeSettings;

		private Color bearishColor;

		private DrawingModes drawingMode;

		private bool isValueAreaDrawn;

		private bool isLabelDrawn;

		private bool isMaxLevelDrawn;

		private Color initialBalanceColor;

		private int pendingTickIndex;

		private int lastTickIndex;

		private CalculationState calculationState;

		private bool isCandleDrawn;

		private bool isSinglePrintDrawn;

		private bool isInitialBalanceDrawn;

		private Color singlePrintColor;

		private bool isCumulativeDrawn;

		private TPOModes tpoMode;

		private ProfileBuilder tpoProfile;

		private Color pocColor;

		private string pocText;

		private Color areaFillColor;

		private Color labelColor;

		private string extendHighText;

		private string extendLowText;

		private Color accentColor;

		private Color bullishColor;

		private Color extendColor;

		/// <summary>
		/// Resolved once per instance from the embedded string table by its numeric key.
		/// </summary>
		private string defaultTitle = EmbeddedStringLoader.Lookup(1805322385);

		private DrawingLayout drawingLayout = new DrawingLayout();

		private Dictionary<int, CandleProfile> candleProfiles = new Dictionary<int, CandleProfile>();

		private ProfileType defaultProfileType = ProfileType.BidAsk;

		private bool needsRedraw = true;

		/// <summary>
		/// These three fields use the same lookup key, so they all start with the same text.
		/// </summary>
		private string pocAlertFile = EmbeddedStringLoader.Lookup(1805322496);

		private string pocLabel = EmbeddedStringLoader.Lookup(1805322496);

		private string vahAlertFile = EmbeddedStringLoader.Lookup(1805322496);

		/// <summary>
		/// Both default to opaque red until changed.
		/// </summary>
		private Color defaultAccentColor = System.Drawing.Color.Red;

		private Color closeHighlightColor = System.Drawing.Color.Red;

		/// <summary>
		/// Holds six levels: profile POC, VAH and VAL, and TPO POC, VAH and VAL. UpdateFinishBars
		/// only changes the POC-type entries.
		/// </summary>
		private List<ProfileLevel> levels = new List<ProfileLevel>()
		{
			new ProfileLevel(ProfileLevel.Types.ProfilePoc),
			new ProfileLevel(ProfileLevel.Types.ProfileVAH),
			new ProfileLevel(ProfileLevel.Types.ProfileVAL),
			new ProfileLevel(ProfileLevel.Types.TPOPOC),
			new ProfileLevel(ProfileLevel.Types.TPOVAH),
			new ProfileLevel(ProfileLevel.Types.TPOVAL)
		};

		/// <summary>
		/// Defaults are applied twice: once before the builders and mode exist, and again after the
		/// mode, folder path and template flag are set.
		/// </summary>
		public CustomHistogramm(ChartViewModel pThread, bool isFixedMode)
			: base(pThread)
		{
			InitializeDefaults(default);
			// The exchange is null when the chart has no instrument yet; OnChartAttached sets it
			// again later.
			tpoProfile = new ProfileBuilder(ChartCore?.Instrument?.CoreExchange);
			calculationState = new CalculationState();

			// The IsFixedMode setter calls UpdateCandle, so a recalculation can run here during
			// construction.
			IsFixedMode = isFixedMode;
			RealtimeMode = false;
			// Fixed and non-fixed instances use different folder paths, taken from the string
			// table.
			folderPath = isFixedMode ? EmbeddedStringLoader.Lookup(1805322723) : EmbeddedStringLoader.Lookup(1805322509);
			if (isFixedMode)
			{
				// The template flag is set only for fixed-mode instances.
				allowSaveToTemplate = true;
			}

			InitializeDefaults(default);
		}

		/// <summary>
		/// Width and Style are constant, at 1 pixel and solid, and are hidden from the property
		/// grid.
		/// </summary>
		[Browsable (false)]
		public int Width {
			get {
				return 1;
			}
		}

		[Browsable (false)]
		public DashStyle Style {
			get {
				return DashStyle.Solid;
			}
		}

		/// <summary>
		/// Returns the decimal part of the last stored price-info pair.
		/// </summary>
		[Browsable (false)]
		public decimal MaxVolume {
			get => lastPriceInfo.Item1;
		}

		/// <summary>
		/// needsRedraw starts as true, so the first render draws even before any change.
		/// </summary>
		private bool GetRedrawRequired() => needsRedraw;

		private void SetRedrawRequired(bool value) => needsRedraw = value;

		/// <summary>
		/// While this flag is set, UpdateCandle skips both the recalculation and the redraw
		/// request.
		/// </summary>
		private bool IsUpdateLocked() => isUpdateLocked;

		private void SetUpdateLocked(bool value) => isUpdateLocked = value;

		[DataMember]
		[Browsable (false)]
		public bool ShowLabelsOfFinishedLines
		{
			get => showFinishedLabels;
			set => showFinishedLabels = value;
		}

		[Browsable (false)]
		[DataMember]
		[Display (ResourceType = typeof (Strings), Name = "AreaTransparency")]
		public override int AreaOpacility
		{
			get => areaOpacityValue;
			set => areaOpacityValue = value;
		}

		[DataMember]
		[Browsable (false)]
		[Display (ResourceType = typeof (Strings), GroupName = "CumulativeValues", Name = "ShowCumulativeValues")]
		public bool ShowCumulativeVaues
		{
			get
			{
				// Reads the flag as is; the setter also changes the location.
				return cumulativeValuesVisible;
			}
			set
			{
				cumulativeValuesVisible = value;
				// Turning the values off forces the location to Hide. Turning them back on does
				// not restore the old location.
				if (!value)
				{
					CumulativeVauesLocation = Location.Hide;
				}
				SetRedrawRequired(true);
			}
		}

		[DataMember]
		[Browsable (false)]
		public bool IsFixedMode
		{
			get
			{
				// Holds the mode flag; the setter also recalculates.
				return fixedModeFlag;
			}
			set
			{
				// Changing the mode recalculates at once through UpdateCandle, unless the update
				// lock is set.
				fixedModeFlag = value;
				UpdateCandle ();
			}
		}

		[Browsable (false)]
		public bool IndicatorMode
		{
			get => indicatorModeFlag;
			set => indicatorModeFlag = value;
		}

		[DataMember]
		[Browsable (false)]
		public int Offset {
			get => offsetValue;
			// Negative values are clamped to zero, so -5 becomes 0. Unlike ProfileWidth, this
			// setter does not request a redraw.
			set { offsetValue = Math.Max (0, value); }
		}

		[DataMember]
		[Browsable (false)]
		public int ProfileWidth { 
			get {
				return profileWidthValue;
			}
			set {
				// Clamped at zero; a drag that would make the width negative leaves it at 0.
				profileWidthValue = Math.Max (0, value);
				SetRedrawRequired(true);
			}
		}

		[Browsable (false)]
		public decimal CustomProportion
		{
			get => customProportionValue;
			set => customProportionValue = value;
		}

		[Browsable (false)]
		[DataMember]
		public Color _areaColor { 
			// Keeps the raw colour as given; the blended field holds the result of
			// RemoveTransparency.
			get => areaColorValue;
			set { areaColorValue = value;
				areaColorBlended = value.RemoveTransparency();
				// A fully transparent colour (A == 0) turns the blended colour into LightBlue,
				// while areaColorValue keeps the transparent value.
				if (value.A == 0)
					areaColorBlended = System.Drawing.Color.LightBlue;
				SetRedrawRequired(true);
			}
		}

		[Browsable (false)]
		[DataMember]
		public Color _borderColor {
			get {
				return borderColorValue;
			}
			set {
				borderColorValue = value;
				// This replaces the raw value stored just above, so the getter returns only the
				// processed colour or LightBlue, never the input itself.
				borderColorValue = value.RemoveTransparency();
				if (value.A == 0)
					borderColorValue = System.Drawing.Color.LightBlue;
				SetRedrawRequired(true);
			}
		}
		#endregion

		#region Обработчики событий

		public override void OnTickUpdate (List<Tick> ticks)
		{
			// Tick delivery is handed straight to OnTicks.
			OnTicks (ticks);
		}

		public override void OnChartAttached (ChartViewModel chartCore)
		{
			base.OnChartAttached (chartCore); 

			// Both builders must get the instrument's exchange before the recalculation that
			// follows, so it uses the attached chart.
			tpoProfile.SetExchange (ChartCore?.Instrument?.CoreExchange);
			colorModeSettings.SetExchange (ChartCore?.Instrument?.CoreExchange);
			UpdateCandle ();
		}

		#endregion

		public void UpdateCandle ()
		{
			// CreateCopy sets this lock so that each property it copies does not trigger its own
			// recalculation.
			if (IsUpdateLocked ()) {
				return;
			}

			RecalculateProfile ();
			SetRedrawRequired (true);
		}

		public bool CheckTouchOfLine ()
		{
			// Returns the result of AllItemsResolved as is.
			return AllItemsResolved ();
		}

		public void AddTick (List<Tick> ticks)
		{
			Tick lastTick = default;

			// In fixed mode the profile covers a chosen range, so live ticks are ignored.
			if (IsFixedMode)
			{
				return;
			}

			foreach (Tick tick in ticks)
			{
				lastTick = tick;
				// Every tick goes into the candle profile. Only when ShowsProfileBars is true does
				// it also go into the TPO profile, keyed by the begin time of the last chart
				// candle.
				profileCandle.CalculateTick (lastTick);

				if (!ShowsProfileBars ())
				{
					continue;
				}

				tpoProfile.AddPrice (GetChartSource ().Candles.LastCandle.BeginTime, lastTick.Price);
			}

			// The value area is worked out once after the whole batch, not per tick, and only when
			// it is going to be shown.
			if (ValueAreaVisualType != ValueAreaVisualizationTypes.None)
			{
				valueAreaLevels = profileCandle.GetValueArea ();
			}

			UpdateItemPositions ();
			SetRedrawRequired (true);
		}

		public override void Delete ()
		{
			// Unsubscribes RefreshFixedPeriod from candle updates only when an instrument is
			// reachable, then clears the stored candle profiles in any case.
			if (ChartCore?.Engine?.Instrument != null)
			{
				ChartCore.Engine.Instrument.RemoveCandleUpdated (RefreshFixedPeriod);
			}

			candleProfiles.Clear ();
		}

		public override string ToString()
		{
			// The display text depends only on the mode; both strings come from the string table.
			if (IsFixedMode)
				return EmbeddedStringLoader.Lookup(1805322705);
			else
				return EmbeddedStringLoader.Lookup(1805322746);
		}

		#region ICloneble

		public override DrawingObject CreateCopy ()
		{
            try
            {
				var result = (CustomHistogramm)CreateNewInstance();
				// The lock stays on while CopyFrom and the property copies run. After unlocking,
				// OnChartAttached does a single recalculation with all settings in place.
				result.SetUpdateLocked(true);
				result.CopyFrom(this);
				result.Pressed = Pressed;
				result.allowSaveToTemplate = allowSaveToTemplate;
				result.ResetDrawingLayers();
				result.AttachToChart(ChartCore);

				// These settings are copied after the copy is attached to the chart, so setters
				// that depend on the chart can use it.
				result.ProfileLocation = ProfileLocation;
				result.VisualizationMode = VisualizationMode;
				result.UseApproximationAlert = UseApproximationAlert;
				result.MaxLeveltype = MaxLeveltype;
				result.ValueAreaVisualType = ValueAreaVisualType;
				result.ShowTPOPoc = ShowTPOPoc;
				result.ShowSinglePrints = ShowSinglePrints;
				result.ShowInitialBalance = ShowInitialBalance;
				result.CandleMode = CandleMode;
				result.UseFilter = UseFilter;
				result.ExtendMaximumLevel = ExtendMaximumLevel;
				result.ExtendValueArea = ExtendValueArea;
				result.TPOChars = TPOChars;
				result.Scale = Scale;
				result.MarkerLetters = MarkerLetters;
				result.TPOColorMode = TPOColorMode;
				result.Colors = Colors;
				result.TimePeriod = TimePeriod;
				result.ExtendTPOPoc = ExtendTPOPoc;
				result.ValueAreaVisualMode = ValueAreaVisualMode;
				result.ExtendTPOValueArea = ExtendTPOValueArea;
				result.InitialBalanceStartPeriod = InitialBalanceStartPeriod;
				result.InitialBalanceRange = InitialBalanceRange;

				result.SetUpdateLocked(false);
				result.OnChartAttached(ChartCore);
				result.IsUnderCursor = false;
				// The drag start values are copied last, so the copy continues any drag in
				// progress from the same price and candle.
				result.dragStartPrice = dragStartPrice;
				result.dragStartCandle = dragStartCandle;

				return result;
			}
            catch (Exception ex)
            {
                // On any failure the exception goes to the console. A fresh instance on the same
                // chart and mode is returned instead, without the copied settings.
                Console.WriteLine (ex);
            }

			return new CustomHistogramm(ChartCore, IsFixedMode);
		}
		#endregion

		public void UpdateFinishBars (Func<int, int> nearestCandleFunc)
		{
			// The selector is kept for later use. Each POC level then maps its stored value to a
			// candle position. For example, if the selector returns 37, the level stores 37 and is
			// flagged; a result of -1 leaves the level unchanged.
			finishBarSelector = nearestCandleFunc;
			foreach (var line in levels.Where (o => o.IsPocType ()))
			{
				int pos = nearestCandleFunc (line.GetVolume ());
				if (pos != -1)
				{
					line.SetVolume (pos);
					line.SetFlagged (true);
				}
			}
		}

		public bool TrySplitPeriod (int x, int y)
		{
			// A zero width means no render bounds have been laid out yet, so no hit is possible.
			if (renderBounds.Width == 0)
			{
				return false;
			}

			// The edges count as inside. With X = 10 and Width = 100, a click at x = 110 still
			// toggles SplitPeriods.
			if (y >= renderBounds.Y && y <= renderBounds.Y + renderBounds.Height && x >= renderBounds.X && x <= renderBounds.X + renderBounds.Width)
			{
				SplitPeriods = !SplitPeriods;
				return true;
			}

			return false;
		}

		public override bool ProcessMouseClick (RenderControlMouseEventArgs e)
		{
			// The pending flag is set before the base check, so it is set even when the base
			// rejects the click.
			mouseClickPending = true;

			if (!base.ProcessMouseClick (e))
			{
				return false;
			}

			if (isDirty)
			{
				isDirty = false;

				// The counter is set to 100 only if it was 0, so a count already running is kept.
				if (clickCount == 0)
				{
					clickCount = 100;
				}
			}

			// Every accepted click recalculates the profile.
			UpdateCandle ();
			return true;
		}

		public override bool ProcessMouseMove (RenderControlMouseEventArgs e)
		{
			var oldMouseOver = MouseOver;
			// The old hover state is kept so the final branches can report whether it changed.
			MouseOver = IsDoubleClickHandled(e);
			var oldFirstPos = FirstPos;
			var oldSecondPos = SecondPos;

			if (IsFixedMode)
			{
				IsUnderCursor = false;
				if (_pressedElement == Selection.FirstPosRect || _pressedElement == Selection.SecondPosRect)
				{
					if (_pressedElement == Selection.FirstPosRect)
					{
						// Dragging a position handle snaps that end to the candle under the cursor
						// and stores that bar's time.
						FirstPos = GetChartParameters().CurrentCandle;
						_firstTime = GetBarTime(FirstPos, false);
					}
					else if (_pressedElement == Selection.SecondPosRect)
					{
						SecondPos = GetChartParameters().CurrentCandle;
						_secondTime = GetBarTime(SecondPos, false);
						// Realtime mode follows the second end. With 500 candles, SecondPos 499
						// (the last index) turns it on and 498 turns it off.
						RealtimeMode = SecondPos >= ChartCore.Engine.Candles.Count - 1;
					}

					_lastScale = GetChartParameters().ChartScale;

                    // Recalculates only when an end actually moved to another bar, not on every
                    // pixel of movement.
                    if (oldFirstPos != FirstPos || oldSecondPos != SecondPos)
                    {
						ResetState ();
						UpdateCandle ();
					}

					return true;
				}
				else if (_pressedElement != Selection.Line && _pressedElement != Selection.NONE)
				{
					// FirstRect and ThirdRect use a factor of -1, so dragging them left widens the
					// profile. A move from x = 200 to x = 190 adds 10 to ProfileWidth.
					var propWidth = _pressedElement == Selection.FirstRect || _pressedElement == Selection.ThirdRect ? -1 : 1;

					var shiftWidth = e.Location.X - lastMousePoint.X;
					ProfileWidth += shiftWidth * propWidth;
					lastMousePoint = e.Location;

					return true;
				}
				else if (_pressedElement == Selection.Line)
				{
					// A drag on the body first tries to finish creation. If that succeeds, the
					// press is released.
					if (TryFinishCreation(e))
					{
						_pressedElement = Selection.NONE;
						return true;
					}

					var shiftDist = e.Location.X - lastMousePoint.X;
					// Left profiles move with the mouse and right profiles move against it. Moving
					// 15 px right on a right profile subtracts 15, and the result is clamped at 0.
					Offset = Offset + shiftDist * (ProfileLocation == ProfileLocations.Left ? 1 : -1);
					lastMousePoint = e.Location;
					return true;
				}
                else
                {
					// With no element pressed, the method reports only whether the hover state
					// changed.
					return !(oldMouseOver == MouseOver);
                }
			}
			else
			{
				var oldFirstPrice = FirstPrice;
				var oldSecondPrice = SecondPrice;

				// In non-fixed mode the base class moves the rectangle; only its result decides
				// what happens next.
				if (!base.ProcessMouseMove (e))
				{
					return !(oldMouseOver == MouseOver);
				}

				_lastScale = GetChartParameters().ChartScale;

				// When the calculation is slow, recalculation is left to mouse up, which checks
				// whether the pointer moved since the press.
				if (!calculationSlow)
				{
                    if (oldFirstPos != FirstPos || oldSecondPos != SecondPos)
                    {
						ResetState ();
						UpdateCandle ();
					}
					else if (CalculateBasedSelection)
					{
						// Price changes count only when the calculation is based on the selection;
						// otherwise only bar changes recalculate.
						if (oldFirstPrice != FirstPrice || oldSecondPrice != SecondPrice)
                        {
							ResetState ();
							UpdateCandle ();
						}
					}
				}

				return true;
			}
		}

		public override bool ProcessMouseDown (RenderControlMouseEventArgs e)
		{
			if (IsFixedMode)
			{
				// In fixed mode only the left button starts a press.
				if (e.Button != MouseButtons.Left)
				{
					return false;
				}

				mouseDownArgs = e;
				// Handles are hit-tested only when the object is already selected; an unselected
				// object just takes the press.
				if (IsDoubleClickHandled (e))
				{
					if (Selected)
					{
						// A press while a key is held and being processed starts creation mode.
						if (GetChartContext ().GetPressedKey () != null && GetChartContext ().GetIsKeyProcessing ())
						{
							isCreating = true;
						}

						_pressedElement = GetSelection (e.Location);

						// Side handles on the side where the profile is anchored are disabled.
						// Left profiles ignore FirstRect and ThirdRect; right profiles ignore
						// SecondRect and FourthRect.
						if (ProfileLocation == ProfileLocations.Left)
						{
							if (_pressedElement == Selection.FirstRect || _pressedElement == Selection.ThirdRect)
							{
								_pressedElement = Selection.NONE;
							}
						}
						else if (ProfileLocation == ProfileLocations.Right)
						{
							if (_pressedElement == Selection.SecondRect || _pressedElement == Selection.FourthRect)
							{
								_pressedElement = Selection.NONE;
							}
						}

						// Width and offset drags in ProcessMouseMove measure movement from this
						// point.
						lastMousePoint = e.Location;
					}
				}

				// A hit on the object claims the press even when no handle was picked.
				if (IsDoubleClickHandled (e))
				{
					return true;
				}

				return _pressedElement != Selection.NONE;
			}
			else
			{
				// In non-fixed mode the press point is recorded so mouse up can tell a drag from a
				// click.
				pressPoint = e.Location;
				return base.ProcessMouseDown (e);
			}
		}

		public override bool ProcessMouseUp (RenderControlMouseEventArgs e)
		{
			// Any object created during this gesture gets the mouse up first and is then released.
			lastCreated?.ProcessMouseUp(e);
			lastCreated = null;

			var result = false;

			if (IsFixedMode)
			{
				// The result shows whether a handle was being dragged; the press is cleared either
				// way.
				result = _pressedElement != Selection.NONE;
				_pressedElement = Selection.NONE;

				if (e.Button == MouseButtons.Left)
				{
					// A release at the exact pixel of the press, on the object, counts as a click.
					// It toggles selection and returns before the base handler runs.
					if (mouseDownArgs != null && mouseDownArgs.X == e.X && mouseDownArgs.Y == e.Y)
					{
						if (IsDoubleClickHandled (e))
						{
							Selected = !Selected;
							return true;
						}
					}
				}
			}

			if (base.ProcessMouseUp(e))
			{
				result = true;
			}

			// When the calculation is slow, the recalculation skipped during moves runs once here,
			// only if the pointer ended away from the press point.
			if (result && calculationSlow)
			{
				if (pressPoint.X != e.Location.X || pressPoint.Y != e.Location.Y)
				{
					UpdateCandle ();
				}
			}

			return result;
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes ()
		{
			// Passing true as the noCustomTypeDesc argument makes TypeDescriptor use default
			// reflection instead of calling back into this descriptor. The same applies to each
			// member below.
			return TypeDescriptor.GetAttributes (this, true);
		}

		string ICustomTypeDescriptor.GetClassName ()
		{
			return TypeDescriptor.GetClassName (this, true);
		}

		string ICustomTypeDescriptor.GetComponentName ()
		{
			return TypeDescriptor.GetComponentName (this, true);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter ()
		{
			return TypeDescriptor.GetConverter (this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent ()
		{
			return TypeDescriptor.GetDefaultEvent (this, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty ()
		{
			return TypeDescriptor.GetDefaultProperty (this, true);
		}

		object ICustomTypeDescriptor.GetEditor (System.Type editorBaseType)
		{
			return TypeDescriptor.GetEditor (this, editorBaseType, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents (System.Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents (this, attributes, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents ()
		{
			return TypeDescriptor.GetEvents (this, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties (System.Attribute[] attributes)
		{
			// The attribute filter is ignored, and the parameterless overload's result is
			// returned.
			return ((ICustomTypeDescriptor) this).GetProperties ();
		}
	}
}
