// Stand-in for the R API (com.omnesys.rapi), which wraps a native library: only the members the Rithmic connector calls.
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
}

public class AlertInfo
{
}

public class AskInfo
{
}

public class BidInfo
{
}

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
}

public class HighPriceInfo
{
}

public class InstrumentByUnderlyingInfo
{
}

public class LineInfo
{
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
}

public class OrderBustReport
{
}

public class OrderCancelReport
{
}

public class OrderFailureReport
{
}

public class OrderFillReport
{
}

public class OrderModifyReport
{
}

public class OrderNotCancelledReport
{
}

public class OrderNotModifiedReport
{
}

public class OrderRejectReport
{
}

public class OrderReplayInfo
{
}

public class OrderReport
{
}

public class OrderStatusReport
{
}

public class OrderTradeCorrectReport
{
}

public class OrderTriggerPulledReport
{
}

public class OrderTriggerReport
{
}

public class PasswordChangeInfo
{
}

public class PnlInfo
{
}

public class PnlReplayInfo
{
}

public class PositionExitInfo
{
}

public class PriceIncrInfo
{
}

public class ProductRmsListInfo
{
}

public class RefDataInfo
{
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
}

public class TradeReplayInfo
{
}

public class TradeRouteInfo
{
}

public class TradeRouteListInfo
{
}

public class TradeVolumeInfo
{
}
