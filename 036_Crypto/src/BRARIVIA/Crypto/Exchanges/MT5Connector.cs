/*
 * Connects to MetaTrader 5 brokers over FIX and converts between the broker's symbol and board
 * codes and local security codes and exchanges. On connect, the ConnectionType chooses a mapping
 * file under DataPath, a serializer text and a mapper type, then loads the mappings. Every later
 * code conversion goes through that mapper, so OnConnect must run before any of them. Positions
 * are rebuilt from each message's changes, order prices and expiry dates are chosen by order type
 * and broker, and server times are shifted by three hours for some brokers.
 */
namespace BRARIVIA.Crypto.Exchanges;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

using OBVENO.DataFeedsCore;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

using StockSharp.Fix;
using StockSharp.Messages;

using OrderTypes = OBVENO.DataFeedsCore.OrderTypes;

public class MT5Connector : BaseConnector
{
    /// <summary>
    /// This field is assigned only in OnConnect and is null until then.
    /// </summary>
    private IPathResolver _pm;

    private MT5ConnectionTypes _connectionType;
    private EndPoint _endPoint;

    /// <summary>
    /// Exchange and ExchangeCode both resolve the same text.
    /// </summary>
    private readonly string _exchange = EmbeddedTextResolver.GetString(-1261792574);
    private readonly string _exchangeCode = EmbeddedTextResolver.GetString(-1261792574);

    public MT5Connector()
    {
    }

    public MT5ConnectionTypes ConnectionType
    {
        get => _connectionType;
        set => _connectionType = value;
    }


    public EndPoint EndPoint
    {
        get => _endPoint;
        set => _endPoint = value;
    }


    public override bool IsSupportedRussianMarket => true;
    public override bool IsSupportedAmericanFutures => true;
    public override bool IsSupportedAmericanStocks => true;
    public override bool IsSupportedStopOrders => true;
    public override string Exchange => _exchange;
    public override string ExchangeCode => _exchangeCode;

    /// <summary>
    /// The FIX login, password and comp IDs come from resolved text rather than from settings. Only
    /// the address comes from EndPoint.
    /// </summary>
    protected override IMessageAdapter CreateMessageAdapter(Ecng.Common.IdGenerator idGenerator)
        => new FixMessageAdapter(idGenerator)
        {
            Address = EndPoint,
            Login = EmbeddedTextResolver.GetString(-1261792568),
            Password = EmbeddedTextResolver.GetString(-1261792547).ToSecureString(),
            SenderCompId = EmbeddedTextResolver.GetString(-1261792726),
            TargetCompId = EmbeddedTextResolver.GetString(-1261792705),
            SupportUnknownExecutions = true
        };
        
    protected override OrderCondition CreateOrderCondition(Order order)
        => new FixOrderCondition()
        {
            StopPrice = order.TriggerPrice
        };

    protected override ISecurityPositionManager CreatePositionManager(Position position)
        => new SecurityPositionManager(this, position)
        {
            CalculateOpenedPnL = true
        };

    protected override void OnConnect()
    {
        var data = DataPath;
        string serializer;
        // The file name is the ConnectionType name followed by resolved text, inside DataPath. For
        // AMP it is "AMP" plus that text.
        var inputFile = Path.Combine(data, $"{ConnectionType}{EmbeddedTextResolver.GetString(-1261792756)}");

        this.LogInfo(EmbeddedTextResolver.GetString(-1261792751), ConnectionType, inputFile);

        switch (ConnectionType)
        {
            // AMP, FXFlat and Just2Trade use SymbolMapper, and BCS and OpenBroker use
            // RegexKeyMapper. Each case picks its own serializer text.
            case MT5ConnectionTypes.AMP:
            {
                serializer = ResourceStrings.GetPrimaryText();

                _pm = new SymbolMapper();

                break;
            }

            case MT5ConnectionTypes.BCS:
            {
                serializer = ResourceStrings.GetSecondaryText();

                _pm = new RegexKeyMapper();

                break;
            }

            case MT5ConnectionTypes.OpenBroker:
            {
                serializer = ResourceStrings.GetLabelText();

                _pm = new RegexKeyMapper();

                break;
            }

            case MT5ConnectionTypes.FXFlat:
            {
                serializer = ResourceStrings.GetWarningText();

                _pm = new SymbolMapper();

                break;
            }

            case MT5ConnectionTypes.Just2Trade:
            {
                serializer = ResourceStrings.GetInfoText();

                _pm = new SymbolMapper();

                break;
            }

            default:
                // Any other ConnectionType aborts the connect before mappings load or the base
                // connect runs.
                throw new ArgumentOutOfRangeException(nameof(ConnectionType), ConnectionType, EmbeddedTextResolver.GetString(-1261792676));
        }

        // Loading happens before base.OnConnect, so a failure here stops the connect.
        _pm.LoadMappings(inputFile, serializer);

        base.OnConnect();
    }

    protected override string ToLocalSecurityCode(SecurityId securityId)
    {
        // A blank code returns null without asking the mapper.
        if (securityId.SecurityCode.IsNullOrWhiteSpace())
            return null;

        var (code, _) = _pm.Split(securityId.SecurityCode, securityId.BoardCode);

        return code;
    }

    protected override string ToExchangeSecurityCode(Security security)
    {
        var (code, _) = _pm.Combine(security.Code, security.Exchange);

        return code;
    }

