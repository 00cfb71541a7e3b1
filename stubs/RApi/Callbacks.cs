// Stand-in for the R API (com.omnesys.rapi), which wraps a native library: only the members the Rithmic connector calls.
using System.Collections.Generic;
using System.Text;

namespace com.omnesys.rapi;

public abstract class RCallbacks
{
	public virtual void Alert(AlertInfo info) { }
	public virtual void AskQuote(AskInfo info) { }
	public virtual void BidQuote(BidInfo info) { }
	public virtual void BestAskQuote(AskInfo info) { }
	public virtual void BestBidQuote(BidInfo info) { }
	public virtual void BestBidAskQuote(BidInfo bid, AskInfo ask) { }
	public virtual void TradePrint(TradeInfo info) { }
	public virtual void LimitOrderBook(OrderBookInfo info) { }
	public virtual void PriceIncrUpdate(PriceIncrInfo info) { }
	public virtual void RefData(RefDataInfo info) { }
	public virtual void AccountList(AccountListInfo info) { }
	public virtual void ExecutionReplay(ExecutionReplayInfo info) { }
	public virtual void LineUpdate(LineInfo info) { }
	public virtual void OrderReplay(OrderReplayInfo info) { }
	public virtual void PnlReplay(PnlReplayInfo info) { }
	public virtual void PnlUpdate(PnlInfo info) { }
	public virtual void CancelReport(OrderCancelReport report) { }
	public virtual void FailureReport(OrderFailureReport report) { }
	public virtual void FillReport(OrderFillReport report) { }
	public virtual void ModifyReport(OrderModifyReport report) { }
	public virtual void NotCancelledReport(OrderNotCancelledReport report) { }
	public virtual void NotModifiedReport(OrderNotModifiedReport report) { }
	public virtual void OtherReport(OrderReport report) { }
	public virtual void RejectReport(OrderRejectReport report) { }
	public virtual void TradeRouteList(TradeRouteListInfo info) { }
	public virtual void PositionExit(PositionExitInfo info) { }
	public virtual void OpenInterest(OpenInterestInfo info) { }
	public virtual void BinaryContractList(BinaryContractListInfo info) { }
	public virtual void ClosePrice(ClosePriceInfo info) { }
	public virtual void ClosingIndicator(ClosingIndicatorInfo info) { }
	public virtual void EndQuote(EndQuoteInfo info) { }
	public virtual void EquityOptionStrategyList(EquityOptionStrategyListInfo info) { }
	public virtual void ExchangeList(ExchangeListInfo info) { }
	public virtual void HighPrice(HighPriceInfo info) { }
	public virtual void InstrumentByUnderlying(InstrumentByUnderlyingInfo info) { }
	public virtual void LowPrice(LowPriceInfo info) { }
	public virtual void MarketMode(MarketModeInfo info) { }
	public virtual void OpenPrice(OpenPriceInfo info) { }
	public virtual void OptionList(OptionListInfo info) { }
	public virtual void OpeningIndicator(OpeningIndicatorInfo info) { }
	public virtual void SettlementPrice(SettlementPriceInfo info) { }
	public virtual void Strategy(StrategyInfo info) { }
	public virtual void StrategyList(StrategyListInfo info) { }
	public virtual void TradeCondition(TradeInfo info) { }
	public virtual void TradeVolume(TradeVolumeInfo info) { }
	public virtual void TradeReplay(TradeReplayInfo info) { }
	public virtual void PasswordChange(PasswordChangeInfo info) { }
	public virtual void ProductRmsList(ProductRmsListInfo info) { }
	public virtual void SingleOrderReplay(SingleOrderReplayInfo info) { }
	public virtual void OpenOrderReplay(OrderReplayInfo info) { }
	public virtual void SodUpdate(SodReport report) { }
	public virtual void TradeRoute(TradeRouteInfo info) { }
	public virtual void BustReport(OrderBustReport report) { }
	public virtual void StatusReport(OrderStatusReport report) { }
	public virtual void TradeCorrectReport(OrderTradeCorrectReport report) { }
	public virtual void TriggerPulledReport(OrderTriggerPulledReport report) { }
	public virtual void TriggerReport(OrderTriggerReport report) { }
}

public abstract class AdmCallbacks
{
	public virtual void Alert(AlertInfo alertInfo) { }
	public virtual void Environment(EnvironmentInfo environmentInfo) { }
	public virtual void EnvironmentList(EnvironmentListInfo environmentListInfo) { }
}

public class AccountListInfo
{
	public List<AccountInfo> Accounts = new List<AccountInfo>();
}

public class AlertInfo
{
	public AlertType AlertType;
	public ConnectionId ConnectionId;
	public string Message;
	public int RpCode;
}

public class AskInfo
{
	public CallbackType CallbackType;
	public object Context;
	public int NumOrders;
	public double Price;
	public int Size;
	public int Ssboe;
	public int Usecs;
}

public class BidInfo
{
	public CallbackType CallbackType;
	public object Context;
	public int NumOrders;
	public double Price;
	public int Size;
	public int Ssboe;
	public int Usecs;
}

/// <summary>
/// Empty here, as are the other info classes below that have no fields; the R API's classes carry
/// data such as exchange, symbol and prices.
/// </summary>
public class BinaryContractListInfo
{
}

