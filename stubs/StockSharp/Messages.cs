// Stand-in for StockSharp.Messages: the messages 030 and 036 exchange, as plain data classes, and the message
// adapter contract with a base that hands the messages on.
namespace StockSharp.Messages
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using StockSharp.Logging;

	/// <summary>
	/// Defines the message kinds as data classes whose constructors fix their MessageTypes value,
	/// plus the adapter contract. Message.ToString reflects over public properties, leaving out
	/// Type, nulls, zero longs and false bools but not zero decimals, so a
	/// SubscriptionFinishedMessage with OriginalTransactionId 0 prints as its bare class name.
	/// MessageAdapter.SendInMessage lets Connect, Disconnect and Time past the SupportedInMessages
	/// check. Other unsupported requests get a not-supported response only if they are
	/// subscriptions, and are otherwise just logged as warnings. AddLog drops everything at Off,
	/// passes everything at Inherit, and otherwise drops levels below LogLevel.
	/// </summary>
	public enum MessageTypes
	{
		Security = 0,
		Level1Change = 1,
		PositionChange = 2,
		Execution = 3,
		Portfolio = 4,
		OrderRegister = 5,
		OrderReplace = 6,
		OrderCancel = 7,
		MarketData = 8,
		SecurityLookup = 9,
		PortfolioLookup = 10,
		OrderStatus = 11,
		Time = 12,
		Connect = 13,
		Disconnect = 14,
		Error = 15,
		QuoteChange = 16,
		Board = 17,
		CandleTimeFrame = 18,
		TimeFrameLookup = 19,
		TimeFrameInfo = 20,
		SubscriptionResponse = 21,
		SubscriptionFinished = 22,
		SubscriptionOnline = 23,
	}

	/// <summary>Base of every message: its type and its local time; ToString lists the values it carries.</summary>
	public abstract class Message
	{
		protected Message(MessageTypes type)
		{
			Type = type;
		}

		public MessageTypes Type { get; }

		public virtual Message Clone() => (Message)MemberwiseClone();

		public override string ToString()
		{
			var text = new StringBuilder(GetType().Name);
			foreach (var property in GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
			{
				if (property.Name == nameof(Type) || property.GetIndexParameters().Length > 0)
					continue;
				var value = property.GetValue(this);
				if (value == null || (value is long l && l == 0) || (value is bool b && !b))
					continue;
				if (value is System.Collections.IDictionary dictionary)
					value = string.Join(",", dictionary.Keys.Cast<object>().Select(k => $"{k}={dictionary[k]}"));
				else if (value is System.Collections.IEnumerable items and not string)
					value = string.Join(",", items.Cast<object>());
				text.Append(' ').Append(property.Name).Append('=').Append(value);
			}
			return text.ToString();
		}
	}

	public interface IServerTimeMessage
	{
		DateTimeOffset ServerTime { get; set; }
	}

	public interface ISecurityIdMessage
	{
		SecurityId SecurityId { get; set; }
	}

	/// <summary>A request answered by a response and a result under its transaction id.</summary>
	public interface ISubscriptionMessage
	{
		long TransactionId { get; set; }

		bool IsSubscribe { get; set; }
	}

	public struct SecurityId : IEquatable<SecurityId>
	{
		public string SecurityCode { get; set; }

		public string BoardCode { get; set; }

		/// <summary>The id that marks money positions (a portfolio's totals).</summary>
		public static SecurityId Money { get; } = new SecurityId { SecurityCode = "MONEY", BoardCode = "ALL" };

		public bool Equals(SecurityId other)
			=> string.Equals(SecurityCode, other.SecurityCode, StringComparison.InvariantCultureIgnoreCase)
				&& string.Equals(BoardCode, other.BoardCode, StringComparison.InvariantCultureIgnoreCase);

		public override bool Equals(object obj) => obj is SecurityId other && Equals(other);

		public override int GetHashCode() => HashCode.Combine(SecurityCode?.ToUpperInvariant(), BoardCode?.ToUpperInvariant());

		public override string ToString() => $"{SecurityCode}@{BoardCode}";
	}

	public enum SecurityTypes { Stock, Future, Option, Index, Currency, Bond, CryptoCurrency, Cfd, Fund }

	public enum OptionTypes { Call, Put }

	public enum CurrencyTypes { USD, EUR, RUB, GBP, JPY, CHF, CNY, BTC, ETH, USDT }

	public enum Sides { Buy, Sell }

	public enum OrderTypes { Limit, Market, Conditional }

	public enum OrderStates { None, Pending, Failed, Active, Done }

	public enum TimeInForce { PutInQueue }

	public enum ExecutionTypes { Tick, Transaction }

	public enum MarketDataTypes { Level1, MarketDepth, Trades, CandleTimeFrame }

	public enum CandleStates { None, Active, Finished }

	public enum PortfolioStates { Active, Blocked }

	public enum Level1Fields
	{
		BestBidPrice, BestBidVolume, BestBidTime, BestAskPrice, BestAskVolume, BestAskTime,
		PriceStep, StepPrice, VolumeStep, MinPrice, MaxPrice, OpenInterest,
	}

	public enum PositionChangeTypes
	{
		BeginValue, CurrentValue, BlockedValue, AveragePrice, UnrealizedPnL, RealizedPnL,
		Leverage, Commission, State,
	}

	/// <summary>The condition of a conditional order; the adapter's own kind says what it holds.</summary>
	public abstract class OrderCondition
	{
		public override string ToString() => GetType().Name;
	}

	public struct QuoteChange
	{
		public QuoteChange(decimal price, decimal volume)
		{
			Price = price;
			Volume = volume;
		}

		public decimal Price { get; set; }

		public decimal Volume { get; set; }

		public override string ToString() => $"{Volume}@{Price}";
	}

	public class ConnectMessage : Message
	{
		public ConnectMessage() : base(MessageTypes.Connect) { }

		public Exception Error { get; set; }
	}

	public class DisconnectMessage : Message
	{
		public DisconnectMessage() : base(MessageTypes.Disconnect) { }

		public Exception Error { get; set; }
	}

	public class ErrorMessage : Message
	{
		public ErrorMessage() : base(MessageTypes.Error) { }

		public Exception Error { get; set; }
	}

	public class TimeMessage : Message
	{
		public TimeMessage() : base(MessageTypes.Time) { }
	}

	public class BoardMessage : Message
	{
		public BoardMessage() : base(MessageTypes.Board) { }
	}

	public class SubscriptionResponseMessage : Message
	{
		public SubscriptionResponseMessage() : base(MessageTypes.SubscriptionResponse) { }

		/// <summary>The error of a subscription that the adapter does not support.</summary>
		public static Exception NotSupported => new NotSupportedException("The subscription is not supported.");

		public long OriginalTransactionId { get; set; }

		public Exception Error { get; set; }
	}

	public class SubscriptionFinishedMessage : Message
	{
		public SubscriptionFinishedMessage() : base(MessageTypes.SubscriptionFinished) { }

		public long OriginalTransactionId { get; set; }
	}

	public class SubscriptionOnlineMessage : Message
	{
		public SubscriptionOnlineMessage() : base(MessageTypes.SubscriptionOnline) { }

		public long OriginalTransactionId { get; set; }
	}

	public class SecurityLookupMessage : Message, ISubscriptionMessage
	{
		public SecurityLookupMessage() : base(MessageTypes.SecurityLookup) { }

		public long TransactionId { get; set; }

		public bool IsSubscribe { get; set; } = true;
	}

	public class PortfolioLookupMessage : Message, ISubscriptionMessage
	{
		public PortfolioLookupMessage() : base(MessageTypes.PortfolioLookup) { }

		public long TransactionId { get; set; }

		public bool IsSubscribe { get; set; }
	}

	public class OrderStatusMessage : Message, ISubscriptionMessage
	{
		public OrderStatusMessage() : base(MessageTypes.OrderStatus) { }

		public long TransactionId { get; set; }

		public bool IsSubscribe { get; set; }
	}

	public class TimeFrameLookupMessage : Message, ISubscriptionMessage
	{
		public TimeFrameLookupMessage() : base(MessageTypes.TimeFrameLookup) { }

		public long TransactionId { get; set; }

		public bool IsSubscribe { get; set; } = true;
	}

	public class TimeFrameInfoMessage : Message
	{
		public TimeFrameInfoMessage() : base(MessageTypes.TimeFrameInfo) { }

		public long OriginalTransactionId { get; set; }

		public TimeSpan[] TimeFrames { get; set; }
	}

	public class MarketDataMessage : Message, ISubscriptionMessage, ISecurityIdMessage
	{
		public MarketDataMessage() : base(MessageTypes.MarketData) { }

		public long TransactionId { get; set; }

		public bool IsSubscribe { get; set; }

		public SecurityId SecurityId { get; set; }

		public MarketDataTypes DataType { get; set; }

		/// <summary>The data type's argument: the time frame of candles.</summary>
		public object Arg { get; set; }

		public int? MaxDepth { get; set; }

		public DateTimeOffset? From { get; set; }

		public DateTimeOffset? To { get; set; }
	}

	public class SecurityMessage : Message, ISecurityIdMessage
	{
		public SecurityMessage() : base(MessageTypes.Security) { }

		public SecurityId SecurityId { get; set; }

		public long OriginalTransactionId { get; set; }

		public SecurityTypes? SecurityType { get; set; }

		public CurrencyTypes? Currency { get; set; }

		public int? Decimals { get; set; }

		public decimal? PriceStep { get; set; }

		public decimal? VolumeStep { get; set; }

		public decimal? Multiplier { get; set; }

		public DateTimeOffset? IssueDate { get; set; }

		public DateTimeOffset? ExpiryDate { get; set; }

		public string UnderlyingSecurityCode { get; set; }

		public OptionTypes? OptionType { get; set; }

		public decimal? Strike { get; set; }
	}

	public class Level1ChangeMessage : Message, ISecurityIdMessage, IServerTimeMessage
	{
		public Level1ChangeMessage() : base(MessageTypes.Level1Change) { }

		public SecurityId SecurityId { get; set; }

		public DateTimeOffset ServerTime { get; set; }

		public IDictionary<Level1Fields, object> Changes { get; set; } = new Dictionary<Level1Fields, object>();
	}

	public class QuoteChangeMessage : Message, ISecurityIdMessage, IServerTimeMessage
	{
		public QuoteChangeMessage() : base(MessageTypes.QuoteChange) { }

		public SecurityId SecurityId { get; set; }

		public DateTimeOffset ServerTime { get; set; }

		public QuoteChange[] Bids { get; set; } = Array.Empty<QuoteChange>();

		public QuoteChange[] Asks { get; set; } = Array.Empty<QuoteChange>();

		/// <summary>True when bids descend and asks ascend, best price first.</summary>
		public bool IsSorted { get; set; }
	}

	public class PortfolioMessage : Message
	{
		public PortfolioMessage() : base(MessageTypes.Portfolio) { }

		public string PortfolioName { get; set; }

		public string BoardCode { get; set; }

		public CurrencyTypes? Currency { get; set; }

		public long OriginalTransactionId { get; set; }
	}

	public class PositionChangeMessage : Message, ISecurityIdMessage, IServerTimeMessage
	{
		public PositionChangeMessage() : base(MessageTypes.PositionChange) { }

		public string PortfolioName { get; set; }

		public SecurityId SecurityId { get; set; }

		public string BoardCode { get; set; }

		public DateTimeOffset ServerTime { get; set; }

		public IDictionary<PositionChangeTypes, object> Changes { get; set; } = new Dictionary<PositionChangeTypes, object>();
	}

	public class ExecutionMessage : Message, ISecurityIdMessage, IServerTimeMessage
	{
		public ExecutionMessage() : base(MessageTypes.Execution) { }

		public ExecutionTypes? ExecutionType { get; set; }

		public SecurityId SecurityId { get; set; }

		public DateTimeOffset ServerTime { get; set; }

		public string PortfolioName { get; set; }

		public long TransactionId { get; set; }

		public long OriginalTransactionId { get; set; }

		public bool HasOrderInfo { get; set; }

		public bool HasTradeInfo { get; set; }

		public long? OrderId { get; set; }

		public string OrderStringId { get; set; }

		public OrderTypes? OrderType { get; set; }

		public decimal OrderPrice { get; set; }

		public decimal? OrderVolume { get; set; }

		public decimal? Balance { get; set; }

		public OrderStates? OrderState { get; set; }

		public Sides Side { get; set; }

		public string Comment { get; set; }

		public OrderCondition Condition { get; set; }

		public long? TradeId { get; set; }

		public decimal? TradePrice { get; set; }

		public decimal? TradeVolume { get; set; }

		public Sides? OriginSide { get; set; }

		public bool? IsUpTick { get; set; }

		public Exception Error { get; set; }
	}

	public abstract class CandleMessage : Message, ISecurityIdMessage
	{
		protected CandleMessage(MessageTypes type) : base(type) { }

		public SecurityId SecurityId { get; set; }

		public long OriginalTransactionId { get; set; }

		public CandleStates State { get; set; }

		public DateTimeOffset OpenTime { get; set; }

		public decimal OpenPrice { get; set; }

		public decimal HighPrice { get; set; }

		public decimal LowPrice { get; set; }

		public decimal ClosePrice { get; set; }

		public decimal TotalVolume { get; set; }
	}

	public class TimeFrameCandleMessage : CandleMessage
	{
		public TimeFrameCandleMessage() : base(MessageTypes.CandleTimeFrame) { }

		public TimeSpan TimeFrame { get; set; }
	}

	/// <summary>What every order request carries.</summary>
	public abstract class OrderMessage : Message, ISecurityIdMessage
	{
		protected OrderMessage(MessageTypes type) : base(type) { }

		public long TransactionId { get; set; }

		public string PortfolioName { get; set; }

		public SecurityId SecurityId { get; set; }

		public string UserOrderId { get; set; }

		public string Comment { get; set; }

		public OrderTypes? OrderType { get; set; }

		public OrderCondition Condition { get; set; }
	}

	public class OrderRegisterMessage : OrderMessage
	{
		public OrderRegisterMessage() : base(MessageTypes.OrderRegister) { }

		protected OrderRegisterMessage(MessageTypes type) : base(type) { }

		public Sides Side { get; set; }

		public decimal Price { get; set; }

		public decimal Volume { get; set; }

		public TimeInForce? TimeInForce { get; set; }

		public DateTimeOffset? TillDate { get; set; }

		public decimal? Slippage { get; set; }
	}

	public class OrderReplaceMessage : OrderRegisterMessage
	{
		public OrderReplaceMessage() : base(MessageTypes.OrderReplace) { }

		public long OriginalTransactionId { get; set; }

		public long? OldOrderId { get; set; }

		public string OldOrderStringId { get; set; }
	}

	public class OrderCancelMessage : OrderMessage
	{
		public OrderCancelMessage() : base(MessageTypes.OrderCancel) { }

		public long OriginalTransactionId { get; set; }

		public long? OrderId { get; set; }

		public string OrderStringId { get; set; }

		public decimal? Volume { get; set; }

		public Sides? Side { get; set; }
	}

	public static class MessageHelper
	{
		/// <summary>The result that ends a request: the subscription is finished.</summary>
		public static SubscriptionFinishedMessage CreateResult(this ISubscriptionMessage message)
			=> new SubscriptionFinishedMessage { OriginalTransactionId = message.TransactionId };

		public static TimeSpan GetTimeFrame(this MarketDataMessage message)
			=> message.Arg is TimeSpan frame ? frame : throw new InvalidOperationException($"{message} carries no time frame.");

		public static bool IsMoney(this PositionChangeMessage message) => message.SecurityId.Equals(SecurityId.Money);

		public static Level1ChangeMessage TryAdd(this Level1ChangeMessage message, Level1Fields field, object value)
		{
			if (value != null)
				message.Changes[field] = value;
			return message;
		}

		public static PositionChangeMessage Add(this PositionChangeMessage message, PositionChangeTypes type, object value)
		{
			message.Changes.Add(type, value);
			return message;
		}

		/// <summary>Adds a value unless it is zero, or always when <paramref name="isZeroAcceptable"/>.</summary>
		public static PositionChangeMessage TryAdd(this PositionChangeMessage message, PositionChangeTypes type, decimal value, bool isZeroAcceptable = false)
		{
			if (value != 0 || isZeroAcceptable)
				message.Changes[type] = value;
			return message;
		}

		/// <summary>The currency named by an ISO code; null for a code that is none of them.</summary>
		public static CurrencyTypes? ToCurrency(this string code)
			=> Enum.TryParse<CurrencyTypes>(code, true, out var currency) ? currency : null;

		/// <summary>Takes the order messages out of what the adapter accepts: it then serves market data only.</summary>
		public static void RemoveTransactionalSupport(this IMessageAdapter adapter)
			=> adapter.SupportedInMessages = adapter.SupportedInMessages.Except(new[]
			{
				MessageTypes.OrderRegister, MessageTypes.OrderReplace, MessageTypes.OrderCancel,
				MessageTypes.OrderStatus, MessageTypes.PortfolioLookup,
			}).ToArray();
	}

	public interface IMessageChannel
	{
		bool SendInMessage(Message message);

		event Action<Message> NewOutMessage;
	}

	public interface IMessageAdapter : IMessageChannel
	{
		event Action<LogMessage> Log;

		LogLevels LogLevel { get; set; }

		TimeSpan HeartbeatInterval { get; set; }

		IEnumerable<MessageTypes> SupportedInMessages { get; set; }
	}

	/// <summary>
	/// Base of the adapters: takes messages in (those it does not support are answered as not supported), hands
	/// each to <see cref="OnSendInMessage"/>, and gives out what the subclass sends out.
	/// </summary>
	public abstract class MessageAdapter : IMessageAdapter
	{
		public event Action<LogMessage> Log;

		public event Action<Message> NewOutMessage;

		public LogLevels LogLevel { get; set; } = LogLevels.Inherit;

		public TimeSpan HeartbeatInterval { get; set; }

		public IEnumerable<MessageTypes> SupportedInMessages { get; set; } = Array.Empty<MessageTypes>();

		public bool SendInMessage(Message message)
		{
			if (message.Type is not (MessageTypes.Connect or MessageTypes.Disconnect or MessageTypes.Time) && !SupportedInMessages.Contains(message.Type))
			{
				if (message is ISubscriptionMessage subscription)
					SendOutMessage(new SubscriptionResponseMessage { OriginalTransactionId = subscription.TransactionId, Error = SubscriptionResponseMessage.NotSupported });
				else
					AddLog(LogLevels.Warning, $"Not supported: {message}");
				return false;
			}
			return OnSendInMessage(message);
		}

		protected abstract bool OnSendInMessage(Message message);

		protected void SendOutMessage(Message message) => NewOutMessage?.Invoke(message);

		protected void AddLog(LogLevels level, string text)
		{
			if (LogLevel == LogLevels.Off || (LogLevel != LogLevels.Inherit && level < LogLevel))
				return;
			Log?.Invoke(new LogMessage(level, text));
		}
	}
}
