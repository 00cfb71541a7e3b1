/*
 * Extension methods that map instrument categories to the data feed's security type and read
 * exchange and time information from market entities. The three IEntity methods accept only Trade,
 * MarketDepth and MarketDepthSnapshot, and each reaches the exchange through
 * Contract.Instrument.Exchange. They throw ArgumentNullException for null input and
 * ArgumentOutOfRangeException, carrying the runtime type name, for any other entity.
 */
using System;

using BRARIVIA.Core.Models;

using Utils.Common;

using SecType = OBVENO.DataFeedsCore.SecType;

static internal class EntityExtensions
{
    /// <summary>
    /// Several categories collapse into one security type: Cash, Currency and CryptoCurrency map to
    /// Undefined, while CFD, Commodity, Futures and Future map to Future. An enum value not listed
    /// here throws.
    /// </summary>
    public static SecType ToSecType(this InstrumentTypes t)
        => t switch
        {
            InstrumentTypes.Cash => SecType.Undefined,
            InstrumentTypes.Futures => SecType.Future,
            InstrumentTypes.Currency => SecType.Undefined,
            InstrumentTypes.CFD => SecType.Future,
            InstrumentTypes.Commodity => SecType.Future,
            InstrumentTypes.CryptoCurrency => SecType.Undefined,
            InstrumentTypes.Stocks => SecType.Stock,
            InstrumentTypes.Bonds => SecType.Bond,
            InstrumentTypes.Options => SecType.Option,
            InstrumentTypes.Future => SecType.Future,
            InstrumentTypes.Warrant => SecType.Warrant,
            _ => throw new ArgumentOutOfRangeException(nameof(t), t, default),
        };

    public static DateTime GetEntityTime(this IEntity element)
    {
        if (element == null)
            throw new ArgumentNullException(nameof(element));

        if (element is Trade trade)
            return Convert(trade.Contract, trade.Time);
        else if (element is MarketDepth md)
            return Convert(md.Contract, md.Time);
        else if (element is MarketDepthSnapshot snapshot)
            return Convert(snapshot.Contract, snapshot.Time);
        else
            throw new ArgumentOutOfRangeException(nameof(element), element.GetTypeName(), default);

        // This local function is shared by all three cases. When the exchange's
        // ConvertTradeTimeToLocal flag is set, the time goes through ToUtcTime; otherwise the time
        // is returned unchanged.
        static DateTime Convert (Contract contract, DateTime time)
        {
            Exchange exchange = contract.Instrument.Exchange;
            return exchange.ConvertTradeTimeToLocal ? exchange.ToUtcTime(time) : time;
        }
    }

    public static Exchange GetEntityExchange(this IEntity element)
    {
        if (element == null)
            throw new ArgumentNullException(nameof(element));

        if (element is Trade trade)
            return trade.Contract.Instrument.Exchange;
        else if (element is MarketDepth md)
            return md.Contract.Instrument.Exchange;
        else if (element is MarketDepthSnapshot snapshot)
            return snapshot.Contract.Instrument.Exchange;
        else
            throw new ArgumentOutOfRangeException(nameof(element), element.GetTypeName(), default);
    }

    /// <summary>
    /// The raw entity time is passed to IsWorkingTime without the conversion that GetEntityTime
    /// applies.
    /// </summary>
    public static bool IsEntityWorkingTime(this IEntity element)
    {
        if (element == null)
            throw new ArgumentNullException(nameof(element));

        if (element is Trade trade)
            return trade.Contract.Instrument.Exchange.IsWorkingTime(trade.Time, true);
        else if (element is MarketDepth md)
            return md.Contract.Instrument.Exchange.IsWorkingTime(md.Time, true);
        else if (element is MarketDepthSnapshot snapshot)
            return snapshot.Contract.Instrument.Exchange.IsWorkingTime(snapshot.Time, true);
        else
            throw new ArgumentOutOfRangeException(nameof(element), element.GetTypeName(), default);
    }
}
