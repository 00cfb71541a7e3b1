/*
 * Holds the chart panel's drawing, editing, template and order commands. Each public property
 * exposes a delegate command stored in a backing field. Most commands pair with a predicate that
 * requires chart data to be visible and the menu to be enabled. Drawing actions work on the engine
 * reached through Core, and many of them then raise ItemsChanged on the View so the chart
 * refreshes. Template and snapshot loads go through a dialog, and limit orders go to the trading
 * context held by Core.
 */
using System.Windows.Input;
using static SyveFen.Chartingg.ChartControl;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common.Logging;
using UpArrow = BRARIVIA.Platform.DrawingObjects.UpArrow;

namespace ChartPanels;

internal sealed partial class ChartPanelViewModel2 : LazyContentPanelViewModelBase<ChartSettings>, IWithDisplayTitle, IWithPanelTitle, IContractHolder, IGroupChangedListener, IVisibleChangeListener, IPortfolioSelector, IEventListener, IChangeNotifier, IBooleanSetter, ISecuritySubscriber, IStartable, IContentVisibility
{
	/// <summary>
	/// Returns the backing command instance, so each read of this property yields the same object.
	/// </summary>
	public IDelegateCommand AddDotCommand => dotAddCommandSource;

	/// <summary>
	/// Returns false while data is hidden and otherwise returns IsMenuEnabled. For example, visible
	/// data with the menu disabled gives false. The other Can methods in this class repeat this
	/// check.
	/// </summary>
	private bool CanAddDot()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void AddDot()
	{
		TraceExtensions.TraceAction(this, "Added Ddot");
		// The new Dot is built on this panel's Core, so it belongs to this chart's engine and not
		// another panel's.
		AddDrawingObject<Dot>(new Dot(Core));
	}

	public IDelegateCommand AddDiamondCommand => diamondAddCommandSource;

	private bool CanAddDiamond()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void AddDiamond()
	{
		TraceExtensions.TraceAction(this, "Added Diamond");
		AddDrawingObject<Diamond>(new Diamond(Core));
	}

	public IDelegateCommand AddSquareCommand => squareAddCommandSource;

	private bool CanAddSquare()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void AddSquare()
	{
		TraceExtensions.TraceAction(this, "Added Square");
		AddDrawingObject<Square>(new Square(Core));
	}

	public IDelegateCommand AddUpArrowCommand => upArrowAddCommandSource;

	private bool CanAddUpArrow()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void AddUpArrow()
	{
		TraceExtensions.TraceAction(this, "Added Up Arrow");
		AddDrawingObject<UpArrow>(new UpArrow(Core));
	}

	public IDelegateCommand AddDownArrowCommand => downArrowAddCommandSource;

	private bool CanAddDownArrow()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void AddDownArrow()
	{
		TraceExtensions.TraceAction(this, "Added Down Arrow");
		AddDrawingObject<DownArrow>(new DownArrow(Core));
	}

	public IDelegateCommand DelSelectedCommand => delSelectedCommandSource;

	private bool CanDeleteSelected()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void DeleteSelected()
	{
		Core.Engine.RefreshDrawingObjects();
		View.OnChartChanged(ChartChangedArgs.ItemsChanged);
	}

	public IDelegateCommand DeleteAllCommand => deleteAllCommandSource;

	private bool CanDeleteAll()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void DeleteAll()
	{
		Core.Engine.ClearDrawings();
		// Every drawing object is cleared, and ItemsChanged is then sent to the View so the
		// visible chart matches the engine's emptied collection.
		View.OnChartChanged(ChartChangedArgs.ItemsChanged);
	}

	public IDelegateCommand SelectAllCommand => selectAllCommandSource;

	private bool CanSelectAll()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void SelectAll()
	{
		// Selection is scoped to the engine's current instrument. The KeepSelectedObjects setting
		// is passed through as it is.
		Core.Engine.DrawingObjects.ApplySelection(Core.Engine.Instrument, Core.Parameters.Settings.KeepSelectedObjects);
		View.OnChartChanged(ChartChangedArgs.ItemsChanged);
	}

	public IDelegateCommand CopyAllCommand => copyAllCommandSource;

	private bool CanCopyAll()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void CopyAll()
	{
		Core.Engine.DrawingObjects.CutObjects(Core.Engine.Instrument.UniqueName);
	}

	public IDelegateCommand CopySelectedCommand => copySelectedCommandSource;

	private bool CanCopySelected()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void CopySelected()
	{
		Core.Engine.DrawingObjects.CopyObjects(Core.Engine.Instrument.UniqueName);
	}

	public IDelegateCommand PasteCommand => pasteCommandSource;

	private bool CanPaste()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void Paste()
	{
		Core.Engine.ClearInstrumentDrawings();
		View.OnChartChanged(ChartChangedArgs.ItemsChanged);
	}

	public IDelegateCommand UndoCommand => undoCommandSource;

	private bool CanUndo()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void Undo()
	{
		Core.Engine.ClearAllDrawings();
		View.OnChartChanged(ChartChangedArgs.ItemsChanged);
	}

	public IDelegateCommand ObjectListCommand => showObjectListCommandSource;

