/*
 * Bridges the trading core to the Interactive Brokers API client by turning its callbacks, queued
 * as IbMessage values and dispatched in OnProcess, into portfolios, positions, orders, trades,
 * quotes and securities. Start-up is a chain in which each end-of-list reply sends the next
 * request: accounts, then positions, completed orders, open orders, executions, account summary
 * and per-account PnL. Request ids from NextId are stored in synchronized dictionaries so that
 * later replies, which carry only the id, can be matched back to a security, filter, portfolio or
 * position. Prices are divided by the security's PriceMultiplier when sent and multiplied by it
 * when received.
 */
using OBVENO.DataFeedsCore;
using IBApi;

using NodaTime;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

using Order = OBVENO.DataFeedsCore.Order;
using Portfolio = OBVENO.DataFeedsCore.Portfolio;

namespace BRARIVIA.InteractiveBrokers2
{
	public partial class IBConnector : BaseConnector<IbMessage, string, string>
	{
		private IbApiClient _eClientSocket;
		private bool _isSetManagedAccount;
		private bool _isConnectionError;
		private Thread _readerThread;
		private CancellationTokenSource _readerCancellation;
		/// <summary>
		/// Maps each RequestPnLSingle id to the position it was sent for, so ProcessPositionPnL can
		/// find the position; ProcessPosition also uses its values to avoid asking twice for one
		/// position.
		/// </summary>
		private readonly SyncDictionary<int, Position> _requests = new();
		/// <summary>
		/// Maps each account-level RequestPnL id to its portfolio; ProcessPortfolioPnL looks the
		/// portfolio up here by that id.
		/// </summary>
		private readonly SyncDictionary<int, Portfolio> _reqIds = new();
		/// <summary>
		/// Collects the ContractDetails rows for one request id until the matching end message,
		/// which removes the entry.
		/// </summary>
		private readonly SyncDictionary<int, List<ContractDetails>> _contractDetailsCache = new();
		/// <summary>
		/// Holds the search filter for each pending contract-details request sent by
		/// OnSearchSecurities(filter), so the end or error reply can raise a search result for that
		/// filter.
		/// </summary>
		private readonly SyncDictionary<int, SecurityFilter> _searchSecurities = new();
		/// <summary>
		/// Contracts seen in orders, executions and positions, keyed by local symbol; the first one
		/// seen for a symbol is kept and is reused for lookup by security id.
		/// </summary>
		private readonly SyncDictionary<string, Contract> _contractsByLocalSymbol = new();
		/// <summary>
		/// All contract details returned for a security, one per exchange; order routing, route
		/// lists and market data subscriptions all read contracts from here.
		/// </summary>
		private readonly SyncDictionary<Security, List<ContractDetails>> _contractDetailsBySecurity = new();
		/// <summary>
		/// Maps a sub-account id to the adviser profile portfolio that contains it, so PnL for a
		/// sub-account can be summed into its profile.
		/// </summary>
		private readonly SyncDictionary<string, Portfolio> NlvProfiles = new();
		/// <summary>
		/// The three lookups map market data request ids to security codes, because the tick and
		/// depth callbacks carry only the request id.
		/// </summary>
		private readonly SyncDictionary<int, string> _dom2SecLookup = new();
		private readonly SyncDictionary<int, string> _market2secLookup = new();
		private readonly SyncDictionary<int, string> _ticks2SecLookup = new();
		/// <summary>
		/// Exchange time zone offset in seconds per security code, added to last-trade times in
		/// ProcessTickByTick.
		/// </summary>
		private readonly SyncDictionary<string, int> _exchangeShifts = new();
		private readonly MarketDepthCache _marketDepthAggregator = new();
		private NoOpReaderSignal _noOpSignal = new();
		private SubscriptionTracker _subscriptionTracker = new();
		private readonly object _lock = new();
		/// <summary>
		/// Seed for NextId, which increments before returning, so the first id handed out is 23.
		/// </summary>
		private int _id = 22;
		private EReaderMonitorSignal _readerSignal = new();
		private int _clientId = 1;
		/// <summary>
		/// Default host and port for the client connection; both can be changed through the
		/// properties below.
		/// </summary>
		private int _port = 7497;
		private string _host = "127.0.0.1";
		private int _domLevelsCount = 50;

		public IBConnector()
		{
		}

		/// <summary>
		/// Hands out request ids unique within this connector; the lock makes increment and read
		/// one step, so two threads never get the same id.
		/// </summary>
		private int NextId()
		{
			lock (_lock)
			{
				_id++;
				return _id;
			}
		}

		public int ClientId { get => _clientId; set => _clientId = value; }

		public int Port { get => _port; set => _port = value; }

		public string Host { get => _host; set => _host = value; }

		public int DomLevelsCount { get => _domLevelsCount; set => _domLevelsCount = value; }

		public override bool IsSupportedServerOCO => true;

		public override bool IsSupportedStopOrders => true;

		public override bool IsSupportedTradingFunctions => true;

		public override bool IsSupportedRussianMarket => false;

		public override bool IsSupportedAmericanFutures => true;

		public override bool IsSupportedAmericanStocks => true;

		protected override void OnDisconnect()
		{
			// Disconnect only stops the message handler; the request dictionaries keep their
			// entries.
			StopMessageHandler();
		}

