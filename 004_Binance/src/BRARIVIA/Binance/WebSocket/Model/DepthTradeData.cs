/*
 * One price and quantity pair with no JSON key names, only DataContract order.
 */
using System.Runtime.Serialization;

namespace BRARIVIA.Binance.WebSocket.Model
{
    [DataContract]
    public class DepthTradeData
    {
        [DataMember(Order = 1)]
        public decimal Price { get; set; }

        [DataMember(Order = 2)]
        public decimal Quantity { get; set; }
    }
}
