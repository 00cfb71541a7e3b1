using System;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// One price level of the order book, or the best bid or ask.
    /// </summary>
    public class MarketDepth : IMarketDepth, Extensions.IEntity
    {
        Extensions.EntityType Extensions.IEntity.EntityType => Extensions.EntityType.MarketDepth;

        public Security Security { get; set; }

        public DateTime Time { get; set; }

        public MarketDataType Type { get; set; }

        public decimal Price { get; set; }

        /// <summary>Volume at the level; zero removes the level.</summary>
        public decimal Volume { get; set; }

        /// <summary>The level's volume (<see cref="Volume"/>).</summary>
        public decimal Size { get => Volume; set => Volume = value; }

        /// <summary>The book side (<see cref="Type"/>).</summary>
        public MarketDataType MarketDataType { get => Type; set => Type = value; }

        public int OrdersCount { get; set; }

        public string ECN { get; set; }

        /// <summary>Keeps the level out of the platform's depth limit.</summary>
        public bool IgnoreLimit { get; set; }

        /// <summary>The level is on the ask side.</summary>
        public bool IsAsk => Type == MarketDataType.Ask;

        int IMarketDepth.Type
        {
            get => (int)Type;
            set => Type = (MarketDataType)value;
        }

        IMarketDepth IMarketDepth.Clone() => (MarketDepth)MemberwiseClone();

        /// <summary>A shallow copy of the level.</summary>
        public new MarketDepth MemberwiseClone() => (MarketDepth)base.MemberwiseClone();

        public override string ToString()
        {
            return $"{Security}:{Time:HH-mm-ss-fff}:{Type}:{Price}:{Volume}";
        }
    }

    /// <summary>
    /// A trade on the market.
    /// </summary>
    public class Trade : Extensions.IEntity
    {
        Extensions.EntityType Extensions.IEntity.EntityType => Extensions.EntityType.Trade;

        public long Id { get; set; }

        public Security Security { get; set; }

        public DateTime Time { get; set; }

        public decimal Price { get; set; }

        public decimal Volume { get; set; }

        public TradeDirection OrderDirection { get; set; }

        public decimal OpenInterest { get; set; }

        public string ECN { get; set; }

        public override string ToString()
        {
            return $"{Id} {Security} {Time:yyyy-MM-dd HH:mm:ss.fff} {OrderDirection} {Price} {Volume}";
        }
    }

    public class News
    {
        public long Id { get; set; }

        public DateTime Time { get; set; }

        public string Source { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public NewsType Type { get; set; }
    }

    /// <summary>
    /// Kind of a news item: ordinary news or an alert.
    /// </summary>
    public enum NewsType
    {
        News,
        Alert,

        Important = News,
        Secondary = Alert,
    }
}
