using System;
using System.Collections.Generic;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Server.MarketData;

/// <summary>
/// Contract for a market-data client that keeps at most one history request in flight; a new
/// request is accepted only after the previous one has ended or the connection has been reset.
/// </summary>
public interface IMarketDataClient
{
    /// <summary>
    /// Состояние
    /// </summary>
    ServerConnectorStates State { get; }

    /// <summary>
    /// Получить токен сессии
    /// </summary>
    Func<string> GetSessionToken { set; }
    
    /// <summary>
    /// Использовать сжатие
    /// </summary>
    bool UseCompression { get; set; }
    
    /// <summary>
    /// Событие изменения состояния
    /// </summary>
    event Action<ServerConnectorStates> StateChanged;
        
    /// <summary>
    /// Начало данных для запроса
    /// </summary>
    event Action<MarketDataRequest> BeginData;
        
    /// <summary>
    /// Конец данных для запроса
    /// </summary>
    event Action<MarketDataRequest> EndData;
        
    /// <summary>
    /// Новые данные запроса
    /// </summary>
    event Action<MarketDataRequest, IReadOnlyCollection<IEntity>> NewData;

    /// <summary>
    /// Послать запрос
    /// </summary>
    /// <param name="request"></param>
    void Send(MarketDataRequest request);
}
