/*
 * Wraps an Order as a bindable view model. ApplyModel copies the order's fields into
 * change-notifying properties, and a lazily created cancel command hands the underlying order to
 * the execution handler. Each setter raises PropertyChanged only when the value actually changes,
 * so reapplying an unchanged order fires no notifications. Cancellation is allowed only for active
 * orders with a nonzero quantity to fill. When the session has an instrument feed subscribed to
 * the order's security, that feed's T+ limit travels with the cancel request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;

[ClassFeature]
internal sealed class OrderViewModel : EditableViewModel<Order>
{
    /// <summary>
    /// Receives cancel requests; the view model does not cancel orders itself.
    /// </summary>
    private readonly IOrderExecutionHandler _orderHandler;

    /// <summary>
    /// Used only to find the instrument feed subscribed to the order's security when cancelling.
    /// </summary>
    private readonly IDataFeedSession _session;

    [FieldDescription]
    private string _id;

    [FieldDescription]
    private long _externalId;

    [FieldDescription]
    private string _accountId;

    [FieldDescription]
    private string _securityCode;

    [FieldDescription]
    private OrderStates _state;

    /// <summary>
    /// Part of the cancel rule: a zero here disables the cancel command.
    /// </summary>
    [FieldDescription]
    private decimal _quantityToFill;

    [FieldDescription]
    private OrderDirections _direction;

    [FieldDescription]
    private OrderTypes _type;

    [FieldDescription]
    private decimal _price;

    [FieldDescription]
    private decimal _triggerPrice;

    [FieldDescription]
    private decimal _unfilled;

    [FieldDescription]
    private DateTime _time;

    [FieldDescription]
    private string _ocoGroup;

    [FieldDescription]
    private string _comment;

    private DelegateCommand _cancelOrderCommand;

    public string Id
    {
        get
        {
            return _id;
        }
        set
        {
            // The equality guard keeps redundant PropertyChanged events from reaching bindings.
            // The same pattern repeats in every setter below, each raising its own property name.
            if (!EqualityComparer<string>.Default.Equals(_id, value))
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
    }

    public long ExtId
    {
        get
        {
            return _externalId;
        }
        set
        {
            if (!EqualityComparer<long>.Default.Equals(_externalId, value))
            {
                _externalId = value;
                RaisePropertyChanged("ExtId");
            }
        }
    }

    public string AccountID
    {
        get
        {
            return _accountId;
        }
        set
        {
            if (!EqualityComparer<string>.Default.Equals(_accountId, value))
            {
                _accountId = value;
                RaisePropertyChanged("AccountID");
            }
        }
    }

    public string Code
    {
        get
        {
            return _securityCode;
        }
        set
        {
            if (!EqualityComparer<string>.Default.Equals(_securityCode, value))
            {
                _securityCode = value;
                RaisePropertyChanged("Code");
            }
        }
    }

    public OrderStates State
    {
        get
        {
            return _state;
        }
        set
        {
            if (!EqualityComparer<OrderStates>.Default.Equals(_state, value))
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }
    }

    public decimal QuantityToFill
    {
        get
        {
            return _quantityToFill;
        }
        set
        {
            if (!EqualityComparer<decimal>.Default.Equals(_quantityToFill, value))
            {
                _quantityToFill = value;
                RaisePropertyChanged("QuantityToFill");
            }
        }
    }

    public OrderDirections Direction
    {
        get
        {
            return _direction;
        }
        set
        {
            if (!EqualityComparer<OrderDirections>.Default.Equals(_direction, value))
            {
                _direction = value;
                RaisePropertyChanged("Direction");
            }
        }
    }

    public OrderTypes Type
    {
        get
        {
            return _type;
        }
        set
        {
            if (!EqualityComparer<OrderTypes>.Default.Equals(_type, value))
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }
    }

    public decimal Price
    {
        get
        {
            return _price;
        }
        set
        {
            if (!EqualityComparer<decimal>.Default.Equals(_price, value))
            {
                _price = value;
                RaisePropertyChanged("Price");
            }
        }
    }

    public decimal TriggerPrice
    {
        get
        {
            return _triggerPrice;
        }
        set
        {
            if (!EqualityComparer<decimal>.Default.Equals(_triggerPrice, value))
            {
                _triggerPrice = value;
                RaisePropertyChanged("TriggerPrice");
            }
        }
    }

    public decimal Unfilled
    {
        get
        {
            return _unfilled;
        }
        set
        {
            if (!EqualityComparer<decimal>.Default.Equals(_unfilled, value))
            {
                _unfilled = value;
                RaisePropertyChanged("Unfilled");
            }
        }
    }

    public DateTime Time
    {
        get
        {
            return _time;
        }
        set
        {
            if (!EqualityComparer<DateTime>.Default.Equals(_time, value))
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }
    }

    public string OCOGroup
    {
        get
        {
            return _ocoGroup;
        }
        set
        {
            if (!EqualityComparer<string>.Default.Equals(_ocoGroup, value))
            {
                _ocoGroup = value;
                RaisePropertyChanged("OCOGroup");
            }
        }
    }

    public string Comment
    {
        get
        {
            return _comment;
        }
        set
        {
            if (!EqualityComparer<string>.Default.Equals(_comment, value))
            {
                _comment = value;
                RaisePropertyChanged("Comment");
            }
        }
    }

    public DelegateCommand CancelOrderCommand
    {
        get
        {
            if (_cancelOrderCommand == null)
            {
                // Built on first access and reused, so every binding shares one command whose
                // can-execute test is CanCancelOrder.
                DelegateCommand cancelOrderCommand = new DelegateCommand(CancelOrder, CanCancelOrder, true);

                _cancelOrderCommand = cancelOrderCommand;
            }
            return _cancelOrderCommand;
        }
    }

    public OrderViewModel(IOrderExecutionHandler orderHandler, IDataFeedSession session)
    {
        if (orderHandler == null)
        {
            throw new ArgumentNullException("viewModel");
        }
        if (session == null)
        {
            throw new ArgumentNullException("orderService");
        }
        _orderHandler = orderHandler;
        _session = session;
    }

    protected override void ApplyModel(Order model)
    {
        // A null model resets every property to its default, so no values from a previously
        // applied order remain.
        Id = model?.Id;
        AccountID = model?.AccountID;
        // Code is null when either the order or its security is missing.
        Code = model?.Security?.Code;
        ExtId = (model?.ExtId ?? 0);
        State = (model?.State ?? default(OrderStates));
        QuantityToFill = (model?.QuantityToFill ?? default(decimal));
        Direction = (model?.Direction ?? default(OrderDirections));
        // Type falls back to OrderTypes.Unknown rather than the enum's default value, unlike the
        // other enum properties.
        Type = (model?.Type ?? OrderTypes.Unknown);
        Price = (model?.Price ?? default(decimal));
        TriggerPrice = (model?.TriggerPrice ?? default(decimal));
        Unfilled = (model?.Unfilled ?? default(decimal));
        Time = (model?.Time ?? default(DateTime));
        OCOGroup = model?.OCOGroup;
        Comment = model?.Comment;
    }

    private bool CanCancelOrder()
    {
        // Reads the view-model copies, not the model, so the result reflects the last ApplyModel.
        // For example, State Active with QuantityToFill 0 gives false.
        if (State == OrderStates.Active && QuantityToFill != default(decimal))
        {
            return true;
        }
        return false;
    }

    [MethodOptions(Category = "CanCancelOrder")]
    private void CancelOrder()
    {
        TPlusLimits? tPLimit;
        // Takes the first subscriber registered for the order's security. If the lookup yields
        // null, or the first subscriber is not an InstrumentFeed, no T+ limit is sent.
        if (((IDataFeedHost)_session).GetSubscribersBySecurity().TryGetValue(base.Model?.Security)?.FirstOrDefault() is InstrumentFeed instrumentFeed)
        {
            tPLimit = instrumentFeed.TPlusLimit;
        }
        else
        {
            tPLimit = default(TPlusLimits?);
        }
        TPlusLimits? tplimits = tPLimit;
        // Passes the model order itself, not the view-model copies, so the handler acts on the
        // order object.
        _orderHandler.OnOrderCanceled(base.Model, tplimits);
    }
}
