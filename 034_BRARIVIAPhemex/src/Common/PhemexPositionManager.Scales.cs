using OBVENO.DataFeedsCore;

namespace BRARIVIA.Phemex.Common
{
    public partial class PhemexPositionManager
    {
        /// <summary>The market of inverse contracts, whose profit is counted in the base currency.</summary>
        private const string ExchangeName = PhemexEnums.Exchanges.USD;

        private const string UsdBaseCurrency = PhemexEnums.Exchanges.USDT;

        public PhemexPositionManager(PhemexConnector connector, Position position) : base(connector, position)
        {
        }
    }
}
