using System;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// Market data a connector can be subscribed to; the values combine as flags. The connectors
    /// name the same three streams in several ways, so the other names stand for the same flags.
    /// </summary>
    [Flags]
    public enum SubscriptionType
    {
        None = 0,
        /// <summary>Trades (time and sales).</summary>
        Ticks = 1,
        /// <summary>Best bid and ask.</summary>
        Level1 = 2,
        /// <summary>Order book.</summary>
        MarketDepth = 4,
        /// <summary>Liquidation orders.</summary>
        Liquidation = 8,
        /// <summary>Mark price.</summary>
        MarkPrice = 16,
        /// <summary>News.</summary>
        News = 32,
        /// <summary>Candles.</summary>
        Candles = 64,
        /// <summary>Candles updated within the bar.</summary>
        Intrabar = 128,
        /// <summary>The security's exchange information (funding, open interest, limits).</summary>
        ExchangeInfo = 256,
        /// <summary>The account's leverage and margins.</summary>
        LeverageMargins = 512,
        /// <summary>The trade channel of a connector that takes <see cref="Trades"/> to its book's channel.</summary>
        Tick = 1024,

        Trades = Ticks,
        Trade = Ticks,
        TimeAndSales = Ticks,
        LastTrade = Ticks,
        AggregatedTrades = Ticks,
        BestBidOffer = Level1,
        BestBidAsk = Level1,
        BidAsk = Level1,
        BestQuotes = Level1,
        Bba = Level1,
        BookTicker = Level1,
        Level1s = Level1,
        Depth = MarketDepth,
        Dom = MarketDepth,
        Books = MarketDepth,
        OrderBook = MarketDepth,
        LevelTwo = MarketDepth,
        PriceLevel2 = MarketDepth,
        DiffItemsBook = MarketDepth,
        DepthOfMarket = MarketDepth,
        MarketData = Ticks | Level1 | MarketDepth,
        All = Ticks | Level1 | MarketDepth,
    }

    /// <summary>
    /// What an exchange's report of an order tells of it: the order was placed, traded, cancelled,
    /// replaced, rejected or expired.
    /// </summary>
    public enum ExecutionType
    {
        None,
        New,
        Trade,
        Canceled,
        Replaced,
        Rejected,
        Expired,
    }

    public enum OrderDirections
    {
        Buy,
        Sell
    }

    public enum OrderTypes
    {
        Market,
        Limit,
        Stop,
        StopLimit,
        TrailingStop,
        Unknown,
        MarketAmount,
        MarketToLimit,
    }

    public enum OrderStates
    {
        None,
        Active,
        Done,
        Failed,
        /// <summary>Sent, not yet accepted.</summary>
        Pending,
        /// <summary>A request to register the order, not yet handled.</summary>
        New,
        /// <summary>A request to change the order, not yet handled.</summary>
        Modified,
        /// <summary>A request to cancel the order, not yet handled.</summary>
        Cancelled,

        Initialized = Pending,
        Canceled = Cancelled,
        /// <summary>Filled in part: still working.</summary>
        Partially = Active,
        /// <summary>Filled in full: done.</summary>
        Filled = Done,
    }

    /// <summary>
    /// Aggressor side of a trade.
    /// </summary>
    public enum TradeDirection
    {
        /// <summary>Neither side is known to have taken the other's price.</summary>
        Between,
        Buy,
        Sell,

        Unknown = Between,
        Long = Buy,
        Short = Sell,
    }

    /// <summary>
    /// Side of the book a market-depth level is on.
    /// </summary>
    public enum MarketDataType
    {
        Bid,
        Ask,
        /// <summary>A trade, where a stream mixes trades with quotes.</summary>
        Trade,
        /// <summary>Not known yet.</summary>
        Unknown,

        Offer = Ask,
    }

    /// <summary>
    /// How long an order stays in the book; a connector's trading options combine the values it
    /// supports as flags.
    /// </summary>
    [Flags]
    public enum TimeInForce
    {
        Day = 1,
        GTC = 2,
        IOC = 4,
        FOK = 8,

        UntilCancelled = GTC,
        GoodTillCancel = GTC,
        GoodTillCancelled = GTC,
        ImmediateOrCancel = IOC,
        FillAndKill = IOC,
        FillOrKill = FOK,
        IoC = IOC,
        PutOrCancel = FOK,
    }

    /// <summary>
    /// Price a stop order is triggered by; a connector's trading options combine the values it
    /// supports as flags.
    /// </summary>
    [Flags]
    public enum TriggerPriceType
    {
        None = 0,
        Last = 1,
        Mark = 2,
        Index = 4,
        Bid = 8,
        Ask = 16,
    }

    /// <summary>
    /// Currency a portfolio's money is counted in.
    /// </summary>
    public enum Currencies
    {
        None,
        USD,
        EUR,
        RUB,
        USDT,
        BTC,

        Rubles = RUB,
        Rub = RUB,
        Russian = RUB,
    }

    /// <summary>
    /// Settlement limit (T+) a portfolio or position is held under.
    /// </summary>
    public enum TPlusLimits
    {
        No,
        Yes,
        Net,
        Outgoing,
        Limit0,
    }

    public enum SecType
    {
        Unspecified,
        Stock,
        Future,
        Option,
        Forex,
        Index,
        Bond,
        CFD,
        Crypto,
        CryptoFutures,
        FutureOption,
        /// <summary>A continuous contract: the root of a future's months.</summary>
        Continuous,
        Warrant,

        Undefined = Unspecified,
        Stocks = Stock,
        Futures = Future,
        Options = Option,
        Fut = Future,
        FUT = Future,
        FORTS = Future,
        CryptoDerivative = CryptoFutures,
        Spot = Forex,
        Currency = Forex,
    }

    /// <summary>
    /// Where the average price of a position comes from.
    /// </summary>
    public enum PositionAveragePriceValueTypes
    {
        /// <summary>Not known.</summary>
        NotSet,
        /// <summary>Reported by the server.</summary>
        Server,
        /// <summary>Worked out from all the position's trades.</summary>
        CalculatedByTrades,
        /// <summary>Worked out from only some of the position's trades.</summary>
        CalculatedByPartTrades,
        /// <summary>The trades known do not give it.</summary>
        CannotBeCalculatedByTrades,

        Undefined = NotSet,
        AveragePriceCalculatedByPartTrades = CalculatedByPartTrades,
        AveragePriceCannotBeCalculatedByTrades = CannotBeCalculatedByTrades,

        /// <summary>Gross: the fees are in it.</summary>
        Gross = CannotBeCalculatedByTrades + 1,

        /// <summary>Shown as a price: what the chart trader shows while no position is open.</summary>
        Price,
        /// <summary>Shown as a percentage.</summary>
        Percent,
        /// <summary>Shown in ticks.</summary>
        Tick,
        /// <summary>Shown as the ticks' cost.</summary>
        TickCost,
        /// <summary>Shown in points.</summary>
        Points,
        /// <summary>Shown in the account's currency.</summary>
        Currency,
    }
}
