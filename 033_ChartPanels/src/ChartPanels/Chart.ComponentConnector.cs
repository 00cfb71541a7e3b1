using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using SyveFen.Indicators.other;
using OBVENO.Strategies.Chart;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Editors;
using BRARIVIA.Rendering.Control;
using Utils.Common.Logging;

namespace ChartPanels
{
    internal sealed partial class Chart : UserControl, IChartView, SyveFen.Chartingg.IChart, ILoggerSource, INotifyPropertyChanged, IComponentConnector
    {
        private bool contentLoaded;

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new Uri("/ChartPanels;component/chartpanels/advsale.xaml", UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((Chart)target).KeyDown += this.ProcessKeyDown;
                    ((Chart)target).KeyUp += this.ProcessKeyUp;
                    break;
                case 2:
                    this.saveFileDialog = (SaveFileDialogService)target;
                    break;
                case 3:
                    this.barManager = (BarManager)target;
                    break;
                case 4:
                    this.toolbarButton01 = (BarButtonItem)target;
                    break;
                case 5:
                    this.toolbarButton02 = (BarButtonItem)target;
                    break;
                case 6:
                    this.splitButton01 = (BarSplitButtonItem)target;
                    break;
                case 7:
                    ((Popup)target).Opened += this.ResumeRenderingOnVisible;
                    ((Popup)target).Closed += this.SuspendRenderingOnHidden;
                    break;
                case 8:
                    this.subMenu01 = (BarSubItem)target;
                    this.subMenu01.Popup += this.ResumeRenderingOnVisible;
                    this.subMenu01.CloseUp += this.SuspendRenderingOnHidden;
                    break;
                case 9:
                    this.splitButton02 = (BarSplitButtonItem)target;
                    break;
                case 10:
                    ((Popup)target).Opened += this.ResumeRenderingOnVisible;
                    ((Popup)target).Closed += this.SuspendRenderingOnHidden;
                    break;
                case 11:
                    this.toolbarButton03 = (BarButtonItem)target;
                    break;
                case 12:
                    this.toolbarButton04 = (BarButtonItem)target;
                    break;
                case 13:
                    this.toolbarButton05 = (BarButtonItem)target;
                    break;
                case 14:
                    this.toolbarButton06 = (BarButtonItem)target;
                    break;
                case 15:
                    this.toolbarButton07 = (BarButtonItem)target;
                    break;
                case 16:
                    this.toolbarButton08 = (BarButtonItem)target;
                    break;
                case 17:
                    this.toolbarButton09 = (BarButtonItem)target;
                    break;
                case 18:
                    this.toolbarButton10 = (BarButtonItem)target;
                    break;
                case 19:
                    this.toolbarButton11 = (BarButtonItem)target;
                    break;
                case 20:
                    this.toolbarButton12 = (BarButtonItem)target;
                    break;
                case 21:
                    this.toolbarButton13 = (BarButtonItem)target;
                    break;
                case 22:
                    this.toolbarButton14 = (BarButtonItem)target;
                    break;
                case 23:
                    this.toolbarButton15 = (BarButtonItem)target;
                    break;
                case 24:
                    this.toolbarButton16 = (BarButtonItem)target;
                    break;
                case 25:
                    this.toolbarButton17 = (BarButtonItem)target;
                    break;
                case 26:
                    this.toolbarButton18 = (BarButtonItem)target;
                    break;
                case 27:
                    this.toolbarButton19 = (BarButtonItem)target;
                    break;
                case 28:
                    this.toolbarButton20 = (BarButtonItem)target;
                    break;
                case 29:
                    this.subMenu02 = (BarSubItem)target;
                    break;
                case 30:
                    this.toolbarButton21 = (BarButtonItem)target;
                    break;
                case 31:
                    this.toolbarButton22 = (BarButtonItem)target;
                    break;
                case 32:
                    this.toolbarButton23 = (BarButtonItem)target;
                    break;
                case 33:
                    this.toolbarButton24 = (BarButtonItem)target;
                    break;
                case 34:
                    this.toolbarButton25 = (BarButtonItem)target;
                    break;
                case 35:
                    this.toolbarButton26 = (BarButtonItem)target;
                    break;
                case 36:
                    this.toolbarButton27 = (BarButtonItem)target;
                    break;
                case 37:
                    this.toolbarButton28 = (BarButtonItem)target;
                    break;
                case 38:
                    this.toolbarButton29 = (BarButtonItem)target;
                    break;
                case 39:
                    this.toolbarButton30 = (BarButtonItem)target;
                    break;
                case 40:
                    this.toolbarButton31 = (BarButtonItem)target;
                    break;
                case 41:
                    this.toolbarButton32 = (BarButtonItem)target;
                    break;
                case 42:
                    this.toolbarButton33 = (BarButtonItem)target;
                    break;
                case 43:
                    this.toolbarButton34 = (BarButtonItem)target;
                    break;
                case 44:
                    this.toolbarButton35 = (BarButtonItem)target;
                    break;
                case 45:
                    this.toolbarButton36 = (BarButtonItem)target;
                    break;
                case 46:
                    this.toolbarButton37 = (BarButtonItem)target;
                    break;
                case 47:
                    this.toolbarButton38 = (BarButtonItem)target;
                    break;
                case 48:
                    this.checkItem01 = (BarCheckItem)target;
                    break;
                case 49:
                    this.checkItem02 = (BarCheckItem)target;
                    break;
                case 50:
                    this.toolbarButton39 = (BarButtonItem)target;
                    break;
                case 51:
                    this.editItem01 = (BarEditItem)target;
                    break;
                case 52:
                    this.subMenu03 = (BarSubItem)target;
                    this.subMenu03.Popup += this.ResumeRenderingOnVisible;
                    this.subMenu03.CloseUp += this.SuspendRenderingOnHidden;
                    break;
                case 53:
                    this.subMenu04 = (BarSubItem)target;
                    break;
                case 54:
                    this.splitButton03 = (BarSplitButtonItem)target;
                    this.splitButton03.ItemClick += this.OnEmptyEventHandler;
                    break;
                case 55:
                    ((Popup)target).Opened += this.ResumeRendering;
                    ((Popup)target).Closed += this.SuspendRendering;
                    break;
                case 56:
                    this.checkBox01 = (System.Windows.Controls.CheckBox)target;
                    break;
                case 57:
                    this.label01 = (System.Windows.Controls.Label)target;
                    break;
                case 58:
                    this.spinEdit01 = (SpinEdit)target;
                    this.spinEdit01.KeyUp += (sender, e) =>
                    {
                        if (e.Key == Key.Enter)
                        {
                            this.OnScaleOptionChanged(sender, e);
                        }
                    };
                    break;
                case 59:
                    this.checkBox02 = (System.Windows.Controls.CheckBox)target;
                    break;
                case 60:
                    ((System.Windows.Controls.Button)target).Click += this.OnScaleOptionChanged;
                    break;
                case 61:
                    this.toolbarButton40 = (BarButtonItem)target;
                    break;
                case 62:
                    this.toolbarButton41 = (BarButtonItem)target;
                    break;
                case 63:
                    this.toolbarButton42 = (BarButtonItem)target;
                    break;
                case 64:
                    this.toolbarButton43 = (BarButtonItem)target;
                    break;
                case 65:
                    this.toolbarButton44 = (BarButtonItem)target;
                    break;
                case 66:
                    this.toolbarButton45 = (BarButtonItem)target;
                    break;
                case 67:
                    this.toolbarButton46 = (BarButtonItem)target;
                    break;
                case 68:
                    this.toolbarButton47 = (BarButtonItem)target;
                    break;
                case 69:
                    this.toolbarButton48 = (BarButtonItem)target;
                    break;
                case 70:
                    this.toolbarButton49 = (BarButtonItem)target;
                    break;
                case 71:
                    this.splitButton04 = (BarSplitButtonItem)target;
                    break;
                case 72:
                    ((Popup)target).Opened += this.ResumeRendering;
                    ((Popup)target).Closed += this.SuspendRendering;
                    break;
                case 73:
                    this.timeFrameSelector = (BRARIVIA.Controls.Chart.TimeFrameSelector.TimeFrameSelector)target;
                    this.timeFrameSelector.ChangeTimeFrameClick += new BRARIVIA.Controls.Chart.TimeFrameSelector.TimeFrameSelector.ChangeTimeFrameRoutedEventHandler(this.OnTimeFrameChanged);
                    break;
                case 74:
                    this.chartToolbarHost = (VolumeSelectorButton)target;
                    break;
                case 75:
                    this.checkItem03 = (BarCheckItem)target;
                    break;
                case 76:
                    this.toolbarButton50 = (BarButtonItem)target;
                    break;
                case 77:
                    this.subMenu05 = (BarSubItem)target;
                    break;
                case 78:
                    this.checkItem04 = (BarCheckItem)target;
                    break;
                case 79:
                    this.checkItem05 = (BarCheckItem)target;
                    break;
                case 80:
                    this.toolbarButton51 = (BarButtonItem)target;
                    break;
                case 81:
                    this.subMenu06 = (BarSubItem)target;
                    break;
                case 82:
                    this.bar01 = (DevExpress.Xpf.Bars.Bar)target;
                    break;
                case 83:
                    this.bar02 = (DevExpress.Xpf.Bars.Bar)target;
                    break;
                case 84:
                    this.clusterSettingsHost = (System.Windows.Controls.ContentControl)target;
                    break;
                case 85:
                    this.toolbarButton52 = (BarButtonItem)target;
                    this.toolbarButton52.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 86:
                    this.toolbarButton53 = (BarButtonItem)target;
                    this.toolbarButton53.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 87:
                    this.toolbarButton54 = (BarButtonItem)target;
                    this.toolbarButton54.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 88:
                    this.toolbarButton55 = (BarButtonItem)target;
                    this.toolbarButton55.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 89:
                    this.toolbarButton56 = (BarButtonItem)target;
                    this.toolbarButton56.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 90:
                    this.toolbarButton57 = (BarButtonItem)target;
                    this.toolbarButton57.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 91:
                    this.toolbarButton58 = (BarButtonItem)target;
                    this.toolbarButton58.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 92:
                    this.toolbarButton59 = (BarButtonItem)target;
                    this.toolbarButton59.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 93:
                    this.toolbarButton60 = (BarButtonItem)target;
                    this.toolbarButton60.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 94:
                    this.toolbarButton61 = (BarButtonItem)target;
                    this.toolbarButton61.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 95:
                    this.toolbarButton62 = (BarButtonItem)target;
                    this.toolbarButton62.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 96:
                    this.toolbarButton63 = (BarButtonItem)target;
                    this.toolbarButton63.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 97:
                    this.toolbarButton64 = (BarButtonItem)target;
                    this.toolbarButton64.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 98:
                    this.toolbarButton65 = (BarButtonItem)target;
                    this.toolbarButton65.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 99:
                    this.toolbarButton66 = (BarButtonItem)target;
                    this.toolbarButton66.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 100:
                    this.toolbarButton67 = (BarButtonItem)target;
                    this.toolbarButton67.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 101:
                    this.toolbarButton68 = (BarButtonItem)target;
                    this.toolbarButton68.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 102:
                    this.toolbarButton69 = (BarButtonItem)target;
                    this.toolbarButton69.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 103:
                    this.toolbarButton70 = (BarButtonItem)target;
                    this.toolbarButton70.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 104:
                    this.toolbarButton71 = (BarButtonItem)target;
                    this.toolbarButton71.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 105:
                    this.toolbarButton72 = (BarButtonItem)target;
                    this.toolbarButton72.ItemClick += new ItemClickEventHandler(this.OnClusterModeItemClick);
                    break;
                case 106:
                    this.chartContextMenu = (PopupMenu)target;
                    break;
                case 107:
                    this.limitOrderButton = (BarButtonItem)target;
                    break;
                case 108:
                    this.stopOrderButton = (BarButtonItem)target;
                    break;
                case 109:
                    this.chartContextHost = (CollapsiblePanel)target;
                    break;
                case 110:
                    this.renderControl = (RenderControl)target;
                    break;
                case 111:
                    this.scrollBar = (System.Windows.Controls.Primitives.ScrollBar)target;
                    this.scrollBar.Scroll += new System.Windows.Controls.Primitives.ScrollEventHandler((sender, e) =>
                    {
                        int position;
                        int offset;
                        try
                        {
                            position = (int)e.NewValue;
                            offset = (int)this.scrollBar.Maximum;
                            SyveFen.Chartingg.ChartParameters parameters = this.Core.Parameters;
                            if (position == offset)
                            {
                                offset = Core.Coordinates.DeafaultOffset;
                            }
                            else
                            {
                                offset = 0;
                            }
                            parameters.OffsetX = offset;
                            this.Core.Parameters.LastVisibleBarNumber = position;
                            this.Core.DrawNow(SyveFen.Chartingg.ChartControl.ChartChangedArgs.Resize);
                            this.Core.DrawNow(SyveFen.Chartingg.ChartControl.ChartChangedArgs.Snapshot);
                        }
                        catch
                        {
                        }
                    });
                    break;
                default:
                    this.isPanelCollapsed = true;
                    break;
            }
        }
        private void InitializeChart()
        {
            Exception ex = null;
            try
            {
                this.LoadSecurity(Core.Engine.Instrument);
            }
            catch (Exception ex2)
            {
                ex = ex2;
                LoggerHelper.LogError(this.chartViewModel, EmbeddedStringLoader.Lookup(1805282563), ex, true);
                return;
            }
            this.ScheduleRefresh(false);
        }
        private void UpdateInstrumentSettings()
        {
            this.Core.Parameters.PriceFormat = this.Core.Engine.Instrument.DigitsFormat();
            this.Core.Parameters.Step = this.Core.Engine.Instrument.TickSize;
            this.ReloadChart(true, null);
        }
        private void UpdateCaption()
        {
            Caption = Core.Engine.UpdateChartLabels(this);
        }
        private bool IsPastCustomEnd(OBVENO.Types.Candle barInfo)
        {
            return barInfo.BeginTime >= this.Core.Parameters.TimeFrame.CustomEndDate;
        }
        private void EnableMenu()
        {
            this.chartViewModel.IsMenuEnabled = true;
        }
        private void SaveLayout(Stream stream)
        {
            DXSerializer.Serialize(this.barManager, stream, "", null);
        }
        private void RefreshPanels()
        {
            this.ApplyTemplate(this.activeTemplate, true);
        }
        private void DisableMenu()
        {
            this.chartViewModel.IsMenuEnabled = false;
        }
        private void ShowDateStatus(DateTime date)
        {
            this.SetState(EmbeddedStringLoader.Lookup(1805282803) + date.ToString(EmbeddedStringLoader.Lookup(1805282762), CultureInfo.InvariantCulture) + EmbeddedStringLoader.Lookup(1805381743));
            Core.DrawNow(SyveFen.Chartingg.ChartControl.ChartChangedArgs.SizeChanged);
        }
        private void FocusRenderControl()
        {
            this.renderControl.SetFocus();
        }
        private void LoadLayout(Stream stream)
        {
            DXSerializer.Deserialize(this.barManager, stream, "", null);
        }
        private string GetStrategyName(ChartStrategy strategy)
        {
            return this.renderingHost.GetStrategyName(strategy);
        }
        private sealed class PanelMatcher
        {
            public OBVENO.Strategies.Chart.ChartStrategy Strategy;
            internal bool MatchesPanel(IPanel panel)
            {
                return panel.Id == this.Strategy.Panel;
            }
        }
        private sealed class TemplateApplier
        {
            public Chart Chart;
            public BRARIVIA.Platform.Settings.Charting.ChartTemplate Template;
            internal void Apply()
            {
                this.Chart.SerializeLayout(this.Template);
            }
        }
        private sealed class BarsTypeSetter
        {
            public Chart Chart;
            public SyveFen.BarsType SelectedBarsType;
            internal void ApplyBarsType()
            {
                this.Chart.chartViewModel.BarsType = this.SelectedBarsType;
            }
        }
        private sealed class TimeFrameClosure
        {
            public BRARIVIA.Controls.Chart.TimeFrameSelector.TimeFrameParameters Parameters;
            internal bool MatchesGroup(BRARIVIA.Controls.Chart.TimeFrameGroup group)
            {
                return group.ChartType == this.Parameters.Period;
            }

