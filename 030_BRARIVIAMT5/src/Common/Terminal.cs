using System;
using StockSharp.Messages;

namespace BRARIVIA.MT5
{
    // What the terminal and the commander hand each other: the terminal's own structures (account, symbol,
    // book entry, tick, rates, order, position, trade request, result and transaction) as the commander reads them.

    public enum ENUM_SYMBOL_OPTION_RIGHT { SYMBOL_OPTION_RIGHT_CALL, SYMBOL_OPTION_RIGHT_PUT }

    public enum OrderType { BUY, SELL, BUY_LIMIT, SELL_LIMIT, BUY_STOP, SELL_STOP, BUY_STOP_LIMIT, SELL_STOP_LIMIT, CLOSE_BY }

    public enum OrderState { STARTED, PLACED, CANCELED, PARTIAL, FILLED, REJECTED, EXPIRED, REQUEST_ADD, REQUEST_MODIFY, REQUEST_CANCEL }

    public enum OrderFilling { FOK, IOC, RETURN }

    public enum OrderTime { GTC, DAY, SPECIFIED, SPECIFIED_DAY }

    public enum TradeRequestAction { DEAL, PENDING, SLTP, MODIFY, REMOVE, CLOSE_BY }

    public enum TransactionType { ORDER_ADD, ORDER_UPDATE, ORDER_DELETE, HISTORY_ADD, HISTORY_UPDATE, HISTORY_DELETE, DEAL_ADD, DEAL_UPDATE, DEAL_DELETE, POSITION, REQUEST }

    public struct AccountInfo
    {
        public long Login { get; set; }
        public string Name { get; set; }
        public string Server { get; set; }
        public string Currency { get; set; }
        public long Liverage { get; set; }
        public double Balance { get; set; }
        public double Equity { get; set; }
        public bool TradeAllowed { get; set; }

        /// <summary>The account as the client's portfolio: its login on its server.</summary>
        public string FullName => $"{Login}@{Server}";

        public override string ToString() => $"{FullName} {Name} {Currency} B={Balance} E={Equity} L={Liverage}";
    }

    public class SymbolInfo
    {
        public string Name { get; set; }
        public string Exchange { get; set; }
        public string Isin { get; set; }
        public string BaseCurrency { get; set; }
        public int Digits { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? ExpirationTime { get; set; }
        public double PriceStep { get; set; }
        public double VolumeStep { get; set; }
        public double ContractSize { get; set; }
        public SecurityTypes? SecurityType { get; set; }
        public string Basis { get; set; }
        public ENUM_SYMBOL_OPTION_RIGHT OptionRight { get; set; }
        public double OptionStrike { get; set; }

        /// <summary>The symbol on its exchange, or on the terminal's board when it names none.</summary>
        public SecurityId SecID => new SecurityId { SecurityCode = Name, BoardCode = string.IsNullOrEmpty(Exchange) ? "MQL" : Exchange };

        /// <summary>The id the client is told of; the ISIN stays with the symbol, the id has no field for it.</summary>
        public SecurityId SecIDandIsin => SecID;
    }

    /// <summary>A symbol with two numbers whose meaning the command gives (a transaction id, a time, a frame).</summary>
    public struct SymbolParam
    {
        public string Symbol { get; set; }
        public long Param { get; set; }
        public long Param2 { get; set; }

        /// <summary><see cref="Param"/> as a time in Unix milliseconds; null when 0.</summary>
        public DateTime? AsTime => Param == 0 ? null : DateTimeOffset.FromUnixTimeMilliseconds(Param).UtcDateTime;

        public override string ToString() => $"{Symbol} {Param} {Param2}";
    }

    /// <summary>A book entry: a positive volume is offered (ask), a negative one bid.</summary>
    public struct PriceVolume
    {
        public double Price { get; set; }
        public double Volume { get; set; }

        public bool IsAsk => Volume > 0;
        public bool IsBid => Volume < 0;
        public decimal AbsPrice => (decimal)Math.Abs(Price);
        public decimal AbsVolume => (decimal)Math.Abs(Volume);
    }

    public struct TradeTick
    {
        public const uint TICK_FLAG_BUY = 32;
        public const uint TICK_FLAG_SELL = 64;

        public DateTime? Time { get; set; }
        public double Price { get; set; }
        public double Volume { get; set; }
        public uint Flags { get; set; }

        public bool IsBuy => (Flags & TICK_FLAG_BUY) != 0;
        public bool IsSell => (Flags & TICK_FLAG_SELL) != 0;

        public override string ToString() => $"{Time:O} {Volume}@{Price} F={Flags}";
    }

    public record struct Level1Info
    {
        public string Symbol { get; set; }
        public double Bid { get; set; }
        public double Ask { get; set; }
        public DateTimeOffset? LastQuoteTime { get; set; }
        public double SymbolPoint { get; set; }
        public double PriceStep { get; set; }
        public double VolumeStep { get; set; }
        public double SessionPriceLimitMin { get; set; }
        public double SessionPriceLimitMax { get; set; }
        public double SessionInterest { get; set; }
    }

