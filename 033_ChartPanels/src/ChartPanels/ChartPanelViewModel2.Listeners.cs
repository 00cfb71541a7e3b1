/*
 * Handles the callbacks this chart panel receives as a listener for group, visibility, event,
 * startup and security-subscriber changes. Most of them forward to the chart engine, the chart
 * trader or the view. Subscribing binds the instrument to the view when one exists, and otherwise
 * sets a flag so the instrument is loaded later. It then narrows the allowed chart periods to the
 * candle types that instrument supports. A contract change sets the panel's own instrument and
 * then pushes the contract to each linked panel that holds one.
 */
using System;
using System.Linq;
using OBVENO.Types;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.Charting;

namespace ChartPanels
{
  internal sealed partial class ChartPanelViewModel2 : LazyContentPanelViewModelBase<ChartSettings>,
    IWithDisplayTitle, IWithPanelTitle, IContractHolder,
    IGroupChangedListener, IVisibleChangeListener, IPortfolioSelector,
    IEventListener, IChangeNotifier, IBooleanSetter, ISecuritySubscriber, IStartable, IContentVisibility
  {
    #region Public properties

    public IReplayPlayer ReplayStateListener => chartTitleProvider;

    public bool IsContentVisible
    {
      get => contentVisibleState;
      set => SetValue(ref contentVisibleState, value);
    }

    #endregion

    #region Contract and price interval

    /// <summary>
    /// Resolves the instrument for the contract first, then hands the same contract to each linked
    /// panel whose data context accepts a contract; panels with any other data context are skipped.
    /// </summary>
    private void ApplyContractToPanels(Contract contract)
    {
      SelectedInstrument = instrumentResolver.FindInstrument(contract);

      foreach (var panel in LinkedPanels)
        if (panel.DataContext is IContractHolder instrumentDataSet)
          instrumentDataSet.Contract = contract;
    }

    private void ApplyPriceInterval(AllPriceInterval interval)
    {
    }

    #endregion

    #region Private methods

    /// <summary>
    /// When no engine is present, the null-conditional call does nothing and the object is not
    /// added.
    /// </summary>
    private void AddDrawingObject<TObject>(TObject drawingObject)
      where TObject : DrawingObject
    {
      Core.Engine?.AddDrawingObject(drawingObject);
    }

    internal void RemoveDrawingObject<TObject>(TObject drawingObject)
      where TObject : DrawingObject
    {
      Core.Engine.HideDrawingObject(drawingObject);
    }

    #endregion

    #region GroupChangedListener Members

    void IGroupChangedListener.GroupOnChanged(int? oldGroupId, int? newGroupId)
    {
      // Only the new group id is used; the old id is ignored, and a null new id is passed through
      // as is.
      PanelContractExtensions.ApplyContractToGroup(this, newGroupId);
    }

    #endregion

    #region VisibleChangeListener Members

    public void IsVisibleOnChanged(bool newValue)
    {
      // Hiding the panel leaves fullscreen, but showing it again does not restore fullscreen.
      if (!newValue)
        FullscreenMode = false;
    }

    #endregion

    #region Startable Members

    public void Start()
    {
      View?.TryApplyTemplate(true, null);
    }

    #endregion

    /// <summary>
    /// Runs once, when the chart's first history has loaded: the chart trader then takes the
    /// security and best prices held for it.
    /// </summary>
    public void OnHistoryLoaded()
    {
      ChartTrader.ApplyInitialState();
    }

    #region EventListener Members

    public void OnEventRaised(object sender, EventArgs e)
    {
      // Runs on any raised event, whatever the sender or arguments: it reapplies the trader's
      // initial state and asks for a throttled refresh of data visibility.
      ChartTrader.ApplyInitialState();
      DataVisibleBehavior.RefreshThrottled();
    }

    #endregion

    #region BooleanSetter Members

    public void SetEnabled(bool value)
    {
      // The value passed in is not read; permissions are recomputed from the panel's current
      // state.
      UpdatePanelPermissions();
    }

    #endregion

    #region SecuritySubscriber Members

    public void Subscribe(InstrumentFeed instrument)
    {
      // With no view yet, the flag records that the instrument still has to be loaded once the
      // view exists.
      if (View != null)
        View.SetDataSource(instrument);
      else
        NeedLoadInstrument = true;

      var candleTypes = candleTypeProvider.GetSupportedCandleTypes(instrument);
      // Each supported candle type maps to one chart period, so the allowed periods follow the
      // candle types in the order they are returned.
      AllowChartPeriods = candleTypes.Select(candleType => ChartExtensions.ToChartPeriod(candleType)).ToArray();
    }

    public void Unsubscribe(InstrumentFeed instrument)
    {
      Core.Engine?.UnsubscribeInstrument();
    }

    public void ResumeSubscription(InstrumentFeed instrument)
    {
      Core.Engine?.SubscribeInstrument();
    }

    #endregion

    #region Price formatting

    private string FormatPrice(int value)
    {
      // The int is widened to double before the engine formats it, so 125 is passed as 125.0.
      return Core.Engine.FormatPrice((double)value);
    }

    #endregion
  }
}
