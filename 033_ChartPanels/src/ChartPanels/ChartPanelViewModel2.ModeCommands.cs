/*
 * Holds the chart panel's command handlers and their can-execute checks. It covers stop-order
 * entry, opening linked tape panels, switching between real-time and historical linked mode, bar
 * type and painting mode, and on/off switches for fullscreen, cluster zoom, drawing objects and
 * the trading lock. Each command property returns a field of the class, and the private methods
 * here do the work. Most handlers read or change shared Core state (Core.Parameters, Core.Engine,
 * Core.tradingContext), and several finish with a full Core.DrawNow redraw. Many predicates depend
 * on IsMenuEnabled, and those that touch trading also require DataVisibleBehavior.IsDataVisible.
 */
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.BidAskTape;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.SmartTape;
using Utils.Common.Logging;
using BRARIVIA.Controls.Chart;
using SyveFen;
using static SyveFen.Chartingg.ChartControl;

namespace ChartPanels
{
    internal sealed partial class ChartPanelViewModel2 : LazyContentPanelViewModelBase<ChartSettings>, IWithDisplayTitle, IWithPanelTitle, IContractHolder, IGroupChangedListener, IVisibleChangeListener, IPortfolioSelector, IEventListener, IChangeNotifier, IBooleanSetter, ISecuritySubscriber, IStartable, IContentVisibility
    {
        #region Properties: Commands

        /// <summary>
        /// Submits a buy stop through Core.tradingContext, taking the price, tag and flag from the
        /// draft. With a null draft, placedPrice is null and GetValueOrDefault sends 0, the tag is
        /// null and isFlagged is false.
        /// </summary>
        private void PlaceBuyStopOrder(OrderDraft? price)
        {
            var contextCoreCachedBridge = Core.tradingContext;
            // Without a trading context the call is dropped silently, and nothing is logged.
            if (contextCoreCachedBridge == null)
            {
                return;
            }

            var orderDirection = OrderDirections.Buy;
            var orderType = OrderTypes.Stop;
            var placedPrice = price?.Price;
            var tag = price?.GetTag();
            var isFlagged = price?.GetFlagged() ?? false;

            // The four nulls and the final false are passed as they stand. Only direction, type,
            // price, tag and flag vary between the buy and sell handlers.
            contextCoreCachedBridge.SubmitOrder(
                orderDirection,
                orderType,
                placedPrice.GetValueOrDefault(),
                null,
                null,
                null,
                null,
                tag,
                isFlagged,
                false);
        }

        public ICommand SellStopCommand => sellStopCommand;

        /// <summary>
        /// Same flow as PlaceBuyStopOrder, with the direction set to Sell.
        /// </summary>
        private void PlaceSellStopOrder(OrderDraft? price)
        {
            var contextCoreCachedBridge = Core.tradingContext;
            if (contextCoreCachedBridge == null)
            {
                return;
            }

            var orderDirection = OrderDirections.Sell;
            var orderType = OrderTypes.Stop;
            var placedPrice = price?.Price;
            var tag = price?.GetTag();
            var isFlagged = price?.GetFlagged() ?? false;

            contextCoreCachedBridge.SubmitOrder(
                orderDirection,
                orderType,
                placedPrice.GetValueOrDefault(),
                null,
                null,
                null,
                null,
                tag,
                isFlagged,
                false);
        }

        public ICommand OpenLinkedSmartTapeCommand => openLinkedSmartTapeCommand;

        /// <summary>
        /// Opens a SmartTape panel linked to this chart. The contract identifier is read once,
        /// here. viewContext.Id is read inside the settings factory, so it takes whatever value the
        /// parent panel holds when AddLinkedPanel runs the factory.
        /// </summary>
        private void OpenLinkedSmartTape()
        {
            var viewContext = this.GetParentViewModel<IPanelViewModel>();
            var contractIdentifier = Contract.Identifier;

            AddLinkedPanel<SmartTapeViewModel>(() => new SmartTapeSettings
            {
                ParentChartId = viewContext.Id,
                ContractIdentifier = contractIdentifier,
            });
        }

        public ICommand OpenLinkedBifAskTapeCommand => openLinkedBidAskTapeCommand;

        /// <summary>
        /// Same linking pattern as OpenLinkedSmartTape, producing BidAskTapeSettings for a
        /// BidAskTapeViewModel. It is exposed through OpenLinkedBifAskTapeCommand.
        /// </summary>
        private void OpenLinkedBidAskTape()
        {
            var viewContext = this.GetParentViewModel<IPanelViewModel>();
            var contractIdentifier = Contract.Identifier;

            AddLinkedPanel<BidAskTapeViewModel>(() => new BidAskTapeSettings
            {
                ParentChartId = viewContext.Id,
                ContractIdentifier = contractIdentifier,
            });
        }

        public ICommand SetRealTimeLinkedModeCommand => setRealTimeLinkedModeCommand;

