/*
 * Wraps a failure as a response of the ChannelException channel type, keeping the exception, a
 * description, the value involved and the raw text together in one BaseWebSocketResponse. The
 * internal constructor also sets the base Event field to a fixed looked-up string.
 */
using BRARIVIA.Bitfinex.SystemMessages;
using BRARIVIA.Bitfinex.WebSocket.Common;
using System;

namespace BRARIVIA.Bitfinex.WebSocket.V2
{
    internal class ExceptionResponse : BaseWebSocketResponse
    {
        internal ExceptionResponse() : base(MessageChannelTypes.ChannelException)
        {
            Event = ResourceStrings.LookupString(106669201);
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        private Exception _exception;

        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        private object _existingValue;

        public object ExistingValue
        {
            get { return _existingValue; }
            set { _existingValue = value; }
        }

        private string _rawResponse;

        public string RawResponse
        {
            get { return _rawResponse; }
            set { _rawResponse = value; }
        }
    }
}
