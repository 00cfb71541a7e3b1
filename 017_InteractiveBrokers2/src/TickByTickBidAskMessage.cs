/*
 * Holds one tick-by-tick quote (bid and ask prices and sizes at one time, under a request id) as
 * an IbMessage tagged TickByTickBidAsk. The constructor takes the sizes as bidVolume and askVolume
 * and stores them through SetBidSize and SetAskSize, then sets the type. Every field stays
 * writable through its setter afterwards.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.InteractiveBrokers2;

internal sealed class TickByTickBidAskMessage : IbMessage
{
    private int _requestId;
    /// <summary>
    /// Time is kept as the raw long received, with no conversion to a date.
    /// </summary>
    private long _time;
    private double _bidPrice;
    private double _askPrice;
    /// <summary>
    /// These sizes are the bidVolume and askVolume constructor arguments under another name.
    /// </summary>
    private int _bidSize;
    private int _askSize;

    public TickByTickBidAskMessage(int reqId, long time, double bidPrice, double askPrice, int bidVolume, int askVolume)
    {
        SetRequestId(reqId);
        SetTime(time);
        SetBidPrice(bidPrice);
        SetAskPrice(askPrice);
        SetBidSize(bidVolume);
        SetAskSize(askVolume);

        MessageType = MessageTypes.TickByTickBidAsk;
    }

    public int GetRequestId()
    {
        return _requestId;
    }

    public void SetRequestId(int value)
    {
        _requestId = value;
    }

    public long GetTime()
    {
        return _time;
    }

    public void SetTime(long value)
    {
        _time = value;
    }

    public double GetBidPrice()
    {
        return _bidPrice;
    }

    public void SetBidPrice(double value)
    {
        _bidPrice = value;
    }

    public double GetAskPrice()
    {
        return _askPrice;
    }

    public void SetAskPrice(double value)
    {
        _askPrice = value;
    }

    public int GetBidSize()
    {
        return _bidSize;
    }

    public void SetBidSize(int value)
    {
        _bidSize = value;
    }

    public int GetAskSize()
    {
        return _askSize;
    }

    public void SetAskSize(int value)
    {
        _askSize = value;
    }

    /// <summary>
    /// The text lists the type, request id, time, bid price, ask price, bid size and ask size in
    /// that order, each after a resolved resource string.
    /// </summary>
    public override string ToString()
    {
        return ResourceLoader.ResolveString(1526881094) +
               $"{MessageType}" +
               ResourceLoader.ResolveString(1526877040) +
               $"{GetRequestId()}" +
               ResourceLoader.ResolveString(1526877115) +
               $"{GetTime()}" +
               ResourceLoader.ResolveString(1526876741) +
               $"{GetBidPrice()}" +
               ResourceLoader.ResolveString(1526876763) +
               $"{GetAskPrice()}" +
               ResourceLoader.ResolveString(1526876777) +
               $"{GetBidSize()}" +
               ResourceLoader.ResolveString(1526876799) +
               $"{GetAskSize()}";
    }
}
