/*
 * Keeps a live list of data-feed connectors and decides, per instrument, whether a chart can get
 * data and whether its connector may be switched. The constructor copies the service's current
 * connectors, then registers handlers: service connect and disconnect calls add to or remove from
 * that list, while service start and stop and the replay connection's own events are re-raised
 * through ConnectorConnected and ConnectorDisconnected. GetConnectorInfo combines IsSymbolAllowed,
 * the replay connection state, the filtered list and account features. Dispose detaches every
 * handler the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using BRARIVIA.Core;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.Settings.Connectors;
using BRARIVIA.Sbe;
using Utils.Common.Logging;

internal sealed class DataFeedConnectorManager : IConnectorRegistry, IDisposable
{
    /// <summary>
    /// Raw SymbolType values compared against InstrumentFeed.Type in IsSymbolAllowed and in the
    /// connector filter of GetConnectorInfo.
    /// </summary>
    private const SymbolType FuturesSymbolType = (SymbolType)0;
    private const SymbolType StockSymbolType = (SymbolType)1;
    private const SymbolType OptionSymbolType = (SymbolType)6;
    private const SymbolType EtfSymbolType = (SymbolType)9;
    private const SymbolType SpreadSymbolType = (SymbolType)10;

    private readonly IReplayDataConnector _connection;
    private readonly IConnectorManager _dataFeedsService;
    private readonly IAccountInfoProvider _account;
    private readonly ObservableCollection<IDataFeedConnector> _connectors;
    private readonly IReadOnlyCollection<IDataFeedConnector> _connectorsReadOnly;

    public DataFeedConnectorManager(IReplayDataConnector d, IConnectorManager s, IAccountInfoProvider account)
    {
        if (d == null)
        {
            throw new ArgumentNullException(nameof(d));
        }

        if (s == null)
        {
            throw new ArgumentNullException(nameof(s));
        }

        if (account == null)
        {
            throw new ArgumentNullException(nameof(account));
        }

        _connection = d;
        _dataFeedsService = s;
        _account = account;
        // The service is read only once here; after that only _addConnector and _removeConnector
        // change the list.
        _connectors = new ObservableCollection<IDataFeedConnector>(s.GetConnectors());
        // Read-only wrapper over the same collection, so GetConnectors callers see later additions
        // and removals but cannot change the list.
        _connectorsReadOnly = new ReadOnlyObservableCollection<IDataFeedConnector>(_connectors);
        _dataFeedsService.AddConnectorConnected(_addConnector);
        _dataFeedsService.AddConnectorDisconnected(_removeConnector);
        // Start and stop do not touch the list; they only re-raise the public events, as the
        // replay connection's events do below.
        _dataFeedsService.AddConnectorStarted(_onConnectorStarted);
        _dataFeedsService.AddConnectorStopped(_onConnectorStopped);
        _connection.Connected += _onConnect;
        _connection.Disconnected += _onDisconnect;
    }


    private void _onDisconnect()
    {
        ConnectorDisconnected?.Invoke(_connection);
    }

    private void _onConnect()
    {
        ConnectorConnected?.Invoke(_connection);
    }

    private void _onConnectorStarted(IDataFeedConnector connector)
    {
        ConnectorConnected?.Invoke(connector);
    }

    private void _onConnectorStopped(IDataFeedConnector connector)
    {
        ConnectorDisconnected?.Invoke(connector);
    }

    private void _removeConnector(IDataFeedConnector d)
    {
        _connectors.Remove(d);
    }

    private void _addConnector(IDataFeedConnector d)
    {
        _connectors.Add(d);
    }


    public event Action<IDataFeedConnector> ConnectorConnected;

    public event Action<IDataFeedConnector> ConnectorDisconnected;

    /// <summary>
    /// Despite the name, handlers attached here run when a connector starts or the replay
    /// connection connects, not when the service adds a connector to the list.
    /// </summary>
    public void SubscribeConnectorAdded(Action<IDataFeedConnector> handler) => ConnectorConnected += handler;

    public void SubscribeConnectorRemoved(Action<IDataFeedConnector> handler) => ConnectorDisconnected += handler;

    public void UnsubscribeConnectorAdded(Action<IDataFeedConnector> handler) => ConnectorConnected -= handler;

    public void UnsubscribeConnectorRemoved(Action<IDataFeedConnector> handler) => ConnectorDisconnected -= handler;

    /// <summary>
    /// Reports only the replay connection's state; how many connectors the list holds plays no
    /// part.
    /// </summary>
    public bool HasConnectors() => _connection.IsConnected;

    public IReadOnlyCollection<IDataFeedConnector> GetConnectors() => _connectorsReadOnly;


    public IConnectorSettings GetConnectorSettings(IDataFeedConnector d)
    {
        return _dataFeedsService.GetConnectorSettings(d);
    }


    /// <summary>
    /// Crypto, spread and option instruments are rejected for every account; a premium account then
    /// accepts anything else; otherwise only Russian instruments pass. A null feed passes the first
    /// three checks, so it is accepted with the premium feature and rejected without it.
    /// </summary>
    public bool IsSymbolAllowed(InstrumentFeed d)
    {
        if (d?.IsCrypto == true)
        {
            LoggerHelper.LogInfo(this, "InstrumentService > {0} > Подключение невозможно. Криптографические инструменты не поддерживаются.", d.UniqueName);
            return false;
        }

        if (d?.Type == SpreadSymbolType)
        {
            LoggerHelper.LogInfo(this, "InstrumentService > {0} > Подключение невозможно. Инструменты типа спреда не поддерживаются.", d.UniqueName);
            return false;
        }

        if (d?.Type == OptionSymbolType)
        {
            LoggerHelper.LogInfo(this, "InstrumentService > {0} > Подключение невозможно. Опционы не поддерживаются.", d.UniqueName);
            return false;
        }

        if (AccountInfoExtensions.HasPremiumFeature(_account))
        {
            return true;
        }

        if (d?.IsRussianInstrument == true)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Returns None when IsSymbolAllowed rejects the feed or when switching connectors is allowed,
    /// Connected when the replay connection is up, and Disconnected when no connected connector
    /// suits the instrument or switching is not allowed.
    /// </summary>
    public ConnectionState2 GetConnectorInfo(InstrumentFeed d)
    {
        if (!IsSymbolAllowed(d))
        {
            LoggerHelper.LogInfo(this, "InstrumentService > {0} > Инструмент не поддерживается.", d?.UniqueName);
            return ConnectionState2.None;
        }

        // The replay connection takes precedence: once it is connected the connector list is not
        // examined.
        if (_connection.IsConnected)
        {
            LoggerHelper.LogInfo(d, "InstrumentService > {0} > Подключение невозможно. Подключен {1}.", d?.UniqueName, _connection.IsConnected);
            return ConnectionState2.Connected;
        }

        // Keeps connected connectors whose support flag fits the instrument: the Russian-market
        // flag for Russian instruments, otherwise crypto, American futures, or American stocks for
        // stock and ETF types; other types and a null feed match nothing. E.g. a connected
        // connector with IsSupportedAmericanStocks matches a non-Russian ETF.
        IDataFeedConnector[] array = GetConnectors().Where(connector =>
        {
            if (connector.IsConnected)
            {
                InstrumentFeed instrument = d;
                if (instrument != null)
                {
                    if (!instrument.IsRussianInstrument)
                    {
                        if (instrument.IsCrypto)
                        {
                            return connector.IsSupportedCrypto;
                        }

                        SymbolType type = instrument.Type;
                        if (type == FuturesSymbolType)
                        {
                            return connector.IsSupportedAmericanFutures;
                        }

                        switch (type)
                        {
                            case StockSymbolType:
                            case EtfSymbolType:
                                return connector.IsSupportedAmericanStocks;
                        }
                    }
                    else
                    {
                        return connector.IsSupportedRussianMarket;
                    }
                }

                return false;
            }

            return false;
        }).ToArray();

        if (array.Length == 0)
        {
            LoggerHelper.LogInfo(d, "InstrumentService > {0} > Подключенного коннектора не существует.", d?.UniqueName);
            return ConnectionState2.Disconnected;
        }

        // Without the standard feature, switching needs at least one matching connector whose
        // settings are neither ObvenoSimConnectorSettings nor SbeConnectorSettings; null settings
        // also satisfy the negated pattern.
        bool switchConnectorAllowed = false;
        if (AccountInfoExtensions.HasStandardFeature(_account))
        {
            switchConnectorAllowed = true;
            LoggerHelper.LogInfo(d, "InstrumentService > {0} > Смена коннектора разрешена, GOD мод.", d?.UniqueName);
        }
        else if (array.Any(connector => GetConnectorSettings(connector) is not (ObvenoSimConnectorSettings or SbeConnectorSettings)))
        {
            switchConnectorAllowed = true;
            LoggerHelper.LogInfo(d, "InstrumentService > {0} > Смена коннектора разрешена, есть сохраненная версия для инструмента.", d?.UniqueName);
        }
        else
        {
            LoggerHelper.LogInfo(d, "InstrumentService > {0} > Нельзя менять коннектор.", d?.UniqueName);
        }

        LoggerHelper.LogInfo(d, "InstrumentService > {0} > RESULT Можно менять коннектор, switchConnectorAllowed: {1} .", d?.UniqueName, switchConnectorAllowed);

        if (!switchConnectorAllowed)
        {
            return ConnectionState2.Disconnected;
        }

        return ConnectionState2.None;
    }

    /// <summary>
    /// Detaches the same handler methods the constructor attached; until then the replay
    /// connection's events keep this instance reachable.
    /// </summary>
    public void Dispose()
    {
        _dataFeedsService.RemoveConnectorConnected(_addConnector);
        _dataFeedsService.RemoveConnectorDisconnected(_removeConnector);
        _dataFeedsService.RemoveConnectorStarted(_onConnectorStarted);
        _dataFeedsService.RemoveConnectorStopped(_onConnectorStopped);
        _connection.Connected -= _onConnect;
        _connection.Disconnected -= _onDisconnect;
    }
}