        /// <summary>
        /// The mode is set first, so the history range update and the full redraw both run under
        /// LinkedWindowsMode.None.
        /// </summary>
        private void SetRealTimeLinkedMode()
        {
            Core.Parameters.LinkedWindowsMode = LinkedWindowsMode.None;
            Core.Engine.UpdateHistoryRange();

            Core.DrawNow(ChartChangedArgs.Full);
        }

        public ICommand SetHistoricalLinkedModeCommand => setHistoricalLinkedModeCommand;

        /// <summary>
        /// Unlike the real-time handler, this one does not call UpdateHistoryRange. It sets both
        /// history range positions directly to -1 and then redraws.
        /// </summary>
        private void SetHistoricalLinkedMode()
        {
            Core.Parameters.LinkedWindowsMode = LinkedWindowsMode.CopyForDrawingTool;
            Core.Engine.historyRange.Firspos = -1;
            Core.Engine.historyRange.Secondpos = -1;


            Core.DrawNow(ChartChangedArgs.Full);
        }

        public ICommand OpenTemplatesCommand => openTemplatesCommand;

        private void OpenTemplates()
        {
            // Runs the parent panel's SettingsCommand with parameter 3, and only when that command
            // reports it can execute.
            CommandExtensions2.ExecuteIfCanExecute(this.GetParentViewModel<IPanelViewModel>().SettingsCommand, 3);
        }

        public ICommand ShowOrHidePanelsCommand => showOrHidePanelsCommand;

        private void TogglePanelsHidden()
        {
            PanelsHidden = !PanelsHidden;
        }

        public IDelegateCommand RefreshCommand => pageDownCommand;

        /// <summary>
        /// Returns false when chartTitleProvider is null. Otherwise it returns the provider's
        /// AllowChangeInstrument value.
        /// </summary>
        private bool CanChangeInstrument3()
        {
            return chartTitleProvider?.AllowChangeInstrument ?? false;
        }

        /// <summary>
        /// When the account provider lacks the instrument feature for Contract, the method logs a
        /// warning and returns without touching View.
        /// </summary>
        private void ShowAccountInfoDialog()
        {
            if (!AccountInfoExtensions.HasInstrumentFeature(accountInfoProvider, Contract))
            {
                this.LogWarn("Trading is not available. Can't manage orders for specified account.");

                return;
            }

            View.TryApplyTemplate(true, null);
        }

        public ICommand SetBarsTypeCommand => setBarsTypeCommand;

        /// <summary>
        /// Adjusts width and autoscale for the chosen bar type, then stores it and redraws. Types
        /// without a case only store BarsType and redraw.
        /// </summary>
        private void ApplyBarsType(BarsType t)
        {
            switch (t)
            {
                case BarsType.Candle:
                case BarsType.CandleReplacement:
                    {
                        // The width is reset to 5 only while autoscale is on. With autoscale
                        // disabled, the user's width is kept, subject to the cap below.
                        if (!Core.Parameters.IsAutoScaleDisabled)
                        {
                            Core.Parameters.BarsWidth = 5;
                        }

                        // This cap keeps candles one below the cluster threshold. For example,
                        // with a threshold of 4, a width of 5 becomes 3, while a width of 3 stays
                        // 3.
                        if (Core.Parameters.BarsWidth > Core.Parameters.Settings.CandleSizeTotransformToClusters)
                        {
                            Core.Parameters.BarsWidth = (decimal)(Core.Parameters.Settings.CandleSizeTotransformToClusters - 1);
                        }

                        break;
                    }
                case BarsType.Clusters:
                    {
                        // Clusters turn autoscale back on and leave the current width unchanged.
                        Core.Parameters.IsAutoScaleDisabled = false;

                        break;
                    }
                case BarsType.Tpo:
                    {
                        Core.Parameters.IsAutoScaleDisabled = false;
                        Core.Parameters.BarsWidth = 5;
                        break;
                    }
                case BarsType.VolumeProfile:
                    {
                        Core.Parameters.IsAutoScaleDisabled = false;
                        // VolumeProfile uses a fixed width of 100, while Tpo uses 5. Both turn
                        // autoscale back on.
                        Core.Parameters.BarsWidth = 100;
                        break;
                    }
            }

            // BarsType is assigned after the width changes, so the full redraw sees the final
            // width and type together.
            BarsType = t;
            Core.DrawNow(ChartChangedArgs.Full);
        }

        public ICommand SetPaintingModeCommand => setPaintingModeCommand;

        private void ApplyPaintingMode(PaintingMode d)
        {
            // Only stores the mode. Unlike ApplyBarsType, it does not call DrawNow here.
            PaintingMode = d;
        }

        public IDelegateCommand FullscreenModeChangeCommand => fullscreenModeCommand;

        private bool CanChangeFullscreenMode()
        {
            return IsMenuEnabled;
        }

        private void ToggleFullscreenMode()
        {
            FullscreenMode = !FullscreenMode;
        }

        public IDelegateCommand ClusterZoomModeChangeCommand => clusterZoomModeChangeCommand;

        private bool CanToggleClusterZoomMode()
        {
            return IsMenuEnabled;
        }