public class ClosePriceInfo
{
}

public class ClosingIndicatorInfo
{
}

public class EndQuoteInfo
{
}

public class EnvironmentInfo
{
}

public class EnvironmentListInfo
{
}

public class EquityOptionStrategyListInfo
{
}

public class ExchangeListInfo
{
}

public class ExecutionReplayInfo
{
	public List<OrderFillReport> Executions = new List<OrderFillReport>();
	public int RpCode;
}

public class HighPriceInfo
{
}

public class InstrumentByUnderlyingInfo
{
}

public class LineInfo
{
	internal LineInfo Copy() => (LineInfo)MemberwiseClone();

	public AccountInfo Account;
	public string BuySellType;
	public string EntryType;
	public string Exchange;
	public int Filled;
	public string OrderDuration;
	public string OrderNum;
	public string OrderType;
	public double PriceToFill;
	public int QuantityToFill;
	public int ReleasePendingSize;
	public int Ssboe;
	public string Status;
	public string Symbol;
	public string Tag;
	public double TriggerPrice;
	public int Usecs;
	public string UserMsg;
}

public class LowPriceInfo
{
}

public class MarketModeInfo
{
}

public class OpenInterestInfo
{
}

public class OpenPriceInfo
{
}

public class OpeningIndicatorInfo
{
}

public class OptionListInfo
{
}

public class OrderBookInfo
{
	public List<AskInfo> Asks = new List<AskInfo>();
	public List<BidInfo> Bids = new List<BidInfo>();
	public object Context;
}

public class OrderBustReport : OrderReport
{
}

public class OrderCancelReport : OrderReport
{
}

public class OrderFailureReport : OrderReport
{
}

public class OrderFillReport : OrderReport
{
	public string BuySellType;
	public string ExchOrdId;
	public double FillPrice;
	public int FillSize;
	public string ReportId;
	public int Ssboe;
	public int Usecs;
}

public class OrderModifyReport : OrderReport
{
}

public class OrderNotCancelledReport : OrderReport
{
}

public class OrderNotModifiedReport : OrderReport
{
}

public class OrderRejectReport : OrderReport
{
}

public class OrderReplayInfo
{
	public List<LineInfo> Orders = new List<LineInfo>();
}

public class OrderReport
{
	public AccountInfo Account;
	public string Exchange;
	public string OrderNum;
	public string Symbol;
	public string Tag;
	public string Text;

	/// <summary>Writes the report's fields as "name = value" lines.</summary>
	public void Dump(StringBuilder builder)
	{
		foreach (var field in GetType().GetFields())
			builder.Append(field.Name).Append(" = ").Append(field.GetValue(this) is AccountInfo account ? account.AccountId : field.GetValue(this)).Append('\n');
	}
}

public class OrderStatusReport : OrderReport
{
}

public class OrderTradeCorrectReport : OrderReport
{
}

public class OrderTriggerPulledReport : OrderReport
{
}

public class OrderTriggerReport : OrderReport
{
}

public class PasswordChangeInfo
{
}

public class PnlInfo
{
	public AccountInfo Account;
	public Ignorable<double> AccountBalance;
	public Ignorable<double> AvgOpenFillPrice;
	public Ignorable<double> ClosedPnl;
	public string Exchange;
	public Ignorable<double> MarginBalance;
	public Ignorable<double> OpenPnl;
	public Ignorable<int> Position;
	public string Symbol;
}

public class PnlReplayInfo
{
	public List<PnlInfo> PnlInfoList = new List<PnlInfo>();
}

public class PositionExitInfo
{
	public AccountInfo Account;
	public string Exchange;
	public int RpCode;
	public string Symbol;
}

public class PriceIncrInfo
{
	public object Context;
	public List<PriceIncrRow> Rows = new List<PriceIncrRow>();
	public int RpCode;
}

public class ProductRmsListInfo
{
}

public class RefDataInfo
{
	public object Context;
	public string Description;
	public string Expiration;
	public string ExpirationTime;
	public int RpCode;
	public double SinglePointValue;
}

public class SettlementPriceInfo
{
}

public class SingleOrderReplayInfo
{
}

public class SodReport
{
}

public class StrategyInfo
{
}

public class StrategyListInfo
{
}

public class TradeInfo
{
	public string AggressorSide;
	public CallbackType CallbackType;
	public object Context;
	public double Price;
	public int Size;
	public int Ssboe;
	public int Usecs;
}

public class TradeReplayInfo
{
}

public class TradeRouteInfo
{
	public string Exchange;
	public string Status;
	public string TradeRoute;
}

public class TradeRouteListInfo
{
	public List<TradeRouteInfo> TradeRoutes = new List<TradeRouteInfo>();
}

public class TradeVolumeInfo
{
}

public class AccountInfo
{
	public string AccountId;
	public string FcmId;
	public string IbId;
}

public class PriceIncrRow
{
	public double PriceIncr;
}

public enum AlertType
{
	LoginComplete,
	LoginFailed,
	ConnectionBroken,
	ConnectionClosed,
	ForcedLogout,
	QuietHeartbeat,
	ServiceError,
	ShutdownSignal,
	TradingDisabled,
	TradingEnabled
}

public enum ConnectionId
{
	MarketData,
	TradingSystem,
	PnL,
	History,
	Repository
}
