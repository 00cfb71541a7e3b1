/*
 * Supplies the property-grid view, cloning, candle-update hookup, mouse hit-testing and
 * serialization defaults of a chart profile drawing object. InitializeDefaults is the
 * OnDeserializing hook, so every default it sets is in place before stored values are read, and
 * any value the stream carries overwrites it. RestoreHighlightFilters runs after loading and
 * rebuilds the two highlight filters where needed. ResetDrawingLayers runs first inside
 * InitializeDefaults, so the layout, profile builders, per-candle dictionary and level list exist
 * before the later assignments touch them.
 */
using OBVENO.Indicators;

namespace BRARIVIA.Platform.DrawingObjects
{
	public sealed partial class CustomHistogramm : RectangleObj, BRARIVIA.Controls.Chart.IMarketProfilesElement, BRARIVIA.Controls.Chart.IExternalChartElement, System.ComponentModel.ICustomTypeDescriptor
	{
		/// <summary>
		/// Builds the property list a property grid shows. TypeDescriptor.GetProperties is called
		/// with noCustomTypeDesc set to true, so it reads the type's own properties instead of
		/// calling back into this method, which would recurse. A new collection is built on each
		/// call.
		/// </summary>
		System.ComponentModel.PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
		{
			var properties = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<System.ComponentModel.PropertyDescriptor>(System.ComponentModel.TypeDescriptor.GetProperties(this, true)));

			// In fixed mode, properties for which IsPropertyVisible returns true are removed.
			// Otherwise the IsSecondaryPropertyVisible predicate decides which ones go.
			if (IsFixedMode ==   true)
			{
				global::Utils.Common.Collections.CollectionExtensions.RemoveWhere(properties, PredicateCache.Instance.IsPropertyVisible);
			}
			else
			{
				global::Utils.Common.Collections.CollectionExtensions.RemoveWhere(properties, PredicateCache.Instance.IsSecondaryPropertyVisible);
			}