        private void ToggleClusterZoomMode()
        {
            // If Core or its Parameters is null, the toggle does nothing.
            var parameters = Core?.Parameters;
            if (parameters is not null)
            {
                parameters.ClustersZoomMode = !parameters.ClustersZoomMode;
            }
        }

        public IDelegateCommand PressClusterZoomModeCommand => pressClusterZoomModeCommand;

        private bool CanPressClusterZoomMode()
        {
            return IsMenuEnabled;
        }

        /// <summary>
        /// Sets cluster zoom on instead of toggling it, so calling it again keeps it on.
        /// UnpressClusterZoomMode is the matching explicit off.
        /// </summary>
        private void PressClusterZoomMode()
        {
            var parameters = Core?.Parameters;
            if (parameters is not null)
            {
                parameters.ClustersZoomMode = true;
            }
        }

        public IDelegateCommand UnpressClusterZoomModeCommand => unpressClusterZoomModeCommand;

        private bool CanUnpressClusterZoomMode()
        {
            return IsMenuEnabled;
        }

        private void UnpressClusterZoomMode()
        {
            var parameters = Core?.Parameters;
            if (parameters is not null)
            {
                parameters.ClustersZoomMode = false;
            }
        }

        public ICommand ResetLayoutCommand => resetLayoutCommand;

        /// <summary>
        /// Always executable. ResetLayout itself does nothing when View is null.
        /// </summary>
        private bool CanResetLayout()
        {
            return true;
        }

        private void ResetLayout()
        {
            View?.UpdateLayout();
        }

        public ICommand SelectVolumeCommand => selectVolumeCommand;

        private bool CanSelectVolume(int? d)
        {
            return true;
        }

        /// <summary>
        /// Stores the index as given, and null is accepted.
        /// </summary>
        private void SelectVolume(int? d)
        {
            SelectedVolumeIndex = d;
        }

        public IDelegateCommand HideAllDrawingObjectsCommand => hideAllDrawingObjectsCommand;

        private bool CanHideAllDrawingObjects()
        {
            return true;
        }

        private void ToggleHideAllDrawingObjects()
        {
            // Flips the HideAllDrawingObjects flag. The property assignment is the whole effect
            // here.
            HideAllDrawingObjects = !HideAllDrawingObjects;
        }

        public ICommand LockAllDrawingObjectsCommand => lockAllDrawingObjectsCommand;

        private bool CanLockAllDrawingObjects()
        {
            return true;
        }

        private void ToggleLockAllDrawingObjects()
        {
            LockAllDrawingObjects = !LockAllDrawingObjects;
        }

        public IDelegateCommand ChangeTradingLockCommand => changeTradingLockCommand;

        /// <summary>
        /// The lock can only be changed when the menu is enabled and instrument data is visible.
        /// Both order-cancel commands use the same rule.
        /// </summary>
        private bool CanChangeTradingLock()
        {
            return IsMenuEnabled && DataVisibleBehavior.IsDataVisible;
        }

        private void ToggleTradingLock()
        {
            TradingIsLocked = !TradingIsLocked;
        }

        public IDelegateCommand CancelLimitOrdersCommand => cancelLimitOrdersCommand;

        private bool CanCancelLimitOrders()
        {
            return IsMenuEnabled && DataVisibleBehavior.IsDataVisible;
        }

        /// <summary>
        /// The trace entry is written only when a trading context exists and CancelLimitOrders
        /// returns true. A null context counts as false.
        /// </summary>
        private void CancelLimitOrders()
        {
            var orderBridge = Core.tradingContext;
            if (orderBridge?.CancelLimitOrders() ?? false)
            {
                TraceExtensions.TraceAction(this, LocalizationKeys.CancelExternalOrder);
            }
        }

        public IDelegateCommand CancelStopOrdersCommand => cancelStopOrdersCommand;

        private bool CanCancelStopOrders()
        {
            return IsMenuEnabled && DataVisibleBehavior.IsDataVisible;
        }

        /// <summary>
        /// Mirrors CancelLimitOrders for stop orders and records the same CancelExternalOrder
        /// localization key.
        /// </summary>
        private void CancelStopOrders()
        {
            var orderBridge = Core.tradingContext;
            if (orderBridge?.CancelStopOrders() ?? false)
            {
                TraceExtensions.TraceAction(this, LocalizationKeys.CancelExternalOrder);
            }
        }
        #endregion

        public InstrumentDataViewModel DataVisibleBehavior => dataVisibleBehavior;

        public TimeFrameViewModel TimeFrameViewModel => timeFrameViewModel;

        public IHotKeys ChartingHotKeys => chartingHotKeys;

        public IHotKeyService TradingHotKeys => hotKeyService;

        /// <summary>
        /// Plain read/write flag backed by needLoadInstrument, with no change notification in the
        /// accessors.
        /// </summary>
        public bool NeedLoadInstrument
        {
            get => needLoadInstrument;
            set => needLoadInstrument = value;
        }
    }
}
