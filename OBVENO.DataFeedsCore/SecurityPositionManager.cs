using System;
using Utils.Common.Logging;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// Keeps one position up to date: the connector passes what its server reports through
    /// <see cref="Update"/>, and the values the server does not report are worked out from the
    /// position's own trades and the market price.
    /// </summary>
    public interface ISecurityPositionManager
    {
        Position Position { get; }

        /// <summary>The position's risk (leverage, margin mode), as the manager keeps it.</summary>
        RiskInfo RiskInfo
        {
            get => Position.Risk;
            set => Position.Risk = value;
        }

        /// <summary>
        /// Sets the values that are given (null leaves a value as it is) and returns whether the
        /// position changed.
        /// </summary>
        bool Update(decimal? volume = null, decimal? averagePrice = null, decimal? openPnL = null, decimal? closedPnL = null, decimal? commission = null, decimal? openVolume = null, RiskInfo riskInfo = null);

        /// <summary>
        /// Empties the position: no volume, price, profit or commission.
        /// </summary>
        void Clear();

        /// <summary>
        /// Takes a trade of the position into the values it calculates; returns whether the position
        /// changed.
        /// </summary>
        bool ProcessMyTrade(MyTrade trade);

        /// <summary>
        /// Works the open profit out again from the security's prices; returns whether it changed.
        /// </summary>
        bool ProcessMarketPrice();
    }

    public class SecurityPositionManager : ISecurityPositionManager
    {
        private readonly ILoggerSource _logger;

        public SecurityPositionManager(ILoggerSource logger, Position position)
        {
            _logger = logger;
            Position = position ?? throw new ArgumentNullException(nameof(position));
        }

        public Position Position { get; }

        /// <summary>Volume is summed from the position's trades.</summary>
        public bool CalculateVolume { get; set; }

        /// <summary>Average price is worked out from the position's trades.</summary>
        public bool CalculateAveragePrice { get; set; }

        /// <summary>Open profit is worked out from the market price.</summary>
        public bool CalculateOpenedPnL { get; set; }

        /// <summary>Closed profit is summed from the trades that reduce the position.</summary>
        public bool CalculateClosedPnL { get; set; }

        public bool Update(decimal? volume = null, decimal? averagePrice = null, decimal? openPnL = null, decimal? closedPnL = null, decimal? commission = null, decimal? openVolume = null, RiskInfo riskInfo = null)
        {
            var changed = false;

            if (volume.HasValue && Position.Volume != volume.Value)
            {
                Position.Volume = volume.Value;
                changed = true;
            }

            if (averagePrice.HasValue && Position.AveragePrice != averagePrice.Value)
            {
                Position.AveragePrice = averagePrice.Value;
                changed = true;
            }

            if (averagePrice.HasValue)
                Position.AveragePriceValueType = PositionAveragePriceValueTypes.Server;

            if (openPnL.HasValue && Position.UnrealizedPnL != openPnL.Value)
            {
                Position.UnrealizedPnL = openPnL.Value;
                changed = true;
            }

            if (closedPnL.HasValue && Position.RealizedPnL != closedPnL.Value)
            {
                Position.RealizedPnL = closedPnL.Value;
                changed = true;
            }

            if (commission.HasValue && Position.Commission != commission.Value)
            {
                Position.Commission = commission.Value;
                changed = true;
            }

            if (openVolume.HasValue && Position.OpenVolume != openVolume.Value)
            {
                Position.OpenVolume = openVolume.Value;
                changed = true;
            }

            if (riskInfo != null && !Equals(Position.Risk, riskInfo))
            {
                riskInfo.ParentPosition = Position;
                Position.Risk = riskInfo;
                changed = true;
            }

            // Values reported by the server move the open profit too, where it is worked out here.
            if (CalculateOpenedPnL)
                changed |= ProcessMarketPrice();

            return changed;
        }

        public void Clear()
        {
            Position.Volume = 0;
            Position.OpenVolume = 0;
            Position.AveragePrice = 0;
            Position.UnrealizedPnL = 0;
            Position.RealizedPnL = 0;
            Position.Commission = 0;
        }

        public bool ProcessMyTrade(MyTrade trade)
        {
            if (!CalculateVolume && !CalculateAveragePrice && !CalculateClosedPnL)
                return false;

            var volume = Position.Volume;
            var averagePrice = Position.AveragePrice;
            var quantity = trade.OrderDirection == OrderDirections.Buy ? trade.Volume : -trade.Volume;
            var newVolume = volume + quantity;
            var newAveragePrice = averagePrice;
            var closed = 0m;

            if (volume == 0 || Math.Sign(volume) == Math.Sign(quantity))
            {
                // Opening or adding: the price is weighted by the volumes.
                newAveragePrice = (averagePrice * Math.Abs(volume) + trade.Price * Math.Abs(quantity)) / Math.Abs(newVolume);
            }
            else
            {
                // Reducing: the closed part earns the difference from the average price.
                var closedVolume = Math.Min(Math.Abs(quantity), Math.Abs(volume));
                closed = (trade.Price - averagePrice) * closedVolume * Math.Sign(volume) * GetPnlMultiplier();

                if (newVolume == 0)
                    newAveragePrice = 0;
                else if (Math.Sign(newVolume) != Math.Sign(volume))
                    newAveragePrice = trade.Price;
            }

            var changed = false;

            if (CalculateVolume && Position.Volume != newVolume)
            {
                Position.Volume = newVolume;
                changed = true;
            }

            if (CalculateAveragePrice)
            {
                Position.AveragePriceValueType = PositionAveragePriceValueTypes.CalculatedByTrades;

                if (Position.AveragePrice != newAveragePrice)
                {
                    Position.AveragePrice = newAveragePrice;
                    changed = true;
                }
            }

            if (CalculateClosedPnL && closed != 0)
            {
                Position.RealizedPnL += closed;
                changed = true;
            }

            if (CalculateOpenedPnL)
                changed |= ProcessMarketPrice();

            return changed;
        }

        public bool ProcessMarketPrice()
        {
            if (!CalculateOpenedPnL)
                return false;

            var security = Position.Security;
            var volume = Position.Volume;
            decimal openPnL = 0;

            if (volume != 0 && security != null)
            {
                // A long position is valued at the bid and a short one at the ask, the prices it
                // could be closed at; the last trade price stands in where they are unknown.
                var price = volume > 0 ? security.BestBidPrice : security.BestAskPrice;
                if (price == 0)
                    price = security.LastTradePrice ?? 0;

                if (price == 0)
                    return false;

                openPnL = (price - Position.AveragePrice) * volume * GetPnlMultiplier();
            }

            if (Position.UnrealizedPnL == openPnL)
                return false;

            Position.UnrealizedPnL = openPnL;
            return true;
        }

        /// <summary>
        /// Money value of a price move of one unit for one lot: the tick cost per tick size, or one
        /// where the security has no tick size or tick cost.
        /// </summary>
        protected virtual decimal GetPnlMultiplier()
        {
            var tickSize = Position.Security?.TickSize ?? 0;
            var tickCost = Position.Security?.TickCost ?? 0;
            return tickSize == 0 || tickCost == 0 ? 1 : tickCost / tickSize;
        }

        public override string ToString()
        {
            return $"{_logger?.LoggerName}: {Position}";
        }
    }
}
