/*
 * View model for one price level row. The constructor copies volume, trade count, bid, ask and
 * delta from a PriceInfo and marks which side is larger. It stores the price both as a tick index
 * and as a string built from the feed's tick size and format settings. The value properties raise
 * no notifications. The four highlight flags (max volume, max trades, max delta, min delta) raise
 * PropertyChanged, and only when their value changes, so they can be toggled after construction.
 */
using OBVENO.Types;
using DevExpress.Mvvm;
using System;
using Utils.Common;

public sealed class PriceLevelViewModel : ViewModelBase
{
    private readonly InstrumentFeed feed;
    private readonly int priceMultiplier;
    private bool isMaxDelta;
    private bool isMinDelta;
    private bool isMaxTrades;
    private bool isMaxVolume;
    private int price;
    private string priceString;
    private decimal volume;
    private int trades;
    private decimal bid;
    private bool isBidLargerAsk;
    private decimal ask;
    private bool isAskLargerBid;
    private decimal delta;
    private PriceInfo model;

    public PriceLevelViewModel(PriceInfo value, InstrumentFeed model, int priceMultiplier, int price)
    {
        // Both reference arguments are required; priceMultiplier and price are not range-checked.
        if ((object)value == null)
        {
            throw new ArgumentNullException("volumeModel");
        }
        if (model == null)
        {
            throw new ArgumentNullException("model");
        }
        feed = model;
        this.priceMultiplier = priceMultiplier;
        Model = value;
        Volume = value.Vol;
        Trades = value.Ticks;
        Bid = value.Bid;
        Ask = value.Ask;
        // Both flags stay false when Bid equals Ask, so a level with bid 5 and ask 5 marks neither
        // side.
        IsAskLargerBid = Ask > Bid;
        IsBidLargerAsk = Bid > Ask;
        Delta = value.Delta;
        // Price is the tick index passed by the caller, not a value read from the PriceInfo.
        Price = price;
        PriceString = FormatPrice(price);
    }

    public int Price
    {
        get
        {
            return price;
        }
        set
        {
            price = value;
        }
    }

    public string PriceString
    {
        get
        {
            return priceString;
        }
        set
        {
            priceString = value;
        }
    }

    public decimal Volume
    {
        get
        {
            return volume;
        }
        set
        {
            volume = value;
        }
    }

    public bool IsMaxVolume
    {
        get
        {
            return isMaxVolume;
        }
        set
        {
            if (isMaxVolume == value)
            {
                return;
            }
            isMaxVolume = value;
            RaisePropertyChanged(nameof(IsMaxVolume));
        }
    }

    public int Trades
    {
        get
        {
            return trades;
        }
        set
        {
            trades = value;
        }
    }

    public bool IsMaxTrades
    {
        get
        {
            return isMaxTrades;
        }
        set
        {
            if (isMaxTrades == value)
            {
                return;
            }
            isMaxTrades = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805380957));
        }
    }

    public decimal Bid
    {
        get
        {
            return bid;
        }
        set
        {
            bid = value;
        }
    }

    public bool IsBidLargerAsk
    {
        get
        {
            return isBidLargerAsk;
        }
        set
        {
            isBidLargerAsk = value;
        }
    }

    public decimal Ask
    {
        get
        {
            return ask;
        }
        set
        {
            ask = value;
        }
    }

    public bool IsAskLargerBid
    {
        get
        {
            return isAskLargerBid;
        }
        set
        {
            isAskLargerBid = value;
        }
    }

    public decimal Delta
    {
        get
        {
            return delta;
        }
        set
        {
            delta = value;
        }
    }

    public bool IsMaxDelta
    {
        get
        {
            return isMaxDelta;
        }
        set
        {
            if (isMaxDelta == value)
            {
                return;
            }
            isMaxDelta = value;
            RaisePropertyChanged(nameof(IsMaxDelta));
        }
    }

    public bool IsMinDelta
    {
        get
        {
            return isMinDelta;
        }
        set
        {
            if (isMinDelta == value)
            {
                return;
            }
            isMinDelta = value;
            RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805380864));
        }
    }

    public PriceInfo Model
    {
        get
        {
            return model;
        }
        set
        {
            model = value;
        }
    }

    /// <summary>
    /// Converts a tick count to a price as ticks × TickSize × priceMultiplier, so 4 ticks at 0.25
    /// with multiplier 1 gives 1.0. Outside default mode the result is formatted with the feed's
    /// digit format string.
    /// </summary>
    private string FormatPrice(double ticks)
    {
        double price = ticks * feed.TickSize * priceMultiplier;
        if (!feed.IsDefaultMode())
        {
            return string.Format(feed.DigitsFormat(), price);
        }
        // Default mode writes the whole part, a separator and the fraction counted in 1/320 steps,
        // each truncated toward zero; 101.5 gives 101 and 160.
        double wholePart = Math.Truncate(price);
        double fraction = Math.Truncate((price - wholePart) * 320.0);
        return Math.Truncate(price).ToInvariantString() + EmbeddedStringLoader.Lookup(1805322054) + fraction.ToString(EmbeddedStringLoader.Lookup(1805322062), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Shows the tick index rather than the formatted price, followed by the volume.
    /// </summary>
    public override string ToString()
    {
        return $"{Price}, {Volume}";
    }
}
