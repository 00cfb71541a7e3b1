/*
 * Control-channel socket message that maps account and order events to typed responses. Each frame
 * is parsed as a JSON object, and its "e" field picks the response type. Spot balance and account
 * events are deserialized into a wrapper's Data property. Spot execution reports and the futures
 * events deserialize the whole object directly into their response types. The stream path is just
 * the event name set through SetEventName.
 */
using System;

using BRARIVIA.Binance.SystemMessages;
using BRARIVIA.Binance.WebSocket.Model;

using Newtonsoft.Json.Linq;

internal sealed class StreamMessage : SocketChannel
{
    public StreamMessage() : base(BRARIVIA.Binance.WebSocket.Common.WebSocketChannelTypes.Control) { }

    private string _eventName;

    public string GetEventName() => _eventName;

    public void SetEventName(string value) => _eventName = value;


    public override string GetStreamPath()
    {
        return GetEventName();
    }


    protected override BaseResponse ParseResponse(string jsonResponse)
    {
        var jsonMessage = JObject.Parse(jsonResponse);
        
        // The event name decides which of the seven mapped response types the frame becomes.
        var channel = GetChannel(jsonMessage);

        switch (channel)
        {
            case "balanceUpdate":

                return new SpotPositionUpdateResponse()
                {
                    Data = jsonMessage.ToObject<SpotPositionUpdate>()
                };
            case "outboundAccountPosition":

                return new SpotAccountUpdateResponse()
                {
                    Data = jsonMessage.ToObject<SpotAccountUpdate>()
                };
            case "executionReport":

                return jsonMessage.ToObject<SpotOrderTradeDataResponse>();
           
            case "ORDER_TRADE_UPDATE": // from Futures
              
                return jsonMessage.ToObject<FuturesOrderTradeDataResponse>();
            
            case "ACCOUNT_UPDATE": // from Futures
                
                return jsonMessage.ToObject<FuturesAccountUpdateResponse>();           
            
            case "ACCOUNT_CONFIG_UPDATE": // from Futures
                
                return jsonMessage.ToObject<FuturesAccountConfigurationUpdateResponse>();

            case "MARGIN_CALL": // from Futures
                
                return jsonMessage.ToObject<FuturesMarginCallResponse>();
                          
            // Unrecognized event names yield null instead of an exception, so callers must handle
            // a null response.
            default: 
                return null;
        }       
    }

    private static string GetChannel(JObject jsonMessage)
    {
        if (jsonMessage is null) throw new ArgumentNullException(nameof(jsonMessage));
        // Every frame is expected to carry an "e" property. If it is absent, the indexer returns
        // null and this line throws.
        return jsonMessage["e"].ToString();
    }
}
