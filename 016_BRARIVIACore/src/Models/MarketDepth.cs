/*
 * Holds one market depth level (price, volume, side and venue) for a contract at a point in time.
 * To the data-feed interface, its side is exposed as an int that is cast to and from
 * MarketDataTypes.
 */
using System;
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Core.Models;

public class MarketDepth : IEntity, IMarketDepth
{
    public EntityTypes EntityType => EntityTypes.MarketDepth;

    public DateTime Time { get; set; }
    
    public MarketDataTypes Type { get; set; }

    public Contract Contract { get; set; }

    public decimal Price { get; set; }

    public decimal Volume { get; set; }
    
    public EcnId Ecn { get; set; }

    public bool IsAsk => Type == MarketDataTypes.Ask;
    
    /// <summary>
    /// Any Type other than Ask counts as a bid.
    /// </summary>
    public bool IsBid => !IsAsk;

    int IMarketDepth.Type
    {
        get => (int)Type;
        set => Type = (MarketDataTypes)value;
    }

    public IMarketDepth Clone()
    {
        return new MarketDepth
        {
            Contract = Contract,
            Time = Time,
            Type = Type,
            Price = Price,
            Volume = Volume,
            Ecn = Ecn,
        };
    }

    public override string ToString()
    {
        // Time is written as hours, minutes, seconds and hundredths joined by dashes.
        return $"{Contract}:{Time:HH-mm-ss-ff}:{Type}:{Price}:{Volume}";
    }
}
