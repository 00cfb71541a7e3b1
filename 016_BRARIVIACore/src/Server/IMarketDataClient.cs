namespace BRARIVIA.Core.Server;

using System;
using System.Collections.Generic;
using DataProvider.Requests;
using Models;
using Sbe;
using Utils.Common.Logging;
using Utils.Common.Network.Client;

/// <summary>
/// A market data connection that exchanges DirectBuffer frames. Send submits a MarketDataRequest.
/// Replies for that request surface as BeginData, as NewData batches of entities, and as EndData.
/// UseCompression and StateChanged cover the transport.
/// </summary>
public interface IMarketDataClient : IClient<DirectBuffer, DirectBuffer>, IClient, ILoggerSource
{
    ServerConnectorStates State { get; }

    /// <summary>
    /// A delegate, so the token is read each time it is called rather than fixed once.
    /// </summary>
    Func<string> GetSessionToken { get; set; }

    bool UseCompression { get; set; }

    event Action<ServerConnectorStates> StateChanged;

    event Action<MarketDataRequest> BeginData;

    event Action<MarketDataRequest> EndData;

    event Action<MarketDataRequest, IReadOnlyCollection<IEntity>> NewData;

    void Send(MarketDataRequest request);
}
