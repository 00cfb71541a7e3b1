/*
 * Connects to a market-data server over a WebSocket session, logs on with a session token and
 * streams the response to one request at a time. On connect the token is read from the
 * GetSessionToken delegate and any leftover request is cleared; once the connection is up a logon
 * message carrying the token is sent, and the server's logon reply moves the state to LoggedIn.
 * Send stores the request as the single in-flight one and encodes a type-specific SBE message for
 * it. Incoming frames are routed by header template id to heartbeat, logon, logout, begin, end or
 * data handlers, and data frames are deserialized with a context bound to the request's contract.
 * EndData or a disconnect clears the request so the next one can be sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Extensions;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Network;
using BRARIVIA.Core.Network.Sessions;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage.Serialization;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Network.Client;
using Utils.Common.Network.Sessions;
using Utils.Common.Queue;

namespace BRARIVIA.Core.Server.MarketData;

/// <summary>
/// _request and _serializationContext hold the state of the one response in progress and are shared
/// by Send, the frame handlers and Cleanup.
/// </summary>
public sealed class MarketDataClient : Client<DirectBuffer, DirectBuffer>, IMarketDataClient, Server.IMarketDataClient
{
    private readonly ISbeMessageHeaderWrapper _headerWrapper;
    private readonly DirectBufferSerializer _requestSerializer;
    private readonly DirectBufferSerializer _responseSerializer;
    private readonly IDirectBufferSerializerFactory _serializerFactory;
    /// <summary>
    /// Set when the server begins a response and cleared by Cleanup; OnNewData uses it, so data
    /// frames must follow a begin-data frame.
    /// </summary>
    private ISerializationContext _serializationContext;
    /// <summary>
    /// The in-flight request. While it is non-null, Send rejects new requests, and frames arriving
    /// while it is null are ignored.
    /// </summary>
    private MarketDataRequest _request;
    /// <summary>
    /// Captured in OnConnect and used later in OnConnected to build the logon message.
    /// </summary>
    private string _sessionToken;
    private ServerConnectorStates _state;

    #region Public members

    public MarketDataClient(
        IQueue queue,
        ISbeMessageHeaderWrapper headerWrapper,
        DirectBufferSerializer requestSerializer,
        DirectBufferSerializer responseSerializer) : base(
        queue,
        requestSerializer,
        responseSerializer)
    {
        queue.ThrowIfNull();
        headerWrapper.ThrowIfNull();

        LoggerName = "MarketDataClient";
            
        ReconnectOnConnecting = true;

        _headerWrapper = headerWrapper;
        // The factory is built from the same header wrapper used for decoding, so data frames are
        // read with the same header layout.
        _serializerFactory = new SbeEntitySerializerFactory(headerWrapper);
        _requestSerializer = requestSerializer;
        _responseSerializer = responseSerializer;
    }

    #endregion
        
    #region IMarketDataClient impl

    public ServerConnectorStates State => _state;

    public Func<string> GetSessionToken { get; set; }

    /// <summary>
    /// The getter reads only the request serializer, while the setter writes both serializers so
    /// that outgoing and incoming compression stay in step.
    /// </summary>
    public bool UseCompression
    {
        get => _requestSerializer.UseCompression;
        set
        {
            _requestSerializer.UseCompression = value;
            _responseSerializer.UseCompression = value;
        }
    }

    public event Action<ServerConnectorStates> StateChanged;

    public event Action<MarketDataRequest> BeginData;

    public event Action<MarketDataRequest> EndData;

    public event Action<MarketDataRequest, IReadOnlyCollection<IEntity>> NewData;

    protected override INetworkSession CreateSession(System.Net.EndPoint endPoint)
    {
        // Compression at the WebSocket level is off. Payload compression is controlled separately
        // through UseCompression on the serializers.
        const bool enableCompression = false;
        return new WebSocketSession(endPoint, enableCompression, this);
    }
        
    protected override void OnConnect()
    {
        // If no delegate is assigned, the null-conditional call yields null, and the check below
        // then throws before any connection is attempted.
        _sessionToken = GetSessionToken?.Invoke();
        if (_sessionToken.IsNullOrEmpty())
        {
            throw new InvalidOperationException("Session token is null");
        }
            
        // Clears a request left over from an earlier connection, which would otherwise make Send
        // throw "Request is busy".
        Cleanup();
            
        base.OnConnect();
    }

    protected override void OnConnected()
    {
        base.OnConnected();

        var message = new LogonMessage(_headerWrapper.HeaderSize);
            
        // The token is converted with a length of 32, the same length used when the logon reply is
        // decoded.
        message.SetSessionId(_sessionToken.ToBytes(32));
            
        Send(message);
    }
        
    protected override void OnDisconnect()
    {
        // A logout message is sent only from the LoggedIn state. In any other state the session is
        // closed without one.
        if (_state == ServerConnectorStates.LoggedIn)
        {
            Send(new LogoutMessage(_headerWrapper.HeaderSize));
        }
            
        base.OnDisconnect();
    }

    protected override void OnDisconnected()
    {
        // A request pending at disconnect is dropped without EndData being raised; only
        // StateChanged with LoggedOut reports it.
        Cleanup();
            
        SetState(ServerConnectorStates.LoggedOut);

        base.OnDisconnected();
    }

    /// <summary>
    /// Raises StateChanged on every call, even when the new state equals the current one.
    /// </summary>
    private void SetState(ServerConnectorStates state)
    {
        _state = state;

        StateChanged?.Invoke(state);
    }

    protected override void OnProcess(DirectBuffer message)
    {
        // Every frame starts with an SBE header at offset 0. Its template id selects the handler,
        // and ids 1 through 5 are control messages.
        var header = _headerWrapper.Decode(message, 0);

        switch (header.TemplateId)
        {
            case 1:
            {
                OnHeartbeat(header, message);
                return;
            }

            case 2:
            {
                OnLogon(header, message);
                return;
            }

            case 3:
            {
                OnLogout(header, message);
                return;
            }
                    
            case 4:
            {
                OnBeginData(header, message);
                return;
            }

            case 5:
            {
                OnEndData(header, message);
                return;
            }
        }
        
        // Any template id not matched above is treated as a data frame and passed to the entity
        // deserializer.
        OnNewData<IEntity>(header, message);
    }

    private void OnHeartbeat(ISbeMessageHeader header, DirectBuffer message)
    {
        var heartbeat = new HeartbeatMessage();
            
        // The received id is only logged. SendHeartbeat replies with a fresh id from IdGenerator,
        // not with the received one.
        heartbeat.WrapForDecode(message, header.Size, 8, 1);

        SendHeartbeat();

        this.LogDebug("Heartbeat: responded with id {0}", heartbeat.Id);
    }

    private void OnLogon(ISbeMessageHeader header, DirectBuffer message)
    {
        var logon = new LogonMessage();
            
        // The logon payload is decoded but not inspected; any logon reply sets the state to
        // LoggedIn.
        logon.WrapForDecode(message, header.Size, 32, 1);
            
        SetState(ServerConnectorStates.LoggedIn);
    }
        
    private void OnLogout(ISbeMessageHeader header, DirectBuffer message)
    {
        var logout = new LogoutMessage();
            
        logout.WrapForDecode(message, header.Size, 1, 1);

        // A successful logout changes nothing here. Any other result code is logged and moves the
        // state to LoginFailed.
        if (logout.ResultCode == LogoutResultCodes.Success)
        {
            return;
        }

        this.LogError("Logout: logout result code is {0}", logout.ResultCode);

        SetState(ServerConnectorStates.LoginFailed);
    }

    private void OnBeginData(ISbeMessageHeader header, DirectBuffer message)
    {
        // Reads _request into a local once, so the null check and the later use see the same
        // instance.
        var request = _request;
        if (request == null)
        {
            return;
        }

        var beginData = new BeginDataMessage();
            
        beginData.WrapForDecode(message, header.Size, 8, 1);
            
        // A reply for a different request id throws, and the exception leaves OnProcess without
        // raising BeginData.
        if (request.RequestId != beginData.RequestId)
        {
            throw new InvalidOperationException($"Request Id does not match {beginData.RequestId}");
        }
            
        // A fresh context is created for each response, bound to the request's contract, and all
        // data frames of that response use it.
        _serializationContext = new ContractSerializationContext(request.Contract);
            
        BeginData?.Invoke(request);
    }

    private void OnEndData(ISbeMessageHeader header, DirectBuffer message)
    {
        var request = _request;
        if (request == null)
        {
            return;
        }

        var endData = new EndDataMessage();
            
        endData.WrapForDecode(message, header.Size, 9, 1);
            
        if (request.RequestId != endData.RequestId)
        {
            throw new InvalidOperationException($"Request Id does not match {endData.RequestId}");
        }
            
        // Cleanup runs before EndData is raised, so an EndData handler can call Send with the next
        // request without hitting the busy check.
        Cleanup();

        EndData?.Invoke(request);
    }

    private void OnNewData<T>(ISbeMessageHeader header, DirectBuffer message)
        where T : IEntity
    {
        var request = _request;
        if (request == null)
        {
            return;
        }

        // The shared context's Offset is reset so that each frame is read from its own start
        // rather than continuing from the previous frame.
        _serializationContext.Offset = 0;

        // A serializer is created for each frame. OfType and ToArray turn the result into a fixed
        // array of IEntity before it is handed to NewData handlers.
        var entities = _serializerFactory
            .CreateSerializer<T>(_headerWrapper)
            .Deserialize(_serializationContext, message)
            .OfType<IEntity>()
            .ToArray();
            
        NewData?.Invoke(request, entities);
    }

    /// <summary>
    /// Only one request can be active. A second call before EndData or a disconnect throws
    /// InvalidOperationException.
    /// </summary>
    public void Send(MarketDataRequest request)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        if (_request != null)
        {
            throw new InvalidOperationException("Request is busy");
        }

        // The request is stored before it is encoded and sent, so a begin-data reply always finds
        // it set.
        _request = request;
            
        SendInternal(request);
    }

    private void SendHeartbeat()
    {
        var hearbeat = new HeartbeatMessage(_headerWrapper.HeaderSize)
        {
            Id = IdGenerator.GetUint(),
        };

        Send(hearbeat);
    }

    private void SendInternal(MarketDataRequest request)
    {
        // Chooses the encoder by the request's runtime type. Any type not listed throws
        // ArgumentOutOfRangeException.
        switch (request)
        {
            case BigTradesMarketDataRequest value:
            {
                Send(value);
                break;
            }
            
            case AgressiveTradesMarketDataRequest value:
            {
                Send(value);
                break;
            }
            
            case AllPricesMarketDataRequest value:
            {
                Send(value);
                break;
            }
            
            case CandlesMarketDataRequest value:
            {
                Send(value);
                break;
            }
            
            case SpreadCandlesMarketDataRequest value:
            {
                Send(value);
                break;
            }

            case LastTradeMarketDataRequest value:
            {
                Send(value);
                break;
            }
            
            case MarketDepthsRequest value:
            {
                Send(value);
                break;
            }
            
            case TradesRequest value:
            {
                Send(value);
                break;
            }

            default:
            {
                throw new ArgumentOutOfRangeException(nameof(request), request, "Unknown request");
            }
        }
    }
    
    private void Send(BigTradesMarketDataRequest request)
    {
        // From and To are sent as their Ticks values, and the volume bounds are converted with
        // ToSbeDouble.
        var message = new BigTradesMarketDataRequestMessage(_headerWrapper.HeaderSize)
        {
            RequestId = request.RequestId,
            ContractId = request.Contract.Id,
            From = request.From.Ticks,
            To = request.To.Ticks,
            MinVolume = request.MinVolume.ToSbeDouble(),
            MaxVolume = request.MaxVolume.ToSbeDouble(),
        };
            
        Send(message);
    }
    
    private void Send(AgressiveTradesMarketDataRequest request)
    {
        // Min and Max are sent as Ticks in the same way as From and To, and Luft is copied
        // unchanged.
        var message = new AgressiveTradesMarketDataRequestMessage(_headerWrapper.HeaderSize)
        {
            RequestId = request.RequestId,
            ContractId = request.Contract.Id,
            From = request.From.Ticks,
            To = request.To.Ticks,
            Luft = request.Luft,
            Min = request.Min.Ticks,
            Max = request.Max.Ticks,
        };
            
        Send(message);
    }

    private void Send(AllPricesMarketDataRequest request)
    {
        // Interval and ContinuousProfileSource are narrowed to sbyte.
        var message = new AllPricesMarketDataRequestMessage2(_headerWrapper.HeaderSize)
        {
            RequestId = request.RequestId,
            ContractId = request.Contract.Id,
            From = request.From.Ticks,
            To = request.To.Ticks,
            Interval = (sbyte)request.Interval,
            ContinuousProfileSource = (sbyte)request.ContinuousProfileSource,
        };
            
        Send(message);
    }
        
    private void Send(CandlesMarketDataRequest request)
    {
        // CandleType is narrowed to byte and Volume is cast to double; the remaining fields are
        // copied as they are.
        var message = new CandlesMarketDataRequestMessage(_headerWrapper.HeaderSize)
        {
            RequestId = request.RequestId,
            ContractId = request.Contract.Id,
            From = request.From.Ticks,
            To = request.To.Ticks,
            CandleType = (byte)request.CandleType,
            Period = request.Period,
            ProveValue = request.ProveValue,
            TickReversal = request.TickReversal,
            TickTrend = request.TickTrend,
            Volume = (double)request.Volume,
        };

        // With scale settings, the step and a 0/1 ByLower flag are written. Without them, Scale is
        // set to int.MinValue and ScaleByLower is left as constructed.
        if (request.ScaleSettings != null)
        {
            message.Scale = request.ScaleSettings.Step;
            message.ScaleByLower = (byte)(request.ScaleSettings.ByLower ? 1 : 0);
        }
        else
        {
            message.Scale = int.MinValue;
        }

        Send(message);
    }
        
    private void Send(SpreadCandlesMarketDataRequest request)
    {
        // The expression's byte length sets the buffer size below.
        var expression = request.Expression.ToBytes();
            
        // Unlike the other request messages, this buffer is sized as the header size plus one byte
        // plus the expression length, so that the expression fits.
        var message = new SpreadCandlesMarketDataRequestMessage(_headerWrapper.HeaderSize + 1 + expression.Length)
        {
            RequestId = request.RequestId,
            ContractId = request.Contract.Id,
            From = request.From.Ticks,
            To = request.To.Ticks,
            CandleType = (byte)request.CandleType,
            TimeFrame = request.TimeFrame.Ticks,
            ProveValue = request.ReversalBarsProveValue,
            TickReversal = request.TickReversal,
            TickTrend = request.TickTrend,
        };
        
        // The expression is written after the fixed fields have been set by the initializer.
        message.SetExpression(expression);
            
        Send(message);
    }
    
    private void Send(LastTradeMarketDataRequest request)
    {
        // Carries only the request id and contract, with no time range.
        var message = new LastTradeMarketDataRequestMessage(_headerWrapper.HeaderSize)
        {
            RequestId = request.RequestId,
            ContractId = request.Contract.Id,
        };
            
        Send(message);
    }

    private void Send(MarketDepthsRequest request)
    {
        var message = new MarketDepthsRequestMessage(_headerWrapper.HeaderSize)
        {
            RequestId = request.RequestId,
            ContractId = request.Contract.Id,
            From = request.From.Ticks,
            To = request.To.Ticks,
        };
            
        Send(message);
    }
        
    private void Send(TradesRequest request)
    {
        var message = new TradesRequestMessage(_headerWrapper.HeaderSize)
        {
            RequestId = request.RequestId,
            ContractId = request.Contract.Id,
            From = request.From.Ticks,
            To = request.To.Ticks,
        };    
            
        Send(message);
    }
        
    /// <summary>
    /// Every outgoing message passes through here. The header is encoded into the message's buffer
    /// before that buffer is handed to the base client.
    /// </summary>
    private void Send(ISbeMessage message)
    {
        _headerWrapper.Encode(message);

        base.Send(message.DirectBuffer);
    }

    /// <summary>
    /// Called on connect, on disconnect and at end of data. Clearing both fields unblocks Send and
    /// discards the contract context.
    /// </summary>
    private void Cleanup()
    {
        _serializationContext = null;

        _request = null;
    }

    #endregion
}
