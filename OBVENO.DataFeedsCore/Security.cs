using System;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// A traded instrument as a connector knows it.
    /// </summary>
    public class Security : Extensions.IEntity
    {
        Extensions.EntityType Extensions.IEntity.EntityType => Extensions.EntityType.Security;

        /// <summary>Code shown to the user and used to subscribe.</summary>
        public string Code { get; set; }

        /// <summary>Identifier of the security on the connector's side.</summary>
        public string SecurityId { get; set; }

        /// <summary>Numeric id of the platform's contract behind the security.</summary>
        public long Id { get; set; }

        /// <summary>Code the connector itself sends to its server, where it differs from <see cref="Code"/>.</summary>
        public string ConnectorId { get; set; }

        public string Name { get; set; }

        public string Instrument { get; set; }

        public string Exchange { get; set; }

        public SecType Type { get; set; }

        public decimal TickSize { get; set; }

        /// <summary>Decimal places of a price: those of <see cref="TickSize"/>.</summary>
        public int Digits => TickSize.GetDecimalDigits();

        /// <summary>Money value of one tick for one lot.</summary>
        public decimal TickCost { get; set; }

        public decimal LotSize { get; set; }

        public decimal? LotMinSize { get; set; }

        public decimal? LotMaxSize { get; set; }

        public decimal VolumeMultiplier { get; set; } = 1;

        public decimal MinPrice { get; set; }

        public decimal MaxPrice { get; set; }

        public decimal OpenInterest { get; set; }

        public DateTime Expiration { get; set; }

        public string BaseCurrency { get; set; }

        public string QuoteCurrency { get; set; }

        /// <summary>Smallest step of an amount in the quote currency.</summary>
        public decimal? QuoteCurrencyPrecision { get; set; }

        /// <summary>Server prices are multiplied by it to give the platform's prices.</summary>
        public decimal PriceMultiplier { get; set; } = 1;

        /// <summary>Numeric id of the instrument on exchanges that number them.</summary>
        public long IsinId { get; set; }

        public decimal BestBidPrice { get; set; }

        public decimal BestAskPrice { get; set; }

        public decimal BestBidVolume { get; set; }

        public decimal BestAskVolume { get; set; }

        public decimal? LastTradePrice { get; set; }

        public decimal? MarkPrice { get; set; }

        public decimal? FundingRate { get; set; }

        public DateTime? NextFundingTime { get; set; }

        public string TradingHours { get; set; }

        /// <summary>The connector's own object behind this security.</summary>
        public object Parent { get; set; }

        /// <summary>Decimals of the prices shown, as the connector sets them.</summary>
        public int Decimals { get; set; }

        /// <summary>The names the exchange knows the security by: its symbol (the security's id) and code.</summary>
        public (string Name, string Code) Info => (SecurityId, Code);

        /// <summary>Decimals and price step of the security.</summary>
        public SecurityPrecision Precision
        {
            get => new SecurityPrecision { Digits = Decimals, PipSize = TickSize };
            set
            {
                Decimals = value.Digits;
                TickSize = value.PipSize;
            }
        }
        /// <summary>The smallest price change (<see cref="TickSize"/>).</summary>
        public decimal MinPriceStep { get => TickSize; set => TickSize = value; }

        /// <summary>The kind of instrument (the same value as <see cref="Type"/>).</summary>
        public SecType SecurityType
        {
            get => Type;
            set => Type = value;
        }

        /// <summary>Currency the security is quoted and settled in.</summary>
        public string Currency { get; set; }

        /// <summary>When the connector last made or updated the security's description (UTC).</summary>
        public DateTime UpdatedDate { get; set; }

        /// <summary>When the connector made the security's description (UTC).</summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>The expiration as a date that may be unknown (<see cref="Expiration"/>; null for none).</summary>
        public DateTime? ExpirationDate
        {
            get => Expiration == default ? null : Expiration;
            set => Expiration = value ?? default;
        }

        /// <summary>The trading board the security is listed on.</summary>
        public Board Board { get; set; }

        /// <summary>Units of the security in one lot.</summary>
        public int PaperLotVolume { get; set; }

        /// <summary>The day's trading figures beyond the best prices.</summary>
        public ExtendedTradeDailyInfo ExtendedTradeDailyInfo { get; set; }

        /// <summary>
        /// Price a market order would be filled at: the last trade price, else the middle of the best
        /// bid and ask, else the side that is known; null when nothing is known.
        /// </summary>
        public decimal? GetMarketPrice()
        {
            if (LastTradePrice is > 0)
                return LastTradePrice;

            if (BestBidPrice > 0 && BestAskPrice > 0)
                return (BestBidPrice + BestAskPrice) / 2;

            if (BestBidPrice > 0)
                return BestBidPrice;

            if (BestAskPrice > 0)
                return BestAskPrice;

            return null;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Exchange) ? Code : $"{Code}@{Exchange}";
        }
    }

    /// <summary>A trading board a security is listed on.</summary>
    public enum Board
    {
        None,
        MOEX,
    }

    /// <summary>The day's trading figures of a security beyond its best prices; a connector gives an empty one where it has none.</summary>
    public class ExtendedTradeDailyInfo
    {
    }

    /// <summary>Decimals and price step of a security.</summary>
    public class SecurityPrecision
    {
        public int Digits { get; set; }

        public decimal PipSize { get; set; }
    }

    /// <summary>
    /// What to look for when searching securities.
    /// </summary>
    public class SecurityFilter
    {
        public string Id { get; set; }

        public string Code { get; set; }

        public string Exchange { get; set; }

        public SecType? Type { get; set; }

        /// <summary>Text to find in the securities' codes and names.</summary>
        public string Text { get; set; }

        /// <summary>Id of the platform's contract to look up; zero for none.</summary>
        public long ContractId { get; set; }

        /// <summary>Code of the platform's contract to look up.</summary>
        public string ContractCode { get; set; }

        /// <summary>Exchange of the platform's contract to look up.</summary>
        public string ContractExchange { get; set; }

        public override string ToString()
        {
            return $"{Code} {Exchange} {Type}".Trim();
        }
    }
}
