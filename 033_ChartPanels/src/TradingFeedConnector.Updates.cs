/*
 * Takes trade, order, portfolio and position updates from data feed connectors, merges them into
 * shared collections under locks and raises events for them. Trades are first recorded per account
 * by a PositionTracker, then matched against orderGroups, whose completed orders go through the
 * same state processing as feed orders. ProcessOrderStates moves orders between pending and active
 * sets, plays notification sounds by status and clears OCO pairs, queueing cancels of leftover
 * legs on a work queue before raising OrderUpdated for each order. Portfolio updates create or
 * refresh the account trackers that trades and positions later reach through
 * GetOrCreateAccountState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using BRARIVIA.Core;
using BRARIVIA.Platform.Providers.Notifications.Sounds;
using BRARIVIA.SystemStatistics.Amplitude;
using Utils.Common.Collections;
using Utils.Common.Logging;

internal sealed partial class TradingFeedConnector
{
	/// <summary>
	/// ProcessTrade runs on every trade before the account lock is taken; the second pass, under
	/// accountStates.SyncRoot, raises only trades whose tracker returned Added.
	/// </summary>
	private void ProcessTrades(IEnumerable<MyTrade> trades, IDataFeedConnector sender)
	{
		try
		{
			foreach (var myTrade in trades)
			{
				ProcessTrade(myTrade);
			}

			lock (accountStates.SyncRoot)
			{
				var tradeEvents = new List<MyTrade>();
				var filledOrders = new List<Order>();

				foreach (var myTrade in trades)
				{
					// A trade whose account state comes back null is skipped and raises no event.
					var portfolioWatcher = GetOrCreateAccountState(myTrade.Portfolio);
					if (portfolioWatcher == null)
					{
						continue;
					}

					// The value from feedLogger.GetCommission for the trade's instrument is handed
					// to AddTrade along with the trade.
					var multiplicator = feedLogger.GetCommission(myTrade.Security.Instrument);
					if (portfolioWatcher.AddTrade(myTrade, multiplicator) != PositionTracker.OperationResult.Added)
					{
						continue;
					}

					tradeEvents.Add(myTrade);
				}

				lock (orderGroups)
				{
					// Matched groups are collected here and removed only after the loop, so
					// orderGroups is not changed while it is being enumerated.
					var fila = new List<OrderTradeAggregator>();

					foreach (var order in orderGroups)
					{
						// Each group gets the whole batch as a new list; a null result leaves the
						// group in orderGroups for a later batch.
						var dt = order.CreateAggregateTrade(trades.ToList());
						if (dt is null)
						{
							continue;
						}

						tradeEvents.Add(dt);
						fila.Add(order);

						// The group's order is rewritten as done at the aggregate price with
						// nothing unfilled and no trigger price; for example, an aggregate trade
						// at 101.5 sets Price to 101.5 and Unfilled to 0.
						var orderEvent = order.GetOrder();
						orderEvent.State = OrderStates.Done;
						orderEvent.TriggerPrice = 0;
						orderEvent.Price = dt.Price;
						orderEvent.Unfilled = 0;

						filledOrders.Add(orderEvent);
						LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805354805),
						orderEvent.Id);
					}

					foreach (var f in fila)
					{
						orderGroups.Remove(f);
					}
				}

				// Storing and raising happen while the account lock is still held, so handlers run
				// inside it.
				if (tradeEvents.Count > 0)
				{
					lock (myTrades)
					{
						myTrades.AddRange(tradeEvents);
					}

					newMyTradesHandlers?.Invoke(tradeEvents);
				}

				if (filledOrders.Count > 0)
				{
					// Orders completed from groups get the same sounds, active-set removal and OCO
					// cleanup as orders reported by the feed.
					ProcessOrderStates(filledOrders);
				}
			}
		}
		catch (Exception error)
		{
			// The exception is logged and swallowed; trades already added to trackers stay added
			// even if raising failed partway.
			LoggerHelper.LogError(this, string.Empty, error, true);
		}
	}

	/// <summary>
	/// The string built from the options and demo flag is added to platformSettings.OrderEvents,
	/// and when Add returns false the amplitude service is not called. isDemo comes from
	/// IsGroupMatch, while TestNet comes from the connector's own IsDemo flag.
	/// </summary>
	private void SendFirstOrderEvent(IDataFeedConnector dataFeedConnector, Order order)
	{
		var connector = connectorRegistry.GetConnectorSettings(dataFeedConnector);

		var isDemo = connector != null && DataFeedConnectorExtensions.IsGroupMatch(connector);

		var amplitudeOrderOptions = new OrderOptions
		{
			Order = default,

			Instrument = order.SecurityId,
			TestNet = connector is {IsDemo: true}
		};

		var orderEvent = TraceExtensions.DescribeOrderOptions(amplitudeOrderOptions, isDemo);

		if (!platformSettings.OrderEvents.Add(orderEvent))
		{
			return;
		}

		amplitudeService.CreateFirstOrder(isDemo, amplitudeOrderOptions);
	}

	private void UpdateOrders(IEnumerable<Order> orders)
	{
		// Materialized once so the same orders are stored, raised and processed without
		// enumerating the source again; an array is used as is.
		var arreyOrders = orders as Order[] ?? orders.ToArray();
		foreach (var arreyOrder in arreyOrders)
		{
			var order = arreyOrder;

			if (order.State is OrderStates.Done)
			{
				ProcessOrderCanceled(order);
			}

			lock (orderBook)
			{
				// Matching uses ExtId when it is non-zero, otherwise Id, always within the same
				// portfolio; for example, ExtId 0 and Id 42 finds the stored order with Id 42. A
				// match is replaced by the incoming object, so the book keeps the latest instance.
				var savedOrder = order.ExtId != 0
					? orderBook.FirstOrDefault(o => o.ExtId == order.ExtId && o.Portfolio == order.Portfolio)
					: orderBook.FirstOrDefault(o => o.Id == order.Id && o.Portfolio == order.Portfolio);

				if (savedOrder != null)
				{
					orderBook.Remove(savedOrder);
					orderBook.Add(order);
				}
				else
				{
					orderBook.Add(order);
				}
			}
		}

		// Handlers receive the whole batch before state processing runs.
		newOrdersHandlers?.Invoke(arreyOrders);

		ProcessOrderStates(arreyOrders);
	}

	/// <summary>
	/// Unlike UpdateOrders, ProcessOrderCanceled is called whatever the state, and orderBook is not
	/// touched.
	/// </summary>
	private void UpdateOrder(Order order)
	{
		ProcessOrderCanceled(order);

		ProcessOrderStates(new[] {order});
	}

	private void ProcessOrderStates(IEnumerable<Order> orders)
	{
		RefreshOrderFlags();

		foreach (var newOrder in orders)
		{
			lock (activeOrders)
			{
				// A placed non-limit order that is the first leg of an OCO pair plays the modify
				// sound.
				if (newOrder.Status() is OrderStatus.Placed)
				{
					if (newOrder.Type == OrderTypes.Limit)
					{
						// Only this order is skipped here: later orders in the batch, the OCO
						// cleanup and the OrderUpdated events still run.
						continue;
					}

					lock (ocoPairs)
					{
						var order = ocoPairs.FirstOrDefault(x => x.First.Id == newOrder.Id);
						if (order != null)
						{
							Utils.Common.TaskExtensions.ObserveException(notificationService.PlaySoundAsync(PlatformSounds.OrderModifyed, false));
						}
					}
				}

				// An order not in activeOrders takes part in the status switch only if it is
				// Active and waiting in pendingOrders, and in that case it moves to activeOrders.
				if (!activeOrders.Contains(newOrder))
				{
					lock (pendingOrders)
					{
						if (newOrder.State != OrderStates.Active || !pendingOrders.Contains(newOrder))
						{
							continue;
						}

						activeOrders.Add(newOrder);
						pendingOrders.Remove(newOrder);
					}
				}

				switch (newOrder.Status())
				{
					// A canceled order returns to pendingOrders; the cancel sound is left out when
					// the order is the second leg of a pair.
					case OrderStatus.Canceled:
					{
						activeOrders.Remove(newOrder);

						lock (pendingOrders)
						{
							pendingOrders.Add(newOrder);
						}

						lock (ocoPairs)
						{
							if (ocoPairs.FirstOrDefault(x => x.Second.Id == newOrder.Id) is null)
							{
								Utils.Common.TaskExtensions.ObserveException(notificationService.PlaySoundAsync(PlatformSounds.OrderCanceled, false));
							}
						}

						break;
					}
					case OrderStatus.Filled:
					{
						activeOrders.Remove(newOrder);

						// Market and limit fills use the regular fill sound; every other type uses
						// the stop fill sound.
						if (newOrder.Type is OrderTypes.Market or OrderTypes.Limit)
						{
							Utils.Common.TaskExtensions.ObserveException(notificationService.PlaySoundAsync(PlatformSounds.OrderFill, false));
						}
						else
						{
							Utils.Common.TaskExtensions.ObserveException(notificationService.PlaySoundAsync(PlatformSounds.StopOrderFill, false));
						}

						break;
					}
					case OrderStatus.Placed:
					{
						// The set records placed orders, so the placed sound plays once per order
						// even if Placed is reported again.
						lock (cancelledOrders)
						{
							if (!cancelledOrders.Contains(newOrder))
							{
								cancelledOrders.Add(newOrder);
								Utils.Common.TaskExtensions.ObserveException(notificationService.PlaySoundAsync(PlatformSounds.OrderPlaced, false));
							}
						}

						break;
					}
				}
			}
		}

		// usedGroups holds OCO groups whose stored stop order was active; their remaining
		// ocoOrders entries are cancelled below.
		var usedGroups = new List<string>();

		var failedOrders = new List<Order>();
		foreach (var newOrder in orders)
		{
			// For a done order in a group, any pair of that group with both legs still active has
			// its first leg queued for cancellation.
			if (newOrder.State == OrderStates.Done && newOrder.OCOGroup != string.Empty)
			{
				lock (ocoPairs)
				{
					var oco = ocoPairs.FirstOrDefault(x =>
						x.First.OCOGroup == newOrder.OCOGroup || x.Second.OCOGroup == newOrder.OCOGroup);

					if (oco != null && oco.First.State == OrderStates.Active &&
						oco.Second.State == OrderStates.Active)
					{
						failedOrders.Add(oco.First);
					}

					var ocoNotCancel = ocoPairs.FirstOrDefault(x =>
						x.Second.OCOGroup == newOrder.OCOGroup);

					if (ocoNotCancel != null && ocoNotCancel.First.State == OrderStates.Active &&
						ocoNotCancel.Second.State == OrderStates.Active)
					{
						failedOrders.Add(ocoNotCancel.First);
					}
				}

				lock (ocoOrders)
				{
					var finishStopOrder =
						ocoOrders.FirstOrDefault(x => x.OCOGroup == newOrder.OCOGroup);
					// When the done order is itself a leg of a pair, the pair and the group's stop
					// order are dropped and continue skips the remaining checks for this order.
					if (finishStopOrder != null)
					{
						lock (ocoPairs)
						{
							var order = ocoPairs.FirstOrDefault(x =>
								x.First.Id == newOrder.Id || x.Second.Id == newOrder.Id);
							if (order != null)
							{
								ocoPairs.Remove(order);
								ocoOrders.Remove(finishStopOrder);
								continue;
							}
						}
					}

					// Otherwise an active stop order of this group marks the group once.
					if (finishStopOrder != null && finishStopOrder.WasActive &&
						!usedGroups.Contains(newOrder.OCOGroup))
					{
						usedGroups.Add(newOrder.OCOGroup);
					}
				}
			}

			// An order that is now active clears the pair whose first leg shares its group, along
			// with all ocoOrders of that group; with no such pair, continue moves on to the next
			// order.
			if (newOrder.State == OrderStates.Active && newOrder.OCOGroup != string.Empty)
			{
				lock (ocoOrders)
				{
					lock (ocoPairs)
					{
						var pair = ocoPairs
							.FirstOrDefault(x => x.First.OCOGroup == newOrder.OCOGroup);

						if (pair is null)
						{
							continue;
						}

						ocoPairs.Remove(pair);
						ocoOrders.RemoveAll(x => x.OCOGroup == pair.First.OCOGroup);
					}
				}
			}
		}

		lock (ocoOrders)
		{
			// Orders to cancel are taken out of ocoOrders first so later batches do not match them
			// again.
			failedOrders.AddRange(ocoOrders.Where(x => usedGroups.Contains(x.OCOGroup)));

			foreach (var order in failedOrders)
			{
				ocoOrders.Remove(order);
			}
		}

		// Cancels run on orderWorkQueue, from the last collected order to the first.
		orderWorkQueue.Process(() =>
		{
			for (var index = failedOrders.Count - 1; index >= 0; index--)
			{
				var order = failedOrders[index];
				CancelOrder(order);
			}
		});

		// Raised for every order in the batch, including limit orders skipped in the first pass.
		foreach (var order in orders)
		{
			RaiseOrderUpdated(order);
		}
	}

	private void RaisePortfoliosRefreshed(IEnumerable<Portfolio> portfolios, IDataFeedConnector sender)
	{
		portfoliosChangedHandlers?.Invoke(portfolios);
	}

	/// <summary>
	/// After the manager drops the portfolio, orders and trades with its AccountID are purged from
	/// the local stores, then portfolioAddedHandlers is invoked with that portfolio.
	/// </summary>
	private void RemovePortfolio(IDataFeedConnector dataFeedConnector, Portfolio portfolio)
	{
		portfolioManager.RemovePortfolio(portfolio);

		lock (orderBook)
		{
			orderBook.RemoveWhere(o => o.AccountID == portfolio.AccountID);
		}

		lock (myTrades)
		{
			myTrades.RemoveWhere(t => t.AccountID == portfolio.AccountID);
		}

		portfolioAddedHandlers?.Invoke(portfolio);
	}

	private void UpdatePortfolios(IEnumerable<Portfolio> portfolios, IDataFeedConnector sender)
	{
		try
		{
			lock (this.portfolios)
			{
				this.portfolios.AddRange(portfolios);
			}

			foreach (var portfolio in portfolios)
			{
				// Each account id is bound to the connector that last reported it; an existing
				// tracker receives the new portfolio object, otherwise a new PositionTracker is
				// created.
				accountConnectors[portfolio.AccountID] = sender;

				if (accountStates.ContainsKey(portfolio.AccountID))
				{
					accountStates[portfolio.AccountID].SetPortfolio(portfolio);
				}
				else
				{
					accountStates.Add(portfolio.AccountID, new PositionTracker(portfolio));
				}
			}

			portfoliosAdded?.Invoke(portfolios);
		}
		catch (Exception ex)
		{
			// Only the exception message is logged, at debug level.
			LoggerHelper.LogDebug(this, ex.Message);
		}
	}

	private void UpdatePositions(IEnumerable<Position> positions, IDataFeedConnector sender)
	{
		UpdatePositionsCore(positions, sender);
	}

	private void UpdatePositionsCore(IEnumerable<Position> positions, IDataFeedConnector sender)
	{
		try
		{
			// ProcessPositionUpdate runs for every position; a position is appended only if the
			// list does not already contain it.
			lock (this.positions)
			{
				foreach (var position in positions)
				{
					ProcessPositionUpdate(position);

					if (!this.positions.Contains(position))
					{
						this.positions.Add(position);
					}
				}
			}

			lock (accountStates.SyncRoot)
			{
				var positionAdded = new List<Position>();
				var positionModified = new List<Position>();

				foreach (var position in positions)
				{
					var portfolioWatcher = GetOrCreateAccountState(position.Portfolio);
					if (portfolioWatcher == null)
					{
						continue;
					}

					// Added and Modified results feed separate events, and any other result raises
					// none; SyncPositions runs after all trackers are updated and before the
					// events.
					var operationResult = portfolioWatcher.AddPosition(position);
					if (operationResult == PositionTracker.OperationResult.Added)
					{
						positionAdded.Add(position);
					}
					else if (operationResult == PositionTracker.OperationResult.Modified)
					{
						positionModified.Add(position);
					}
				}

				SyncPositions();

				if (positionAdded.Count > 0)
				{
					positionsAdded?.Invoke(positionAdded);
				}

				if (positionModified.Count > 0)
				{
					positionsChangedHandlers?.Invoke(positionModified);
				}
			}
		}
		catch (Exception error)
		{
			LoggerHelper.LogError(this, string.Empty, error, true);
		}
	}
}
