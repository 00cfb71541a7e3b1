/*
 * Binds each REST answer to a channel of the connector's queue and, through the generic base, to
 * the type its body is read into; the connector then dispatches on that channel. Answers whose
 * body is an empty object, or only a code and a message, use the non-generic base. For instance,
 * ExchangeInfoResponse carries TradingRules on the ExchangeInfo channel, and ProcessExchangeInfo
 * reads its Data and ApiType.
 */
using BRARIVIA.Binance.Rest.Common;
using BRARIVIA.Binance.Rest.Model.Depth;
using BRARIVIA.Binance.Rest.Model.Order;
using BRARIVIA.Binance.Rest.Model.TradingRules;
using BRARIVIA.Binance.Rest.Model.UserDataStream;
using BRARIVIA.Binance.SystemMessages;

namespace BRARIVIA.Binance.Rest.Commands
{
    /// <summary>
    /// Answers of the REST commands: each names its channel on the connector's queue and the type
    /// the answer's body is read into.
    /// </summary>
    internal class ExchangeInfoResponse : BaseRestResponse<TradingRules>
    {
        /// <summary>
        /// ProcessExchangeInfo reads this answer: it returns early when Data is null; otherwise it
        /// removes the account's rate limiters before adding the new ones and turns each symbol
        /// into a security.
        /// </summary>
        public ExchangeInfoResponse() : base(MessageChannelTypes.ExchangeInfo)
        {
        }
    }

    internal class GetServerTimeResponse : BaseRestResponse<ServerTime>
    {
        public GetServerTimeResponse() : base(MessageChannelTypes.ServerTime)
        {
        }
    }

    /// <summary>
    /// The listen key carried here opens the account's user data stream; InitUserDataStreamChannel
    /// queues the exchange information request ahead of this one for each enabled account.
    /// </summary>
    internal class UserDataStreamIdResponse : BaseRestResponse<UserDataStream>
    {
        public UserDataStreamIdResponse() : base(MessageChannelTypes.UserDataStream)
        {
        }
    }

    /// <summary>
    /// Closing a listen key answers with an empty object.
    /// </summary>
    internal class CloseUserDataStreamIdResponse : BaseRestResponse
    {
        /// <summary>
        /// DisposeListenKey sends the close only when the web socket manager still held a listen
        /// key for the account.
        /// </summary>
        public CloseUserDataStreamIdResponse() : base(MessageChannelTypes.UserDataStreamEmpty)
        {
        }
    }

    /// <summary>
    /// Keeping a listen key alive answers with an empty object.
    /// </summary>
    internal class PingResponse : BaseRestResponse
    {
        public PingResponse() : base(MessageChannelTypes.Ping)
        {
        }
    }

    /// <summary>
    /// RequestDepthSnapshot sends the upper-cased symbol as UserData, so the snapshot can be tied
    /// back to its security.
    /// </summary>
    internal class GetDepthSnapshotResponse : BaseRestResponse<DepthSnapshot>
    {
        public GetDepthSnapshotResponse() : base(MessageChannelTypes.DepthSnapshot)
        {
        }
    }

    internal class GetSpotAccountInfoResponse : BaseRestResponse<SpotAccountData>
    {
        public GetSpotAccountInfoResponse() : base(MessageChannelTypes.SpotAccount)
        {
        }
    }

    internal class GetMarginAccountInfoResponse : BaseRestResponse<MarginAccountData>
    {
        public GetMarginAccountInfoResponse() : base(MessageChannelTypes.MarginAccount)
        {
        }
    }

    internal class GetFuturesAccountInfoResponse : BaseRestResponse<FuturesAccountData>
    {
        public GetFuturesAccountInfoResponse() : base(MessageChannelTypes.FuturesAccount)
        {
        }
    }

    internal class OrderRestResponse : BaseRestResponse<OrderResponse>
    {
        public OrderRestResponse() : base(MessageChannelTypes.OrderRestResponse)
        {
        }
    }

    /// <summary>
    /// Unlike OrderRestResponse, the body of a cancel is read as OrderData rather than
    /// OrderResponse.
    /// </summary>
    internal class CancelOrderResponse : BaseRestResponse<OrderData>
    {
        public CancelOrderResponse() : base(MessageChannelTypes.OrderCancelRestResponse)
        {
        }
    }

    internal class GetOpenInterestResponse : BaseRestResponse<OIData>
    {
        public GetOpenInterestResponse() : base(MessageChannelTypes.OpenInterest)
        {
        }
    }

    /// <summary>
    /// The margin type change answers with a code and a message only.
    /// </summary>
    internal class ChangeMarginTypeResponse : BaseRestResponse
    {
        public ChangeMarginTypeResponse() : base(MessageChannelTypes.ChangeMarginTypeResponse)
        {
        }
    }

    internal class ChangeIsolatedMarginResponse : BaseRestResponse
    {
        public ChangeIsolatedMarginResponse() : base(MessageChannelTypes.ChangeIsolatedMargin)
        {
        }
    }

    /// <summary>
    /// ProcessSocketConnected asks for this with the futures broker id when the futures stream
    /// opens; the spot check below is asked with the spot broker id.
    /// </summary>
    internal class GetFuturesIfNewUserResponse : BaseRestResponse<GetFuturesIfNewUserData>
    {
        public GetFuturesIfNewUserResponse() : base(MessageChannelTypes.FuturesIfNewUser)
        {
        }
    }

    internal class GetSpotIfNewUserResponse : BaseRestResponse<GetSpotIfNewUserData>
    {
        public GetSpotIfNewUserResponse() : base(MessageChannelTypes.SpotIfNewUser)
        {
        }
    }

    internal class GetRebateOverviewResponse : BaseRestResponse<GetRebateOverviewData>
    {
        public GetRebateOverviewResponse() : base(MessageChannelTypes.GetRebateOverviewResponse)
        {
        }
    }
}
