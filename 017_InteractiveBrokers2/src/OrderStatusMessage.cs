/*
 * Carries one order status update: order and permanent ids, status text, filled and remaining
 * quantities, average and last fill prices, client id, hold reason and market cap price. The
 * constructor stores each value through its setter and tags the message type. Plain getter and
 * setter pairs expose the fields without checks, so the message stays mutable after construction.
 * ToString flattens it into one comma-separated line.
 */
using BRARIVIA.InteractiveBrokers2;

sealed class  OrderStatusMessage:IbMessage
{
    /// <summary>
    /// These backing fields are read and written only through the Get and Set methods below.
    /// </summary>
    private int _orderId;
    private string _status;
    private double _filled;
    private double _remaining;
    private double _averageFillPrice;
    private int _permId;
    private int _parentId;
    private double _lastFillPrice;
    private int _clientId;
    private string _whyHeld;
    private double _marketCapPrice;

    /// <summary>
    /// Arguments are stored unchanged, so zero and null values reach the getters exactly as given.
    /// </summary>
    public OrderStatusMessage(int orderId, string status, double filled, double remaining, double avgFillPrice, int permId, int parentId, double lastFillPrice
        , int clientId, string whyHeld, double mktCapPrice)
    {
        SetOrderId(orderId);
        SetStatus(status);
        SetFilled(filled);
        SetRemaining(remaining);
        SetAverageFillPrice(avgFillPrice);
        SetPermId(permId);
        SetParentId(parentId);
        SetLastFillPrice(lastFillPrice);
        SetClientId(clientId);
        SetWhyHeld(whyHeld);
        SetMarketCapPrice(mktCapPrice);
        MessageType = MessageTypes.OrderStatus;
    }
    public int GetOrderId()
    {
        return _orderId;
    }
    public void SetOrderId(int value)
    {
        _orderId = value;
    }
    public string GetStatus()
    {
        return _status;
    }
    public void SetStatus(string value)
    {
        _status = value;
    }
    public double GetFilled()
    {
        return _filled;
    }
    public void SetFilled(double value)
    {
        _filled = value;
    }
    public double GetRemaining()
    {
        return _remaining;
    }
    public void SetRemaining(double value)
    {
        _remaining = value;
    }
    public double GetAverageFillPrice()
    {
        return _averageFillPrice;
    }
    public void SetAverageFillPrice(double value)
    {
        _averageFillPrice = value;
    }
    public int GetPermId()
    {
        return _permId;
    }
    public void SetPermId(int value)
    {
        _permId = value;
    }
    public int GetParentId()
    {
        return _parentId;
    }
    public void SetParentId(int value)
    {
        _parentId = value;
    }
    public double GetLastFillPrice()
    {
        return _lastFillPrice;
    }
    public void SetLastFillPrice(double value)
    {
        _lastFillPrice = value;
    }
    public int GetClientId()
    {
        return _clientId;
    }
    public void SetClientId(int value)
    {
        _clientId = value;
    }
    public string GetWhyHeld()
    {
        return _whyHeld;
    }
    public void SetWhyHeld(string value)
    {
        _whyHeld = value;
    }
    public double GetMarketCapPrice()
    {
        return _marketCapPrice;
    }
    public void SetMarketCapPrice(double value)
    {
        _marketCapPrice = value;
    }

    public override string ToString()
    {
        // Parent id is left out of this line. Fields are joined with commas and doubles use the
        // current culture. For order 7 filled 100 at 12.5, the type tag is followed by
        // 7,Filled,100,0,12.5 and so on.
        return $"{MessageType},{GetOrderId()},{GetStatus()},{GetFilled()},{GetRemaining()},{GetAverageFillPrice()},{GetPermId()},{GetLastFillPrice()},{GetClientId()},{GetWhyHeld()},{GetMarketCapPrice()}";
    }
}
