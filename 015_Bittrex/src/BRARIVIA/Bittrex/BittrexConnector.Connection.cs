namespace BRARIVIA.Bittrex
{
    public partial class BittrexConnector
    {
        /// <summary>
        /// The hub client (market data, account pushes) and the REST command queue, for one session.
        /// </summary>
        private void CreateAsyncs()
        {
            _client = new BittrexHubClient(BittrexFeed, Key, Secret) { ParentLoggerSource = this };
            _commandProcessor = new CommandBatchPoller(BittrexApi, Key, Secret) { ParentLoggerSource = this };
            _commandProcessor.SetPollInterval(CommandProcessorInterval);
        }

        /// <summary>
        /// The hub's connection state and pushes, and the REST replies, go to the connector; every
        /// message is handled in order on its queue.
        /// </summary>
        private void SubscribeClientEvents()
        {
            _client.AddOnConnected(Connect);
            _client.AddOnDisconnected(Disconnect);
            _client.AddOnError(RaiseError);
            _client.AddOnExchangeState(Enqueue);
            _client.AddOnMarketSummaries(Enqueue);
            _client.AddOnBalance(Enqueue);
            _client.AddOnOrder(Enqueue);
            _commandProcessor.AddResponseHandler(Enqueue);
            _commandProcessor.AddErrorHandler(OnRequestFailed);
        }

        private void RemoveSubscriptions()
        {
            _client.RemoveOnConnected(Connect);
            _client.RemoveOnDisconnected(Disconnect);
            _client.RemoveOnError(RaiseError);
            _client.RemoveOnExchangeState(Enqueue);
            _client.RemoveOnMarketSummaries(Enqueue);
            _client.RemoveOnBalance(Enqueue);
            _client.RemoveOnOrder(Enqueue);
        }

        private void RemoveCommandQueue()
        {
            _commandProcessor.RemoveResponseHandler(Enqueue);
            _commandProcessor.RemoveErrorHandler(OnRequestFailed);
            _commandProcessor.Dispose();
        }
    }
}
