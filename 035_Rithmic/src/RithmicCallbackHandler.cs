/*
 * Turns Rithmic API callbacks into one stream of RithmicMessage objects, and adds a small FNV-1a
 * string hash helper. Subscribers register through AddMessageHandler, and each overridden
 * RCallbacks method wraps its argument in a matching message type and raises the single private
 * event. The best-quote callbacks reuse the plain bid and ask message classes with a different
 * MessageType tag. Some order reports also send an ErrorTextMessage built from the report's text.
 * Callbacks with empty bodies send nothing, so subscribers never see those notifications.
 */
using System;
using System.Text;
using com.omnesys.rapi;
using BRARIVIA.Rithmic;

internal sealed class StringHasher
{
    /// <summary>
    /// Computes the 32-bit FNV-1a hash of a string, one UTF-16 char at a time. For example, "a"
    /// gives 0xE40C292C.
    /// </summary>
    internal static uint Fnv1aHash(string text)
    {
        // A null input skips the loop and returns 0.
        uint hash = default;
        if (text != null)
        {
            // FNV offset basis. An empty string returns this value unchanged.
            hash = 2166136261u;
            for (int i = 0; i < text.Length; i++)
            {
                // XORs the whole 16-bit char into the hash and then multiplies by the FNV prime.
                // The unsigned product is truncated to 32 bits.
                hash = (text[i] ^ hash) * 16777619u;
            }
        }
        return hash;
    }
}

internal sealed class RithmicCallbackHandler : RCallbacks
{
    /// <summary>
    /// This field stays null until a handler is attached. That is why every raise uses ?.Invoke:
    /// with no subscribers, messages are built and then discarded.
    /// </summary>
    private event Action<RithmicMessage> MessageReceived;

    /// <summary>
    /// Multicast add: a handler added twice receives each message twice.
    /// </summary>
    public void AddMessageHandler(Action<RithmicMessage> handler)
    {
        MessageReceived += handler;
    }

    /// <summary>
    /// Removes one registration of the handler. Removing a handler that was never added leaves the
    /// event unchanged.
    /// </summary>
    public void RemoveMessageHandler(Action<RithmicMessage> handler)
    {
        MessageReceived -= handler;
    }

    public override void Alert(AlertInfo info)
    {
        MessageReceived?.Invoke(new AlertMessage(info));
    }

    public override void AskQuote(AskInfo info)
    {
        MessageReceived?.Invoke(new AskMessage(info));
    }

    public override void BidQuote(BidInfo info)
    {
        MessageReceived?.Invoke(new BidMessage(info));
    }

    public override void BestAskQuote(AskInfo info)
    {
        // The object initializer runs after the constructor, so it replaces whatever MessageType
        // AskMessage sets. Subscribers must tell best quotes from plain quotes by this tag.
        MessageReceived?.Invoke(new AskMessage(info) { MessageType = MessageTypes.BestAskInfo });
    }

    public override void BestBidQuote(BidInfo info)
    {
        MessageReceived?.Invoke(new BidMessage(info) { MessageType = MessageTypes.BestBidInfo });
    }

    public override void BestBidAskQuote(BidInfo bid, AskInfo ask)
    {
        // Splits the combined quote into two separate messages, bid first and then ask. Handlers
        // never receive a single paired message.
        BestBidQuote(bid);
        BestAskQuote(ask);
    }

    public override void TradePrint(TradeInfo info)
    {
        MessageReceived?.Invoke(new TradeMessage(info));
    }

    public override void LimitOrderBook(OrderBookInfo info)
    {
        MessageReceived?.Invoke(new OrderBookMessage(info));
    }

    public override void PriceIncrUpdate(PriceIncrInfo info)
    {
        MessageReceived?.Invoke(new PriceIncrMessage(info));
    }

    public override void RefData(RefDataInfo info)
    {
        MessageReceived?.Invoke(new RefDataMessage(info));
    }

    public override void AccountList(AccountListInfo info)
    {
        MessageReceived?.Invoke(new AccountListMessage(info));
    }

    public override void ExecutionReplay(ExecutionReplayInfo info)
    {
        MessageReceived?.Invoke(new ExecutionReplayMessage(info));
    }

    public override void LineUpdate(LineInfo info)
    {
        MessageReceived?.Invoke(new LineMessage(info));
    }

    public override void OrderReplay(OrderReplayInfo info)
    {
        MessageReceived?.Invoke(new OrderReplayMessage(info));
    }

    public override void PnlReplay(PnlReplayInfo info)
    {
        MessageReceived?.Invoke(new PnlReplayMessage(info));
    }

    public override void PnlUpdate(PnlInfo info)
    {
        // Unlike the other wrappers, this one passes its MessageType into the constructor.
        MessageReceived?.Invoke(new PnlMessage(info, MessageTypes.PnlUpdate));
    }

    public override void CancelReport(OrderCancelReport report)
    {
        MessageReceived?.Invoke(new CancelReportMessage(report));
    }