		/// <summary>
		/// The filter is stored under the request id before the request goes out, so
		/// ProcessContractDetailEnd and ProcessError can find it when the reply arrives.
		/// </summary>
		protected override void OnSearchSecurities(SecurityFilter filter)
		{
			var contract = filter.GetContract();

			var requestId = NextId();
			_searchSecurities.Add(requestId, filter);
			_eClientSocket.RequestContractDetails(requestId, contract);
		}

		/// <summary>
		/// Works only for symbols already met in an order, execution or position; other ids are
		/// ignored. The id is not put in _searchSecurities, so the reply creates the security but
		/// raises no search result.
		/// </summary>
		protected override void OnSearchSecurities(string securityId)
		{
			if (_contractsByLocalSymbol.ContainsKey(securityId))
			{
				var contract = _contractsByLocalSymbol[securityId];
				_eClientSocket.RequestContractDetails(NextId(), contract);
			}
		}

		/// <summary>
		/// Sends three requests per contract, each with its own id: tick-by-tick bid/ask,
		/// tick-by-tick last trades, and market depth. With one contract and _id at 22, the ids are
		/// 23, 24 and 25.
		/// </summary>
		protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
		{
			var contracts = GetContractsBySecurity(security);

			// Contracts exist only after a contract-details reply has filled
			// _contractDetailsBySecurity, so a security that was never searched for gets no
			// subscription.
			if (!contracts.Any())
			{
				this.LogWarn("Unable to find security. Try load security list");

				return;
			}

			var l1dids = new Dictionary<int, Contract>();
			var ticksDids = new Dictionary<int, Contract>();
			var domDids = new Dictionary<int, Contract>();

			foreach (var contract in contracts)
			{
				var l1reqId = NextId();
				var ticksReqId = NextId();
				var domReqId = NextId();

				l1dids.Add(l1reqId, contract);
				_market2secLookup.Add(l1reqId, security.Code);

				domDids.Add(domReqId, contract);
				_dom2SecLookup.Add(domReqId, security.Code);

				ticksDids.Add(ticksReqId, contract);
				_ticks2SecLookup.Add(ticksReqId, security.Code);
			}

			// The bid/ask ids are registered in _dom2SecLookup, which is what
			// ProcessTickByTick(TickByTickBidAskMessage) reads.
			foreach (var req in domDids)
			{
				_eClientSocket.RequestTickByTickData(req.Key, req.Value, "BidAsk", 0, true);
			}

			foreach (var req in l1dids)
			{
				_eClientSocket.RequestTickByTickData(req.Key, req.Value, "Last", 0, false);
			}

			// Depth is requested only when DomLevelsCount is above zero; its replies are resolved
			// through _ticks2SecLookup in ProcessUpdateMarketDepth.
			if (DomLevelsCount > 0)
			{
				foreach (var req in ticksDids)
				{
					_eClientSocket.RequestMarketDepth(req.Key, req.Value, DomLevelsCount, true, new List<TagValue>());
				}
			}
		}

		protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
		{
		}

		/// <summary>
		/// Builds an API order from a core order: prices are chosen by order type, scaled down by
		/// PriceMultiplier and rounded to Digits. The contract used is the first one for the
		/// order's route.
		/// </summary>
		protected override void OnRegisterOrder(Order order)
		{
			var limitPrice = 0.0;
			var triggerPrice = 0.0;

			if (order.Type == OrderTypes.Limit)
			{
				limitPrice = Convert.ToDouble(order.Price);
			}

			if (order.Type == OrderTypes.Stop)
			{
				limitPrice = 0;
				triggerPrice = Convert.ToDouble(order.TriggerPrice);
			}

			if (order.Type == OrderTypes.StopLimit)
			{
				triggerPrice = Convert.ToDouble(order.TriggerPrice);
				limitPrice = Convert.ToDouble(order.Price);
			}

			if (order.Type == OrderTypes.Market)
			{
				triggerPrice = 0.0;
				limitPrice = 0.0;
			}

			var @base = GetContractsBySecurity(order.Security, order.Route).FirstOrDefault();

			var contract = new Contract
				{
					LocalSymbol = @base.LocalSymbol,
					Currency = @base.Currency,
					SecType = @base.SecType,
					Symbol = @base.Symbol,
					Exchange = @base.Exchange
				};

			// Undoes the price scaling applied in OpenOrder and ProcessExecDetail. For a security
			// with PriceMultiplier 100 and Digits 2, a limit of 450025 becomes 4500.25.
			triggerPrice /= (double)order.Security.PriceMultiplier;
			limitPrice /= (double)order.Security.PriceMultiplier;
			triggerPrice = Math.Round(triggerPrice, order.Security.Digits);
			limitPrice = Math.Round(limitPrice, order.Security.Digits);

			// Only limit and stop-limit orders keep a limit price; every other type sends zero.
			if (order.Type != OrderTypes.Limit && order.Type != OrderTypes.StopLimit)
			{
				limitPrice = 0;
			}

			var order2 = new IBApi.Order
				{
					Account = order.Portfolio.IsAdviserPortfolio ? string.Empty : order.Portfolio.AccountID,
					FaProfile = !order.Portfolio.IsAdviserPortfolio ? string.Empty : order.Portfolio.AccountID,
					Action = order.Direction == OrderDirections.Buy ? "BUY" : "SELL",
					LmtPrice = limitPrice,
					AuxPrice = triggerPrice,
					Tif = ApiDataConverters.GetExpiryDate(order.ExpiryDate),
					OrderType = ApiDataConverters.GetOrderType(order.Type),
					TotalQuantity = (int)order.QuantityToFill,
					OutsideRth = true,
					OrderId = (int)order.ExtId
				};

			// Orders with a non-empty OCO group are sent with OcaType 0 and that group name.
			if (order.OCOGroup != string.Empty)
			{
				order2.OcaGroup = order.OCOGroup;
				order2.OcaType = 0;
			}

			this.LogDebug("OnRegisterOrder: {limitPrice} {triggerPrice}", limitPrice, triggerPrice);

			// The core order's ExtId is used as the API order id, so later OrderStatus messages,
			// keyed by that id, match the same order.
			_eClientSocket.PlaceOrder(order2.OrderId, contract, order2);
		}

