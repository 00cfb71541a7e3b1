/*
 * Holds one trade of a contract: time, direction, price, volume, open interest and venue, tagged
 * as a Trade entity.
 */
using System;
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Core.Models
{
    public class Trade : IEntity
    {

        public EntityTypes EntityType => EntityTypes.Trade;

        public long Id { get; set; }

        public Contract Contract { get; set; }

        public DateTime Time { get; set; }

        public TradeDirections Direction { get; set; }

        public decimal Price { get; set; }

        public decimal Volume { get; set; }

        public decimal OpenInterest { get; set; }
        
        public EcnId Ecn { get; set; }


        public override string ToString()
        {
            // OpenInterest and Ecn are not in the text form, and the time prints down to
            // milliseconds.
            return ($"{Id} {Contract} {Time:yyyy-MM-dd HH:mm:ss.fff} {Direction} {Price} {Volume}");
        }
    }
}