    public override void FailureReport(OrderFailureReport report)
    {
        // Builds the readable text before dispatch. It interleaves the account id, symbol and
        // report text with strings fetched from StringTable by numeric key.
        string text = $"{StringTable.GetString(1408529152)}{report.Account.AccountId}{StringTable.GetString(1408529385)}{report.Symbol}{StringTable.GetString(1408529377)}{report.Text}";
        // The typed failure message goes out before the error text, so handlers see them in that
        // order.
        MessageReceived?.Invoke(new OrderFailureMessage(report));
        MessageReceived?.Invoke(new ErrorTextMessage(text));
    }

    public override void FillReport(OrderFillReport report)
    {
        MessageReceived?.Invoke(new FillMessage(report));
    }

    public override void ModifyReport(OrderModifyReport report)
    {
        MessageReceived?.Invoke(new ModifyMessage(report));
    }

    public override void NotCancelledReport(OrderNotCancelledReport report)
    {
        // Dump writes the report's fields into the builder.
        StringBuilder builder = new StringBuilder();
        report.Dump(builder);
        // Replaces every occurrence of one table string with another across the dumped text.
        builder.Replace(StringTable.GetString(1408529007), StringTable.GetString(1408529400));
        // Then appends the first table string once at the end. This runs after the Replace, so
        // this copy is not replaced.
        builder.AppendFormat(StringTable.GetString(1408529007), Array.Empty<object>());
        // The error text is raised before the typed NotCancelledMessage.
        MessageReceived?.Invoke(new ErrorTextMessage(builder.ToString()));
        MessageReceived?.Invoke(new NotCancelledMessage(report));
    }

    public override void NotModifiedReport(OrderNotModifiedReport report)
    {
        StringBuilder builder = new StringBuilder();
        report.Dump(builder);
        builder.Replace(StringTable.GetString(1408529007), StringTable.GetString(1408529400));
        builder.AppendFormat(StringTable.GetString(1408529007), Array.Empty<object>());
        // Only the error text is sent here: a not-modified report has no typed message.
        MessageReceived?.Invoke(new ErrorTextMessage(builder.ToString()));
    }

    public override void OtherReport(OrderReport report)
    {
        StringBuilder builder = new StringBuilder();
        report.Dump(builder);
        builder.Replace(StringTable.GetString(1408529007), StringTable.GetString(1408529400));
        builder.AppendFormat(StringTable.GetString(1408529007), Array.Empty<object>());
        // Other reports likewise reach subscribers only as dumped text.
        MessageReceived?.Invoke(new ErrorTextMessage(builder.ToString()));
    }

    public override void RejectReport(OrderRejectReport report)
    {
        MessageReceived?.Invoke(new OrderRejectMessage(report));
    }

    public override void TradeRouteList(TradeRouteListInfo info)
    {
        MessageReceived?.Invoke(new TradeRouteListMessage(info));
    }

    public override void PositionExit(PositionExitInfo info)
    {
        MessageReceived?.Invoke(new PositionExitMessage(info));
    }

    /// <summary>
    /// This and every later override has an empty body, so those notifications produce no message.
    /// </summary>
    public override void OpenInterest(OpenInterestInfo info)
    {
    }

    public override void BinaryContractList(BinaryContractListInfo info)
    {
    }

    public override void ClosePrice(ClosePriceInfo info)
    {
    }

    public override void ClosingIndicator(ClosingIndicatorInfo info)
    {
    }

    public override void EndQuote(EndQuoteInfo info)
    {
    }

    public override void EquityOptionStrategyList(EquityOptionStrategyListInfo info)
    {
    }

    public override void ExchangeList(ExchangeListInfo info)
    {
    }

    public override void HighPrice(HighPriceInfo info)
    {
    }

    public override void InstrumentByUnderlying(InstrumentByUnderlyingInfo info)
    {
    }

    public override void LowPrice(LowPriceInfo info)
    {
    }

    public override void MarketMode(MarketModeInfo info)
    {
    }

    public override void OpenPrice(OpenPriceInfo info)
    {
    }

    public override void OptionList(OptionListInfo info)
    {
    }

    public override void OpeningIndicator(OpeningIndicatorInfo info)
    {
    }

    public override void SettlementPrice(SettlementPriceInfo info)
    {
    }

    public override void Strategy(StrategyInfo info)
    {
    }

    public override void StrategyList(StrategyListInfo info)
    {
    }

    public override void TradeCondition(TradeInfo info)
    {
    }

    public override void TradeVolume(TradeVolumeInfo info)
    {
    }

    public override void TradeReplay(TradeReplayInfo info)
    {
    }

    public override void PasswordChange(PasswordChangeInfo info)
    {
    }

    public override void ProductRmsList(ProductRmsListInfo info)
    {
    }

    public override void SingleOrderReplay(SingleOrderReplayInfo info)
    {
    }

    public override void OpenOrderReplay(OrderReplayInfo info)
    {
    }

    public override void SodUpdate(SodReport report)
    {
    }

    public override void TradeRoute(TradeRouteInfo info)
    {
    }

    public override void BustReport(OrderBustReport report)
    {
    }

    public override void StatusReport(OrderStatusReport report)
    {
    }

    public override void TradeCorrectReport(OrderTradeCorrectReport report)
    {
    }

    public override void TriggerPulledReport(OrderTriggerPulledReport report)
    {
    }

    public override void TriggerReport(OrderTriggerReport report)
    {
    }
}