		protected override void OnCancelOrder(Order order, long extId)
		{
			// Cancels by ExtId, the same id PlaceOrder used; the extId argument is not read.
			var id = (int)order.ExtId;

			_eClientSocket.CancelOrder(id);
		}

		protected override IEnumerable<string> OnGetRoutes(Security security)
		{
			if (!_contractDetailsBySecurity.TryGetValue(security, out var contractDetailes))
			{
				return Enumerable.Empty<string>();
			}

			return contractDetailes.Select(x => x.Contract.Exchange).ToArray();
		}

		protected override ISecurityPositionManager CreatePositionManager(Position position)
		{
			return new SecurityPositionManager(this, position);
		}

		/// <summary>
		/// Routes each queued message to its handler by MessageType; any type not listed throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		protected override void OnProcess(IbMessage message)
		{
			switch (message.MessageType)
			{
				case IbMessage.MessageTypes.ErrorException:
					ProcessError(((ExceptionMessage)message).GetException());
					break;
				case IbMessage.MessageTypes.ErrorString:
					ProcessError(((TextMessage)message).GetText());
					break;
				case IbMessage.MessageTypes.ErrorCode:
					{
						var error = (ErrorCodeMessage)message;
						ProcessError(error.GetId(), error.GetCode(), error.GetMessage());

						break;
					}
				case IbMessage.MessageTypes.NextValidId:
					ProcessNextValidId(((ValueMessage)message).GetValue());
					break;
				case IbMessage.MessageTypes.ManagedAccounts:
					ProcessManagedAccounts(((TextMessage)message).GetText());
					break;
				case IbMessage.MessageTypes.ConnectionClosed:
					ProcessConnectionClosed();
					break;
				case IbMessage.MessageTypes.AccountSummary:
					ProcessAccountSummary((AccountSummaryMessage)message);
					break;
				case IbMessage.MessageTypes.UpdateAccountValue:
					ProcessUpdateAccountValue((UpdateAccountValueMessage)message);
					break;
				case IbMessage.MessageTypes.OrderStatus:
					ProcessOrderStatus((OrderStatusMessage)message);
					break;
				case IbMessage.MessageTypes.OpenOrder:
					OpenOrder((OpenOrderMessage)message);
					break;
				case IbMessage.MessageTypes.OpenOrderEnd:
					ProcessOpenOrderEnd();
					break;
				case IbMessage.MessageTypes.CompletedOrder:
					OpenOrder((CompletedOrderMessage)message);
					break;
				case IbMessage.MessageTypes.CompletedOrdersEnd:
					ProcessCompletedOrdersEnd();
					break;
				case IbMessage.MessageTypes.ContractDetails:
					{
						var detailsMessage = (ContractDetailsMessage)message;
						ProcessContractDetailResult(detailsMessage.GetRequestId(), detailsMessage.GetDetails());
						break;
					}
				case IbMessage.MessageTypes.ContractDetailsEnd:
					ProcessContractDetailEnd(((ValueMessage)message).GetValue());
					break;
				case IbMessage.MessageTypes.ExecDetails:
					ProcessExecDetail((ExecDetailsMessage)message);
					break;
				case IbMessage.MessageTypes.ExecDetailsEnd:
					ProcessExecDetailEnd(((ValueMessage)message).GetValue());
					break;
				case IbMessage.MessageTypes.UpdateMktDepth:
					ProcessUpdateMarketDepth((MarketDepthUpdateMessage)message);
					break;
				case IbMessage.MessageTypes.Position:
					ProcessPosition((PositionMessage)message);
					break;
				case IbMessage.MessageTypes.PositionEnd:
					ProcessPositionEnd();
					break;
				case IbMessage.MessageTypes.ReceiveFa:
					ProcessManagedPortfolios((ReceiveFaMessage)message);
					break;
				case IbMessage.MessageTypes.TickByTickAllLast:
					ProcessTickByTick((TickByTickAllLastMessage)message);
					break;
				case IbMessage.MessageTypes.TickByTickBidAsk:
					ProcessTickByTick((TickByTickBidAskMessage)message);
					break;
				case IbMessage.MessageTypes.AccountSummaryEnd:
					ProcessAccountSummaryEnd();
					break;
				case IbMessage.MessageTypes.PortfolioPnL:
					ProcessPortfolioPnL((PortfolioPnLMessage)message);
					break;
				case IbMessage.MessageTypes.PositionPnL:
					ProcessPositionPnL((PositionPnLMessage)message);
					break;
				// The Connected message is enqueued by ProcessNextValidId; after the base class is
				// told the connection is up, the market data type request is sent.
				case IbMessage.MessageTypes.Connected:
					OnConnected();

					_eClientSocket.RequestMarketDataType(3);

					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Turns a last-trade tick into a core Trade. Only messages whose mask equals 1 are
		/// processed, and the request id must be one registered in _market2secLookup.
		/// </summary>
		private void ProcessTickByTick(TickByTickAllLastMessage message)
		{
			if (message.GetMask() != 1)
			{
				this.LogDebug("Process quotes only");

				return;
			}

			if (!_market2secLookup.TryGetValue(message.GetRequestId(), out var securityId))
			{
				return;
			}

			var bidAsk = DateTimeExtensions.FromUnixTimestamp((uint)message.GetTime());

			// The exchange shift is in seconds, taken from the security's time zone when it was
			// created. For a zone at UTC-6 the shift is -21600, so a trade stamped 15:00 UTC gets
			// time 09:00.
			if (_exchangeShifts.TryGetValue(securityId, out var tzShift))
			{
				bidAsk += TimeSpan.FromSeconds(tzShift);
			}

			var price = (decimal)message.GetPrice();
			// The aggressor side is not reported here, so the trade gets the default
			// TradeDirection.
			const TradeDirection operation = default;

			var trade = new Trade
				{
					Price = price,
					Time = bidAsk,
					Volume = (decimal)message.GetSize(),
					OrderDirection = operation
				};

			ProcessTick(securityId, trade);
		}

		/// <summary>
		/// One bid/ask tick yields two best-price updates, bid first and then ask, both with the
		/// tick's time and no exchange shift.
		/// </summary>
		private void ProcessTickByTick(TickByTickBidAskMessage message)
		{
			if (!_dom2SecLookup.TryGetValue(message.GetRequestId(), out var securityId))
			{
				return;
			}

			var time = DateTimeExtensions.FromUnixTimestamp((uint)message.GetTime());

			var md1 = new MarketDepth
				{
					Price = (decimal)message.GetBidPrice(),
					Time = time,
					Type = MarketDataType.Bid,
					Volume = (decimal)message.GetBidSize()
				};

			ProcessBestBidAsk(securityId, md1);

			var md2 = new MarketDepth
				{
					Price = (decimal)message.GetAskPrice(),
					Time = time,
					Type = MarketDataType.Ask,
					Volume = (decimal)message.GetAskSize()
				};

			ProcessBestBidAsk(securityId, md2);
		}

		/// <summary>
		/// Applies one depth row to the cached book for the security and publishes the book that
		/// results; the callback fills in the Security on each level before it is returned.
		/// </summary>
		private void ProcessUpdateMarketDepth(MarketDepthUpdateMessage message)
		{
			if (!_ticks2SecLookup.TryGetValue(message.GetRequestId(), out var securityId))
			{
				return;
			}

			var depths = _marketDepthAggregator.ApplyUpdate(securityId, message);

			ProcessMarketDepths(
				securityId,
				security =>
					{
						foreach (var depth in depths)
						{
							depth.Security = security;
						}

						return depths;
					});

			// A change at book position 0 with non-zero size is also sent as a best bid or ask,
			// stamped with the current UTC time instead of an exchange time.
			if (message.GetPosition() == 0)
			{
				if (message.GetSize() != 0)
				{
					ProcessBestBidAsk(
						securityId,
						DateTime.UtcNow,
						message.GetSide().ToDataType(),
						message.GetPrice().ToDecimal(),
						(decimal)message.GetSize(),
						string.Empty);
				}
			}
		}

		/// <summary>
		/// Creates or updates one portfolio per account in the comma-separated list, skipping empty
		/// items such as the one after a trailing comma, then starts the advisor-profile step.
		/// </summary>
		private void ProcessManagedAccounts(string accountsList)
		{
			var pfs = accountsList.Split(',');

			for (var i = 0; i < pfs.Length; i++)
			{
				var acc = pfs[i];
				if (acc == string.Empty)
				{
					continue;
				}

				ProcessPortfolio(acc, acc, string.Empty, (_, p) => { p.AccountID = acc; });
			}

			SubscribePortfolio();
		}

		/// <summary>
		/// Clears the flag before asking for advisor data, then starts a background check. If no
		/// advisor reply sets the flag within one second, positions are requested anyway, so
		/// accounts without advisor profiles still move on through the start-up chain.
		/// </summary>
		private void SubscribePortfolio()
		{
			LoggerHelper.LogDebug(this, "SubscribePortfolio");

			_isSetManagedAccount = false;

			_eClientSocket.RequestFa(2);

			Task.Factory.StartNew(OnHandleNewFA);
		}

		private void OnHandleNewFA()
		{
			Thread.Sleep(1000);

			if (_isSetManagedAccount)
			{
				return;
			}

			SubscribePositions();
		}

		/// <summary>
		/// Each allocation profile becomes an adviser portfolio whose Data holds its known
		/// sub-accounts with their allocation amounts. Sub-accounts not yet in Portfolios are
		/// skipped, and each sub-account is linked to the first profile that names it, through
		/// NlvProfiles.
		/// </summary>
		private void ProcessManagedPortfolios(ReceiveFaMessage message)
		{
			_isSetManagedAccount = true;

			foreach (var allocationProfile in message.GetProfiles())
			{
				var profile = allocationProfile;
				ProcessPortfolio(
					profile.Name,
					profile.Name,
					string.Empty,
					(_, p) =>
						{
							var aggregatePortfolio = new AllocationSubAccounts();
							foreach (var allocation in profile.Allocations)
							{
								var alloc = allocation;
								var portfolio = Portfolios.FirstOrDefault(x => x.AccountID == alloc.Account);

								if (portfolio == null)
								{
									continue;
								}

								aggregatePortfolio.AddPortfolio(portfolio, alloc.Amount);

								NlvProfiles.TryAdd(alloc.Account, p);
							}

							p.AccountID = profile.Name;

							p.IsAdviserPortfolio = true;

							p.Data = aggregatePortfolio;
						});
			}

			// Setting the flag above stops the delayed check in OnHandleNewFA from also requesting
			// positions, as long as this reply arrives within its one-second wait.
			SubscribePositions();
		}

		/// <summary>
		/// Last link of the start-up chain, reached from ProcessExecDetailEnd; its summary replies
		/// update portfolio balances, and the end reply triggers PnL requests.
		/// </summary>
		private void StartMessageHandler()
		{
			_eClientSocket.RequestAccountSummary(NextId(), "All", "MarginCurrentCash");
		}

		private void ProcessAccountSummary(AccountSummaryMessage message)
		{
			ProcessPortfolio(
				message.GetAccount(),
				message.GetAccount(),
				string.Empty,
				(_, p) =>
					{
						p.AccountID = message.GetAccount();
						// The summary value is parsed with the invariant culture, so a period is
						// always the decimal separator whatever the machine's locale.
						p.Balance = Convert.ToDecimal(
							message.GetValue(),
							CultureInfo.InvariantCulture);
					});
		}

		/// <summary>
		/// Sends one PnL request for each portfolio known at this point and stores its id, so
		/// ProcessPortfolioPnL can map replies back; portfolios added later get no account PnL
		/// request here.
		/// </summary>
		private void ProcessAccountSummaryEnd()
		{
			foreach (var portfolio in Portfolios)
			{
				var requestId = NextId();
				_eClientSocket.RequestPnL(requestId, portfolio.AccountID, string.Empty);
				_reqIds.Add(requestId, portfolio);
			}
		}

		/// <summary>
		/// Account value keys are compared in lower case, so any letter case matches. The currency
		/// field is used as the portfolio id and AccountID, and three keys are handled: unrealized
		/// PnL goes to OpenPnL, total cash value to Balance, and equity with loan value to
		/// ClosedPnL.
		/// </summary>
		private void ProcessUpdateAccountValue(UpdateAccountValueMessage message)
		{
			if (message.GetKey().ToLower() == "unrealizedpnl")
			{
				ProcessPortfolio(
					message.GetCurrency(),
					message.GetCurrency(),
					string.Empty,
					(_, p) =>
						{
							p.AccountID = message.GetCurrency();
							p.OpenPnL = Convert.ToDecimal(
								message.GetValue(),
								CultureInfo.InvariantCulture);
						});
			}

			if (message.GetKey().ToLower() == "totalcashvalue")
			{
				ProcessPortfolio(
					message.GetCurrency(),
					message.GetCurrency(),
					string.Empty,
					(_, p) =>
						{
							p.AccountID = message.GetCurrency();
							p.Balance = Convert.ToDecimal(
								message.GetValue(),
								CultureInfo.InvariantCulture);
						});
			}

			if (message.GetKey().ToLower() == "equitywithloanvalue")
			{
				ProcessPortfolio(
					message.GetCurrency(),
					message.GetCurrency(),
					string.Empty,
					(_, p) =>
						{
							p.AccountID = message.GetCurrency();
							p.ClosedPnL = Convert.ToDecimal(
								message.GetValue(),
								CultureInfo.InvariantCulture);
						});
			}
		}

		/// <summary>
		/// GetPosition here returns the PnL request id, matched against _reqIds. After the
		/// portfolio's own PnL is set, a portfolio that belongs to an adviser profile has the PnL
		/// of all the profile's sub-accounts summed into the profile. For example, sub-accounts
		/// with open PnL 100 and -30 give the profile 70.
		/// </summary>
		private void ProcessPortfolioPnL(PortfolioPnLMessage message)
		{
			if (!_reqIds.TryGetValue(message.GetPosition(), out var portfolio))
			{
				return;
			}

			ProcessPortfolio<IbMessage>(
				portfolio.AccountID,
				portfolio.AccountID,
				null,
				(_, p) =>
					{
						p.OpenPnL = (decimal)message.GetUnrealizedPnl();
						p.ClosedPnL = (decimal)message.GetRealizedPnl();

						if (NlvProfiles.ContainsKey(portfolio.AccountID))
						{
							decimal openPlAccGroup = default;
							decimal closePlAccGroup = default;

							var pf = NlvProfiles[portfolio.AccountID];
							var data = (AllocationSubAccounts)pf.Data;

							foreach (var subPf in data.Subaccounts.Keys)
							{
								openPlAccGroup += subPf.OpenPnL;
								closePlAccGroup += subPf.ClosedPnL;
							}

							ProcessPortfolio<IbMessage>(
								pf.AccountID,
								pf.AccountID,
								null,
								(_, a) =>
									{
										a.OpenPnL = openPlAccGroup;
										a.ClosedPnL = closePlAccGroup;
									});
						}
					});
		}

		private void SubscribePositions()
		{
			LoggerHelper.LogDebug(this, "SubscribePositions");

			_eClientSocket.RequestPositions();
		}

		/// <summary>
		/// Looks up the position by the RequestPnLSingle id stored in ProcessPosition and sets only
		/// the PnL fields; the null arguments to Update leave the other fields unchanged.
		/// </summary>
		private void ProcessPositionPnL(PositionPnLMessage message)
		{
			this.LogDebug($"ProcessPositionPnL: {message}");

			if (!_requests.TryGetValue(message.GetRequestId(), out var position))
			{
				return;
			}

			ProcessPosition(
				position.AccountID,
				position.SecurityId,
				new IbMessage(),
				(_, _, positionManager) =>
					{
						// Values that are NaN, infinite or not below double.MaxValue become zero
						// before the decimal conversion, which would otherwise throw for them.
						var upl = message.GetRealizedPnL() < double.MaxValue && !double.IsInfinity(message.GetRealizedPnL()) && !double.IsNaN(message.GetRealizedPnL())
									  ? (decimal)message.GetRealizedPnL()
									  : new decimal();
						var dpl = message.GetUnrealizedPnL() < double.MaxValue && !double.IsInfinity(message.GetUnrealizedPnL()) && !double.IsNaN(message.GetUnrealizedPnL())
									  ? (decimal)message.GetUnrealizedPnL()
									  : new decimal();

						return positionManager.Update(null, null, dpl, upl, null, null, null);
					});
		}

		private void ProcessOpenOrderEnd()
		{
			EndSnapTrading();
		}

		/// <summary>
		/// Part of the start-up chain: the open orders end reply requests executions, and the
		/// executions end reply requests the account summary.
		/// </summary>
		private void EndSnapTrading()
		{
			_eClientSocket.RequestExecutions(NextId());
		}

		/// <summary>
		/// Handles both open and completed order messages. An order id of 0 falls back to the
		/// permanent id, and a null Account falls back to FaProfile, which matches how
		/// OnRegisterOrder fills these fields for adviser orders.
		/// </summary>
		private void OpenOrder(OrderMessage message)
		{
			_contractsByLocalSymbol.TryAdd(message.GetContract().LocalSymbol, message.GetContract());

			var orderId = message.GetOrder().OrderId;

			if (orderId == 0)
			{
				orderId = message.GetOrder().PermId;
			}

			var account = message.GetOrder().Account ?? message.GetOrder().FaProfile;

			ProcessOrder(
				account,
				message.GetContract().LocalSymbol,
				orderId,
				message,
				(_, _, x) =>
					{
						// Only the status "Filled" zeroes Unfilled; any other status sets it to
						// the full quantity, and later OrderStatus messages refine it.
						x.Unfilled = message.GetOrderState().Status == "Filled"
										 ? 0
										 : (decimal)message.GetOrder().TotalQuantity;

						x.QuantityToFill = (decimal)message.GetOrder().TotalQuantity;
						x.Id = message.GetOrder().PermId.ToString();
						x.ExtId = message.GetOrder().OrderId;

						// Prices come back in exchange units and are multiplied by
						// PriceMultiplier, the reverse of the division in OnRegisterOrder.
						x.Price = Convert.ToDecimal(message.GetOrder().LmtPrice, CultureInfo.InvariantCulture) * x.Security.PriceMultiplier;
						x.TriggerPrice = Convert.ToDecimal(message.GetOrder().AuxPrice, CultureInfo.InvariantCulture)
										 * x.Security.PriceMultiplier;

						x.Direction = message.GetOrder().Action == "BUY" ? OrderDirections.Buy : OrderDirections.Sell;
						x.State = ApiDataConverters.GetState(message.GetOrderState().Status);
						x.Type = ApiDataConverters.GetOrderType(message.GetOrder().OrderType);
						x.ExpiryDate = ApiDataConverters.GetExpiryDate(message.GetOrder().Tif);
						// The comment field carries the API client id that placed the order.
						x.Comment = message.GetOrder().ClientId.ToString();
					});
		}

		private void ProcessCompletedOrdersEnd()
		{
			RequestOpenOrders();
		}

		private void RequestOpenOrders()
		{
			_eClientSocket.RequestAllOpenOrders();
		}

		/// <summary>
		/// Quantity to fill is rebuilt as remaining plus filled; with 3 remaining and 2 filled it
		/// becomes 5, and Unfilled becomes 3.
		/// </summary>
		private void ProcessOrderStatus(OrderStatusMessage message)
		{
			ProcessOrder(
				(long)message.GetOrderId(),
				message,
				(_, x) =>
					{
						x.State = ApiDataConverters.GetState(message.GetStatus());
						x.QuantityToFill = (decimal)message.GetRemaining() + (decimal)message.GetFilled();
						x.Unfilled = (decimal)message.GetRemaining();
					});
		}

		/// <summary>
		/// Records an execution as a trade of the order it filled, keyed by account and local
		/// symbol; the contract is cached so the symbol can later be searched by id.
		/// </summary>
		private void ProcessExecDetail(ExecDetailsMessage message)
		{
			_contractsByLocalSymbol.TryAdd(message.GetContract().LocalSymbol, message.GetContract());

			var account = message.GetExecution().AcctNumber;
			var security = message.GetContract().LocalSymbol;
			var orderId = (long)message.GetExecution().OrderId;
			int permId = message.GetExecution().PermId;

			ProcessMyTrade(
				account,
				security,
				orderId,
				permId.ToString(),
				message.GetExecution().ExecId,
				message,
				(_, x) =>
					{
						// The execution time uses two spaces between date and time. The parsed
						// value has no kind, so ToUniversalTime treats it as local machine time.
						var date = DateTime.ParseExact(
							message.GetExecution().Time,
							@"yyyyMMdd  HH:mm:ss",
							CultureInfo.InvariantCulture).ToUniversalTime();

						var side = OrderDirections.Sell;
						// Only the side "BOT" counts as a buy; every other value becomes a sell.
						if (message.GetExecution().Side == "BOT")
						{
							side = OrderDirections.Buy;
						}

						x.Price = Convert.ToDecimal(message.GetExecution().Price, CultureInfo.InvariantCulture)
								  * x.Security.PriceMultiplier;
						x.Time = date;
						x.Id = message.GetExecution().ExecId;
						x.OrderDirection = side;
						x.Volume = (decimal)message.GetExecution().Shares;
						x.Route = message.GetContract().Exchange;
					});
		}

		private void ProcessExecDetailEnd(int reqId)
		{
			StartMessageHandler();
		}

		/// <summary>
		/// Updates the size and average price of a position and, the first time a position is
		/// known, asks for its PnL. Average cost is divided by the contract multiplier when there
		/// is one, then truncated down to a whole tick and rounded to Digits.
		/// </summary>
		private void ProcessPosition(PositionMessage message)
		{
			LoggerHelper.LogDebug(this, $"ProcessPosition: {message}");
			_contractsByLocalSymbol.TryAdd(message.GetContract().LocalSymbol, message.GetContract());

			ProcessPosition(
				message.GetAccount(),
				message.GetContract().LocalSymbol,
				message,
				(_, _, pm) =>
					{
						var priceCoefficient = !string.IsNullOrEmpty(message.GetContract().Multiplier)
												   ? (decimal)message.GetAverageCost() / Convert.ToDecimal(
														 message.GetContract().Multiplier,
														 CultureInfo.InvariantCulture)
												   : (decimal)message.GetAverageCost();

						// With average cost 225065 and multiplier "50", the price is 4501.3; with
						// a tick size of 0.25 the remainder 0.05 is removed, giving 4501.25.
						var p = Math.Round(priceCoefficient - (priceCoefficient % pm.Position.Security.TickSize), pm.Position.Security.Digits);

						var position = Positions.FirstOrDefault(
							x => x.AccountID == message.GetAccount() && x.SecurityId == message.GetContract().LocalSymbol);

						// Before a position exists in Positions nothing is requested, so the PnL
						// request for it is sent on a later update. The Values check keeps each
						// position to a single PnL request.
						if (position != null && !_requests.Values.Contains(position))
						{
							var requestId = NextId();
							_eClientSocket.RequestPnLSingle(requestId, message.GetAccount(), string.Empty, message.GetContract().ConId);
							_requests.Add(requestId, position);
						}

						return pm.Update(
							(decimal)message.GetPosition(),
							p,
							null,
							null,
							null,
							null,
							null);
					});
		}

		private void ProcessPositionEnd()
		{
			RequestCompletedOrders();
		}

		private void RequestCompletedOrders()
		{
			_eClientSocket.RequestCompletedOrders();
		}

		/// <summary>
		/// Contract details arrive one row per message; they are gathered by request id until the
		/// end message.
		/// </summary>
		private void ProcessContractDetailResult(int requestId, ContractDetails contractDetails)
		{
			var items = _contractDetailsCache.GetOrAdd(requestId, _ => new());
			items.Add(contractDetails);
		}

		/// <summary>
		/// Uses the gathered rows to build or update a security. A search with no rows reports an
		/// error to its filter, and a plain id lookup with no rows is only logged. The filter entry
		/// is removed here, so each search gets one result.
		/// </summary>
		private void ProcessContractDetailEnd(int requestId)
		{
			var details = _contractDetailsCache.TryGetAndRemove(requestId);
			_searchSecurities.TryGetValue(requestId, out var securityFilter);

			if (securityFilter != null)
			{
				_searchSecurities.Remove(requestId);
			}

			if (!details.Any())
			{
				if (securityFilter != null)
				{
					RaiseSearchSecuritiesResult(
						securityFilter,
						new Exception($"Invalid creation request securities {securityFilter}"),
						new List<Security>());

					return;
				}

				this.LogWarn("Unable to find the data for the selected instrument. It may be archived or expired.");

				return;
			}

			// Only the first row fills in the security fields; all rows are kept per security as
			// its routes.
			var contractDetail = details.First();

			ProcessSecurity(
					contractDetail.Contract.LocalSymbol,
					contractDetail.Contract.LocalSymbol,
					string.Empty,
					(s, isNew, sec) =>
						{
							if (isNew)
							{
								// Securities whose symbol is ES get PriceMultiplier 100 and all
								// others 1; that is the factor used on order and execution prices.
								sec.PriceMultiplier = contractDetail.Contract.Symbol == "ES" ? 100 : 1;
								var minPriceStep = Convert.ToDecimal(contractDetail.MinTick, CultureInfo.InvariantCulture);

								var priceStep = decimal.One;
								try
								{
									// Tick cost is multiplier times minimum tick; multiplier "50"
									// with MinTick 0.25 gives 12.5. A multiplier that will not
									// parse throws, and the cost stays at one.
									priceStep = Convert.ToInt32(contractDetail.Contract.Multiplier) * minPriceStep;
								}
								catch
								{
									// no need to set fail value if we do not know correct value in advance
								}

								if (contractDetail.MarketName == "ES")
								{
									minPriceStep = minPriceStep * 100;
								}

								var offsetSeconds = 0;

								try
								{
									if (contractDetail.Contract.SecType != "CASH")
									{
										// The offset is taken at the current instant, so it
										// reflects daylight saving at creation time and is not
										// refreshed. CASH contracts get no shift, and an unknown
										// zone id is logged and leaves no shift.
										var zoneOffset = DateTimeZoneProviders.Tzdb[contractDetail.TimeZoneId].GetUtcOffset(SystemClock.Instance.GetCurrentInstant());
										offsetSeconds = zoneOffset.Seconds;
										_exchangeShifts.TryAdd(contractDetail.Contract.LocalSymbol, offsetSeconds);
									}
								}
								catch (Exception exc)
								{
									this.LogError("Time zone for provider '" + contractDetail.TimeZoneId + "' not found!", exc);
								}

								sec.Code = contractDetail.Contract.LocalSymbol;
								sec.Exchange = contractDetail.Contract.Exchange;
								sec.Instrument = contractDetail.Contract.LocalSymbol;
								sec.TickSize = minPriceStep;
								sec.TickCost = priceStep;

								this.LogInfo(
									"New security {sec}. Code {code}. Exchange {exchange}. MinStep {ts}. Cost {tc}. Expiration {expiration}.",
									sec,
									sec.Code,
									sec.Exchange,
									sec.TickSize,
									sec.TickCost,
									sec.Expiration);

								// The security fields and the stored rows are set only when the
								// security is new; the search result is raised either way.
								if (!_contractDetailsBySecurity.ContainsKey(sec))
								{
									_contractDetailsBySecurity.Add(sec, new List<ContractDetails>());
								}

								_contractDetailsBySecurity[sec] = details.ToList();
							}

							if (securityFilter != null)
							{
								RaiseSearchSecuritiesResult(securityFilter, null, new List<Security> { sec });
							}
						});
		}

		/// <summary>
		/// Returns the contracts stored for a security, all of them when route is null or empty,
		/// otherwise only those on that exchange; an unknown security gives an empty list.
		/// </summary>
		private List<Contract> GetContractsBySecurity(Security sec, string route = null)
		{
			var list = new List<Contract>();

			if (_contractDetailsBySecurity.ContainsKey(sec))
			{
				foreach (var contract in _contractDetailsBySecurity[sec])
				{
					if (!string.IsNullOrEmpty(route) && contract.Contract.Exchange != route)
					{
						continue;
					}

					list.Add(contract.Contract);
				}
			}

			return list;
		}

		private void ProcessError(Exception errorException)
		{
			RaiseError(errorException);
		}

		/// <summary>
		/// A plain text error is treated as a connection failure: the flag is set, the error is
		/// raised, and the message handler is stopped.
		/// </summary>
		private void ProcessError(string errorString)
		{
			_isConnectionError = true;

			ProcessError(new Exception(errorString));

			StopMessageHandler();
		}

		/// <summary>
		/// Error codes are checked in a fixed order, and each early return stops the later checks.
		/// After the null-message check, any pending search for the id gets the error as its result
		/// and is removed, before the remaining filters decide whether to raise, warn or only log.
		/// </summary>
		private void ProcessError(int id, int errorCode, string errorMessage)
		{
			if (errorCode == 201 || errorCode == 201)
			{
				ProcessOrderError(id, errorMessage, true);

				return;
			}

			if (errorCode == 2103)
			{
				ProcessError(errorMessage);

				return;
			}

			if (errorCode == 2152 && errorMessage != null && errorMessage.Contains("increased precautionary"))
			{
				this.LogWarn(errorMessage);

				return;
			}

			if (errorMessage == null)
			{
				this.LogInfo("Error event '{0}' received whereas error has no message!", errorCode);

				return;
			}

			if (_searchSecurities.ContainsKey(id))
			{
				var securityFilter = _searchSecurities[id];
				if (securityFilter != null)
				{
					RaiseSearchSecuritiesResult(securityFilter, new Exception(errorMessage), new List<Security>());
				}

				_searchSecurities.Remove(id);
			}

			if (errorCode == 2150)
			{
				return;
			}

			if (errorMessage == "Exchange order id must be non-negative.")
			{
				return;
			}

			if (errorMessage == "No data of type EODChart is available."
				|| errorMessage.Contains("has been requested again")
				|| errorMessage.Contains("was canceled"))
			{
				this.LogWarn(errorMessage);
			}
			else if (id != -1 && errorCode != 2152)
			{
				ProcessError(new Exception(errorMessage));
			}
			else
			{
				this.LogInfo(errorMessage);
			}
		}

		/// <summary>
		/// The next valid id resets the order id generator, so new orders take ids the server
		/// accepts. On the first one received before the connection is marked up, it also enqueues
		/// the Connected message handled in OnProcess.
		/// </summary>
		private void ProcessNextValidId(int orderId)
		{
			this.LogDebug("Received next valid order id [{orderId}]", orderId);

			IdGenerator.Reset(orderId);

			if (!IsConnected)
			{
				Enqueue(new IbMessage { MessageType = IbMessage.MessageTypes.Connected });
			}
		}

		private void ProcessConnectionClosed()
		{
			StopMessageHandler();
		}
	}
}
