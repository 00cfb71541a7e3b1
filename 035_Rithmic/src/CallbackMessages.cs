/*
 * Every class here wraps one callback payload type and fixes the message type in its constructor,
 * so whatever receives a message can branch on that type and cast to the matching payload.
 * PnlMessage leaves the type to its caller. SessionLoggedOutMessage carries no payload and derives
 * from RithmicMessage directly.
 */
using BRARIVIA.Rithmic;
using com.omnesys.rapi;

// The connector's messages for the R API callbacks: each carries the callback's payload under the message type OnProcess dispatches on.
internal sealed class AlertMessage : PayloadMessage<AlertInfo>
{
	public AlertMessage(AlertInfo payload) : base(MessageTypes.Alert, payload)
	{
	}
}

internal sealed class AskMessage : PayloadMessage<AskInfo>
{
	public AskMessage(AskInfo payload) : base(MessageTypes.AskInfo, payload)
	{
	}
}

internal sealed class BidMessage : PayloadMessage<BidInfo>
{
	public BidMessage(BidInfo payload) : base(MessageTypes.BidInfo, payload)
	{
	}
}

internal sealed class TradeMessage : PayloadMessage<TradeInfo>
{
	public TradeMessage(TradeInfo payload) : base(MessageTypes.TradeInfo, payload)
	{
	}
}

internal sealed class OrderBookMessage : PayloadMessage<OrderBookInfo>
{
	public OrderBookMessage(OrderBookInfo payload) : base(MessageTypes.OrderBookInfo, payload)
	{
	}
}

internal sealed class PriceIncrMessage : PayloadMessage<PriceIncrInfo>
{
	public PriceIncrMessage(PriceIncrInfo payload) : base(MessageTypes.PriceIncrInfo, payload)
	{
	}
}

internal sealed class RefDataMessage : PayloadMessage<RefDataInfo>
{
	public RefDataMessage(RefDataInfo payload) : base(MessageTypes.RefDataInfo, payload)
	{
	}
}

internal sealed class AccountListMessage : PayloadMessage<AccountListInfo>
{
	public AccountListMessage(AccountListInfo payload) : base(MessageTypes.AccountListInfo, payload)
	{
	}
}

/// <summary>
/// The replay of executions goes under ExecutionsReplay, kept apart from the live fill, cancel and
/// modify reports below.
/// </summary>
internal sealed class ExecutionReplayMessage : PayloadMessage<ExecutionReplayInfo>
{
	public ExecutionReplayMessage(ExecutionReplayInfo payload) : base(MessageTypes.ExecutionsReplay, payload)
	{
	}
}

/// <summary>
/// A LineInfo is tagged OrderUpdate rather than a type named after its payload, so a handler that
/// dispatches on OrderUpdate is the one that must cast to LineInfo.
/// </summary>
internal sealed class LineMessage : PayloadMessage<LineInfo>
{
	public LineMessage(LineInfo payload) : base(MessageTypes.OrderUpdate, payload)
	{
	}
}

internal sealed class OrderReplayMessage : PayloadMessage<OrderReplayInfo>
{
	public OrderReplayMessage(OrderReplayInfo payload) : base(MessageTypes.OrderReplay, payload)
	{
	}
}

/// <summary>
/// Replayed P&amp;L has its own type, PnLReplay, while live P&amp;L travels in PnlMessage under a
/// type its caller picks.
/// </summary>
internal sealed class PnlReplayMessage : PayloadMessage<PnlReplayInfo>
{
	public PnlReplayMessage(PnlReplayInfo payload) : base(MessageTypes.PnLReplay, payload)
	{
	}
}

internal sealed class CancelReportMessage : PayloadMessage<OrderCancelReport>
{
	public CancelReportMessage(OrderCancelReport payload) : base(MessageTypes.OrderCancel, payload)
	{
	}
}

/// <summary>
/// Failures and rejects are separate types, so a handler written for one will not see the other's
/// payload.
/// </summary>
internal sealed class OrderFailureMessage : PayloadMessage<OrderFailureReport>
{
	public OrderFailureMessage(OrderFailureReport payload) : base(MessageTypes.OrderFailure, payload)
	{
	}
}

/// <summary>
/// The payload is plain text, not an R API report object, so a handler for Error casts to string.
/// </summary>
internal sealed class ErrorTextMessage : PayloadMessage<string>
{
	public ErrorTextMessage(string payload) : base(MessageTypes.Error, payload)
	{
	}
}

internal sealed class FillMessage : PayloadMessage<OrderFillReport>
{
	public FillMessage(OrderFillReport payload) : base(MessageTypes.OrderFill, payload)
	{
	}
}

internal sealed class ModifyMessage : PayloadMessage<OrderModifyReport>
{
	public ModifyMessage(OrderModifyReport payload) : base(MessageTypes.ModifyReport, payload)
	{
	}
}

internal sealed class NotCancelledMessage : PayloadMessage<OrderNotCancelledReport>
{
	public NotCancelledMessage(OrderNotCancelledReport payload) : base(MessageTypes.OrderNotCancelled, payload)
	{
	}
}

/// <summary>
/// An order reject report goes under OrderReject, next to the failure, not-cancelled and cancel
/// reports, each with its own type.
/// </summary>
internal sealed class OrderRejectMessage : PayloadMessage<OrderRejectReport>
{
	public OrderRejectMessage(OrderRejectReport payload) : base(MessageTypes.OrderReject, payload)
	{
	}
}

internal sealed class TradeRouteListMessage : PayloadMessage<TradeRouteListInfo>
{
	public TradeRouteListMessage(TradeRouteListInfo payload) : base(MessageTypes.TradeRoutes, payload)
	{
	}
}

internal sealed class PositionExitMessage : PayloadMessage<PositionExitInfo>
{
	public PositionExitMessage(PositionExitInfo payload) : base(MessageTypes.PositionExitInfo, payload)
	{
	}
}
/// <summary>
/// This is the one message in this file whose type is not fixed, so the caller decides which
/// message type a PnlInfo goes out under.
/// </summary>
internal sealed class PnlMessage : PayloadMessage<PnlInfo>
{
	public PnlMessage(PnlInfo payload, MessageTypes messageType) : base(messageType, payload)
	{
	}
}

/// <summary>A login check has ended and its session is logged out: the connector checks the next one.</summary>
internal sealed class SessionLoggedOutMessage : RithmicMessage
{
	/// <summary>
	/// Only the message type travels, CheckLoginComplete; there is no payload to cast.
	/// </summary>
	public SessionLoggedOutMessage() : base(MessageTypes.CheckLoginComplete)
	{
	}
}
