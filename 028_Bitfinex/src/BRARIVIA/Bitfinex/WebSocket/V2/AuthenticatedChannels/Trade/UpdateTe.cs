/*
 * Holds one trade execution record on the authenticated trade channel, tagged with the MyTradeTe
 * channel type through BaseResponse. The protected constructor lets a subclass reuse every field
 * while supplying its own channel type, which UpdateTu does to add fee data. Id, OrderId,
 * ExecAmount and ExecPrice are non-nullable and read 0 until assigned. Creation time, order price
 * and the maker flag are nullable, so an absent value stays distinct from zero.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Trade
{
    internal class UpdateTe : BaseResponse
    {
        public UpdateTe() : this(MessageChannelTypes.MyTradeTe)
        {
        }

        protected UpdateTe(MessageChannelTypes channelType) : base(channelType)
        {
        }

        private long _id;

        private string _symbol;

        private long? _mtsCreate;

        private long _orderId;

        private decimal _execAmount;

        private decimal _execPrice;

        private string _orderType;

        private decimal? _orderPrice;

        /// <summary>
        /// Null means no maker flag was given, so false and true are both real answers.
        /// </summary>
        private bool? _maker;

        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Symbol
        {
            get { return _symbol; }
            set { _symbol = value; }
        }

        public long? MtsCreate
        {
            get { return _mtsCreate; }
            set { _mtsCreate = value; }
        }

        public long OrderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }

        public decimal ExecAmount
        {
            get { return _execAmount; }
            set { _execAmount = value; }
        }

        public decimal ExecPrice
        {
            get { return _execPrice; }
            set { _execPrice = value; }
        }

        public string OrderType
        {
            get { return _orderType; }
            set { _orderType = value; }
        }

        public decimal? OrderPrice
        {
            get { return _orderPrice; }
            set { _orderPrice = value; }
        }

        public bool? Maker
        {
            get { return _maker; }
            set { _maker = value; }
        }
    }
}