    public struct MqlRates
    {
        /// <summary>The bar's open time in Unix seconds.</summary>
        public long _time;

        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public long TickVolume { get; set; }
        public long RealVolume { get; set; }

        public DateTimeOffset? Time => _time == 0 ? null : DateTimeOffset.FromUnixTimeSeconds(_time);
    }

    public struct BarWithName
    {
        public string Symbol { get; set; }
        /// <summary>The transaction id of the candles' subscription.</summary>
        public long Param { get; set; }
        public MqlRates Rate { get; set; }
    }

    /// <summary>A terminal error code; 0 is success.</summary>
    public struct ErrorInfo
    {
        public int Code { get; set; }

        public bool Failed => Code != 0;

        public string Message => Errors.TextForCode(Code);

        public override string ToString() => $"{Code}: {Message}";
    }

    /// <summary>The bars asked of the terminal: a symbol's frame (minutes) between two times (Unix seconds, 0: open).</summary>
    public class HistoryBarsCommand
    {
        public string Symbol { get; set; }
        public int TimeFrame { get; set; }
        public long FromTime { get; set; }
        public long ToTime { get; set; }

        /// <summary>Set by the terminal when it could not give the bars.</summary>
        public ErrorInfo Error;

        public static HistoryBarsCommand From(MarketDataMessage msg, string symbol) => new HistoryBarsCommand
        {
            Symbol = symbol,
            TimeFrame = (int)msg.GetTimeFrame().TotalMinutes,
            FromTime = msg.From?.ToUnixTimeSeconds() ?? 0,
            ToTime = msg.To?.ToUnixTimeSeconds() ?? 0,
        };

        public override string ToString() => $"{Symbol} M{TimeFrame} {FromTime}-{ToTime} {Error}";
    }

    public class OrderInfo
    {
        public long ID { get; set; }
        public long UserID { get; set; }
        public string Symbol { get; set; }
        public OrderType Type { get; set; }
        public OrderState State { get; set; }
        public double PriceOpen { get; set; }
        public double VolumeOpen { get; set; }
        public double VolumeCurrent { get; set; }
        public double StopLimit { get; set; }
        public double StopLoss { get; set; }
        public double TakeProfit { get; set; }
        public string Comment { get; set; }

        public override string ToString() => $"#{ID} uid={UserID} {Symbol} {Type} {State} {VolumeCurrent}/{VolumeOpen}@{PriceOpen}";
    }

    public struct PositionInfo
    {
        public string Symbol { get; set; }
        /// <summary>True for a short position.</summary>
        public bool IsSell { get; set; }
        public double Volume { get; set; }
        public double PriceOpen { get; set; }
        public double Profit { get; set; }
    }

    /// <summary>A position as the client is told of it: its volume signed by its side.</summary>
    public class PosInfo
    {
        public static readonly PosInfo Empty = new PosInfo();

        public string Symbol { get; set; }
        public double Price { get; set; }
        public double Volume { get; set; }
        public double PnL { get; set; }

        public static PosInfo From(ref PositionInfo info) => new PosInfo
        {
            Symbol = info.Symbol,
            Price = info.PriceOpen,
            Volume = info.IsSell ? -info.Volume : info.Volume,
            PnL = info.Profit,
        };
    }

    public struct TradeRequest
    {
        public TradeRequestAction Action { get; set; }
        public OrderType OrderType { get; set; }
        public OrderFilling OrderFilling { get; set; }
        public OrderTime OrderTime { get; set; }
        public DateTime? Expiration { get; set; }
        public string Symbol { get; set; }
        public double Price { get; set; }
        public double Volume { get; set; }
        public double StopLimit { get; set; }
        public double StopLoss { get; set; }
        public double TakeProfit { get; set; }
        public long Slippage { get; set; }
        public string Comment { get; set; }
        public long UserOrderID { get; set; }
        public long OrderID { get; set; }

        public override string ToString() => $"{Action} {OrderType} {Symbol} {Volume}@{Price} uid={UserOrderID} oid={OrderID} {OrderTime} {OrderFilling}";
    }

    public struct TradeResult
    {
        public int RetCode { get; set; }
        public long OrderID { get; set; }
        public long DealID { get; set; }
        public string Comment { get; set; }

        public override string ToString() => $"ret={RetCode} oid={OrderID} did={DealID} {Comment}";
    }

    public struct TradeTransaction
    {
        public TransactionType Type { get; set; }
        public long OrderID { get; set; }
        public long DealID { get; set; }
        public string Symbol { get; set; }
        public OrderType OrderType { get; set; }
        public OrderState OrderState { get; set; }
        public double Price { get; set; }
        public double Volume { get; set; }
        public double PriceTrigger { get; set; }
        public double PriceStopLimit { get; set; }
        public double PriceTakeProfit { get; set; }

        public override string ToString() => $"{Type} oid={OrderID} did={DealID} {Symbol} {OrderType} {OrderState} {Volume}@{Price}";
    }

    /// <summary>A trade transaction as the terminal reports it, with the terminal's time.</summary>
    public class MqlTransaction
    {
        public TradeTransaction Trans { get; set; }
        public DateTime? MqlTime { get; set; }

        public override string ToString() => $"{Trans} at {MqlTime:O}";
    }
}