	private bool CanShowObjectList()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void ShowObjectList()
	{
		// A fresh view model is created each time the list is opened, wrapping the engine's live
		// drawing collection and Core.
		DrawingObjectsViewModel viewModel = new DrawingObjectsViewModel(Core.Engine.DrawingObjects, Core);
		// The dialog service is resolved by a looked-up key. The dialog is titled from localized
		// strings, keyed by the InfoView2 view, and owned by this panel.
		this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805348252)).ShowDialog(null, Strings.DrawingObjects, typeof(InfoView2).GetViewKey(), viewModel, (object)null, (object)this);
	}

	public IDelegateCommand MakeScreenShotCommand => screenShotCommandSource;

	/// <summary>
	/// Unlike the other predicates here, this one skips the data-visibility check and depends only
	/// on IsMenuEnabled.
	/// </summary>
	private bool GetMenuEnabled()
	{
		return IsMenuEnabled;
	}

	public IDelegateCommand ChartTraderCommand => chartTraderCommandSource;

	private bool CanToggleChartTrader()
	{
		if (!DataVisibleBehavior.IsDataVisible)
		{
			return false;
		}
		return IsMenuEnabled;
	}

	private void ToggleChartTrader()
	{
		// Each execution flips the current state, so two calls in a row restore the original
		// value.
		ChartTraderIsEnabled = !ChartTraderIsEnabled;
	}

	public IDelegateCommand SetTemplateCommand => setTemplateCommandSource;

	private void LoadTemplate(string name)
	{
		IDialogService service = this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805337803));
		// When the selection returns null, nothing is logged and no template is applied.
		ChartSettings chartSettings = DialogExtensions2.SelectChartTemplate(settingsGroup, name, service, this, true);
		if (chartSettings != null)
		{
			LoggerHelper.LogInfo(this, "Set template " + name + " for chart panel");
			// Templates go through ApplyChartTemplate, whereas LoadSnapshot below uses
			// ApplyChartSettings for its result.
			ApplyChartTemplate(chartSettings);
		}
	}

	public IDelegateCommand SetSnapshotCommand => setSnapshotCommandSource;

	private void LoadSnapshot(string name)
	{
		IDialogService service = this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805337803));
		// A null result leaves the current settings untouched.
		ChartSettings chartSettings = DialogExtensions2.SelectChartSnapshot(settingsGroup, name, service, this, true);
		if (chartSettings != null)
		{
			LoggerHelper.LogInfo(this, "Set chart panel. Chart panel take snapshot from " + name + " No sync");
			ApplyChartSettings(chartSettings);
		}
	}

	public IDelegateCommand ReloadDataCommand => reloadDataCommandSource;

	/// <summary>
	/// Returns false when no title provider is set; otherwise the provider's AllowChangeInstrument
	/// decides.
	/// </summary>
	private bool CanChangeInstrument2()
	{
		if (chartTitleProvider == null)
		{
			return false;
		}
		return chartTitleProvider.AllowChangeInstrument;
	}

	private void ReloadData()
	{
		// When View is null, the null-conditional operator skips the load entirely.
		View?.LoadChartAsync();
	}

	public ICommand BuyLimitCommand => buyLimitCommandSource;

	private void PlaceBuyLimit(OrderDraft order)
	{
		// Without a trading context, no order is submitted and the command does nothing.
		ChartTrader2 chartTrader = Core.tradingContext;
		if ((object)chartTrader != null)
		{
			OrderDirections orderDirection = OrderDirections.Buy;
			OrderTypes orderType = OrderTypes.Limit;
			// A null draft still submits an order: the price falls back to 0, the portfolio stays
			// null and the flag is false.
			decimal price = order?.Price ?? default(decimal);
			decimal? stopPrice = null;
			string stopOrderTitle = null;
			object portfolio;
			if (order == null)
			{
				portfolio = null;
			}
			else
			{
				// The draft's tag is passed as the portfolio argument of SubmitOrder.
				portfolio = order.GetTag();
			}
			bool useOptimisticResultHandling = order?.GetFlagged() ?? false;
			// Arguments in order are the direction, the type, the price, no stop price, no stop
			// title, two nulls, the portfolio, the flag and false.
			chartTrader.SubmitOrder(orderDirection, orderType, price, stopPrice, stopOrderTitle, null, null, portfolio, useOptimisticResultHandling, false);
		}
	}

	public ICommand SellLimitCommand => sellLimitCommandSource;

	/// <summary>
	/// Matches PlaceBuyLimit line for line except that the direction is Sell.
	/// </summary>
	private void PlaceSellLimit(OrderDraft order)
	{
		ChartTrader2 chartTrader = Core.tradingContext;
		if ((object)chartTrader != null)
		{
			OrderDirections orderDirection = OrderDirections.Sell;
			OrderTypes orderType = OrderTypes.Limit;
			decimal price = order?.Price ?? default(decimal);
			decimal? stopPrice = null;
			string stopOrderTitle = null;
			object portfolio;
			if (order == null)
			{
				portfolio = null;
			}
			else
			{
				portfolio = order.GetTag();
			}
			bool useOptimisticResultHandling = order?.GetFlagged() ?? false;
			chartTrader.SubmitOrder(orderDirection, orderType, price, stopPrice, stopOrderTitle, null, null, portfolio, useOptimisticResultHandling, false);
		}
	}

	/// <summary>
	/// Exposed as a plain ICommand, like the two limit commands above, rather than as
	/// IDelegateCommand.
	/// </summary>
	public ICommand BuyStopCommand => buyStopCommandSource;
}
