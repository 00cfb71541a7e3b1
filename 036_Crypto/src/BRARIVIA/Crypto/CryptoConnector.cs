/*
 * Maps securities for crypto exchanges. Security codes pass through unchanged, the board is always
 * the connector's ExchangeCode, and futures get resolved text appended to the exchange name.
 * Incoming security types become crypto unless they are stock or future. When a position change
 * names a code and exchange pair not seen before, the security is registered once through
 * ProcessSecurity, and then the message always goes on to the base handler.
 */
namespace BRARIVIA.Crypto;

using System;
using System.Collections.Generic;

using OBVENO.DataFeedsCore;

using BRARIVIA.Core;

using StockSharp.Localization;
using StockSharp.Messages;

public abstract class CryptoConnector : BaseConnector
{
    /// <summary>
    /// Holds the combined keys already registered by OnPositionChanged. When Add returns false, the
    /// ProcessSecurity call is skipped for a repeat position.
    /// </summary>
    private readonly HashSet<string> _hs = new();

    protected CryptoConnector()
    {
    }

    public override bool IsSupportedCrypto => true;

    protected override string ToLocalSecurityCode(SecurityId securityId)
        => securityId.SecurityCode;

    protected override string ToExchangeSecurityCode(Security security)
        => security.Code;

    protected override string ToLocalExchange(SecurityId securityId, SecType securityType)
        => securityType == SecType.CryptoFutures
            ? Exchange + EmbeddedTextResolver.GetString(-1261792528)
            : Exchange;

    protected override SecurityId CreateSecurityId(Security security)
        => new()
        {
            SecurityCode = ToExchangeSecurityCode(security),
            BoardCode = ExchangeCode
        };

    protected override SecType GetSecType(SecurityMessage message)
        => message.SecurityType switch
        {
            null => SecType.Crypto,
            SecurityTypes.Stock => SecType.Stock,
            SecurityTypes.Future => SecType.CryptoFutures,
            _ => SecType.Crypto
        };

    protected override IEnumerable<Security> FilterSecurities(SecurityFilter filter)
        => Securities.Filter(filter, true, true, true);

    protected override void OnPositionChanged(PositionChangeMessage message)
    {
        var security = ToLocalSecurityCode(message.SecurityId);
        // The type passed here is always SecType.Crypto, so the exchange never gets the futures
        // suffix, even for a futures position.
        var exchange = ToLocalExchange(message.SecurityId, SecType.Crypto);
        var secCode = security + EmbeddedTextResolver.GetString(-1261792388) + exchange;

        if (_hs.Add(secCode))
        {
            ProcessSecurity(security, secCode, message, (m, b, s) =>
            {
                // The fields below are filled only when the callback's boolean argument is true.
                if (!b) return;

                s.Code = security;
                s.Exchange = exchange;
                s.Instrument = security;
                s.Type = SecType.Crypto;
            });
        }

        base.OnPositionChanged(message);
    }
}
