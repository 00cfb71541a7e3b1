/*
 * Extends the UpdateTe trade record with a fee and its currency, and passes the MyTradeTu channel
 * type through UpdateTe's protected constructor.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Trade
{
    internal class UpdateTu : UpdateTe
    {
        public UpdateTu() : base(SystemMessages.MessageChannelTypes.MyTradeTu)
        {
        }

        private decimal? _fee;

        private string _feeCurrency;

        public decimal? Fee
        {
            get { return _fee; }
            set { _fee = value; }
        }

        public string FeeCurrency
        {
            get { return _feeCurrency; }
            set { _feeCurrency = value; }
        }
    }
}
