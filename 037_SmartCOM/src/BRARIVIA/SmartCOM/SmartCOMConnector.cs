/*
 * Turns SmartCOM server callbacks into entity messages, queues them, and later merges each one
 * into the shared securities, portfolios, positions, orders and trades held by the base connector.
 * The c_ handlers run on server events and build plain Security, Portfolio, Position, Order,
 * Trade, MyTrade and MarketDepth objects, or two private wrapper entities, and hand each one to
 * Enqueue. OnProcess then routes every dequeued entity by its EntityType to a Process method that
 * calls the matching base merge routine. Outgoing requests (subscriptions, placing, moving and
 * cancelling orders) call the server session directly. Four synchronized dictionaries link the
 * server's string order numbers to the connector's numeric ExtIds, including the new ExtId an
 * order takes after a price move. Security searches made before the symbol list has fully loaded
 * wait in a cache and are released when the last symbol arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using SmartCOM3Lib;
using static OBVENO.DataFeedsCore.Extensions;

namespace BRARIVIA.SmartCOM
{
	public partial class SmartCOMConnector : BaseConnector<IEntity, string, string>
	{
		/// <summary>
		/// Custom entity type carried only by MarketDepthBatch, so OnProcess can route depth
		/// snapshots to ProcessMarketDepthWrapper.
		/// </summary>
		private const EntityType MarketDepthBatchEntityType = (EntityType)101;

		/// <summary>
		/// Custom entity type carried only by SecurityFilterEntity, so OnProcess can route deferred
		/// searches to ProcessSmartFilterWrapper.
		/// </summary>
		private const EntityType SecurityFilterEntityType = (EntityType)102;

		/// <summary>
		/// by order id (extid)
		/// </summary>
		private readonly SyncDictionary<long, string> idbyorderid = new SyncDictionary<long, string>();

		/// <summary>
		/// by internal id
		/// </summary>
		private readonly SyncDictionary<string, long> orderIdByOrderClOrdId = new SyncDictionary<string, long>();

		/// <summary>
		/// by internal id 2
		/// </summary>
		private readonly SyncDictionary<string, long> orderClOrdIdByOrderClOrdId = new SyncDictionary<string, long>();

		/// <summary>
		/// Old ExtId to replacement ExtId, added by OnModifyOrder; c_AddOrdersRecordEvent uses it
		/// to resolve a nonzero lent value to the order's current ExtId.
		/// </summary>
		private readonly SyncDictionary<long, long> orderClOrdIdByOrderId = new SyncDictionary<long, long>();

		/// <summary>
		/// Holds per-security bid and ask levels built up row by row from quote records, read back
		/// as one snapshot after a batch's last row.
		/// </summary>
		private readonly MarketDepthStore depthManager = new MarketDepthStore();

		/// <summary>
		/// Sets the default server log level and the logger name; connection settings come from the
		/// properties below.
		/// </summary>
		public SmartCOMConnector ()
		{
			SmartComLogLevel = 2;

			this.LoggerName = "SmartCOM";
		}

		/// <inheritdoc />
		public override bool IsSupportedServerOCO
		{
			get => false;
		}

		/// <inheritdoc />
		public override bool IsSupportedStopOrders
		{
			get => true;
		}

		/// <inheritdoc />
		public override bool IsSupportedTradingFunctions
		{
			get => true;
		}

		public override bool IsSupportedRussianMarket => true;

		public override bool IsSupportedAmericanFutures => false;

		public override bool IsSupportedAmericanStocks => false;

		/// <summary>
		/// These properties only read and write the c_ fields of the Connection region.
		/// </summary>
		public string Address { get => this.c_address; set => this.c_address = value; }

		public int Port { get => this.c_port; set => this.c_port = value; }

		public string Login { get => this.c_login; set => this.c_login = value; }

		public string Password { get => this.c_password; set => this.c_password = value; }

		public int SmartComLogLevel { get => this.c_scomloglevel; set => this.c_scomloglevel = value; }

		public bool SkipWrongSecurities { get => this.c_SkipWrongSecurities; set => this.c_SkipWrongSecurities = value; }

		protected override ISecurityPositionManager CreatePositionManager(Position position)
		{
			// Each position computes both opened and closed PnL; PositionPnLChanged then rolls
			// those figures up into the owning portfolio.
			return new SecurityPositionManager(this, position) { CalculateOpenedPnL = true, CalculateClosedPnL = true };
		}
		
		protected override void PositionPnLChanged(Position position)
		{
			this.RaisePortolioPnLChanged(position.Portfolio.AccountID);
		}

		/// <summary>
		/// The flags are set before the session's disconnect call, so the request is already
		/// recorded when that call returns.
		/// </summary>
		protected override void OnDisconnect()
		{
			this.realDisconnect = true;
			this.isConnected    = false;

			this.connector.disconnect();
		}

		#region Connection

		/// <summary>
		/// Session
		/// </summary>
		private StServerClass connector;

		/// <summary>
		/// Securities loaded
		/// </summary>
		private bool conn;

		/// <summary>
		/// Is connection connected
		/// </summary>
		private bool isConnected;

		/// <summary>
		/// Disconnect requested
		/// </summary>
		private bool realDisconnect;

		/// <summary>
		/// Connection adres
		/// </summary>
		private string c_address;

		/// <summary>
		/// Connection port
		/// </summary>
		private int c_port;

		/// <summary>
		/// Login
		/// </summary>
		private string c_login;

		/// <summary>
		/// Password
		/// </summary>
		private string c_password;

		/// <summary>
		/// Smart COM logging level
		/// </summary>
		private int c_scomloglevel;

		/// <summary>
		/// Skip wrong securitites (message processing speedup)
		/// </summary>
		private bool c_SkipWrongSecurities;

		#endregion

		#region Process connection messages

		/// <summary>
		/// Pending security searches
		/// </summary>
		private readonly List<SecurityFilter> securityFilterCache = new List<SecurityFilter>();

		/// <summary>
		/// After the server confirms the login, both lists are requested. Each symbol record goes
		/// to c_AddSymbolsRecordEvent, and the last one sets conn. Each account record goes to
		/// c_AddAccountRecordEvent.
		/// </summary>
		private void c_ConfirmConnectEvent ()
		{
			this.isConnected = false;
			this.OnConnected();

			this.connector.GetSymbols();
			this.connector.GetPrortfolioList();
		}

		/// <summary>
		/// Each reported account becomes a portfolio carrying its depo name. The account is then
		/// put on listen, and its current orders and trades are requested, which leads to order and
		/// trade records.
		/// </summary>
		private void c_AddAccountRecordEvent (int iResult, int nOrdersCount, string pcAccount, string pcDepo, StPortfolioStatus enPortfolioStatus)
		{
			this.LogDebug("(c_AddAccountRecordEvent) {0};{1};{2};{3};{4}", iResult, nOrdersCount, pcAccount, pcDepo, enPortfolioStatus);
			
			this.Enqueue(new Portfolio { AccountID = pcAccount, DepoName = pcDepo });

			this.connector.ListenPortfolio(pcAccount);
			this.connector.GetMyOrders(0, pcAccount);
			this.connector.GetMyTrades(pcAccount);
		}

		/// <summary>
		/// Quantity is truncated to an int. A zero volume reports an average price of 0, so a flat
		/// position carries no stale price.
		/// </summary>
		private void c_AddPositionRecordEvent (string pcAccount, string pcSymbol, double nAvgPrice, double nQty, double nRPlUsd)
		{
			this.LogDebug("(c_AddPositionRecordEvent) {0};{1};{2};{3};{4}", pcAccount, pcSymbol, nAvgPrice, nQty, nRPlUsd);

			var volume = (int)nQty;

			this.Enqueue(new Position
			{
				AccountID       = pcAccount,
				SecurityId      = pcSymbol,
				AveragePrice    = volume != 0 ? (decimal)nAvgPrice : 0m,
				Volume          = volume,
				RealizedPnL     = (decimal)nRPlUsd
			});
		}

		/// <summary>
		/// Only logged; order state arrives through c_AddOrdersRecordEvent.
		/// </summary>
		private void c_OrderCommandEvent (int nCmdId, string pcMyNo)
		{
			this.LogDebug("(c_OrderCommandEvent) {0};{1}", nCmdId, pcMyNo);
		}

		/// <summary>
		/// A cash-limit record carries no depo name. ProcessPortfol keeps the existing DepoName
		/// when the incoming one is blank.
		/// </summary>
		private void c_AddCashLimitRecordEvent (string pcAccount, double nAmount, double nLeverage, double nFeeRate, double nDelta)
		{
			this.LogDebug("(c_AddCashLimitRecordEvent) {0};{1};{2};{3};{4}", pcAccount, nAmount, nLeverage, nFeeRate, nDelta);

			this.Enqueue(new Portfolio
				{
					AccountID   = pcAccount,
					Balance     = (decimal)nAmount,
					Leverage    = (decimal)nLeverage,
					Commission  = (decimal)nFeeRate,
					ClosedPnL   = (decimal)nDelta
				});
		}

		/// <summary>
		/// Rows arrive indexed 0 to symbolsCount - 1. Only the last row marks securities as loaded
		/// and releases the searches that OnSearchSecurities cached. For example, with 500 symbols
		/// the flush happens on index 499.
		/// </summary>
		private void c_AddSymbolsRecordEvent (int nIndex, int symbolsCount, string pcSymbol, string pcDescription, string pcCode, string pcCurCode,
											  int nPrecicion, int nLotSize, double nPointCost, double nStepPrice, string pcISIN, string pcExchange,
											  DateTime stExpirationDate, double nPriceMax, double nPriceMin)
		{
			// The row is processed (or filtered out) before the completion check, so the last
			// security is queued ahead of the searches that depend on it.
			this.c_AddSymbolsRecordEvent(pcSymbol, pcDescription, pcCode, pcCurCode, nPrecicion, nLotSize, nPointCost, nStepPrice, pcISIN, pcExchange, stExpirationDate, nPriceMax, nPriceMin);

			if (nIndex != (symbolsCount - 1))
				return;

			this.conn = true;

			foreach (var filter in this.securityFilterCache)
				this.Enqueue(new SecurityFilterEntity(filter));
			
			// Cleared after queueing, so each cached filter is sent once; later searches go
			// straight to Enqueue because conn is now true.
			this.securityFilterCache.Clear();
		}

		/// <summary>
		/// Drops securities in other currencies and on the two listed exchanges before building
		/// anything.
		/// </summary>
		private void c_AddSymbolsRecordEvent (string pcSymbol, string pcDescription, string pcCode, string pcCurCode, int nPrecicion, int nLotSize,
											  double nPointCost, double nStepPrice, string pcISIN, string pcExchange, DateTime stExpirationDate,
											  double nPriceMax, double nPriceMin)
		{
			if (pcCurCode != "RUB" && pcCurCode != "USD" && pcCurCode != "EUR")
				return;

			if (pcExchange == "RI" || pcExchange == "MICEXINDEXCF")
				return;

			// A tick size below double.Epsilon, such as 0, is skipped only when
			// SkipWrongSecurities is on; otherwise such a security passes with TickSize 0.
			if (nStepPrice < double.Epsilon && this.SkipWrongSecurities)
			{
				this.LogDebug("skip wrong security {0} with tick size = {1}", pcSymbol, nStepPrice);
				return;
			}

			// This check does not depend on SkipWrongSecurities: an infinite point cost, or one
			// above 1,000,000, always skips the security.
			if (double.IsInfinity(nPointCost) || nPointCost > 1000000)
			{
				this.LogDebug("skip wrong security {0} with tick cost = {1}", pcSymbol, nPointCost);
				return;
			}

			this.LogInfo("(c_AddSymbolsRecordEvent) {0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11};{12}", pcSymbol, pcDescription, pcCode, pcCurCode, nPrecicion, nLotSize, nPointCost,
						 nStepPrice, pcISIN, pcExchange, stExpirationDate, nPriceMax, nPriceMin);

			// NaN tick size or cost becomes 0m, because casting NaN to decimal would throw. Code
			// and Exchange are set here, so ProcessSecurity takes its create path for this object.
			var sec = new Security
			{
				ConnectorId = pcSymbol,
				Code        = pcCode,
				Exchange    = pcExchange,
				Instrument  = pcDescription,
				LotSize     = nLotSize,
				TickSize    = !double.IsNaN(nStepPrice) ? (decimal)nStepPrice : 0m,
				TickCost    = double.IsNaN(nPointCost) ? 0m : (decimal)nPointCost,
				Expiration  = stExpirationDate,
				Type        = SmartComConversions.ToSecType(pcCurCode),
			};

			this.Enqueue(sec);
		}

		/// <summary>
		/// Public tick. The security carries only ConnectorId; ProcessTrade resolves the full
		/// security later.
		/// </summary>
		private void c_AddLastDealReportRecordEvent (string pcSymbol, DateTime stDateTime, double nPrice, double nQty, string pcTradeNo, StOrder_Action enDir)
		{
			var trd = new Trade
			{
				Security    = new Security { ConnectorId = pcSymbol },
				Time        = stDateTime,
			};
			// A trade number that does not parse gives Id 0.
			trd.Id      = pcTradeNo.ToInt64Invariant().GetValueOrDefault();
			trd.OrderDirection  = SmartComConversions.ToTradeDirection(enDir);
			trd.Price   = (decimal)nPrice;
			trd.Volume  = (int)nQty;

			this.Enqueue(trd);
		}

		/// <summary>
		/// The indexed overload drops the row position and passes nExtra as 0.
		/// </summary>
		private void c_AddOrdersRecordEvent (int nIndex, int nOrdersCount, string pcAccount, string pcSymbol, StOrder_State enStatus, StOrder_Action enDir,
											 StOrder_Type enType, StOrder_Validity enExpirStatus, double nPrice, double nQty, double nPriceSL, double nLeavesQty,
											 DateTime stExpirationTime, string pcMyNo, string pcOrderNo, int lent)
		{
			this.c_AddOrdersRecordEvent(pcAccount, pcSymbol, enStatus, enDir, enType, enExpirStatus, nPrice, nQty, nPriceSL, nLeavesQty, stExpirationTime, pcMyNo, pcOrderNo, 0, lent);
		}

		private void c_AddOrdersRecordEvent (string pcAccount, string pcSymbol, StOrder_State enStatus, StOrder_Action enDir, StOrder_Type enType,
											 StOrder_Validity enExpirStatus, double nPrice, double nQty, double nPriceSL, double nLeavesQty,
											 DateTime stExpirationTime, string pcMyNo, string pcOrderNo, int nExtra, int lent)
		{
			this.LogDebug("(c_AddOrdersRecordEvent) {0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11};{12};{13};{14}", pcAccount, pcSymbol, enStatus, enDir, enType,
				enExpirStatus, nPrice, nQty, nPriceSL, nLeavesQty, stExpirationTime, pcMyNo, pcOrderNo, nExtra, lent);
			
			// The first record for a server order number fixes its ExtId. With lent 0 the number
			// is parsed as a long, and a non-numeric number gives 0. Otherwise lent is mapped
			// through orderClOrdIdByOrderId to a replacement ExtId, or taken as is when it has no
			// entry. Both directions are stored so that modify and cancel can find the server
			// number again.
			if (!this.orderIdByOrderClOrdId.TryGetValue(pcMyNo, out var orderextid))
			{
				orderextid = lent == 0
					? pcMyNo.ToInt64Invariant().GetValueOrDefault()
					: this.orderClOrdIdByOrderId.TryGetValue(lent, out var id)
						? id
						: lent;

				this.orderIdByOrderClOrdId[pcMyNo] = orderextid;
				idbyorderid[orderextid] = pcMyNo;
			}

			// Falls back to the client number when the server gives no exchange order number.
			var internalId = pcOrderNo.IsNullOrWhiteSpace() ? pcMyNo : pcOrderNo;
			var orderType = SmartComConversions.ToOrderType(enType);
			// For stop and stop-limit orders a ContragentReject status is reported as Active;
			// every other type and status goes through the normal conversion.
			var orderState = (orderType == OrderTypes.Stop || orderType == OrderTypes.StopLimit)
				? (enStatus == StOrder_State.StOrder_State_ContragentReject ? OrderStates.Active : SmartComConversions.ToOrderState(enStatus))
				: SmartComConversions.ToOrderState(enStatus);

			// A pending move for this order exists. The old ExtId is closed with a Done order
			// carrying only its unfilled quantity, then both maps are switched to the new ExtId.
			// Example: order "A" with ExtId 5 is moved with new ExtId 9; the next record for "A"
			// emits Done for 5, maps "A" to 9, and reports the full order under 9.
			if (this.orderClOrdIdByOrderClOrdId.TryGetValue(pcMyNo, out var neworderid))
			{
				var order = new Order
				{
					AccountID = pcAccount,
					SecurityId = pcSymbol,
					ExtId = orderextid,
					Id = internalId,
					Unfilled = (int)nLeavesQty,
					State = OrderStates.Done
				};
				this.Enqueue(order);

				// Removed so that only the first record after a move produces the Done message for
				// the old ExtId.
				this.orderClOrdIdByOrderClOrdId.Remove(pcMyNo);
				orderextid = neworderid;

				this.orderIdByOrderClOrdId[pcMyNo] = orderextid;
				this.idbyorderid[orderextid] = pcMyNo;
			}

			var order2 = new Order
			{
				AccountID = pcAccount,
				SecurityId = pcSymbol,
				ExtId = orderextid,
				Id = internalId,
				Time = stExpirationTime,
				Direction = SmartComConversions.ToOrderDirection(enDir),
				Type = orderType,
				Price = (decimal)nPrice,
				QuantityToFill = (int)nQty,
				TriggerPrice = (decimal)nPriceSL,
				Unfilled = (int)nLeavesQty,
				ExpiryDate = SmartComConversions.ToExpirationDate(enExpirStatus),
				State = orderState
			};

			// The full order is always sent last, under the ExtId that is current after any move
			// switch.
			this.Enqueue(order2);
		}

		private void c_AddOrdersLogRecordEvent (string pcMyNo)
		{
			this.LogDebug(nameof(c_AddOrdersLogRecordEvent) + ";{0}", pcMyNo);
		}

		/// <summary>
		/// nCmdId is used as the ExtId here; OnRegisterOrder passes the order's ExtId as the last
		/// argument to PlaceOrder. The Failed state routes this to ProcessOrderError.
		/// </summary>
		private void c_PlaceOrderErrorEvent (int nCmdId, string pcMyNo, string reason)
		{
			this.LogWarn("PlaceOrderErrorEvent: {0};{1};{2}", nCmdId, pcMyNo, reason);

			var order = new Order { ExtId = nCmdId, State = OrderStates.Failed, Comment = reason };
			this.Enqueue(order);
		}

		/// <summary>
		/// Only logs; the pending-move lookup serves as context for the log line.
		/// </summary>
		private void c_MoveOrderErrorEvent (string pcMyNo)
		{
			var orderextid = this.orderClOrdIdByOrderClOrdId.TryGetValue(pcMyNo);
			this.LogDebug("MoveOrderErrorEvent: {0} ({1})", orderextid, pcMyNo);
		}

		/// <summary>
		/// The first lookup only supplies the log text; the failed order uses the ExtId from
		/// orderIdByOrderClOrdId, and an unknown number produces no order message.
		/// </summary>
		private void c_MoveMissOrderErrorEvent (string pcMyNo)
		{
			var orderextid = this.orderClOrdIdByOrderClOrdId.TryGetValue(pcMyNo);
			this.LogWarn("MoveMissOrderErrorEvent: {0} ({1})", orderextid, pcMyNo);

			if (!this.orderIdByOrderClOrdId.TryGetValue(pcMyNo, out orderextid))
			{
				this.LogError("MoveMissOrderError: unknown order ({0})", pcMyNo);
				return;
			}

			var order = new Order { ExtId = orderextid, Id = pcMyNo, State = OrderStates.Failed, Comment = "MoveMissOrderError" };
			this.Enqueue(order);
		}

		/// <summary>
		/// An unknown order number is only logged. A known one is reported as Failed with a fixed
		/// comment.
		/// </summary>
		private void c_CancelMissOrderErrorEvent (string pcMyNo)
		{
			this.LogWarn("CancelMissOrderErrorEvent: {0}", pcMyNo);

			if (!this.orderIdByOrderClOrdId.TryGetValue(pcMyNo, out var orderextid))
			{
				this.LogError("CancelMissOrderError: unknown order ({0})", pcMyNo);
				return;
			}
			
			var order = new Order { ExtId = orderextid, Id = pcMyNo, State = OrderStates.Failed, Comment = "CancelMissOrderError" };
			this.Enqueue(order);
		}

		/// <summary>
		/// Side, index and count are dropped; the fill's direction is taken from its order in
		/// ProcessMyTrade.
		/// </summary>
		private void c_AddTradesRecordEvent (int nIndex, int nTradesCount, string pcAccount, string pcSymbol, DateTime stDealTime, double nPrice,
											 double nQty, string pcTradeNo, StOrder_Action enDir, string pcOrderNo)
		{
			this.c_AddTradesRecordEvent(pcAccount, pcSymbol, pcOrderNo, nPrice, nQty, stDealTime, pcTradeNo);
		}

		private void c_AddTradesRecordEvent (string pcAccount, string pcSymbol, string pcOrderNo, double nPrice, double nQty, DateTime stDealTime,
											 string pcTradeNo)
		{
			this.LogDebug("(c_AddTradesRecordEvent) {0};{1};{2};{3};{4};{5};{6}", pcAccount, pcSymbol, pcOrderNo, nPrice, nQty, stDealTime, pcTradeNo);

			// Volume is the absolute quantity, so a quantity of -3 is stored as 3.
			var trd = new MyTrade
			{
				AccountID   = pcAccount,
				SecurityId  = pcSymbol,
				OrderId     = pcOrderNo,
				Id          = pcTradeNo,
				Time        = stDealTime,
				Price       = (decimal)nPrice,
				Volume      = (int)Math.Abs(nQty),
			};

			this.Enqueue(trd);
		}

		/// <summary>
		/// Each quote row updates one bid and one ask level in the depth store, skipping any side
		/// whose price is 0. Only the last row (nIndex equal to quotesCount - 1) reads the
		/// accumulated snapshot and queues it as one batch. Timestamps are the current time
		/// converted to Moscow time.
		/// </summary>
		private void c_AddQuotesRecordEvent (string pcSymbol, int nIndex, int quotesCount, double dblBid, double dblBidSize, double dblAsk, double dblAskSize)
		{
			var utcNow = DateTime.UtcNow.ToMoscowTimeFromUtc();

			var nPrice = (decimal)dblBid;

			if (nPrice != 0)
				this.depthManager.Update(pcSymbol, utcNow, nPrice, (int)dblBidSize, MarketDataType.Bid);

			nPrice = (decimal)dblAsk;

			if (nPrice != 0)
				this.depthManager.Update(pcSymbol, utcNow, nPrice, (int)dblAskSize, MarketDataType.Ask);

			if (nIndex != (quotesCount - 1))
				return;

			var marketdepth = this.depthManager.Get(pcSymbol);

			var depthBatch = new MarketDepthBatch(pcSymbol, marketdepth);

			this.Enqueue(depthBatch);
		}

		/// <summary>
		/// The Security has no Code or Exchange, so ProcessSecurity takes its update path and
		/// refreshes only open interest and price limits. Best ask and bid follow as separate depth
		/// messages for ProcessBestBidAsk.
		/// </summary>
		private void c_AddParamsRecordEvent (string pcSymbol, DateTime stDateTime, double nOpen, double nHigh, double nLow, double nClose, double nLast,
											 double nVolume, double nSize, double nBid, double nAsk, double nBidSize, double nAskSize, double nOpenInt,
											 double nGoBuy, double nGoSell, double nGoBase, double nGoBaseBacked, double nHighLimit, double nLowLimit,
											 int nTradingStatus, double nVolatility, double nTheorPrice)
		{
			var security = new Security
			{
				ConnectorId = pcSymbol,
				MinPrice = (decimal)nLowLimit,
				MaxPrice = (decimal)nHighLimit,
				OpenInterest = (int)nOpenInt
			};
			this.Enqueue(security);

			var ask = new MarketDepth
			{
				Security = security,
				Type = MarketDataType.Ask,
				Time = stDateTime,
				Price = (decimal)nAsk,
				Volume = (int)nAskSize
			};

			this.Enqueue(ask);

			this.Enqueue(new MarketDepth
			{
				Security = security,
				Type = MarketDataType.Bid,
				Time = stDateTime,
				Price = (decimal)nBid,
				Volume = (int)nBidSize
			});
		}

		#endregion

		#region Process trading messages

		/// <summary>
		/// Runs for each dequeued entity; a type not listed here throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		protected override void OnProcess(IEntity message)
		{
			switch (message.EntityType)
			{
				case EntityType.Security:
					this.ProcessSecurity((Security)message);
					break;
				case EntityType.Portfolio:
					this.ProcessPortfol((Portfolio)message);
					break;
				case EntityType.Position:
					this.ProcessPositio((Position)message);
					break;
				case EntityType.MarketDepth:
					this.ProcessDepth((MarketDepth)message);
					break;
				case MarketDepthBatchEntityType:
					this.ProcessMarketDepthWrapper((MarketDepthBatch)message);
					break;
				case EntityType.Trade:
					this.ProcessTrade((Trade)message);
					break;
				case EntityType.Order:
					this.ProcessOrder((Order)message);
					break;
				case EntityType.MyTrade:
					this.ProcessMyTrade((MyTrade)message);
					break;
				case SecurityFilterEntityType:
					this.ProcessSmartFilterWrapper((SecurityFilterEntity)message);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		/// <summary>
		/// An empty search result is still reported, together with a "No data found" exception.
		/// </summary>
		private void ProcessSmartFilterWrapper(SecurityFilterEntity wrapper)
		{
			var filter = wrapper.GetFilter();
			var result = this.Securities.Filter(filter, true, true, false).CastToArray();

			this.RaiseSearchSecuritiesResult(filter, result.Length < 1 ? new Exception("No data found") : null, result);
		}

		#region Message

		/// <summary>
		/// Currency is always set to Rub. DepoName is overwritten only by a non-blank value, so
		/// cash-limit records keep the name set from the account record.
		/// </summary>
		private void ProcessPortfol(Portfolio port)
		{
			var accID = port.AccountID;
			var depoName = port.AccountID;
			this.ProcessPortfolio(accID, depoName, port, (s, d) =>
			{
				if (!string.IsNullOrWhiteSpace(s.DepoName))
					d.DepoName = s.DepoName;

				d.Currency		= Currencies.Rub;
				d.Balance		= s.Balance;
				d.Leverage		= s.Leverage;
				d.Commission	= s.Commission;
			});
		}

		/// <summary>
		/// Records with both Code and Exchange create securities keyed as code@normalized exchange.
		/// The key is given the value "SBER@X" when Code is "SBER" and the normalized exchange is
		/// "X". Fields are copied only when the security is new.
		/// </summary>
		private void ProcessSecurity(Security security)
		{
			if (!security.Code.IsNullOrWhiteSpace() && !security.Exchange.IsNullOrWhiteSpace())
			{
				var exchange = SmartComConversions.NormalizeSecurityCode(security.Exchange);
				var code = string.Concat(security.Code, "@", exchange);

				this.ProcessSecurity(security.ConnectorId, code, security, (s, isNew, d) =>
				{
					if (!isNew)
						return;

					d.ConnectorId	= s.ConnectorId;
					d.Code			= s.Code;
					// The normalized exchange is stored; OnGetPortfolios compares it with each
					// portfolio's normalized DepoName.
					d.Exchange		= exchange;
					d.Instrument	= s.Instrument;
					d.Type			= s.Type;
					d.TickSize		= s.TickSize;
					d.TickCost		= s.TickCost;
					d.LotSize		= s.LotSize;

					this.LogDebug("Security {0} added: code={1}, exchange={2}, tick size={3}, tick cost={4}, lot size={5}", d, d.Code, d.Exchange, d.TickSize, d.TickCost, d.LotSize);
				});
				return;
			}

			// Update path for parameter records: open interest is always copied, but
			// SecurityChanged is raised only when a price limit actually changed.
			this.ProcessSecurity(security.ConnectorId, s =>
			{
				s.OpenInterest = security.OpenInterest;

				if (s.MinPrice == security.MinPrice && s.MaxPrice == security.MaxPrice)
					return;

				s.MinPrice = security.MinPrice;
				s.MaxPrice = security.MaxPrice;

				this.RaiseSecurityChanged(s);
			});
		}

		/// <summary>
		/// For stocks and bonds the server volume is in units and is converted to lots by integer
		/// division. For example, 250 units with LotSize 10 becomes 25. Only volume and average
		/// price are passed; the nulls leave the other values to the position manager.
		/// </summary>
		private void ProcessPositio(Position pos)
		{
			var portName = pos.AccountID;
			var secName = pos.SecurityId;

			this.ProcessPosition(portName, secName, pos, (message, notFounded, state) =>
			{
				var sec = state.Position.Security;
				var openedVolume = message.Volume;
				var averagePrice = message.AveragePrice;

				if (sec.Type == SecType.Stock || sec.Type == SecType.Bond)
					openedVolume = message.Volume / sec.LotSize;

				var result = state.Update(
						openedVolume,
						averagePrice,
						null,
						null,
						null,
						null,
						null);
				return result;
			});
		}

		private void ProcessDepth (MarketDepth md)
		{
			var connid = md.Security.ConnectorId;

			this.ProcessBestBidAsk(connid, md);
		}

		/// <summary>
		/// The depth objects are given the resolved security before the same collection is returned
		/// to the base routine.
		/// </summary>
		private void ProcessMarketDepthWrapper (MarketDepthBatch wrapper)
		{
			this.ProcessMarketDepths(wrapper.GetSecurityCode(), s =>
			{
				foreach(var depth in wrapper.GetDepths())
					depth.Security = s;

				return wrapper.GetDepths();
			});
		}

		/// <summary>
		/// Handle trade from a message
		/// </summary>
		private void ProcessTrade (Trade trd)
		{
			// Open interest comes from the stored security, which parameter records keep up to
			// date. For stocks and bonds the volume is converted to lots, as in ProcessPositio.
			this.ProcessSecurity(trd.Security.ConnectorId, s =>            
			{
				trd.OpenInterest = s.OpenInterest;

				if (s.Type == SecType.Stock || s.Type == SecType.Bond)
					trd.Volume = trd.Volume / s.LotSize;

				this.ProcessTick(s, trd);
			});
		}
		
		/// <summary>
		/// Active and Done orders are merged into the stored order. Failed orders go to
		/// ProcessOrderError by ExtId with their comment. None is ignored, and any other state
		/// throws.
		/// </summary>
		private void ProcessOrder(Order ordr)
		{
			switch (ordr.State)
			{
				case OrderStates.Active:
				case OrderStates.Done:
					var portName	= ordr.AccountID;
					var secName	    = ordr.SecurityId;
					var orderid		= ordr.ExtId;
					this.ProcessOrder(portName, secName, orderid, ordr, (s, f, d) =>
					{
						// Direction, prices, type and quantity are copied only when the flag is
						// set. The partial Done message sent in c_AddOrdersRecordEvent does not
						// carry them.
						if (f)
						{
							d.Direction		= s.Direction;
							d.Price			= s.Price;
							d.TriggerPrice	= s.TriggerPrice;
							d.Type			= s.Type;
							d.QuantityToFill = s.QuantityToFill;
						}

						// The time is set only while the stored order has none, so later records
						// do not replace it.
						if (d.Time == DateTime.MinValue)
							d.Time = s.Time;

						d.Id			= s.Id;
						d.State			= s.State;
						d.Unfilled		= s.Unfilled;
					});
					break;
				case OrderStates.Failed:
					this.ProcessOrderError(ordr.ExtId, ordr.Comment);
					break;
				case OrderStates.None:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		/// <summary>
		/// Fill direction is taken from the linked order, since trade records here carry no side.
		/// Each fill then recalculates the portfolio PnL.
		/// </summary>
		private void ProcessMyTrade(MyTrade trd)
		{
			this.ProcessMyTrade(trd.AccountID, trd.SecurityId, 0, trd.OrderId, trd.Id, trd, (s, d) =>
			{
				d.OrderDirection = d.Order.Direction;
				d.Time = s.Time;
				d.Price = s.Price;
				d.Volume = s.Volume;

				this.RaisePortolioPnLChanged(s.AccountID);
			});
		}

		/// <summary>
		/// Sums realized and unrealized PnL over all positions belonging to the portfolio; a
		/// portfolio with no positions gets 0 for both.
		/// </summary>
		private void RaisePortolioPnLChanged(string portName)
		{
			var depoName = string.Empty;

			this.ProcessPortfolio(portName, depoName, (s, port) =>
			{
				var res = this.Positions.Where<Position>(p => p.Portfolio == port).ToArray<Position>();

				port.OpenPnL = res.Sum<Position>(p => p.UnrealizedPnL);
				port.ClosedPnL = res.Sum<Position>(p => p.RealizedPnL);
			}, false);
		}
		#endregion

		#region Search Securities

		/// <summary>
		/// Before the last symbol record, filters are kept in securityFilterCache; afterwards they
		/// are queued at once, so a search runs only against a complete security list.
		/// </summary>
		protected override void OnSearchSecurities(SecurityFilter filter)
		{
			if (this.conn)
				this.Enqueue(new SecurityFilterEntity(filter));
			else
				this.securityFilterCache.Add(filter);
		}

		protected override void OnSearchSecurities(string securityId)
		{
			throw new NotSupportedException();
		}
		#endregion

		#region Subscribe/Unsubscribe market data
		/// <summary>
		/// Each requested flag starts its own server subscription, so a combined value such as
		/// Trades plus MarketDepth makes two calls.
		/// </summary>
		protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
		{
			if ((subscriptionTypes & SubscriptionType.Trades) == SubscriptionType.Trades)
				this.connector.ListenTicks(security.ConnectorId);

			if ((subscriptionTypes & SubscriptionType.MarketDepth) == SubscriptionType.MarketDepth)
				this.connector.ListenBidAsks(security.ConnectorId);

			if ((subscriptionTypes & SubscriptionType.Level1) == SubscriptionType.Level1)
				this.connector.ListenQuotes(security.ConnectorId);
		}

		protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
		{
			if ((subscriptionTypes & SubscriptionType.Trades) == SubscriptionType.Trades)
				this.connector.CancelTicks(security.ConnectorId);

			if ((subscriptionTypes & SubscriptionType.MarketDepth) == SubscriptionType.MarketDepth)
				this.connector.CancelBidAsks(security.ConnectorId);

			if ((subscriptionTypes & SubscriptionType.Level1) == SubscriptionType.Level1)
				this.connector.CancelQuotes(security.ConnectorId);
		}
		#endregion

		#region Get objects
		
		/// <summary>
		/// Matches portfolios whose normalized depo name equals the security's stored (already
		/// normalized) exchange.
		/// </summary>
		protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
		{
			return this.Portfolios.Where(p => SmartComConversions.NormalizeSecurityCode(p.DepoName) == security.Exchange).ToArray();
		}
		#endregion

		#region Orders

		/// <summary>
		/// Sends the order's ExtId as the last PlaceOrder argument; c_PlaceOrderErrorEvent turns a
		/// failure's nCmdId back into this ExtId.
		/// </summary>
		protected override void OnRegisterOrder(Order order)
		{
			this.connector.PlaceOrder(
				order.Portfolio.AccountID,
				order.Security.ConnectorId,
				SmartComConversions.ToSmartComAction(order.Direction),
				SmartComConversions.ToSmartComOrderType(order.Type),
				SmartComConversions.ToSmartComValidity(order.ExpiryDate),
				(double)order.Price,
				(int)order.QuantityToFill,
				(double)order.TriggerPrice,
				(int)order.ExtId);
		}

		/// <summary>
		/// Requires a known server order number. Non-stop orders are moved on the server, and the
		/// old and new ExtIds are recorded for c_AddOrdersRecordEvent to switch over on the next
		/// record. Stop and stop-limit orders are handled by the base implementation.
		/// </summary>
		protected override void OnModifyOrder(Order order, Order neworder)
		{
			if (!this.idbyorderid.TryGetValue(order.ExtId, out var pcmyno))
			{
				this.LogError("Unknown orderid {0}", order.ExtId);
				return;
			}

			if (order.Type != OrderTypes.Stop && order.Type != OrderTypes.StopLimit)
			{
				this.orderClOrdIdByOrderId.Add(order.ExtId, neworder.ExtId);
				this.orderClOrdIdByOrderClOrdId.Add(pcmyno, neworder.ExtId);

				this.connector.MoveOrder(order.Portfolio.AccountID, pcmyno, (double)neworder.Price);
			}
			else
				base.OnModifyOrder(order, neworder);
		}

		/// <summary>
		/// Cancels by the server order number looked up from order.ExtId; an order never seen in an
		/// order record is only logged.
		/// </summary>
		protected override void OnCancelOrder(Order order, long extId)
		{
			if (!this.idbyorderid.TryGetValue(order.ExtId, out var pcmyno))
			{
				this.LogError("Unknown orderid {0}", order.ExtId);
				return;
			}

			this.connector.CancelOrder(order.Portfolio.AccountID, order.Security.ConnectorId, pcmyno);
		}
		#endregion

		#endregion

		/// <summary>
		/// Carries one security's depth snapshot through the queue so it is merged as a whole by
		/// ProcessMarketDepthWrapper.
		/// </summary>
		private sealed class MarketDepthBatch : IEntity
		{
			private readonly string securityCode;

			private readonly ICollection<MarketDepth> depths;

			public MarketDepthBatch(string securityCode, ICollection<MarketDepth> depths)
			{
				if (securityCode == null)
					throw new ArgumentNullException(nameof(securityCode));

				if (depths == null)
					throw new ArgumentNullException(nameof(depths));

				this.securityCode = securityCode;
				this.depths = depths;
			}

			public EntityType EntityType => MarketDepthBatchEntityType;

			public string GetSecurityCode()
			{
				return this.securityCode;
			}

			public ICollection<MarketDepth> GetDepths()
			{
				return this.depths;
			}
		}

		/// <summary>
		/// Carries a deferred security search through the queue so it runs after the queued
		/// securities ahead of it have been merged.
		/// </summary>
		private sealed class SecurityFilterEntity : IEntity
		{
			private readonly SecurityFilter filter;

			public SecurityFilterEntity(SecurityFilter filter)
			{
				this.filter = filter;
			}

			public EntityType EntityType => SecurityFilterEntityType;

			public SecurityFilter GetFilter()
			{
				return this.filter;
			}

			public override string ToString()
			{
				return $"Filter:{this.GetFilter()}";
			}
		}
	}
}
