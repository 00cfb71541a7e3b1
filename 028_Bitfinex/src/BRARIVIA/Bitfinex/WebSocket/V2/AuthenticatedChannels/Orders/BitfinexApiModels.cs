/*
 * Declares bit flags for orders and a byte-sized wallet kind. CS1591 is silenced because these
 * public members have no XML docs.
 */
#pragma warning disable 1591

using System;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders
{
    [Flags]
    internal enum OrderFlags
    {
        /// <summary>
        /// Each value is a single bit (64, 512, 4096, 16384), so flags combine with | without
        /// overlap. For example, Hidden | PostOnly is 4160.
        /// </summary>
        Hidden = 64,
        Close = 512,
        PostOnly = 4096,
        OCO = 16384,
    }
}

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Wallets
{
    internal enum WalletType : byte
    {
        /// <summary>
        /// None is the default 0 value of a new WalletType.
        /// </summary>
        None,
        Exchange,
        Margin,
        Funding,
    }
}
