/*
 * Holds what is stored for one chart window: the contract and connector it shows, trading options
 * such as account, volume and TIF, and its template, time frame, canvas, drawings, linked panels
 * and strategy data. Backing fields and initializers give a new object working defaults. Many
 * reference members therefore start non-null, while ConnectorName, SpreadSettings and
 * VolumeSelectorItemSettings start null.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Controls.Designer;
using BRARIVIA.Platform.Settings.BidAskTape;
using BRARIVIA.Platform.Settings.Common;
using CustomControls;
using SyveFen;
using _21.CustomControls;
using OBVENO.Types;
using OBVENO.DataFeedsCore;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Spreads;
using DrawingProperty = BRARIVIA.Platform.DrawingObjects.DrawingProperty;
using Version = System.Version;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Core.Models;
using Newtonsoft.Json;

namespace BRARIVIA.Platform.Settings.Charting
{
    public class ChartSettings : IContractSettings
    {
        /// <summary>
        /// Starts as an empty string rather than null, so code reading SelectedAccount on a new
        /// object gets a string without a null check.
        /// </summary>
        private string _selectedAccount = string.Empty;
        private string _templateType = TradingChartTemplate.ChartTypeName;
        private ChartTemplate _template = new();
        /// <summary>
        /// The default is a MinuteTimeFrame with TF.M5, paired with ChartPeriod.Day.
        /// </summary>
        private TimeFrameParameters _timeFrame = new()
        {
            PeriodParameters = new MinuteTimeFrame { TimeFrame = TF.M5 },
            Period = ChartPeriod.Day
        };
        private DesigningCanvasSettings _canvas = new();
        /// <summary>
        /// Default width of 5, the same starting value as ChartTemplate.ClusterWidth.
        /// </summary>
        private decimal _width = 5;

        public ChartSettings()
        {
        }

        public long? ContractId { get; set; }
        public ContractIdentifier? ContractIdentifier { get; set; }
        public Guid? ConnectorId { get; set; }
        public string ConnectorName { get; set; }
        public bool ScaleByLowerValue { get; set; }
        public SpreadSettings SpreadSettings { get; set; }
        public bool ChartTraderIsEnabled { get; set; }
        public string SelectedAccount { get => _selectedAccount; set => _selectedAccount = value; }
        public decimal? Volume { get; set; }
        public VolumeSelectorItemSettings[] VolumeSelectorItemSettings { get; set; }
        public bool UseLocalVolumes { get; set; }
        public int TIF { get; set; }
        public string TemplateType { get => _templateType; set => _templateType = value; }
        public bool IsContinious { get; set; }
        public bool PanelsIsHidden { get; set; }
        /// <summary>
        /// Initialised to an empty list so drawings can be added to a new object straight away.
        /// Assigning null replaces it.
        /// </summary>
        public List<DrawingObject> DrawingObjectses { get; set; } = new();
        public DateTime EndDate { get; set; }
        public ChartTemplate Template { get => _template; set => _template = value; }
        public TimeFrameParameters TimeFrame { get => _timeFrame; set => _timeFrame = value; }
        public DesigningCanvasSettings Canvas { get => _canvas; set => _canvas = value; }

        /// <summary>
        /// Empty array rather than null by default, so a loop over linked panels on a new object
        /// runs zero times.
        /// </summary>
        public string[] LinkedPanels { get; set; } = Array.Empty<string>();
        public decimal Width { get => _width; set => _width = value; }
        public Guid? TradingLoggerId { get; set; }

        /// <summary>
        /// TypeNameHandling.None stops Newtonsoft.Json from writing or reading type metadata for
        /// this array, even when the serializer settings turn type names on elsewhere.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public string[] StrategySettings { get; set; } = Array.Empty<string>();

        public TPlusLimits? TPlusLimit { get; set; }
        public ChartTraderSettings TraderSettings { get; set; } = new();
        /// <summary>
        /// The drawing objects bar is shown unless a caller sets this to false.
        /// </summary>
        public bool IsVisibleDrawingObjectsBar { get; set; } = true;
    }
}
