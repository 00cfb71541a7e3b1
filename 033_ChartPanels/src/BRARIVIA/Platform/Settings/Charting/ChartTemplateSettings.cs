/*
 * Wraps a ChartSettings as a parameter template and defines ChartTemplate, the chart's
 * look-and-feel data held in ChartSettings.Template. ChartTemplateSettings exposes its
 * ChartSettings through the untyped Value override. The typed Template property is left out of
 * JSON. ChartTemplate is mostly public fields for panels, indicators, clusters, histogram, colours
 * and trading options, with defaults set by initializers.
 */
using System.Collections.Generic;
using _21.CustomControls;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Rendering.Settings;
using SyveFen.Indicators.IndicatorsParameters;
using SyveFen.Indicators.other;
using OBVENO.Types;
using DrawingProperty = BRARIVIA.Platform.DrawingObjects.DrawingProperty;
using PanelSettings = SyveFen.Indicators.other.PanelSettings;
using Newtonsoft.Json;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Core.Models;
using SyveFen;
using BRARIVIA.Platform.Spreads;

namespace BRARIVIA.Platform.Settings.Charting
{
	public class ChartTemplateSettings:ParameterTemplateSettings
	{
		/// <summary>
		/// TemplateType of an old chart window settings file saved as a snapshot.
		/// </summary>
		public const string SnapshotTemplateType = "Snapshot";

		private ChartSettings _template;

		/// <summary>
		/// Excluded from Newtonsoft.Json serialization, so it is not written under its own name.
		/// Code that works through the base type sees the object only through Value.
		/// </summary>
		[JsonIgnore]
		public ChartSettings Template { get => _template; set => _template = value; }

        public override object Value
        {
			get => Template;
			// The cast throws InvalidCastException for any object that is not a ChartSettings. A
			// null passes through and clears Template.
			set => Template = (ChartSettings)value;
		}
	}
	
	public class ChartTemplate
	{
		public string TemplateType = TradingChartTemplate.ChartTypeName;
		public List<PanelSettings> Panels = new();
		public List<BaseIndicatorSettings> Indicators = new();
		public bool ScaleByLowerValue;
		public int ChartScale = 1;
		public ClusterSettings clusterSettings = new();
		public ChartColorSettings colorsettings = new();
		public AllPriceInterval histogramInterval = AllPriceInterval.CurrentDay;
		public ClusterType typeHistogram = ClusterType.Tick;
		public bool ShowHistogram = true;
		public bool ShowTxtMouse = true;
		public bool VisibleCrossHair = true;
		public bool ShowValueArea = true;
		public bool ShowPoc = true;

		/// <summary>
		/// Cluster column width starts at 5 and row height at 10.
		/// </summary>
		public decimal ClusterWidth = 5;
		public ClusterType TypeCluster = ClusterType.Tick;
		public double RowHeight = 10;


		/// <summary>
		/// Nullable, so unlike the plain bool fields it starts as null rather than false.
		/// </summary>
		public bool? UseAutoScale { get; set; }
		public ChartTradingSettings TradingSettings = new();
		public bool ShowingDigital;
		public ClusterVisualizationType ClusterVisualizationType = ClusterVisualizationType.Two;
		public bool UseOpacility;
		public bool AlwaysOnTop;
		public BarsType BarsType;
		public bool ChangeHeightmanualy;
		public PaintingMode PaintingMode;
		public string LayoutString { get; set; }
		public int Version;
	}
}