    protected override string ToLocalExchange(SecurityId securityId, SecType securityType)
    {
        // The code part of Split is ignored here. When the exchange part is null or blank, the raw
        // BoardCode is returned instead.
        var (_, exchange) = _pm.Split(securityId.SecurityCode, securityId.BoardCode);

        if (exchange.IsNullOrWhiteSpace())
            return securityId.BoardCode;
            
        return exchange;
    }

    protected override SecurityId CreateSecurityId(Security security)
    {
        var (securityCode, board) = _pm.Combine(security.Code, security.Exchange);

        return new()
        {
            SecurityCode = securityCode,
            BoardCode = board
        };
    }

    /// <summary>
    /// Unlike the crypto mapping, a missing or unknown type defaults to Stock, and only
    /// CryptoCurrency maps to Crypto.
    /// </summary>
    protected override SecType GetSecType(SecurityMessage message)
        => message.SecurityType switch
        {
            null => SecType.Stock,
            SecurityTypes.Stock => SecType.Stock,
            SecurityTypes.Future => SecType.Futures,
            SecurityTypes.CryptoCurrency => SecType.Crypto,
            _ => SecType.Stock
        };

    protected override IEnumerable<Security> FilterSecurities(SecurityFilter filter)
    {
        // The filter runs first with its first flag true. If that finds nothing, it retries with
        // the flag false. CastToArray materializes the first result so its length can be checked.
        var securities = Securities
            .Filter(filter, true, true, false)
            .CastToArray();

        return securities.Length != 0
            ? securities
            : Securities.Filter(filter, false, true, false);
    }

    /// <summary>
    /// The key is the local code, then the resolved joining text, then the raw board code rather
    /// than the mapped exchange.
    /// </summary>
    protected override string GetSecurityId(SecurityId securityId)
        => ToLocalSecurityCode(securityId) + EmbeddedTextResolver.GetString(-1261792388) + securityId.BoardCode;

    protected override void OnSecurityMessage(SecurityMessage message)
    {
        // A security whose board code contains the resolved text is dropped before it reaches the
        // base handler.
        if (message.SecurityId.BoardCode.ContainsInvariant(EmbeddedTextResolver.GetString(-1261792839)))
            return;

        base.OnSecurityMessage(message);
    }

    protected override void OnPositionChanged(PositionChangeMessage message)
    {
        var secId = GetSecurityId(message.SecurityId);

        // Only CurrentValue, RealizedPnL and AveragePrice are read, and any other change types are
        // ignored. A value absent from the message stays null when passed to Update.
        ProcessPosition(message.PortfolioName, secId, message, (msg, _, m) =>
        {
            decimal? account = null;
            decimal? average = null;
            decimal? realized = null;

            foreach (var pair in msg.Changes)
            {
                switch (pair.Key)
                {
                    case PositionChangeTypes.CurrentValue:
                        account = (decimal)pair.Value;
                        break;

                    case PositionChangeTypes.RealizedPnL:
                        realized = (decimal)pair.Value;
                        break;

                    case PositionChangeTypes.AveragePrice:
                        average = (decimal)pair.Value;
                        break;
                }
            }

            return m.Update(account, average, null, realized, null, null, null);
        });
    }

    protected override decimal GetPrice(Order order)
        => order.Type switch
        {
            OrderTypes.Limit or OrderTypes.StopLimit => order.Price,
            OrderTypes.Stop => order.TriggerPrice,
            OrderTypes.Market => decimal.Zero,
            _ => decimal.Zero
        };

    /// <summary>
    /// Only OpenBroker rewrites the expiry. A null date or today's date passes through, and any
    /// other date becomes 60 days after today. For example, an expiry 5 days out becomes today plus
    /// 60.
    /// </summary>
    protected override DateTime? GetExpiryDate(Order order)
    {
        if (ConnectionType != MT5ConnectionTypes.OpenBroker)
            return order.ExpiryDate;

        if (order.ExpiryDate is null || order.ExpiryDate == DateTime.Today)
            return order.ExpiryDate;

        return DateTime.Today.AddDays(60);
    }

    protected override bool IsSupportModifyOrder()
        => false;

    /// <summary>
    /// AMP and FXFlat keep the base time, while BCS and OpenBroker add three hours, so 10:00
    /// becomes 13:00.
    /// </summary>
    protected override DateTime GetTime(IServerTimeMessage msg, Security security = null)
    {
        switch (ConnectionType)
        {
            case MT5ConnectionTypes.AMP:
            case MT5ConnectionTypes.FXFlat:
                return base.GetTime(msg, security);

            case MT5ConnectionTypes.BCS:
            case MT5ConnectionTypes.OpenBroker:
                return base.GetTime(msg, security).AddHours(3);

            case MT5ConnectionTypes.Just2Trade:
            {
                // For Just2Trade the exchange comes from the security if one is given. Otherwise
                // it comes from splitting a non-default message security ID through the mapper,
                // and failing both it is null.
                var exch = security is not null
                    ? security.Exchange
                    : (msg is ISecurityIdMessage { SecurityId: var secId } && !Equals(secId, default(SecurityId))) 
                        ? _pm.Split(secId.SecurityCode, secId.BoardCode).Item2
                        : null;

                // Only exchanges that match either resolved name get the three-hour shift.
                if (exch.CompareInvariant(EmbeddedTextResolver.GetString(-1261792885)) || exch.CompareInvariant(EmbeddedTextResolver.GetString(-1261792866)))
                    return base.GetTime(msg, security).AddHours(3);

                return base.GetTime(msg, security);
            }

            default:
                // A ConnectionType outside the five handled values throws.
                throw new ArgumentOutOfRangeException(nameof(ConnectionType), ConnectionType, null);
        }
    }
}
