/*
 * Row model that mirrors one MyTrade for display. ApplyModel copies the trade's fields into
 * properties with null-tolerant fallbacks. Each setter raises a property-changed notification only
 * when the new value differs from the stored one.
 */
using System;
using System.Collections.Generic;

using OBVENO.DataFeedsCore;

internal sealed class TradeRow : EditableViewModel<MyTrade>
{
    private string _accountId;
    private string _securityCode;
    private OrderDirections _orderDirection;
    private decimal _volume;
    private decimal _openVolume;
    private decimal _price;
    private DateTime _time;
    private string _id;
    private long _orderExtId;
    private string _orderId;

    /// <summary>
    /// A null trade resets every field: strings become null, amounts 0, the direction its default,
    /// and Time DateTime.MinValue. A trade without Security or Order yields a null SecurityCode or
    /// an OrderExtId of 0.
    /// </summary>
    protected override void ApplyModel(MyTrade value)
    {
        AccountID = value?.AccountID;
        SecurityCode = value?.Security?.Code;
        OrderDirection = value?.OrderDirection ?? default(OrderDirections);
        Volume = value?.Volume ?? 0M;
        OpenVolume = value?.OpenVolume ?? 0M;
        Price = value?.Price ?? 0M;
        Time = value?.Time ?? DateTime.MinValue;
        Id = value?.Id;
        OrderExtId = value?.Order?.ExtId ?? 0;
        OrderId = value?.OrderId;
    }

    public string AccountID
    {
        get => _accountId;
        set
        {
            // The equality check means reapplying an unchanged trade raises no notifications, and
            // null compared with null also counts as equal.
            if (EqualityComparer<string>.Default.Equals(_accountId, value))
                return;

            _accountId = value;
            RaisePropertyChanged(nameof(AccountID));
        }
    }

    public string SecurityCode
    {
        get => _securityCode;
        set
        {
            if (EqualityComparer<string>.Default.Equals(_securityCode, value))
                return;

            _securityCode = value;
            RaisePropertyChanged(nameof(SecurityCode));
        }
    }

    public OrderDirections OrderDirection
    {
        get => _orderDirection;
        set
        {
            if (EqualityComparer<OrderDirections>.Default.Equals(_orderDirection, value))
                return;

            _orderDirection = value;
            RaisePropertyChanged(nameof(OrderDirection));
        }
    }

    public decimal Volume
    {
        get => _volume;
        set
        {
            // Decimal equality compares numeric value, so replacing 1.0 with 1.00 counts as no
            // change and raises nothing.
            if (EqualityComparer<decimal>.Default.Equals(_volume, value))
                return;

            _volume = value;
            RaisePropertyChanged(nameof(Volume));
        }
    }

    public decimal OpenVolume
    {
        get => _openVolume;
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_openVolume, value))
                return;

            _openVolume = value;
            RaisePropertyChanged(nameof(OpenVolume));
        }
    }

    public decimal Price
    {
        get => _price;
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_price, value))
                return;

            _price = value;
            RaisePropertyChanged(nameof(Price));
        }
    }

    public DateTime Time
    {
        get => _time;
        set
        {
            // DateTime equality compares ticks only, so a value differing only in Kind is treated
            // as unchanged.
            if (EqualityComparer<DateTime>.Default.Equals(_time, value))
                return;

            _time = value;
            RaisePropertyChanged(nameof(Time));
        }
    }

    public string Id
    {
        get => _id;
        set
        {
            // Trade identifier copied from the model; a null model leaves it null.
            if (EqualityComparer<string>.Default.Equals(_id, value))
                return;

            _id = value;
            RaisePropertyChanged(nameof(Id));
        }
    }

    public long OrderExtId
    {
        get => _orderExtId;
        set
        {
            // Stays 0 both for a missing order and for an order whose ExtId is 0, so the two cases
            // look the same here.
            if (EqualityComparer<long>.Default.Equals(_orderExtId, value))
                return;

            _orderExtId = value;
            RaisePropertyChanged(nameof(OrderExtId));
        }
    }

    public string OrderId
    {
        get => _orderId;
        set
        {
            if (EqualityComparer<string>.Default.Equals(_orderId, value))
                return;

            _orderId = value;
            RaisePropertyChanged(nameof(OrderId));
        }
    }
}
