/*
 * Exposes the bindable state of a chart panel view model as properties over private backing
 * fields. Most setters hand the field, the new value and a property name to SetValue or
 * SetProperty. Several also pass a callback such as UpdateTPlusLimit, UpdatePaintingMode or
 * OnBarsTypeChanged, so a property change can lead to further work. SelectedInstrument,
 * SelectedPortfolio and ChartTrader are written out by hand, because a change to them must also
 * unhook the old value, hook up the new one, or reach the view, the chart trader and the trading
 * context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyveFen;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;

namespace ChartPanels;

internal sealed partial class ChartPanelViewModel2 : LazyContentPanelViewModelBase<ChartSettings>, IWithDisplayTitle, IWithPanelTitle,
    IContractHolder, IGroupChangedListener, IVisibleChangeListener, IPortfolioSelector, IEventListener, IChangeNotifier,
    IBooleanSetter, ISecuritySubscriber, IStartable, IContentVisibility
{
    public Contract Contract
    {
        get
        {
            return contractValue;
        }
        set
        {
            // The new value is captured in the lambda, so OnContractChanged receives it directly
            // rather than reading the property back.
            SetProperty(ref contractValue, value, () => Contract, () => OnContractChanged(value));
        }
    }

    public InstrumentFeed SelectedInstrument
    {
        get
        {
            return selectedInstrumentItem;
        }
        set
        {
            // Both the old and the new instrument are needed by OnSelectedInstrumentChanged, so
            // the old value is saved before the field is overwritten.
            if (selectedInstrumentItem != value)
            {
                InstrumentFeed oldValue = selectedInstrumentItem;
                selectedInstrumentItem = value;
                // The change notification is raised before OnSelectedInstrumentChanged runs, so
                // bound listeners see the new instrument first.
                RaisePropertyChanged("SelectedInstrument");
                OnSelectedInstrumentChanged(oldValue, value);
            }
        }
    }

    public IEnumerable<ChartPeriod> AllowChartPeriods
    {
        get { return allowedChartPeriods; }
        set { SetProperty(ref allowedChartPeriods, value, "AllowChartPeriods"); }
    }

    public string TimeFrameLabel
    {
        get { return timeFrameLabelText; }
        set { SetValue(ref timeFrameLabelText, value, "TimeFrameLabel"); }
    }

    public string DisplayTitle
    {
        get { return displayTitleText; }
        // A title change also calls NotifyLayoutFilterChanged, passed as the callback to SetValue.
        set { SetValue(ref displayTitleText, value, delegate { NotifyLayoutFilterChanged(); }, "DisplayTitle"); }
    }

    public TPlusLimits? SelectedTPlusLimit
    {
        get { return selectedTPlusLimitValue; }
        set { SetValue(ref selectedTPlusLimitValue, value, UpdateTPlusLimit, "SelectedTPlusLimit"); }
    }

    public PaintingMode PaintingMode
    {
        get { return paintingModeValue; }
        set { SetValue(ref paintingModeValue, value, UpdatePaintingMode, "PaintingMode"); }
    }

    public ObservableCollection<IPanelViewModel> LinkedPanels
    {
        get { return linkedPanels; }
        set { SetValue(ref linkedPanels, value, "LinkedPanels"); }
    }

    public Portfolio SelectedPortfolio
    {
        get
        {
            return selectedPortfolioValue;
        }
        set
        {
            // Assigning the same portfolio again does nothing, so it does not subscribe twice or
            // refresh without need.
            if (selectedPortfolioValue != value)
            {
                // The handler is removed from the outgoing portfolio so that it no longer sends
                // property changes to this view model.
                if (selectedPortfolioValue != null)
                {
                    selectedPortfolioValue.PropertyChanged -= OnPortfolioPropertyChanged;
                }
                selectedPortfolioValue = value;
                // When the portfolio is cleared to null, the chart trader's available balance is
                // set to null as well.
                ChartTrader.BalanceAvailable = value?.BalanceAvailable;
                RaisePropertyChanged("SelectedPortfolio");
                if (selectedPortfolioValue != null)
                {
                    // The handler is subscribed only after the field and notification are updated,
                    // and only to a non-null portfolio.
                    selectedPortfolioValue.PropertyChanged += OnPortfolioPropertyChanged;
                }
                this.TraceAction("SelectedPortfolio");
                View.SetPortfolio(value);
                ChartTrader2 orderSender = Core.tradingContext;
                // Position refresh is skipped when the chart core has no trading context.
                orderSender?.RefreshPosition();
            }
        }
    }

    public ObservableCollection<PortfolioViewModel> PortfoliosSource
    {
        get { return portfolioItems; }
        set { SetValue(ref portfolioItems, value, "PortfoliosSource"); }
    }

    public AllPriceInterval HistogramInterval
    {
        get { return histogramIntervalValue; }
        set { SetValue(ref histogramIntervalValue, value, UpdateHistogramInterval, "HistogramInterval"); }
    }

    public ObservableCollection<ValueViewModel<AllPriceInterval>> HistogramIntervalsSource
    {
        get { return histogramIntervalOptions; }
        set { SetProperty(ref histogramIntervalOptions, value, "HistogramIntervalsSource"); }
    }

    public object PanelTitle
    {
        get { return panelTitleValue; }
        set { SetProperty(ref panelTitleValue, value, "PanelTitle"); }
    }

    public bool PanelsHidden
    {
        get { return panelsHiddenFlag; }
        set { SetProperty(ref panelsHiddenFlag, value, "PanelsHidden"); }
    }

    public bool AllowReloadData
    {
        get { return allowReloadDataFlag; }
        set { SetValue(ref allowReloadDataFlag, value, "AllowReloadData"); }
    }

    public bool AllowOpenLinkedWindows
    {
        get { return allowOpenLinkedWindowsFlag; }
        set { SetValue(ref allowOpenLinkedWindowsFlag, value, "AllowOpenLinkedWindows"); }
    }

    public SyveFen.BarsType BarsType
    {
        get
        {
            return barsTypeValue;
        }
        set
        {
            SetProperty(ref barsTypeValue, value, () => BarsType, () => OnBarsTypeChanged(value));
        }
    }

    public bool ChartTraderIsEnabled
    {
        get
        {
            return chartTraderEnabledFlag;
        }
        set
        {
            SetProperty(ref chartTraderEnabledFlag, value, "ChartTraderIsEnabled", () => OnChartTraderIsEnabledChanged(value));
        }
    }

    public bool FullscreenMode
    {
        get { return fullscreenModeFlag; }
        set
        {
            // The timestamp is taken on every assignment, before SetValue runs, even when the
            // value does not change.
            lastFullscreenChangeTime = DateTime.Now;
            SetValue(ref fullscreenModeFlag, value, "FullscreenMode");
        }
    }

    /// <summary>
    /// Read-only; it returns the time recorded by the FullscreenMode setter.
    /// </summary>
    public DateTime LastFullScreenModeChangedTime
    {
        get { return lastFullscreenChangeTime; }
    }

    public FavoriteChartTemplatesViewModel FavoriteChartTemplates => chartViewSettings;

    public PanelViewModel PanelViewModel => panelViewModel;

    /// <summary>
    /// Plain assignment with no change notification, unlike the bindable properties.
    /// </summary>
    public ChartViewModel Core
    {
        get
        {
            return chartCore;
        }
        set
        {
            chartCore = value;
        }
    }

    /// <summary>
    /// Plain assignment with no change notification; the SelectedPortfolio setter calls into this
    /// view.
    /// </summary>
    public IChartView View
    {
        get
        {
            return chartView;
        }
        set
        {
            chartView = value;
        }
    }

    public bool IsMenuEnabled
    {
        get { return menuEnabledFlag; }
        // Toggling the menu also calls UpdatePanelPermissions.
        set { SetValue(ref menuEnabledFlag, value, UpdatePanelPermissions, "IsMenuEnabled"); }
    }

    public ChartTraderViewModel ChartTrader
    {
        get
        {
            ChartTraderViewModel ctVM = chartTrader;
            return ctVM;
        }
        set
        {
            // An early return on the same instance keeps a live trader from being disposed and
            // then reused.
            if(chartTrader == value)
            {
                return;
            }
            // The outgoing trader is disposed before it is replaced, so this view model owns the
            // trader it holds.
            chartTrader?.Dispose();
            chartTrader = value;
            ChartTraderViewModel ctVM = chartTrader;
            // The new trader is given this view model as its parent before the change notification
            // is raised.
            ctVM?.SetParentViewModel(this);
            RaisePropertyChanged("ChartTrader");
        }
    }

    public bool IsTimeFrameEnabled
    {
        get { return timeFrameEnabledFlag; }
        set { SetValue(ref timeFrameEnabledFlag, value, "IsTimeFrameEnabled"); }
    }

    public bool IsScaleEnabled
    {
        get { return scaleEnabledFlag; }
        set { SetValue(ref scaleEnabledFlag, value, "IsScaleEnabled"); }
    }

    public int? SelectedVolumeIndex
    {
        get { return selectedVolumeIndexValue; }
        set { SetValue(ref selectedVolumeIndexValue, value, "SelectedVolumeIndex"); }
    }

    /// <summary>
    /// Only assigning a new array raises a notification; changing elements of the current array in
    /// place does not.
    /// </summary>
    public VolumeSelectorItemSettings[] VolumeSelectorItemSettings
    {
        get { return volumeSelectorItems; }
        set { SetValue(ref volumeSelectorItems, value, "VolumeSelectorItemSettings"); }
    }
}
