/*
 * Describes one chart window's saved state as public fields: instrument, account, bar type and
 * period values, load range, template, drawing objects, linked windows and geometry. Geometry is
 * kept twice: as Windows Forms location, size and state, and as double Left, Top, WindowWidth and
 * WindowHeight with a WPF window state, alongside the IsWPFSetting flag. Field initializers give a
 * new instance usable defaults, such as 144-tick bars, 3 days to load and a volume of 1. They also
 * create the lists, template and canvas empty rather than null. ToString builds a one-line summary
 * of the setting.
 */
using OBVENO.Types;
using OBVENO.View;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.OldSettings;
using BRARIVIA.Platform.Spreads;
using System;
using System.Collections.Generic;
using System.Drawing;
using SyveFen;
using BRARIVIA.Controls.Designer;

namespace BRARIVIA.Platform.Settings.Charting.OldSettings
{
    public class ChartWindowSetting
    {
        public bool ScaleByLowerValue;

        public decimal Volume = 1;

        public decimal Width = 5;

        public SpreadSettings SpreadSettings;

        public bool ChartTraderIsEnabled;

        public int SecondsBarsPeriod = 10;

        public int OpenOffset = 4;

        public int TickTrend = 2;

        public int TickReversal = 6;

        public int TIF = 0;

        public TF MinuteInterval = TF.M15;

        public int DeltaPeriod = 0;

        public bool IsWPFSetting = false;

        public bool IsContinious = false;

        public int CalbeVanFilter;

        public bool PanelsIsHidden;

        public int VolumePeriod = 0;

        public List<SpreadTapeWindowSettings> LinkedSpreadTapes = new();

        public List<StyledWindowSettings> LinkedWindows = new();

        public System.Windows.Forms.FormWindowState State;

        public System.Windows.WindowState ChartWindowState;

        public DateTime EndDate;

        public int DaysToLoad = 3;

        public int ReversalBarsProveValue = 0;

        public int MaxCumulativeTradesFilter = 0;

        public int ReversalBarsValue = 0;

        public int CumulativeTradesFilter = 0;

        public string instrument = string.Empty;

        public string SelectedAccount = string.Empty;

        /// <summary>
        /// ToString reads template.Indicators.Count, so setting template to null makes ToString
        /// throw.
        /// </summary>
        public ChartTemplate template = new();

        public int CustomMinutesInterval = 3;

        public SyveFen.ChartPeriod ChartType = SyveFen.ChartPeriod.Tick;

        public int TickPeriod = 144;

        public int RangePeriod = 4;

        public Point location;

        public Size size;

        public WindowPlacementPosition WindowPosition;

        public double Left;

        public double Top;

        public double WindowWidth;

        public double WindowHeight;

        public string TemplateType = "Default";

        public string LayoutName = "Default";

        public TimeFrameParameters TimeFrame;

        public DesigningCanvasSettings Canvas = new();

        /// <summary>
        /// ToString reads this list's Count, so the list must not be null when ToString is called.
        /// </summary>
        public List<DrawingObject> DrawingObjectses = new();

        public override string ToString()
        {
             return string.Format("{0} days; {1}; {2} trading objects; {3}; {4} indicators; {5}",
                ChartType,
                DaysToLoad,
                DrawingObjectses.Count,
                EndDate, 
                template.Indicators.Count, 
                MinuteInterval);
        }
    }
}
