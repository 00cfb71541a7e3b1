namespace BRARIVIA.Bitfinex
{
    public partial class BitfinexConnector
    {
        /// <summary>
        /// Whether the account socket is open.
        /// </summary>
        private bool IsWebSocketConnected() => this.accountsChannel?.IsOpen() == true;
    }
}
