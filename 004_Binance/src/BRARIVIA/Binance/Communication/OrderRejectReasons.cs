using System.Runtime.Serialization;

namespace BRARIVIA.Binance.Communication
{
    /// <summary>
    /// Reject reason ("r") of a spot execution report; "NONE" when the order was not rejected.
    /// </summary>
    internal enum OrderRejectReasons
    {
        [EnumMember(Value = "NONE")] None
    }
}