            internal bool MatchesPeriodName(BRARIVIA.Controls.Chart.BaseTimeFrameValue value)
            {
                return value.VisualName == this.Parameters.PeriodParameters.VisualName;
            }
        }
        private sealed class ScrollSynchronizer
        {
            public Chart Chart;
            public int Position;

            internal void SyncScrollPosition()
            {
                this.Chart.scrollBar.Value = (double)this.Position;
            }
        }
        private sealed class StateClosure
        {
            public Chart Chart;
            public bool Enabled;
            internal void ApplyTradingForm()
            {
                this.Chart.chartViewModel.ChartTrader.IsTradingFormChart = this.Enabled;
                this.Chart.Core.tradingContext.OrderPlacer.IsLocked = this.Enabled;
            }
        }
        private sealed partial class ChartItemIterator : IEnumerable<object>, IEnumerable, IEnumerator<object>, IEnumerator, IDisposable
        {
            private int state;
            private object current;
            private int threadId;
            public Chart Chart;
            object IEnumerator<object>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this.current;
                }
            }

            [DebuggerHidden]
            public ChartItemIterator(int initialState)
            {
                this.state = initialState;
                this.threadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }

            bool IEnumerator.MoveNext()
            {
                int num = this.state;
                Chart chart = this.Chart;
                switch (num)
                {
                    default:
                        return false;
                    case 0:
                        this.state = -1;
                        this.current = chart.toolbarButton47;
                        this.state = 1;
                        return true;
                    case 1:
                        this.state = -1;
                        this.current = chart.toolbarButton48;
                        this.state = 2;
                        return true;
                    case 2:
                        this.state = -1;
                        this.current = chart.splitButton03;
                        this.state = 3;
                        return true;
                    case 3:
                        this.state = -1;
                        return false;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }
        }
    }
}
