namespace BRARIVIA.GainFutures
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using System.Security;

	using GF.Api;
	using GF.Api.Contracts;
	using GF.Api.Orders;
	using GF.Api.Orders.Drafts;
	using GF.Api.Subscriptions.Price;
	using GF.Api.Values.Orders;

	using OBVENO.DataFeedsCore;

	using Utils.Common;
	using Utils.Common.Network;

	/// <summary>
	/// The Gain Futures connection: the GF API's client, made by GFClientFactory (its socket connector is
	/// ProtoConnector), logs in to the settings' server; the user's accounts become the portfolios. Securities are
	/// the contracts looked up on the server (by symbol, their id); their trades and DOM (through DepthCache) are
	/// subscribed; orders go out as drafts and their states and fills come back through OrderExtensions.
	/// </summary>
	public sealed class GainFuturesConnector : BaseConnector<object, string, string>
	{
		private IGFClient _client;
		private readonly DepthCache _depthCache = new();
		private readonly Dictionary<string, IContract> _contracts = new();
		private readonly Dictionary<int, SecurityFilter> _lookups = new();
		private readonly Dictionary<int, long> _orders = new();

		public EndPoint EndPoint { get; set; }

		public string Login { get; set; }

		public SecureString Password { get; set; }

		public override bool IsSupportedStopOrders => true;

		public override bool IsSupportedTradingFunctions => true;

		public override bool IsSupportedAmericanFutures => true;

		protected override void OnConnect()
		{
			base.OnConnect();

			_lookups.Clear();
			_orders.Clear();

			var client = GFClientFactory.CreateClient();
			client.LoggedIn += () => OnLoggedIn(client);
			client.LoginFailed += message => OnConnectionLost(client, new Exception(message), false);
			client.Disconnected += message => OnConnectionLost(client, new Exception(message), true);
			// The client reports on its own thread; the connector handles each report on its thread, in turn.
			client.ContractsLookedUp += (requestId, contracts) => Post(() => OnContractsLookedUp(requestId, contracts));
			client.TickReceived += (contract, tick) => Post(() => OnTick(contract, tick));
			client.DomChanged += (contract, dom) => Post(() => ProcessMarketDepths(contract.Symbol, security => _depthCache.GetDepth(security, dom)));
			client.OrderStateChanged += order => Post(() => OnOrderStateChanged(order));
			_client = client;

			client.Connect(EndPoint.GetAddress(), EndPoint.GetPort(), Login, Password.ToSimpleString());
		}

		protected override void OnDisconnect()
		{
			var client = _client;
			_client = null;
			client?.Disconnect();
			OnDisconnected(false);
		}

		protected override void OnSearchSecurities(SecurityFilter filter)
		{
			_lookups[_client.LookupContracts(filter.Code)] = filter;
		}

		protected override void OnSearchSecurities(string securityId)
		{
			_client.LookupContracts(securityId);
		}

		protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
		{
			var contract = GetContract(security);

			if (subscriptionTypes.HasFlag(SubscriptionType.TimeAndSales))
				_client.SubscribePrice(contract);

			if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
				_client.SubscribeDom(contract);
		}

		protected override void OnRegisterOrder(Order order)
		{
			var draft = new OrderDraftBuilder()
				.WithAccountID(((IAccount)order.Portfolio.Data).Id)
				.WithContractID(GetContract(order.Security).ID)
				.WithSide(order.Direction == OrderDirections.Buy ? OrderSide.Buy : OrderSide.Sell)
				.WithQuantity((int)order.QuantityToFill)
				.ApplyOrderType(order)
				.ApplyExpiry(order)
				.Build();

			var iorder = _client.SendOrder(draft);
			_orders[iorder.ID] = order.ExtId;
			order.Id = iorder.ID.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		protected override void OnCancelOrder(Order order, long extId)
		{
			if (order.Id == null)
				throw new InvalidOperationException($"Order {extId} was not sent");

			_client.CancelOrder(int.Parse(order.Id, System.Globalization.CultureInfo.InvariantCulture));
		}

		private void OnLoggedIn(IGFClient client)
		{
			if (client != _client)
				return;

			foreach (var account in client.Accounts)
				ProcessPortfolio(account.Spec, account.Spec, account, (a, p) => p.Data = a);

			OnConnected();
		}

		/// <summary>A refused login ends the connection; a connection lost after it reconnects.</summary>
		private void OnConnectionLost(IGFClient client, Exception error, bool reconnect)
		{
			if (client != _client)
				return;

			_client = null;
			RaiseError(error);
			OnDisconnected(reconnect);
		}

		private IContract GetContract(Security security)
		{
			return _contracts.TryGetValue(security.SecurityId ?? security.Code, out var contract)
				? contract
				: throw new InvalidOperationException($"Contract of {security} was not looked up");
		}

		/// <summary>The contracts found become securities; the search that asked for them hears of them.</summary>
		private void OnContractsLookedUp(int requestId, IReadOnlyList<IContract> contracts)
		{
			_lookups.Remove(requestId, out var filter);

			var securities = contracts.Select(c => ProcessSecurity(c.Symbol, c.Symbol, c, (contract, isNew, security) =>
			{
				_contracts[contract.Symbol] = contract;
				security.Name = contract.Description;
				security.Exchange = contract.Exchange;
				security.Type = SecType.Future;
				security.TickSize = (decimal)contract.TickSize;
				security.TickCost = (decimal)contract.TickValue;
				security.LotSize = 1;
				security.Expiration = contract.ExpirationDate;
			})).ToArray();

			if (filter != null)
				RaiseSearchSecuritiesResult(filter, securities.Length == 0 ? new InvalidOperationException($"Contract not found: {filter.Code}") : null, securities);
		}

		private void OnTick(IContract contract, ITick tick)
		{
			ProcessTick(contract.Symbol, 0, tick.Timestamp, TradeDirection.Between, (decimal)tick.Price, tick.Volume);
		}

		/// <summary>
		/// An order's state: its details and state through OrderExtensions (a cancelled order, which they do not
		/// map, is Cancelled); the fills of a filled order become my trades.
		/// </summary>
		private void OnOrderStateChanged(IOrder iorder)
		{
			if (!_orders.TryGetValue(iorder.ID, out var extId))
				return;

			var filled = false;
			ProcessOrder(extId, iorder, (o, order) =>
			{
				order.ApplyOrderDetails(o);
				order.Direction = o.Side.ToDirection();

				if (o.CurrentState == OrderState.Cancelled)
					order.State = OrderStates.Cancelled;
				else
					filled = order.ApplyOrderState(o);
			});

			if (!filled)
				return;

			foreach (var fill in iorder.Fills)
			{
				ProcessMyTrade(extId, fill.ID.ToString(System.Globalization.CultureInfo.InvariantCulture), fill, (f, trade) =>
				{
					trade.Time = f.Timestamp;
					trade.Price = (decimal)f.Price;
					trade.Volume = f.Quantity;
				});
			}
		}
	}
}