			return new System.ComponentModel.PropertyDescriptorCollection(properties.ToArray());
		}
		/// <summary>
		/// Every descriptor is reported as owned by this instance, so a property grid reads and
		/// writes values on this object.
		/// </summary>
		System.Object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner(System.ComponentModel.PropertyDescriptor d)
		{
			var result =   this;
			return   result;
		}
		/// <summary>
		/// Creates the copy through reflection as the runtime type, not the declared one, passing
		/// ChartCore and IsFixedMode as constructor arguments. Any subclass therefore needs a
		/// constructor taking those two values in that order, or Activator throws at run time.
		/// </summary>
		protected override DrawingObject CreateNewInstance()
		{
			var o =   (DrawingObject)  System.Activator.CreateInstance(GetType(),   ChartCore, IsFixedMode);
			return   o;
		}
		/// <summary>
		/// Subscribes RefreshFixedPeriod to the instrument's candle updates. If the chart, its
		/// engine or its instrument is null at this point, nothing is subscribed.
		/// </summary>
		protected override void MergeProperties()
		{
			var instrument = ChartCore?.Engine?.Instrument;
			if (instrument !=   null)
			{
				instrument.AddCandleUpdated(RefreshFixedPeriod);
			}
		}
		/// <summary>
		/// Hit-tests a mouse point. A point right of the chart's bottom-right X, above zero or
		/// below the chart area height returns NONE before any handle is tested. The first handle
		/// is checked before the period rectangle, so where they overlap the first handle wins.
		/// Example: with RightBottom.X at 800 and an area height of 500, the point (810, 100) is
		/// NONE, while (400, 100) inside firstHandleRect is FirstPosRect.
		/// </summary>
		protected override RectangleObj.Selection GetSelection(System.Drawing.Point mouseLocation)
		{
			int right = GetChartCoordinates().RightBottom.X;
			int height;
			int top = 0;
			height = GetChartCoordinates().ChartArea.Height;
			// Only the right, top and bottom edges are checked here, so a point left of the chart
			// still goes on to the handle tests.
			if (mouseLocation.X >   right ||   mouseLocation.Y < top ||   mouseLocation.Y > height)
			{
				return   RectangleObj.Selection.NONE;
			}

			if (ContainsPoint(firstHandleRect,   mouseLocation))
			{
				return   RectangleObj.Selection.FirstPosRect;
			}

			if (ContainsPoint(periodRectangle,   mouseLocation))
			{
				return   RectangleObj.Selection.SecondPosRect;
			}

			// Reached only when neither handle rectangle contains the point; the base rectangle
			// test decides the rest.
			var result =   base.GetSelection(mouseLocation);
			return   result;
		}
		/// <summary>
		/// This runs after the stored values are loaded. A filter saved with HideEnabled set
		/// is rebuilt as a (true, false) filter that keeps its Enabled flag and Value. A null
		/// filter stays null.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void RestoreHighlightFilters(System.Runtime.Serialization.StreamingContext d)
		{
			// Only Enabled and Value are carried over, so any other state on the loaded filter is
			// dropped along with its constructor flags.
			if (HighlightColorFilter != null)
			{
				if (HighlightColorFilter.HideEnabled)
				{
					var highlightColorFilter =   new OBVENO.Indicators.FilterColor(true, false);
					highlightColorFilter.Enabled =   HighlightColorFilter.Enabled;
					highlightColorFilter.Value =   HighlightColorFilter.Value;
					HighlightColorFilter =   highlightColorFilter;
				}
			}
			// Handled independently of the filter above, so one filter can be rebuilt while the
			// other stays as loaded.
			if (HighlightCloseColorFilter != null)
			{
				if (HighlightCloseColorFilter.HideEnabled)
				{
					var highlightCloseColorFilter =   new OBVENO.Indicators.FilterColor(true, false);
					highlightCloseColorFilter.Enabled =   HighlightCloseColorFilter.Enabled;
					highlightCloseColorFilter.Value =   HighlightCloseColorFilter.Value;
					HighlightCloseColorFilter =   highlightCloseColorFilter;
				}
			}
		}
		/// <summary>
		/// Deserialization may skip constructors, so this hook gives every field and property its
		/// starting state. A value present in the stream is read after this runs and replaces the
		/// matching default.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		private void InitializeDefaults(System.Runtime.Serialization.StreamingContext d)
		{
			// Creates the layout, the per-candle dictionary, both profile builders and the level
			// list before anything else is assigned.
			ResetDrawingLayers();
			profilePeriod =   ProfilePeriods.CurrentDay;
			defaultAccentColor =   System.Drawing.Color.Red;
			IsOverlay =   true;
			isDirty =   true;
			// The last-price cache starts at a zero price with an empty PriceInfo.
			lastPriceInfo =   new System.Tuple<decimal, OBVENO.Types.PriceInfo>(decimal.Zero, new OBVENO.Types.PriceInfo());
			profileCandle =   new OBVENO.Types.Candle(0);
			// -1 means no candle index has been processed yet, because real indexes start at 0.
			lastProcessedIndex =   -1;
			anchorLocation =   CustomHistogramm.Location.BottomRight;
			areaColorBlended =   System.Drawing.Color.FromArgb((int)(25), (int)(30), (int)(144), (int)(255));
			// Two value-area level slots, both zero until they are computed.
			valueAreaLevels =   new int[2];
			areaColorValue =   System.Drawing.Color.FromArgb((int)(25), (int)(30), (int)(144), (int)(255));
			borderColorValue =   System.Drawing.Color.CornflowerBlue;
			_color =   System.Drawing.Color.FromArgb((int)(125), (int)(59), (int)(59), (int)(254));
			_valueAreaColor =   System.Drawing.Color.FromArgb((int)(25), (int)(128), (int)(128), (int)(128));
			_textcolor =   System.Drawing.Color.Black;
			finishedLineColor =   System.Drawing.Color.Black;
			highlightFillColor =   System.Drawing.Color.LightBlue;
			// Label texts are resolved from the embedded string table by numeric key.
			labelPrefix =   EmbeddedStringLoader.Lookup((int)1805322853);
			labelSuffix =   EmbeddedStringLoader.Lookup((int)1805322879);
			borderColor =   System.Drawing.Color.Gray;
			// Each builder is bound to the instrument's exchange when one is reachable. If the
			// chart or the instrument is null, it receives null.
			colorModeSettings =   new ProfileBuilder(ChartCore?.Instrument?.CoreExchange);
			bearishColor =   System.Drawing.Color.Maroon;
			areaFillColor =   System.Drawing.Color.LightBlue;
			lastTickIndex =   (int)(10);
			tpoMode =   SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings.TPOModes.VolumeProfile;
			tpoProfile =   new ProfileBuilder(ChartCore?.Instrument?.CoreExchange);
			pocColor =   System.Drawing.Color.BlueViolet;
			accentColor =   System.Drawing.Color.LightBlue;
			extendColor =   System.Drawing.Color.Orange;
			labelColor =   System.Drawing.Color.Black;
			extendHighText =   EmbeddedStringLoader.Lookup((int)1805322678);
			extendLowText =   EmbeddedStringLoader.Lookup((int)1805322636);
			defaultAccentColor =   System.Drawing.Color.Red;
			finishedLineColor =   System.Drawing.Color.LightBlue;
			highlightFillColor =   System.Drawing.Color.LightBlue;
			// Each filter default is built from its constructor flags and a default Value. Apply
			// is then called with the property's current value, and the result is stored back.
			// Both highlight filters use the (true, false) flags, which RestoreHighlightFilters
			// also uses, while most other filters here use (false, true).
			HighlightColorFilter =   new OBVENO.Indicators.FilterColor(true, false) { Value =   System.Windows.Media.Colors.Red}.Apply(HighlightColorFilter);
			HighlightCloseColorFilter =   new OBVENO.Indicators.FilterColor(true, false) { Value =   System.Windows.Media.Colors.Red}.Apply(HighlightCloseColorFilter);
			GradientFilter =   new OBVENO.Indicators.FilterBool(false, true).Apply(GradientFilter);
			VisualizationMode =   SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings.VisualMode.Bars;
			Gradient =   false;
			ExtendMaximumLevel =   new OBVENO.Indicators.FilterBool(false, true).Apply(ExtendMaximumLevel);
			LinesColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Drawing.Color.CornflowerBlue.To()}.Apply(LinesColorFilter);
			// WPF colors are given in A, R, G, B byte order, so 128, 0, 0, 0 is black at about
			// half opacity.
			MaxLevelColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Color.FromArgb((byte)(128), (byte)(0), (byte)(0), (byte)(0))}.Apply(MaxLevelColorFilter);
			ShowMaxLevelValueFilter =   new OBVENO.Indicators.FilterBool(false, true).Apply(ShowMaxLevelValueFilter);
			ShowMaxLevelDateFilter =   new OBVENO.Indicators.FilterBool(false, true).Apply(ShowMaxLevelDateFilter);
			MaxLevelDescriptionFilter =   new OBVENO.Indicators.FilterString(false, true) { Value =   EmbeddedStringLoader.Lookup((int)1805322832)}.Apply(MaxLevelDescriptionFilter);
			ExtendValueAreaFilter =   new OBVENO.Indicators.FilterBool(false, true).Apply(ExtendValueAreaFilter);
			ValueAreaColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.LightBlue}.Apply(ValueAreaColorFilter);
			ValueAreTextColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.LightBlue}.Apply(ValueAreTextColorFilter);
			VAHDescriptionFilter =   new OBVENO.Indicators.FilterString(false, true) { Value =   EmbeddedStringLoader.Lookup((int)1805322846)}.Apply(VAHDescriptionFilter);
			VALDescriptionFilter =   new OBVENO.Indicators.FilterString(false, true) { Value =   EmbeddedStringLoader.Lookup((int)1805322788)}.Apply(VALDescriptionFilter);
			TPOPocColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.BlueViolet}.Apply(TPOPocColorFilter);
			ExtendTPOPocFilter =   new OBVENO.Indicators.FilterBool(false, true).Apply(ExtendTPOPocFilter);
			TPOPOCTextColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.LightBlue}.Apply(TPOPOCTextColorFilter);
			TPOPOCDescriptionFilter =   new OBVENO.Indicators.FilterString(false, true) { Value =   EmbeddedStringLoader.Lookup((int)1805322802)}.Apply(TPOPOCDescriptionFilter);
			TPOVAColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.Orange}.Apply(TPOVAColorFilter);
			ExtendTPOValueAreaFilter =   new OBVENO.Indicators.FilterBool(false, true).Apply(ExtendTPOValueAreaFilter);
			TPOValueAreTextColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.LightBlue}.Apply(TPOValueAreTextColorFilter);
			TPOVAHDescriptionFilter =   new OBVENO.Indicators.FilterString(false, true) { Value =   EmbeddedStringLoader.Lookup((int)1805322678)}.Apply(TPOVAHDescriptionFilter);
			TPOVALDescriptionFilter =   new OBVENO.Indicators.FilterString(false, true) { Value =   EmbeddedStringLoader.Lookup((int)1805322636)}.Apply(TPOVALDescriptionFilter);
			ExtendSinglePrintsFilter =   new OBVENO.Indicators.FilterBool(false, true).Apply(ExtendSinglePrintsFilter);
			SinglePrintsColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.LightBlue}.Apply(SinglePrintsColorFilter);
			TPOSinglePrintsTextColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.Black}.Apply(TPOSinglePrintsTextColorFilter);
			// Initial-balance defaults are a start period of 1, a range of 2 and a width of 5. The
			// width matches the InitialBalanceWidth property set further down.
			InitialBalanceStartPeriodFilter =   new OBVENO.Indicators.FilterInt(false, true) { Value =   (int)(1)}.Apply(InitialBalanceStartPeriodFilter);
			InitialBalanceRangeFilter =   new OBVENO.Indicators.FilterInt(false, true) { Value =   (int)(2)}.Apply(InitialBalanceRangeFilter);
			InitialBalanceColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.Yellow}.Apply(InitialBalanceColorFilter);
			InitialBalanceWidthFilter =   new OBVENO.Indicators.FilterInt(false, true) { Value =   (int)(5)}.Apply(InitialBalanceWidthFilter);
			// The candle width of 16 and border width of 3 match the CandleWidth and BorderWidth
			// properties set later in this method.
			CandleWidthFilter =   new OBVENO.Indicators.FilterInt(false, true) { Value =   (int)(16)}.Apply(CandleWidthFilter);
			BorderFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.Gray}.Apply(BorderFilter);
			BorderWidthFilter =   new OBVENO.Indicators.FilterInt(false, true) { Value =   (int)(3)}.Apply(BorderWidthFilter);
			UpCandleColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.Lime}.Apply(UpCandleColorFilter);
			DnCandleColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Colors.Maroon}.Apply(DnCandleColorFilter);
			// Both decimal bounds start at zero.
			MinDecimalFilter =   new OBVENO.Indicators.Filter(false, true) { Value =   decimal.Zero}.Apply(MinDecimalFilter);
			MaxDecimalFilter =   new OBVENO.Indicators.Filter(false, true) { Value =   decimal.Zero}.Apply(MaxDecimalFilter);
			// The same ARGB value, 88, 220, 20, 60, is also given to the FilterColor property
			// below.
			ColorFilter =   new OBVENO.Indicators.FilterColor(false, true) { Value =   System.Windows.Media.Color.FromArgb((byte)(88), (byte)(220), (byte)(20), (byte)(60))}.Apply(ColorFilter);
			FullLineFilter =   new OBVENO.Indicators.FilterBool(false, true).Apply(FullLineFilter);
			// Reads the mode from the tpoProfile builder created above, so that builder must exist
			// before this line runs.
			ValueAreaVisualMode =   tpoProfile.GetValueAreaMode();
			IsOverlay =   true;
			// Each property setter from here on runs while IsOverlay is true.
			ProfileWidth =   (int)(200);
			IsOverlay =   true;
			ProfilePeriod =   ProfilePeriods.CurrentDay;
			IsOverlay =   true;
			WidthFactor =   (int)(100);
			IsOverlay =   true;
			MaxLeveltype =   MaxLevelType.Volume;
			IsOverlay =   true;
			MaxLevelColor =   System.Windows.Media.Color.FromArgb((byte)(125), (byte)(0), (byte)(0), (byte)(0));
			IsOverlay =   true;
			LinesColor =   System.Windows.Media.Colors.CornflowerBlue;
			IsOverlay =   true;
			Type =   ProfileType.Volume;
			IsOverlay =   true;
			ShowValues =   true;
			IsOverlay =   true;
			ValueAreaVisualType =   ValueAreaVisualizationTypes.Lines;
			IsOverlay =   true;
			InitialBalanceWidth =   (int)(5);
			IsOverlay =   true;
			InitialBalanceColor =   System.Windows.Media.Colors.Yellow;
			IsOverlay =   true;
			BidColor =   System.Windows.Media.Color.FromArgb((byte)(125), (byte)(255), (byte)(0), (byte)(0));
			IsOverlay =   true;
			AskColor =   System.Windows.Media.Color.FromArgb((byte)(125), (byte)(0), (byte)(255), (byte)(0));
			IsOverlay =   true;
			FilterColor =   System.Windows.Media.Color.FromArgb((byte)(88), (byte)(220), (byte)(20), (byte)(60));
			IsOverlay =   true;
			UpCandleColor =   System.Windows.Media.Colors.Lime;
			IsOverlay =   true;
			BorderWidth =   (int)(3);
			IsOverlay =   true;
			CandleWidth =   (int)(16);
			IsOverlay =   true;
			DrawingMode =   SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings.DrawingModes.Blocks;
			IsOverlay =   true;
			ShowTPOPoc =   true;
			IsOverlay =   true;
			ShowInitialBalance =   false;
			IsOverlay =   true;
			BidSummaryColor =   System.Windows.Media.Color.FromArgb((byte)(200), (byte)(255), (byte)(0), (byte)(0));
			IsOverlay =   true;
			AskSummaryColor =   System.Windows.Media.Colors.Lime;
			IsOverlay =   true;
			ValuesSummaryColor =   System.Windows.Media.Colors.Black;
			IsOverlay =   true;
			SinglePrintsColor =   System.Windows.Media.Colors.LightBlue;
			IsOverlay =   true;
			TPOPOCDescription =   EmbeddedStringLoader.Lookup((int)1805322802);
			IsOverlay =   true;
			MaxLevelDescription =   EmbeddedStringLoader.Lookup((int)1805322761);
			// IsOverlay ends false only after the last property setter has run.
			IsOverlay =   false;
			// isDirty was set to true before the defaults and is cleared here, so applying the
			// defaults leaves the object not marked dirty.
			isDirty =   false;
		}
		/// <summary>
		/// Replaces the drawing state with new, empty objects. If a layout already exists it is
		/// cleared first; when it is null, that step is skipped.
		/// </summary>
		private void ResetDrawingLayers()
		{
			drawingLayout?.Clear();
			drawingLayout =   new BRARIVIA.Rendering.DrawingLayout();
			candleProfiles =   new System.Collections.Generic.Dictionary<int, CandleProfile>();
			tpoProfile =   new ProfileBuilder(ChartCore?.Instrument?.CoreExchange);
			colorModeSettings =   new ProfileBuilder(ChartCore?.Instrument?.CoreExchange);
			// Six levels in a fixed order: profile POC, VAH and VAL, then TPO POC, VAH and VAL. An
			// index into this list follows that order, so index 3 is TPOPOC.
			levels =   new System.Collections.Generic.List<ProfileLevel>() { new ProfileLevel(ProfileLevel.Types.ProfilePoc), new ProfileLevel(ProfileLevel.Types.ProfileVAH), new ProfileLevel(ProfileLevel.Types.ProfileVAL), new ProfileLevel(ProfileLevel.Types.TPOPOC), new ProfileLevel(ProfileLevel.Types.TPOVAH), new ProfileLevel(ProfileLevel.Types.TPOVAL) };
		}
	}
}
