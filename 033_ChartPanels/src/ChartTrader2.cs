/*
 * Connects a chart to a data feed session for trading, turning feed events into chart drawings and
 * filtered events of its own. SubscribeToFeed adds the position drawing and order placer to
 * TradingObjects and attaches the feed handlers; DisposeCore detaches those feed handlers again.
 * Incoming trades, positions, portfolios and order failures are kept only when they match the
 * current Portfolio and Security, and positions must also match TPlusLimit. Order changes rebuild
 * the OrderLine drawings under a lock on TradingObjects, and listeners added through the
 * Add/Remove methods are then told the chart changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using ChartPanels;
using BRARIVIA.Platform.DrawingObjects;
using Utils.Common;
using Utils.Common.Logging;
using static SyveFen.Chartingg.ChartControl;

internal sealed class ChartTrader2 : TradingViewModelBase, ITradingManager
{
	private readonly ChartViewModel chart;

	private readonly IDataFeedSession dataFeedConnector;

	public ChartTrader2(ChartPanelViewModel2 panel, ChartViewModel chart, IDataFeedSession dataFeedConnector, IOrderExecutionHandler executionHandler, IDialogService2 dialogService)
		: base(panel, dataFeedConnector, executionHandler, dialogService)
	{
		this.LoggerName = EmbeddedStringLoader.Lookup(1805377721);
		this.chart = chart;
		this.dataFeedConnector = dataFeedConnector;
		this.TradingObjects = new List<DrawingObject>();
		this.VirtualOCO = new List<OrderLine>();
		// The position drawing starts with no position; the Position setter later hands it the
		// open position.
		this.CurrentPositionObject = new PositionDrawing(null, this, chart);
		this.SellVolumeValue = decimal.One;
		this.BuyVolumeValue = decimal.One;
		this.Tif = TimeInForce.GoodTillCancel;
		// The placer is created here but joins TradingObjects and gets its order handler only in
		// SubscribeToFeed.
		this.OrderPlacer = new OrderPlacer(chart);
		this.DialogServiceName = EmbeddedStringLoader.Lookup(1805337803);
	}

	/// <summary>
	/// Order execution mode
	/// </summary>
	protected override bool CanConvertToMarket()
	{
		// Conversion to market is allowed only when the stop mode is plain Stop.
		return this.TradingSettings.StopMode == SyveFen.ChartTradingSettings.StopOrderMode.Stop;
	}

	/// <summary>
	/// One click mode
	/// </summary>
	protected override bool ExtConfirmation()
	{
		return this.TradingSettings.OneClickMode;
	}

	protected override bool IsAutoConfirmEnabled()
	{
		// Auto confirmation follows the lock state of the order placer, not a trading setting.
		return this.OrderPlacer.IsLocked;
	}

	/// <summary>
	/// Slippage
	/// </summary>
	protected override int GetPriceOffsetTicks()
	{
		return this.TradingSettings.Slippage;
	}

	#region Fields

	public override Portfolio Portfolio
	{
		get
		{
			return this.portfolio;
		}

		set
		{
			if (Equals(this.portfolio, value))
			{
				return;
			}

			this.portfolio = value;
		}
	}

	public override Security Security
	{
		get
		{
			return this.security;
		}

		set
		{
			// On a change the route saved for the new security is restored: if security A was last
			// traded on route "X", selecting A again sets Route to "X". A security with no saved
			// route gets an empty route, which the Route setter then saves for it. A null security
			// leaves Route as it is.
			if (this.security == value)
			{
				return;
			}

			this.security = value;

			if (this.security != null)
			{
				this.Route = this.GetCurrentRoute();
			}

			// Raised on every change, including a change to null.
			SecuritySelected?.Invoke(this.security);
		}
	}

	public bool FastOrderEntryEnabled { get; set; }

	public OrderPlacer OrderPlacer { get; set; }

	public PositionDrawing CurrentPositionObject { get; set; }

	public List<DrawingObject> TradingObjects { get; set; }

	public List<OrderLine> VirtualOCO { get; }

	public override string Route
	{
		get
		{
			return this.route;
		}

		set
		{
			// The value is saved per security only when both the security and the route are
			// non-null. The map is locked because GetCurrentRoute reads it under the same lock.
			this.route = value;
			if (this.Security != null)
			{
				if (this.route != null)
				{
					lock (this.accountSecurityRoute)
					{
						this.accountSecurityRoute[this.Security] = this.route;
					}
				}
			}
		}
	}

	/// <summary>
	/// Last route chosen for each security, so switching securities brings back their routes.
	/// </summary>
	private readonly Dictionary<Security, string> accountSecurityRoute = new();

	private string route = string.Empty;

	/// <summary>
	/// The handler is attached only by the TradingSettings setter, not to this first instance.
	/// </summary>
	private SyveFen.ChartTradingSettings tradingSettings = new();

	public SyveFen.ChartTradingSettings TradingSettings
	{
		get { return this.tradingSettings; }
		set
		{
			if (this.tradingSettings == value)
			{
				return;
			}
			// Detaching first stops a replaced settings object from still redrawing this chart.
			if (this.tradingSettings != null)
			{
				this.tradingSettings.PropertyChanged -= this.TradingSettingsPropertyChanged;
			}

			this.tradingSettings = value;

			if (this.tradingSettings != null)
			{
				this.tradingSettings.PropertyChanged += this.TradingSettingsPropertyChanged;
			}
			// Redraws every trading object and tells chart listeners, then raises the property
			// change.
			this.UpdateTradingObjects();
			this.OnPropertyChanged(EmbeddedStringLoader.Lookup(1805347605));
		}
	}

	private Position position;
	private Portfolio portfolio;
	private Security security;
	private decimal positionPnl;
	private decimal positionVolume;
	private TPlusLimits? tplusLimit;

	public Position Position
	{
		get { return this.position; }
		set
		{
			// Unlike the other setters, this one never skips an equal value: positionUpdated fires
			// on every assignment. The cached PnL and volume are the baseline that
			// OnPositionsChanged compares against.
			this.position = value;
			if (this.CurrentPositionObject.OpenPosition != this.position)
			{
				this.CurrentPositionObject.OpenPosition = this.position;
			}
			this.positionUpdated?.Invoke(this.position);
			if (this.position != null)
			{
				this.positionPnl = this.position.UnrealizedPnL;
				this.positionVolume = this.position.Volume;
			}
			else
			{
				// With no position both cached values become zero, so any later position with
				// volume counts as changed.
				this.positionPnl = this.positionVolume = decimal.Zero;
			}
		}
	}

	#endregion

	#region Events

	public override TPlusLimits? TPlusLimit
	{
		get
		{
			return this.tplusLimit;
		}

		set
		{
			// A new T+ limit selects a different position, so it is looked up again in the feed.
			if (this.tplusLimit == value)
			{
				return;
			}

			this.tplusLimit = value;
			this.RefreshPosition();
		}
	}

	public event Action<Portfolio> PortfolioChanged;

	public event Action<Position> PositionChanged;

	/// <summary>
	/// Raised only by RaiseRefresh.
	/// </summary>
	private Action tradingObjectsChanged;

	public void AddRefreshListener(Action newAction)
	{
		this.tradingObjectsChanged += newAction;
	}

	public void RemoveRefreshListener(Action oldAction)
	{
		this.tradingObjectsChanged -= oldAction;
	}

	public event Action<MyTrade> NewMyTrade;

	public event Action<Order, string> OrderRegisterFailed;

	public event Action<Order, string> OrderCancelFailed;

	public event Action<Order, Order, string> OrderModifyFailed;

	public event Action<Portfolio> PortfolioSelected;

	/// <summary>
	/// Exposes the base class order collection through the interface.
	/// </summary>
	IEnumerable<Order> ITradingManager.Orders
	{
		get { return this.Orders; }
	}

	public event Action<Security> SecuritySelected;

	public IEnumerable<MyTrade> MyTrades
	{
		// Each call filters the feed's trades again and returns a new list.
		get { return this.dataFeedConnector.MyTrades.Where(this.FilterMyTrades).ToList(); }
	}

	private Action<bool> ocoStateChanged;

	public void AddOcoStateListener(Action<bool> handler)
	{
		this.ocoStateChanged += handler;
	}

	public void RemoveOcoStateListener(Action<bool> handler)
	{
		this.ocoStateChanged -= handler;
	}

	private Action<Position> positionUpdated;

	public void AddPositionStateListener(Action<Position> newAction)
	{
		this.positionUpdated += newAction;
	}

	public void RemovePositionStateListener(Action<Position> oldAction)
	{
		this.positionUpdated -= oldAction;
	}

	/// <summary>
	/// Invoked after settings updates and after order or OCO lines are rebuilt, always with
	/// TradingSettingsChanged.
	/// </summary>
	private Action<ChartChangedArgs> chartChangedAction;

	public void AddChartChangedListener(Action<ChartChangedArgs> newAction)
	{
		this.chartChangedAction += newAction;
	}

	public void RemoveChartChangedListener(Action<ChartChangedArgs> oldAction)
	{
		this.chartChangedAction -= oldAction;
	}

	public void RaiseRefresh()
	{
		this.tradingObjectsChanged?.Invoke();
	}

	public void NotifyPortfolioSelected()
	{
		this.PortfolioSelected?.Invoke(this.portfolio);
	}

	#endregion

	#region ITradingManager

	/// <summary>
	/// A second call would add both drawings and every handler again, so feed events would then be
	/// handled twice.
	/// </summary>
	public void SubscribeToFeed()
	{
		lock (this.TradingObjects)
		{
			this.TradingObjects.Add(this.CurrentPositionObject);
			this.TradingObjects.Add(this.OrderPlacer);
		}
		// Order requests made on the chart go through OrderPlacerOnOrderParamsSet into
		// SubmitOrder.
		this.OrderPlacer.AddOrderRequestedHandler(this.OrderPlacerOnOrderParamsSet);

		this.dataFeedConnector.PortfoliosChanged += this.OnNewPortfolios;
		this.dataFeedConnector.NewMyTrades += this.OnNewMyTrades;
		this.dataFeedConnector.NewPositions += this.OnNewPositions;
		this.dataFeedConnector.PositionsChanged += this.OnPositionsChanged;
		this.dataFeedConnector.OrdersRegisterFailed += this.OnOrderRegisterFailed;
		this.dataFeedConnector.OrdersCancelFailed += this.OnOrderCancelFailed;
		this.dataFeedConnector.OrderModifyFailed += this.OnOrderModifyFailed;
	}

	#endregion

	#region Private Methods

	private void TradingSettingsPropertyChanged(object sender, PropertyChangedEventArgs args)
	{
		this.UpdateTradingObjects();
	}

	/// <summary>
	/// Each drawing updates under the list lock. Chart listeners are notified even when the list is
	/// null.
	/// </summary>
	private void UpdateTradingObjects()
	{
		if (this.TradingObjects != null)
		{
			lock (this.TradingObjects)
			{
				foreach (DrawingObject dObj in this.TradingObjects)
				{
					dObj.OnUpdated();
				}
			}
		}
		this.chartChangedAction?.Invoke(ChartChangedArgs.TradingSettingsChanged);
	}

	private void OrderPlacerOnOrderParamsSet(decimal volume, OrderDirections direction, OrderTypes orderType)
	{
		this.LogInfo(EmbeddedStringLoader.Lookup(1805377683) + volume + EmbeddedStringLoader.Lookup(1805336453) + orderType + EmbeddedStringLoader.Lookup(1805336453) + direction);

		// Only direction, type and volume come from the placer; every other order argument is null
		// or false.
		this.SubmitOrder(direction, orderType, volume, null, null, null, null, null, false, false);
	}

	/// <summary>
	/// Returns an empty string when no route is saved for the current security.
	/// </summary>
	private string GetCurrentRoute()
	{
		string result = string.Empty;
		lock (this.accountSecurityRoute)
		{
			if (this.accountSecurityRoute.ContainsKey(this.Security))
			{
				result = this.accountSecurityRoute[this.Security];
			}
		}
		return result;
	}

	public void RefreshPosition()
	{
		this.RefreshPosition(this.dataFeedConnector.Positions);
	}

	private void RefreshPosition(IEnumerable<Position> positions)
	{
		// Takes the first position matching portfolio, security and T+ limit. When none matches,
		// Position becomes null and the cached values become zero.
		Position tplusPosition = positions.FirstOrDefault(position => position.Portfolio == this.Portfolio &&
				position.Security == this.Security && position.TPlusLimit == this.TPlusLimit);
		this.Position = tplusPosition;
		// Raised even when no matching position was found, with null.
		PositionChanged?.Invoke(tplusPosition);
	}

	private void OnNewPortfolios(IEnumerable<Portfolio> portfolios)
	{
		foreach (Portfolio portfolio in portfolios)
		{
			// Only the portfolio equal to the current one is passed on.
			if (this.Portfolio != portfolio)
			{
				continue;
			}

			PortfolioChanged?.Invoke(portfolio);
		}
	}

	private void OnNewPositions(IEnumerable<Position> positions)
	{
		// New positions are searched only while no position is held.
		if (this.Position != null)
		{
			return;
		}

		this.RefreshPosition(positions);
	}

	/// <summary>
	/// Compares with the cached values. For example, if the cached volume is 2 and the update has
	/// 3, positionUpdated fires and the order lines are rebuilt, because entry lines depend on the
	/// position. A change in PnL alone fires only positionUpdated. The cache is refreshed either
	/// way.
	/// </summary>
	private void OnPositionsChanged(IEnumerable<Position> positions)
	{
		foreach (Position newPosition in positions)
		{
			if (newPosition == this.Position)
			{
				if (this.positionPnl != newPosition.UnrealizedPnL || this.positionVolume != newPosition.Volume)
				{
					this.positionUpdated?.Invoke(this.Position);
					if (this.positionVolume != newPosition.Volume)
					{
						List<Order> activeOrders = this.Orders.ToList();
						this.OnOrdersChanged(activeOrders);
					}
				}

				this.positionPnl = newPosition.UnrealizedPnL;
				this.positionVolume = newPosition.Volume;
			}

			// PositionChanged goes out only for positions of the current portfolio, security and
			// T+ limit, whether or not this is the held position.
			if (newPosition.Portfolio != this.Portfolio || newPosition.Security != this.Security)
			{
				continue;
			}

			if (newPosition.TPlusLimit != this.TPlusLimit)
			{
				continue;
			}

			this.PositionChanged?.Invoke(newPosition);
		}
	}

	private void OnOrderRegisterFailed(string error, Order order)
	{
		// Failures of other portfolios or securities are dropped; OnOrderCancelFailed and
		// OnOrderModifyFailed apply the same check, the latter to the old order.
		if (order.Portfolio != this.Portfolio || order.Security != this.Security)
		{
			return;
		}

		this.OrderRegisterFailed?.Invoke(order, error);
	}

	private void OnOrderCancelFailed(string error, Order order)
	{
		if (order.Portfolio != this.Portfolio || order.Security != this.Security)
		{
			return;
		}

		this.OrderCancelFailed?.Invoke(order, error);
	}

	private void OnOrderModifyFailed(Order oldOrder, Order newOrder, string error)
	{
		if (oldOrder.Portfolio != this.Portfolio || oldOrder.Security != this.Security)
		{
			return;
		}

		this.OrderModifyFailed?.Invoke(oldOrder, newOrder, error);
	}

	/// <summary>
	/// The Ask-price calls use the ByVolume methods and the Bid-price calls use the ByQuantity
	/// methods of the base class.
	/// </summary>
	public void BuyAtAsk()
	{
		decimal price = this.chart.Engine.Ask;
		this.BuyByVolume(price);
	}

	public void SellAtAsk()
	{
		decimal price = this.chart.Engine.Ask;
		this.SellByVolume(price);
	}

	public void BuyAtBid()
	{
		decimal price = this.chart.Engine.Bid;
		this.BuyByQuantity(price);
	}

	public void SellAtBid()
	{
		decimal price = this.chart.Engine.Bid;
		this.SellByQuantity(price);
	}

	/// <summary>
	/// Filters the trades before removing the old markers, then adds one marker per trade, so the
	/// set of markers is rebuilt completely.
	/// </summary>
	public void RefreshMyTradeObjects()
	{
		List<MyTrade> trades = this.dataFeedConnector.MyTrades.Where(this.FilterMyTradesOne).ToList();
		this.RemoveMyTradeObjects();
		this.AddMyTradeObjects(trades);
	}

	private void RemoveMyTradeObjects()
	{
		try
		{
			lock (this.TradingObjects)
			{
				// Matches the exact type, so subclasses of MyTradeObject stay.
				this.TradingObjects.RemoveAll(top => top.GetType() == typeof(MyTradeObject));
			}
		}
		catch (Exception ex)
		{
			this.LogError(string.Empty, ex, true);
		}
	}

	private void OnNewMyTrades(IEnumerable<MyTrade> trades)
	{
		// Adds markers incrementally; earlier markers are kept.
		this.AddMyTradeObjects(trades.Where(this.FilterMyTradesTwo).ToList());
	}

	private void AddMyTradeObjects(IEnumerable<MyTrade> trades)
	{
		try
		{
			lock (this.TradingObjects)
			{
				foreach (MyTrade trade in trades)
				{
					this.TradingObjects.Add(new MyTradeObject(trade, this, this.chart));
				}
			}

			// Events are raised outside the lock, and only after every marker has been added.
			foreach (MyTrade trade in trades)
			{
				this.NewMyTrade?.Invoke(trade);
			}
		}
		catch (Exception ex)
		{
			// Errors are logged rather than rethrown, so a failed trade update does not stop the
			// feed callback.
			this.LogError(string.Empty, ex, true);
		}
	}

	public void EvaluatePositionState()
	{
		// Reverses the held position; EvaluateStopState flattens it. Both act on Position, which
		// may be null.
		this.ReversePosition(this.Position);
	}

	public void EvaluateStopState()
	{
		this.FlattenPosition(this.Position);
	}

	#endregion

	#region IDisposable

	protected override void DisposeCore(bool disposing)
	{
		// The base is disposed first, then the feed handlers are detached.
		base.DisposeCore(disposing);

		this.dataFeedConnector.NewMyTrades -= this.OnNewMyTrades;
		this.dataFeedConnector.NewPositions -= this.OnNewPositions;
		this.dataFeedConnector.PositionsChanged -= this.OnPositionsChanged;
		this.dataFeedConnector.PortfoliosChanged -= this.OnNewPortfolios;
		this.dataFeedConnector.OrdersRegisterFailed -= this.OnOrderRegisterFailed;
		this.dataFeedConnector.OrdersCancelFailed -= this.OnOrderCancelFailed;
		this.dataFeedConnector.OrderModifyFailed -= this.OnOrderModifyFailed;
	}

	#endregion

	protected override void SetTradingEnabled(bool state)
	{
		this.TradingSettings.OneClickMode = state;
	}

	/// <summary>
	/// Drops every OrderLine and rebuilds them from the orders of the current portfolio, grouped by
	/// price. Non-limit orders are keyed by trigger price when they are Stop or StopLimit and by
	/// price otherwise. No filter on security is applied here.
	/// </summary>
	protected override void OnOrdersChanged(IList<Order> sourceOrders)
	{
		try
		{
			#region Remove orders
			lock (this.TradingObjects)
			{
				this.TradingObjects.RemoveAll(top => top.GetType() == typeof(OrderLine));
			}

			#endregion

			#region
			var limitOrders = new Dictionary<decimal, List<Order>>();
			foreach (Order order in sourceOrders.Where(od =>
						 od.Portfolio == this.Portfolio && od.Type == OrderTypes.Limit))
			{
				decimal value = order.Price;
				if (order.Type is OrderTypes.Stop or OrderTypes.StopLimit)
				{
					value = order.TriggerPrice;
				}
				if (!limitOrders.ContainsKey(value))
				{
					limitOrders.Add(value, new List<Order>());
				}
				limitOrders[value].Add(order);
			}
			var stopOrders = new Dictionary<decimal, List<Order>>();
			foreach (Order order in sourceOrders.Where(od =>
						 od.Portfolio == this.Portfolio && od.Type != OrderTypes.Limit))
			{
				decimal value = order.Price;
				if (order.Type is OrderTypes.Stop or OrderTypes.StopLimit)
				{
					value = order.TriggerPrice;
				}
				if (!stopOrders.ContainsKey(value))
				{
					stopOrders.Add(value, new List<Order>());
				}
				stopOrders[value].Add(order);
			}
			// Each group becomes one line of type 0, or 1 when a position is held and the key lies
			// within one tick of its average price. For example, with an average of 100.00 and a
			// tick of 0.25, a key of 100.10 gives type 1, while 100.25 gives 0 because the
			// comparison is strict.
			foreach (KeyValuePair<decimal, List<Order>> grouping in limitOrders)
			{
				int type = 0; // Limit orders
				if (this.Position != null && this.Position.Volume != decimal.Zero )
				{
					if (Math.Abs(grouping.Key - this.Position.AveragePrice) < this.Position.Security.TickSize)
						type = 1; // Position Entry
				}

				lock (this.TradingObjects )
				{ 
					this.TradingObjects.Add(new OrderLine(grouping.Value, type, this, this.chart, this.dataFeedConnector));
				}
			}
			foreach (KeyValuePair<decimal, List<Order>> grouping in stopOrders)
			{
				int type = 0; // Stop orders
				if (this.Position != null && this.Position.Volume != decimal.Zero)
				{
					if (Math.Abs(grouping.Key - this.Position.AveragePrice) < this.Position.Security.TickSize)
						type = 1; // Position Entry

				}
				// A stop group at the same key as a limit group has its type raised by one. With
				// no position, a stop at 101 beside a limit at 101 gets type 1; near the entry
				// price it gets type 2.
				if (limitOrders.ContainsKey(grouping.Key))
				{
					type++; // OCO link orders
				}

				lock (this.TradingObjects)
				{
					this.TradingObjects.Add(new OrderLine(grouping.Value, type, this, this.chart, this.dataFeedConnector));
				}
			}

			// Chart listeners are notified once, after all lines are added.
			this.chartChangedAction?.Invoke(ChartChangedArgs.TradingSettingsChanged);

			#endregion
		}
		catch (Exception ex)
		{
			// If rebuilding fails, the lines removed earlier stay removed until the next change.
			this.LogError(string.Empty, ex, true);
		}
	}

	protected override void OnOcoActiveChanged()
	{
		this.ocoStateChanged?.Invoke(this.IsOcoActive);
	}

	/// <summary>
	/// Virtual OCO lines are rebuilt separately from TradingObjects under their own lock. There is
	/// one type 0 line per order, each flagged IsVirtualOCO.
	/// </summary>
	protected override void OnOcoStateUpdated()
	{
		lock (this.VirtualOCO)
		{
			this.VirtualOCO.Clear();
			foreach (Order order in this.OcoOrders)
			{
				this.VirtualOCO.Add(new OrderLine(new List<Order> { order }, 0, this, this.chart, this.dataFeedConnector)
				{ IsVirtualOCO = true });
			}
		}

		this.chartChangedAction?.Invoke(ChartChangedArgs.TradingSettingsChanged);
	}

	public override string ToString()
	{
		return EmbeddedStringLoader.Lookup(1805377907);
	}

	/// <summary>
	/// With no chart host the price passes without the base check. When the chart trader is
	/// enabled, a validation error focuses the volume field and rejects the price. Otherwise a
	/// non-blank error read from the trader's indexer is shown as a notification and rejects it.
	/// </summary>
	protected override bool IsPriceValid(decimal? stopLossPrice)
	{
		ChartPanelViewModel2 panel = this.chart.GetChartHost();
		if (panel == null)
		{
			return true;
		}
		if (panel.ChartTraderIsEnabled)
		{
			if (panel.ChartTrader.HasValidationError)
			{
				panel.ChartTrader.VolumeIsFocused = true;
				return false;
			}
		}
		else
		{
			string error = panel.ChartTrader[EmbeddedStringLoader.Lookup(1805329795)];
			if (error != null && !error.IsNullOrWhiteSpace())
			{
				this.chart.ShowNotification(error, true);
				return false;
			}
		}

		return base.IsPriceValid(stopLossPrice);
	}

	/// <summary>
	/// Keeps trades of the current security and portfolio; FilterMyTradesOne and FilterMyTradesTwo
	/// use the same test for refreshing and for incoming trades.
	/// </summary>
	private bool FilterMyTrades(MyTrade d)
	{
		return d.Security == this.Security && d.Portfolio == this.Portfolio;
	}

	private bool FilterMyTradesOne(MyTrade d)
	{
		return d.Security == this.Security && d.Portfolio == this.Portfolio;
	}

	private bool FilterMyTradesTwo(MyTrade d)
	{
		return d.Security == this.Security && d.Portfolio == this.Portfolio;
	}
}
