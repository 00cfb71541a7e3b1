using System;
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages
{
    /// <summary>
    /// Represents a WebSocket request for Phemex API.
    /// </summary>
    public class WsRequest
    {
        /// <summary>
        /// Set once in a constructor and read-only afterwards, so the serialized id never changes
        /// after construction.
        /// </summary>
        private readonly long _id;
        private string _method;
        /// <summary>
        /// Starts as an empty array so a request with no parameters still serializes params as []
        /// rather than null.
        /// </summary>
        private object[] _parameters = System.Array.Empty<object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="WsRequest"/> class with dynamic Id.
        /// </summary>
        public WsRequest()
            => _id = Math.Abs(DateTime.Now.Ticks.GetHashCode());

        /// <summary>
        /// Initializes a new instance of the <see cref="WsRequest"/> class with specified id.
        /// </summary>
        /// <param name="id">A unique number used to differentiate each request for a given session.</param>
        public WsRequest(long id)
            => _id = id;

        /// <summary>
        /// Gets the id for this request.
        /// </summary>
        [JsonProperty("id")]
        public long Id => _id;

        /// <summary>
        /// Gets or sets the method for this request.
        /// </summary>
        [JsonProperty("method")]
        public string Method { get => _method; set => _method = value; }

        /// <summary>
        /// Gets or sets the parameters for this request.
        /// </summary>
        [JsonProperty("params")]
        public object[] Parameters { get => _parameters; set => _parameters = value; }
    }
}
