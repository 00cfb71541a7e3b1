/*
 * Turns Whitebit socket and REST payloads into the connector's securities, portfolios, positions,
 * orders, ticks and order books, and runs the sockets that carry them. Socket events send
 * messages, errors and disconnects to handlers, and errors and disconnects schedule a reconnect. A
 * first connect completes a pending auth source. Depth updates pass through domBuilder, which
 * tracks changed levels and new best prices before they are published. Position and order updates
 * look up their security and account in the already-loaded Securities and Portfolios collections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.Whitebit.RestMessages;
using BRARIVIA.Whitebit.WsMessages;
using BRARIVIA.Whitebit.WsMessages.Enums;
using BRARIVIA.Whitebit.WsMessages.Pushes;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Whitebit;

public partial class WhitebitConnector : AsyncConnector<string, string>
{
	/// <summary>
	/// Futures get the accounts that pass IsDepoAccountMatch. Other securities are filtered by
	/// quote currency, with a narrower filter for instruments that are not collateral.
	/// </summary>
	protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
	{
		var context = new PortfolioFilterContext { Security = security };

		if (context.Security.Type == SecType.Future)
			return Portfolios.Where(DelegateCache.Instance.IsDepoAccountMatch);

		// The cast throws InvalidCastException when the security's Parent is not a
		// WhitebitInstrument.
		if (!((WhitebitInstrument)context.Security.Parent).IsCollateral)
			return Portfolios.Where(context.MatchesQuoteAndNotTagged);

		return Portfolios.Where(context.MatchesQuoteCurrency);
	}

	private void SubscribeSocketEvents(ObvenoWebSocket socket)
	{
		socket.Connected += OnSocketConnected;
		socket.Message += OnSocketMessage;
		socket.Error += OnSocketError;
		// Disconnects pass false to ScheduleReconnectAsync, while socket errors pass true. This
		// lambda cannot be removed later with -=.
		socket.Disconnected += (_, _) =>
		{
			ScheduleReconnectAsync(false);
		};
	}

	private void ProcessPositionUpdate(PositionInfo positionInfo)
	{
		var context = new PositionContext
		{
			PositionData = positionInfo,
			Connector = this
		};

		// First throws InvalidOperationException when no security matches the position's market.
		var security = Securities.First(context.MatchesMarket);
		// Of the security's portfolios, only one passing HasAccountMarker can receive the
		// position.
		var portfolio = OnGetPortfolios(security).FirstOrDefault(DelegateCache.Instance.HasAccountMarker);

		if (portfolio is null)
			throw new NullReferenceException(ResourceStrings.GetString(-1222488346) + context.PositionData.Market + ResourceStrings.GetString(-1222488336));

		context.PortfolioId = portfolio.AccountID;
		context.Equity = WhitebitExtensions.StrToDecimal(context.PositionData.Amount);
		context.Available = WhitebitExtensions.StrToDecimal(context.PositionData.BasePrice);
		// A missing liquidation price is replaced by a fixed resource string before parsing.
		context.LiquidationPrice = WhitebitExtensions.StrToDecimal(context.PositionData.LiquidationPrice ?? ResourceStrings.GetString(-1222488189));
		context.UnrealizedPnl = WhitebitExtensions.StrToDecimal(context.PositionData.Pnl);

		// The position is written before the portfolio, so the balance recalculation can read
		// values the context has just set.
		ProcessPosition(context.PortfolioId, security.Code, context.UpdatePosition);
		ProcessPortfolio(context.PortfolioId, context.PortfolioId, context.RecalculateAvailableBalance);
	}

	/// <summary>
	/// Cross margin that uses the current leverage and its allowed steps, with the range fixed at 1
	/// to 20.
	/// </summary>
	private PositionRisk CreateMarginSettings()
	{
		return new PositionRisk
		{
			IsIsolated = false,
			Leverage = leverage,
			LeverageSections = leverageOptions,
			LeverageRange = (1m, 20m)
		};
	}

	/// <summary>
	/// Any exception is logged and not rethrown. Steps already done, such as publishing depths,
	/// stay done, and the remaining steps are skipped.
	/// </summary>
	private void ProcessDepthUpdate(WsDom dom, string code)
	{
		try
		{
			var assigner = new DepthSecurityAssigner();
			// One local UTC timestamp is stamped on every level of the update.
			var time = DateTime.UtcNow;
			var depths = new List<MarketDepth>();

			if (dom.Asks != null)
				depths.AddRange(ConvertDepthLevels(dom.Asks, MarketDataType.Ask, time));

			if (dom.Bids != null)
				depths.AddRange(ConvertDepthLevels(dom.Bids, MarketDataType.Bid, time));

			// Changes are collected between BeginChanges and GetChanges. NewBestBid and NewBestAsk
			// are set only when the tracked changes move the top of the book.
			var tracker = domBuilder.BeginChanges(code);

			foreach (var depth in depths)
				tracker.TrackChange(depth);

			assigner.Depths = tracker.GetChanges();
			ProcessMarketDepths(code, assigner.AssignSecurity);

			if (tracker.NewBestBid is not null)
				ProcessBestBidAsk(code, tracker.NewBestBid);

			if (tracker.NewBestAsk is not null)
				ProcessBestBidAsk(code, tracker.NewBestAsk);
		}
		catch (Exception ex)
		{
			this.LogError(ResourceStrings.GetString(-1222489061) + ex.Message);
		}
	}

	/// <summary>
	/// Each level is a string array that DepthBuilder parses. Both sides are sorted by price,
	/// highest first.
	/// </summary>
	private List<MarketDepth> ConvertDepthLevels(string[][] levels, MarketDataType dataType, DateTime time)
	{
		var builder = new DepthBuilder
		{
			DataType = dataType,
			Time = time
		};

		return levels
			.Select(builder.BuildDepth)
			.OrderByDescending(depth => depth.Price)
			.ToList();
	}

	private void ProcessTrades(List<WsTrade> trades, string code)
	{
		// Walks the list from last to first. For trades A, B, C, ticks are raised for C, then B,
		// then A.
		for (var i = trades.Count - 1; i >= 0; i--)
		{
			var trade = trades[i];
			var id = trade.Id;
			var time = WhitebitExtensions.SecondsToUnix(trade.Time);
			var price = WhitebitExtensions.StrToDecimal(trade.Price);
			var volume = WhitebitExtensions.StrToDecimal(trade.Amount);

			// A zero price or volume throws, which abandons every trade not yet processed in this
			// list.
			if (volume == 0 || price == 0)
				throw new ArgumentOutOfRangeException();

			TradeDirection direction;

			// Trade Type must equal one of two fixed strings. Any other value throws.
			if (trade.Type == ResourceStrings.GetString(-1222491734))
				direction = TradeDirection.Buy;
			else if (trade.Type == ResourceStrings.GetString(-1222491739))
				direction = TradeDirection.Sell;
			else
				throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-1222489025) + trade.Type + ResourceStrings.GetString(-1222489143));

			// Every tick is sent with an empty string and a zero decimal for its last two
			// arguments.
			ProcessTick(code, id, time, direction, price, volume, string.Empty, 0m);
		}
	}

	private void ProcessInstruments(IEnumerable<WhitebitInstrument> instruments)
	{
		foreach (var instrument in instruments)
		{
			var context = new InstrumentContext { Instrument = instrument };
			context.InstrumentType = context.Instrument.Type;

			string exchange;

			// Each of three instrument types maps to one exchange name. An unknown type throws and
			// stops the loop for the instruments after it.
			if (context.InstrumentType == ResourceStrings.GetString(-1222490582))
				exchange = ResourceStrings.GetString(-1222489135);
			else if (context.InstrumentType == ResourceStrings.GetString(-1222490684))
				exchange = ResourceStrings.GetString(-1222490753);
			else if (context.InstrumentType == ResourceStrings.GetString(-1222490561))
				exchange = ResourceStrings.GetString(-1222489106);
			else
				throw new ArgumentException(ResourceStrings.GetString(-1222490666) + context.InstrumentType);

			context.Exchange = exchange;
			context.Name = context.Instrument.Name;

			// The security code is the instrument name, a separator and the exchange.
			ProcessSecurity<WhitebitInstrument>(context.Name, context.Name + ResourceStrings.GetString(-1222489093) + context.Exchange, context.Instrument, context.ApplyInstrument);
		}
	}

	private void ProcessBalance(string depoName, BalanceInfo balance)
	{
		var context = new BalanceContext
		{
			BalanceData = balance,
			DepoName = depoName,
			Connector = this
		};

		// The same built code serves as both portfolio code and name.
		var portfolioCode = BuildPortfolioCode(context.DepoName);
		ProcessPortfolio(portfolioCode, portfolioCode, context.ApplyBalance);
	}

	private void ProcessOrderUpdate(WsOrderState state, WsOrder order)
	{
		var context = new OrderContext
		{
			Order = order,
			Connector = this,
			OrderState = state
		};

		context.Code = context.Order.Market;
		context.Security = Securities.FirstOrDefault(context.MatchesSecurityCode);
		// DepoName is null when no security matches the order's market.
		context.DepoName = context.Security?.QuoteCurrency;

		// The portfolio is matched by name against DepoName. A missing match throws
		// KeyNotFoundException.
		var accountId = Portfolios.FirstOrDefault(context.MatchesPortfolioName)?.AccountID;

		if (accountId == null)
			throw new KeyNotFoundException(ResourceStrings.GetString(-1222489213) + context.DepoName + ResourceStrings.GetString(-1222489161));

		// Futures orders go to the account id with a fixed suffix appended.
		if (context.Security.Type == SecType.Future)
			accountId += ResourceStrings.GetString(-1222491813);

		var exchangeId = context.Order.Id.ToString();
		// Only the text after the last separator is kept. If the segments are "abc" and "42",
		// clientId is "42" and orderId becomes 42.
		var clientId = context.Order.ClientOrderId.Split(ResourceStrings.GetString(-1222491728), StringSplitOptions.None).Last();

		// An empty or non-numeric client id falls back to a hash-based id.
		var orderId = string.IsNullOrEmpty(clientId)
			? GenerateOrderId(exchangeId, context.Code)
			: clientId.ToInt64(NumberStyles.Integer, null) ?? GenerateOrderId(exchangeId, context.Code);

		ProcessOrder(accountId, context.Code, orderId, context.MapOrder);
	}

	private long GenerateOrderId(string exchangeId, string code)
	{
		// String hash codes differ between .NET Core processes, so this id is not stable across
		// restarts. A hash of int.MinValue makes Math.Abs throw OverflowException.
		return Math.Abs((exchangeId + code).GetHashCode());
	}

	private void OnSocketError(ObvenoWebSocket socket, Exception exception)
	{
		// Cancellations come from deliberate stops, so they are ignored and do not trigger a
		// reconnect.
		if (exception is TaskCanceledException)
			return;

		this.LogError(ResourceStrings.GetString(-1222489279) + exception.Message, exception.InnerException ?? exception, true);
		ScheduleReconnectAsync(true);
	}

	private void OnSocketConnected(ObvenoWebSocket socket)
	{
		this.LogDebug(ResourceStrings.GetString(-1222489245) + socket.Url + ResourceStrings.GetString(-1222489332));

		// authTaskSource is completed once and then cleared, so later connects of any socket do
		// not touch it.
		// Cleared before it is completed: the completion resumes the connect on the connector's thread,
		// which may already wait on the next socket's source.
		Interlocked.Exchange(ref authTaskSource, null)?.SetResult(socket);
	}

	private void CloseSockets()
	{
		// The private socket is stopped, and waited on, only when the API key differs from a fixed
		// string.
		ordersSocket.Stop();
		marketDataSocket.Stop();

		if (ApiSettings.Key != ResourceStrings.GetString(-1222491686))
			privateSocket.Stop();

		var attempts = 0;

		while ((privateSocket.IsConnected || privateSocket.IsConnecting) && ApiSettings.Key != ResourceStrings.GetString(-1222491686)
			|| ordersSocket.IsConnected || ordersSocket.IsConnecting
			|| marketDataSocket.IsConnected || marketDataSocket.IsConnecting)
		{
			// Blocks the calling thread for up to one second per check.
			Task.Delay(1000).Wait();
			attempts++;

			// After ten checks the sockets are replaced by new, unconnected ones, which ends the
			// loop. The new sockets carry none of the handlers that SubscribeSocketEvents adds.
			if (attempts >= 10)
			{
				this.LogWarn(ResourceStrings.GetString(-1222489307));

				ordersSocket.Dispose();
				ordersSocket = new ObvenoWebSocket((ILoggerSource)null);
				marketDataSocket.Dispose();
				marketDataSocket = new ObvenoWebSocket((ILoggerSource)null);
				privateSocket.Dispose();
				privateSocket = new ObvenoWebSocket((ILoggerSource)null);
			}
		}
	}

	/// <summary>
	/// Requests are dropped, not queued, when the socket is null, serialization fails, or the
	/// socket is not connected.
	/// </summary>
	private void SendRequest(WsRequest request, ObvenoWebSocket socket)
	{
		if (socket is null)
		{
			this.LogDebug(ResourceStrings.GetString(-1222489404) + request.GetType().Name + ResourceStrings.GetString(-1222489380));
			return;
		}

		string json;

		try
		{
			json = JsonConvert.SerializeObject(request);
		}
		catch (Exception ex)
		{
			this.LogError(ResourceStrings.GetString(-1222489451), ex, true);
			return;
		}

		try
		{
			if (!socket.IsConnected)
				this.LogDebug(ResourceStrings.GetString(-1222489429) + request.GetType().Name);
			else
				socket.SendAsync(json);
		}
		catch (Exception ex)
		{
			this.LogError(ResourceStrings.GetString(-1222489529), ex, true);
		}
	}

	private void LogSocketDebug(ObvenoWebSocket socket, string message)
	{
		// The socket's hash code forms a log prefix. A null socket yields a null string, which
		// concatenates as empty.
		this.LogDebug(socket?.GetHashCode().ToString(ResourceStrings.GetString(-1222489516)) + ResourceStrings.GetString(-1222489508) + message);
	}

	private void LogSocketDebug(ObvenoWebSocket socket, string message, object[] args)
	{
		this.LogDebug(socket?.GetHashCode().ToString(ResourceStrings.GetString(-1222489516)) + ResourceStrings.GetString(-1222489508) + message, args);
	}

	private void LogSocketInfo(ObvenoWebSocket socket, string message)
	{
		this.LogInfo(socket?.GetHashCode().ToString(ResourceStrings.GetString(-1222489516)) + ResourceStrings.GetString(-1222489508) + message);
	}

	private void LogSocketWarning(ObvenoWebSocket socket, string message)
	{
		this.LogWarn(socket?.GetHashCode().ToString(ResourceStrings.GetString(-1222489516)) + ResourceStrings.GetString(-1222489508) + message);
	}

	private void LogSocketError(ObvenoWebSocket socket, string message, Exception exception)
	{
		this.LogError(socket?.GetHashCode().ToString(ResourceStrings.GetString(-1222489516)) + ResourceStrings.GetString(-1222489508) + message, exception, true);
	}

	private void UpdateBalancePower(Portfolio portfolio)
	{
		// A null available balance counts as zero. With 100 available and leverage 5, BalancePower
		// is 500.
		portfolio.BalancePower = portfolio.BalanceAvailable.GetValueOrDefault() * leverage;
	}
}
