/*
 * Operations that a socket request can send, each mapped to its wire string.
 */
using System.Runtime.Serialization;

namespace BRARIVIA.Bitmex.WebSocket.Common
{
	internal enum RequestOperations
    {
        /// <summary>
        /// Authentication is sent as "authKey", so its wire name differs from the member name.
        /// </summary>
        [EnumMember(Value = "authKey")]
        Authentication,

        [EnumMember(Value = "subscribe")]
        Subscribe,

        [EnumMember(Value = "unsubscribe")]
        Unsubscribe
    }

}
