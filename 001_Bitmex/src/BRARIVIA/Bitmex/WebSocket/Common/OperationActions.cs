/*
 * Actions that a table message can carry, each mapped to the lowercase string used on the wire.
 */
using System.Runtime.Serialization;

namespace BRARIVIA.Bitmex.WebSocket.Common
{
	internal enum OperationActions
    {
        /// <summary>
        /// The EnumMember values only take effect with a serializer or converter that reads them,
        /// for example a Newtonsoft StringEnumConverter.
        /// </summary>
        [EnumMember(Value = "partial")]
        Partial,

        [EnumMember(Value = "update")]
        Update,

        [EnumMember(Value = "delete")]
        Delete,

        [EnumMember(Value = "insert")]
        Insert
    }
}
