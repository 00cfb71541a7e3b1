/*
 * Holds one trade message with id, symbol, price, timestamp and quantity, each behind a plain
 * getter and setter that does no validation.
 */
using System;
using BRARIVIA.Bitmex.SystemMessages;

sealed class TradeMessage : BaseResponse
{
    /// <summary>
    /// Every instance passes MessageChannelTypes.MyTrade to the base constructor, so the channel
    /// type is fixed and does not depend on the data set later.
    /// </summary>
    public TradeMessage() : base(MessageChannelTypes.MyTrade) { }
    private long _id;
    private string _symbol;
    /// <summary>
    /// Price and quantity are decimal, so exact decimal digits are kept rather than binary
    /// floating-point approximations.
    /// </summary>
    private decimal _price;
    private DateTime _timestamp;
    private decimal _quantity;

    public long GetId()
    {
        return _id;
    }

    public void SetId(long value)
    {
        _id = value;
    }

    public string GetSymbol()
    {
        return _symbol;
    }

    public void SetSymbol(string value)
    {
        _symbol = value;
    }

    public decimal GetPrice()
    {
        return _price;
    }

    public void SetPrice(decimal value)
    {
        _price = value;
    }

    public DateTime GetTimestamp()
    {
        return _timestamp;
    }

    public void SetTimestamp(DateTime value)
    {
        _timestamp = value;
    }

    public decimal GetQuantity()
    {
        return _quantity;
    }

    public void SetQuantity(decimal value)
    {
        _quantity = value;
    }
}
