/*
 * Holds one tick-by-tick last-trade record (request id, mask, time, price and size) as an
 * IbMessage tagged TickByTickAllLast. The constructor fills each field through its setter and then
 * sets the type. Every value stays writable afterwards.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.InteractiveBrokers2;

internal sealed class TickByTickAllLastMessage : IbMessage
{
    private int _requestId;
    /// <summary>
    /// The mask is stored exactly as given, and no bits of it are read here.
    /// </summary>
    private int _mask;
    /// <summary>
    /// Time stays the raw long passed in; nothing here converts it to a date.
    /// </summary>
    private long _time;
    private double _price;
    private int _size;

    public TickByTickAllLastMessage(int reqId, int mask, long time, double price, int size)
    {
        SetRequestId(reqId);
        SetMask(mask);
        SetTime(time);
        SetPrice(price);
        SetSize(size);

        MessageType = MessageTypes.TickByTickAllLast;
    }

    public int GetRequestId()
    {
        return _requestId;
    }

    public void SetRequestId(int value)
    {
        _requestId = value;
    }

    public int GetMask()
    {
        return _mask;
    }

    public void SetMask(int value)
    {
        _mask = value;
    }

    public long GetTime()
    {
        return _time;
    }

    public void SetTime(long value)
    {
        _time = value;
    }

    public double GetPrice()
    {
        return _price;
    }

    public void SetPrice(double value)
    {
        _price = value;
    }

    public int GetSize()
    {
        return _size;
    }

    public void SetSize(int value)
    {
        _size = value;
    }

    /// <summary>
    /// The text lists the type, request id, mask, time, price and size in that order, each after a
    /// resolved resource string.
    /// </summary>
    public override string ToString()
    {
        return ResourceLoader.ResolveString(1526881094) +
               $"{MessageType}" +
               ResourceLoader.ResolveString(1526877040) +
               $"{GetRequestId()}" +
               ResourceLoader.ResolveString(1526877182) +
               $"{GetMask()}" +
               ResourceLoader.ResolveString(1526877068) +
               $"{GetTime()}" +
               ResourceLoader.ResolveString(1526877086) +
               $"{GetPrice()}" +
               ResourceLoader.ResolveString(1526877097) +
               $"{GetSize()}";
    }
}
