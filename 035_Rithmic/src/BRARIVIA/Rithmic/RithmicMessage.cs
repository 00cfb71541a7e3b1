/*
 * A message carries only its kind, set at construction. MessageTypes lists the kinds: order
 * events, PnL, account and reference data, quotes, connection checks and errors.
 */
namespace BRARIVIA.Rithmic;

public class RithmicMessage
{
	public RithmicMessage(MessageTypes type)
	{
		this.MessageType = type;
	}

	public MessageTypes MessageType { get; set; }
}

public enum MessageTypes
{
	OrderFill,
	OrderUpdate,
	ReplayPnL,
	PnlUpdate,
	Alert,
	Error,
	ExecutionsReplay,
	OrderFailure,
	OrderNotCancelled,
	OrderReject,
	ChangeSubscription,
	OrderCancel,
	AccountListInfo,
	OrderReplay,
	PnLReplay,
	TradeRoutes,

	ModifyReport,
	RefDataInfo,
	PriceIncrInfo,
	AskInfo,
	BidInfo,
	BestAskInfo,
	BestBidInfo,
	TradeInfo,
	OrderBookInfo,
	CheckConnection,

	CheckLoginComplete,
	OrderActionError,
	SubscribeError,
	PositionExitInfo,
	REngineDisposed
}
