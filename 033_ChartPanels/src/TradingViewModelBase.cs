/*
 * Base view model for manual trading on a chart panel: it builds, checks, confirms and routes
 * orders for the current Security and Portfolio through an IOrderExecutionHandler. It also keeps a
 * local cache of active non-market orders, fed by the data feed session's order events. Placement
 * calls pass through CheckTradingAllowed and ArePositionsAvailable, then ValidateOrder, and
 * finally SendOrder, which checks lot size, stamps the route and then either sends the order or
 * holds it for an OCO pair. The cancel helpers filter a snapshot of the cache with private
 * predicates, and derived classes supply the confirmation and price-offset hooks. The constructor
 * subscribes to the session, and Dispose unsubscribes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using BRARIVIA.Attributes;
using BRARIVIA.Controls.SmartDom;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;

internal abstract partial class TradingViewModelBase : BaseLoggerSource, INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Holds the first order placed while OCO mode is on. When a second order arrives, SendOrder
    /// sends both with one shared group id and empties the bag.
    /// </summary>
    private readonly ConcurrentBag<Order> _ocoOrders = new();

    /// <summary>
    /// Local cache of active non-market orders for the current Security. Every read and write
    /// happens under a lock on this list, and callers only ever see copies of it.
    /// </summary>
    private readonly List<Order> _orders = new();
    private readonly ISupportServices _services;
    private readonly IDataFeedSession _connector;
    private readonly IDialogService2 _dialogService;
    /// <summary>
    /// Every send, modify and cancel request goes through this handler, together with TPlusLimit.
    /// </summary>
    private readonly IOrderExecutionHandler _orderSender;

    private bool _isOcoActive;

    /// <summary>
    /// Backing delegates for the NewOrder and OrderChanged events. The event accessors replace them
    /// atomically instead of taking a lock.
    /// </summary>
    private Action<Order> _newOrder;
    private Action<Order> _orderChanged;

    /// <summary>
    /// Rejects any null dependency, then subscribes to the session's order events. Those handlers
    /// stay attached until DisposeCore removes them.
    /// </summary>
    protected TradingViewModelBase(
        [NotNull] ISupportServices services,
        [NotNull] IDataFeedSession connector,
        [NotNull] IOrderExecutionHandler orderSender,
        [NotNull] IDialogService2 dialogService)
    {
        if (services == null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        if (connector == null)
        {
            throw new ArgumentNullException(nameof(connector));
        }

        if (orderSender == null)
        {
            throw new ArgumentNullException(nameof(orderSender));
        }

        if (dialogService == null)
        {
            throw new ArgumentNullException(nameof(dialogService));
        }

        _services = services;
        _connector = connector;
        _orderSender = orderSender;
        _dialogService = dialogService;

        _connector.NewOrders += OnNewOrders;
        _connector.OrderChanged += OnOrderChanged;
    }

    /// <summary>
    /// Each accessor reads the current delegate, builds the combined or reduced delegate, and
    /// publishes it only if the field still holds the value it read. Otherwise it retries, so
    /// concurrent subscribers are not lost. OnNewOrders raises this event once for each incoming
    /// order that matches Security and Portfolio, whatever its state or type.
    /// </summary>
    public event Action<Order> NewOrder
    {
        add
        {
            Action<Order> origin, newValue;

            do
            {
                origin = _newOrder;
                newValue = (Action<Order>)Delegate.Combine(origin, value);
            } while (!ReferenceEquals(Interlocked.CompareExchange(ref _newOrder, newValue, origin), origin));
        }

        remove
        {
            Action<Order> origin, newValue;

            do
            {
                origin = _newOrder;
                newValue = (Action<Order>)Delegate.Remove(origin, value);
            } while (!ReferenceEquals(Interlocked.CompareExchange(ref _newOrder, newValue, origin), origin));
        }
    }


    /// <summary>
    /// Uses the same compare-exchange loop as NewOrder. OnOrderChanged raises it for matching
    /// orders before it updates the cache.
    /// </summary>
    public event Action<Order> OrderChanged
    {
        add
        {
            Action<Order> origin, newValue;

            do
            {
                origin = _orderChanged;
                newValue = (Action<Order>)Delegate.Combine(origin, value);
            } while (!ReferenceEquals(Interlocked.CompareExchange(ref _orderChanged, newValue, origin), origin));
        }

        remove
        {
            Action<Order> origin, newValue;

            do
            {
                origin = _orderChanged;
                newValue = (Action<Order>)Delegate.Remove(origin, value);
            } while (!ReferenceEquals(Interlocked.CompareExchange(ref _orderChanged, newValue, origin), origin));
        }
    }

    public IReadOnlyCollection<Order> OcoOrders => _ocoOrders;

    /// <summary>
    /// Returns a copy taken under the lock, so the cancel helpers can enumerate it while session
    /// events change the list.
    /// </summary>
    public IReadOnlyCollection<Order> Orders
    {
        get
        {
            lock (_orders)
            {
                return _orders.ToArray();
            }
        }
    }

    /// <summary>
    /// When this is null, CheckTradingAllowed refuses placement and asks the user to select an
    /// account.
    /// </summary>
    [CanBeNull]
    public virtual Portfolio Portfolio { [CanBeNull] get; [CanBeNull] set; }

    public virtual Security Security { get; set; }

    public virtual TPlusLimits? TPlusLimit { get; set; }

    /// <summary>
    /// Key that ShowMessage uses to look up the message box service.
    /// </summary>
    public string DialogServiceName { get; protected set; }

    public TimeInForce Tif { get; set; }

    /// <summary>
    /// The side's default quantity. SubmitOrder uses it when volume is null, and OpenOrder uses it
    /// when bySumbolVolume is true.
    /// </summary>
    public decimal SellVolumeValue { get; set; }

    public ChartPanels.Money? SellVolume { get; set; }

    public decimal BuyVolumeValue { get; set; }

    public ChartPanels.Money? BuyVolume { get; set; }

    /// <summary>
    /// Default extended options, copied into an order when SubmitOrder receives none, unless
    /// disableTransactionsFeature clears them.
    /// </summary>
    [CanBeNull]
    public object ExtendedOptions { get; set; }

    /// <summary>
    /// The setter raises PropertyChanged and then OnOcoActiveChanged, and only when the value
    /// actually changes. SendOrder turns it off by itself once an OCO pair has been sent.
    /// </summary>
    public bool IsOcoActive
    {
        get => _isOcoActive;

        set => SetProperty(ref _isOcoActive, value, nameof(IsOcoActive), OnOcoActiveChanged);
    }

    /// <summary>
    /// Copied onto every order in SendOrder, including each order of an OCO pair.
    /// </summary>
    public virtual string Route { get; set; }

    [CanBeNull]
    public CurrencyInfo BaseCurrency { get; set; }

    [CanBeNull]
    public CurrencyInfo QuoteCurrency { get; set; }

    /// <summary>
    /// When true, CheckTradingAllowed blocks new placements. The cancel and modify paths do not
    /// consult it.
    /// </summary>
    public bool Locked { get; set; }

    /// <summary>
    /// If either this hook or IsAutoConfirmEnabled returns true, ConfirmAction succeeds without
    /// showing a dialog.
    /// </summary>
    protected abstract bool ExtConfirmation();

    protected abstract bool IsAutoConfirmEnabled();

    /// <summary>
    /// Number of ticks between the trigger and the limit price when a Stop order is turned into a
    /// StopLimit.
    /// </summary>
    protected abstract int GetPriceOffsetTicks();

    /// <summary>
    /// LimitOrderPriceConverting consults this. True turns a Stop into a StopLimit with an offset
    /// limit price, and false keeps the Stop with a zero price.
    /// </summary>
    protected abstract bool CanConvertToMarket();

    protected abstract void SetTradingEnabled(bool enabled);

    /// <summary>
    /// Gates run in order: trading allowed, positions available, price valid, then price
    /// conversion, order construction, ValidateOrder and SendOrder. The first gate that fails
    /// returns false.
    /// </summary>
    public bool SubmitOrder(OrderDirections direction, OrderTypes type, decimal price, decimal? volume, [CanBeNull] string questionText,
        decimal? triggerPrice, TriggerPriceType? triggerPriceType, [CanBeNull] object extendedOptions,
        bool disableTransactionsFeature, bool ignoreOrdersType)
    {
        if (!CheckTradingAllowed(Portfolio, Strings.CantPlaceOrder))
        {
            return false;
        }

        if (!ArePositionsAvailable())
        {
            return false;
        }

        if (!IsPriceValid(volume))
        {
            return false;
        }

        // Keeps the caller's type, because LimitOrderPriceConverting may rewrite type through ref.
        OrderTypes targetType = type;

        // An explicit triggerPrice skips conversion entirely, leaving type and price unchanged.
        // Otherwise Limit gets trigger 0 and Stop or Market gets trigger equal to price. Example:
        // a Buy Stop at 100 with tick 0.25, offset 4 and conversion allowed becomes a StopLimit
        // with price 101 and trigger 100.
        decimal target = triggerPrice ?? LimitOrderPriceConverting(direction, ref type, ref price);

        // Restores only the type. The converted price stays, so the Stop example above remains a
        // Stop with price 101.
        if (ignoreOrdersType)
        {
            type = targetType;
        }

        // Quantity falls back to the side's default, TriggerPriceType falls back to the enum
        // default, and ExtendedOptions is null when the feature is disabled; otherwise the
        // argument is used, or the property if the argument is null.
        Order order = new()
        {
            Direction = direction,
            Security = Security,
            Type = type,
            Price = price,
            QuantityToFill = volume ?? (direction == OrderDirections.Sell ? SellVolumeValue : BuyVolumeValue),
            Portfolio = Portfolio,
            TriggerPrice = target,
            TimeInForce = Tif,
            TriggerPriceType = triggerPriceType.GetValueOrDefault(),
            ExtendedOptions = disableTransactionsFeature ? null : extendedOptions ?? ExtendedOptions
        };

        // With a non-blank question this only asks for confirmation. Otherwise it runs the
        // lot-size check, which SendOrder repeats in either case.
        if (!ValidateOrder(order, questionText))
        {
            return false;
        }

        SendOrder(order);

        return true;
    }

    /// <summary>
    /// Sends a ready-built order with no confirmation and no price conversion. It only optionally
    /// replaces the quantity with the side's default volume.
    /// </summary>
    public void OpenOrder([NotNull] Order order, bool bySumbolVolume = false)
    {
        if (order == null)
        {
            throw new ArgumentNullException(nameof(order));
        }

        if (!CheckTradingAllowed(order.Portfolio, Strings.CantPlaceOrder))
        {
            return;
        }

        if (!ArePositionsAvailable())
        {
            return;
        }

        if (bySumbolVolume)
        {
            order.QuantityToFill = order.Direction == OrderDirections.Sell
                ? SellVolumeValue
                : BuyVolumeValue;
        }


        SendOrder(order);
    }

    /// <summary>
    /// Asks one confirmation for the whole batch. For each order it clones the order, clears the
    /// Id, sets the quantity to the unfilled remainder and moves the relevant price, then passes
    /// the live order and the clone to OnOrderModified. An exception stops the loop after earlier
    /// orders were already submitted, shows the error and returns false.
    /// </summary>
    public bool ModifyPendingOrders(IList<Order> orders, decimal price)
    {
        // A single order supplies its own question text, while several orders share one generic
        // question that includes the new price.
        string content = orders.Count == 1
            ? orders[0].QuestionForModifyPending(price)
            : Strings.Doyouwanttomodifyorders.Put(price);

        if (!ConfirmAction(content))
        {
            return false;
        }

        try
        {
            Order source = null, target = null;

            foreach (Order order in orders)
            {
                target = order;

                source = target.Clone();

                // The cleared Id and remaining quantity make the clone describe only the part
                // still working.
                source.Id = string.Empty;
                source.QuantityToFill = target.Unfilled;

                // The gap between limit and trigger is kept. Example: trigger 100, price 101, new
                // price 105 gives delta 1, trigger 105 and price 106.
                if (source.Type == OrderTypes.StopLimit)
                {
                    decimal delta = source.Price - source.TriggerPrice;

                    source.TriggerPrice = price;

                    source.Price = source.TriggerPrice + delta;

                    this.LogInfo(
                        $@"Trigger price converting for order/old/new {target.Id}/{target.TriggerPrice}/{source.TriggerPrice}");
                }
                else if (source.Type == OrderTypes.Stop)
                {
                    // A plain Stop only has its trigger moved.
                    source.TriggerPrice = price;

                    this.LogInfo(
                        $@"Trigger price converting for order/old/new {target.Id}/{target.TriggerPrice}/{source.TriggerPrice}");
                }
                else
                {
                    // Any other type, such as Limit, has only its limit price moved.
                    source.Price = price;

                    this.LogInfo(
                        $@"Price price converting for order/old/new {target.Id}/{target.Price}/{source.Price}");
                }

                _orderSender.OnOrderModified(target, source, TPlusLimit);
            }

            return true;
        }
        catch (Exception e)
        {
            this.LogError("Cant modify orders!", e, true);

            ShowMessage(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

            return false;
        }
    }

    /// <summary>
    /// Modifies one order with no confirmation. Errors are shown to the user but not logged.
    /// </summary>
    public void ModifyOrder([NotNull] Order target, [NotNull] Order source)
    {
        if (target == null)
        {
            throw new ArgumentNullException(nameof(target));
        }

        if (source == null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        try
        {
            ModifyOrderInternal(target, source);
        }
        catch (Exception e)
        {
            ShowMessage(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Cancels exactly the given orders after one confirmation, with no filtering by state,
    /// portfolio or security.
    /// </summary>
    public bool CancelOrders(IList<Order> orders)
    {
        string content = orders.Count == 1
            ? orders[0].QuestionForCancelPending()
            : Strings.Doyouwanttocancelorders;

        if (!ConfirmAction(content))
        {
            return false;
        }

        foreach (Order o in orders)
        {
            this.LogInfo("Cancel order for order: {0}", o.Id);

            _orderSender.OnOrderCanceled(o, TPlusLimit);
        }

        return true;
    }

    /// <summary>
    /// Cancels one order immediately, with no confirmation.
    /// </summary>
    public void CancelOrder([NotNull] Order order)
    {
        if (order == null)
        {
            throw new ArgumentNullException(nameof(order));
        }

        this.LogInfo("Cancel order for order: {0}", order.Id);

        _orderSender.OnOrderCanceled(order, TPlusLimit);
    }

    /// <summary>
    /// Sends a market order on the opposite side for twice the absolute volume. Example: long 3
    /// sells 6 and ends short 3. A volume of 0 gives a Buy of 0.
    /// </summary>
    public bool ReversePosition(Position position)
    {
        try
        {
            if (!ArePositionsAvailable())
            {
                return false;
            }

            OrderDirections direction = position.Volume > 0 ? OrderDirections.Sell : OrderDirections.Buy;
            decimal volume = Math.Abs(position.Volume) * 2;

            // Passing a question makes ValidateOrder ask for confirmation instead of checking lot
            // size.
            SubmitOrder(direction, OrderTypes.Market, 0m, volume, Strings.ReversePositionQuestion, null, null, null, false, false);

            return true;
        }
        catch (Exception e)
        {
            this.LogError("Cant reverse position!", e, true);

            return false;
        }
    }

    /// <summary>
    /// Conditions are evaluated left to right and the first failure returns false. The position is
    /// closed directly through the session, not through the order sender.
    /// </summary>
    public bool ClosePosition2(Position position)
    {
        try
        {
            if (!CheckTradingAllowed(Portfolio, Strings.ClosePositionTitle) ||
                !ArePositionsAvailable() ||
                !ConfirmAction(Strings.ClosePositionQuestion) ||
                position == null)
            {
                return false;
            }

            this.LogInfo("Closing position {0}.", position);

            _connector.ClosePosition(position);

            return true;
        }
        catch (Exception e)
        {
            this.LogError("Cant close position!", e, true);

            return false;
        }
    }

    /// <summary>
    /// Cancels active orders for the current Portfolio and Security. FlattenPosition passes false
    /// because it has already asked the user.
    /// </summary>
    public bool CancelAllOrders(bool showConfirmation)
    {
        try
        {
            if (showConfirmation && !ConfirmAction(Strings.CancelAllOrdersQuestion))
            {
                return false;
            }

            Order[] filter = Orders.Where(IsAvailableForCancellation).ToArray();

            for (int i = 0; i < filter.Length; i++)
            {
                Order order = filter[i];

                _orderSender.OnOrderCanceled(order, TPlusLimit);
            }

            return true;
        }
        catch (Exception e)
        {
            this.LogError("Cant cancel all orders!", e, true);

            return false;
        }
    }

    /// <summary>
    /// Uses one confirmation for both steps. It cancels all matching orders, ignoring
    /// CancelAllOrders' result, then closes the position through the session. A null position is
    /// only logged and still returns true.
    /// </summary>
    public bool FlattenPosition(Position position)
    {
        if (!CheckTradingAllowed(Portfolio, Strings.Flatten) ||
            !ArePositionsAvailable() ||
            !ConfirmAction(Strings.QuestionFlattenAll))
        {
            return false;
        }

        try
        {
            CancelAllOrders(false);

            if (position != null)
            {
                _connector.ClosePosition(position);
            }
            else
            {
                this.LogInfo(@"Position for flatten is NULL");
            }

            return true;
        }
        catch (Exception e)
        {
            this.LogError("Cant flatten position!", e, true);

            return false;
        }
    }

    /// <summary>
    /// Market buy at the default buy volume. With no question, ValidateOrder runs the lot-size
    /// check. Market type with price 0 leaves conversion with trigger 0.
    /// </summary>
    public bool BuyMarket()
    {
        OrderDirections direction = OrderDirections.Buy;

        OrderTypes orderType = OrderTypes.Market;

        decimal price = default;

        decimal? triggerprice = null;

        string disablequestion = null;

        decimal? volume = null;

        return SubmitOrder(direction, orderType, price, volume, disablequestion, triggerprice, null, null, false, false);
    }

    /// <summary>
    /// Mirror of BuyMarket on the sell side, using SellVolumeValue.
    /// </summary>
    public bool SellMarket()
    {
        OrderDirections direction = OrderDirections.Sell;

        OrderTypes orderType = OrderTypes.Market;

        decimal price = default;

        decimal? triggerprice = null;

        string disablequestion = null;

        decimal? volume = null;

        return SubmitOrder(direction, orderType, price, volume, disablequestion, triggerprice, null, null, false, false);
    }

    /// <summary>
    /// Places a buy Limit at the given price with the default buy volume, giving trigger 0. A zero
    /// price is rejected before any gate runs.
    /// </summary>
    public bool BuyByVolume(decimal trigger)
    {
        if (trigger == decimal.Zero)
        {
            return false;
        }

        this.LogInfo(@"Stop buy");

        return SubmitOrder(OrderDirections.Buy, OrderTypes.Limit, trigger, null, null, null, null, null, false, false);
    }

    /// <summary>
    /// Places a sell Limit at the given price. Zero is rejected.
    /// </summary>
    public bool SellByVolume(decimal trigger)
    {
        if (trigger == decimal.Zero)
        {
            return false;
        }

        this.LogInfo(@"Stop sell");

        return SubmitOrder(OrderDirections.Sell, OrderTypes.Limit, trigger, null, null, null, null, null, false, false);
    }

    /// <summary>
    /// Same placement as BuyByVolume, differing only in the log text.
    /// </summary>
    public bool BuyByQuantity(decimal trigger)
    {
        if (trigger == decimal.Zero)
        {
            return false;
        }

        this.LogInfo(@"Take buy");

        return SubmitOrder(OrderDirections.Buy, OrderTypes.Limit, trigger, null, null, null, null, null, false, false);
    }

    /// <summary>
    /// Same placement as SellByVolume, differing only in the log text.
    /// </summary>
    public bool SellByQuantity(decimal trigger)
    {
        if (trigger == decimal.Zero)
        {
            return false;
        }

        this.LogInfo(@"Take sell");

        return SubmitOrder(OrderDirections.Sell, OrderTypes.Limit, trigger, null, null, null, null, null, false, false);
    }

    /// <summary>
    /// Cancels active buy orders for the current Portfolio and Security after confirmation.
    /// </summary>
    public bool CancelBidOrders()
    {
        try
        {
            if (!ConfirmAction(Strings.QuestionCancelBid))
            {
                return false;
            }

            Order[] filter = Orders.Where(OrderBidAvailable).ToArray();

            for (int i = 0; i < filter.Length; i++)
            {
                Order order = filter[i];

                _orderSender.OnOrderCanceled(order, TPlusLimit);
            }

            return true;
        }
        catch (Exception e)
        {
            this.LogError("Cant cancel bid orders!", e, true);

            return false;
        }
    }

    /// <summary>
    /// Cancels active sell orders for the current Portfolio and Security after confirmation.
    /// </summary>
    public bool CancelAskOrders()
    {
        try
        {
            if (!ConfirmAction(Strings.QuestionCancelAsk))
            {
                return false;
            }

            Order[] filter = Orders.Where(OrderAskAvailable).ToArray();

            for (int i = 0; i < filter.Length; i++)
            {
                Order order = filter[i];

                _orderSender.OnOrderCanceled(order, TPlusLimit);
            }

            return true;
        }
        catch (Exception e)
        {
            this.LogError("Cant cancel orders!", e, true);

            return false;
        }
    }

    /// <summary>
    /// Rebuilds the cache from the session's full order list under the lock, keeping active
    /// non-market orders for Security. The notification runs outside the lock with the new
    /// contents.
    /// </summary>
    public void RefreshOrders()
    {
        Order[] avaliable;

        lock (_orders)
        {
            _orders.Clear();

            avaliable = _connector.Orders.Where(OrderAvailable).ToArray();

            _orders.AddRange(avaliable);
        }

        OnOrdersChanged(avaliable);
    }

    /// <summary>
    /// Clears the buffer and notifies before flipping the flag, so switching in either direction
    /// starts with an empty buffer.
    /// </summary>
    public void ToggleOcoMode()
    {
        UpdateOcoOrders();
        OnOcoStateUpdated();

        IsOcoActive = !IsOcoActive;
    }

    /// <summary>
    /// Checks run in order: external confirmation, then auto-confirm, then a Yes/No dialog whose
    /// answer is logged. Any exception is logged and counts as No.
    /// </summary>
    public bool ConfirmAction(string question)
    {
        try
        {
            if (ExtConfirmation())
            {
                return true;
            }

            if (IsAutoConfirmEnabled())
            {
                return true;
            }

            MessageBoxResult result = ShowMessage(question, Strings.Areyousure, MessageBoxButton.YesNo, MessageBoxImage.Question);

            this.LogInfo("{0}{1}{2}", question, Environment.NewLine, result);

            return result == MessageBoxResult.Yes;
        }
        catch (Exception e)
        {
            this.LogError("Cant get confirmation!", e, true);
        }

        return false;
    }

    protected virtual bool ValidateOrder(Order order, [CanBeNull] string question)
    {
        if (!question.IsNullOrWhiteSpace())
        {
            return ConfirmAction(question);
        }

        return CheckVolumeStep(order);
    }

    protected virtual bool IsPriceValid(decimal? volume) => true;

    protected virtual bool ArePositionsAvailable() => true;

    /// <summary>
    /// Resolves the message box service by DialogServiceName on every call.
    /// </summary>
    protected MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
    {
        return _services.ServiceContainer.GetService<IMessageBoxService>(DialogServiceName).Show(text, caption, button, icon);
    }

    /// <summary>
    /// Receives a full snapshot of the cache after OnNewOrders, OnOrderChanged or RefreshOrders. It
    /// is always called outside the lock.
    /// </summary>
    protected virtual void OnOrdersChanged(IList<Order> newOrders)
    {
    }

    /// <summary>
    /// Three gates in order: Locked, a missing Portfolio, then the session's permission check for
    /// that portfolio. Each failure shows a message and returns false.
    /// </summary>
    protected virtual bool CheckTradingAllowed([CanBeNull] Portfolio portfolio, string title)
    {
        if (Locked)
        {
            this.LogInfo("Cant place manual order because trading is locked now");

            _dialogService.ShowConfirmation(title, Strings.TradingIsLockedMessage, false, null);

            return false;
        }

        if (Portfolio is null)
        {
            this.LogWarn(Strings.SelectTradingAccount);

            _dialogService.ShowConfirmation(
                title,
                Strings.SelectTradingAccount,
                false,
                null);

            return false;
        }

        if (!_connector.IsOrderCreationAvailable(Portfolio))
        {
            ShowMessage(Strings.LicenseNotSupportTrading, Strings.PermissionErrorTitle,
                        MessageBoxButton.OK, MessageBoxImage.Error);

            return false;
        }

        return true;
    }

    /// <summary>
    /// The lot-size check may round the quantity after a prompt, or return false on Cancel. The
    /// route is stamped next, and the order is then either handled in OCO mode or sent directly.
    /// </summary>
    protected bool SendOrder(Order order)
    {
        if (!CheckVolumeStep(order))
        {
            return false;
        }

        order.Route = Route;

        if (IsOcoActive)
        {
            // The buffered orders plus this one; a length of 2 means one order was already
            // waiting.
            Order[] orders = _ocoOrders.ToArray().Concat(new[] { order }).ToArray();

            if (orders.Length == 2)
            {
                // Clearing the flag before the recursive SendOrder calls makes them go straight to
                // OnOrderSent instead of buffering again. Each call repeats the lot-size check and
                // route stamp.
                IsOcoActive = false;

                // Both orders share this local timestamp, down to microseconds, as their OCO
                // group.
                string oco = DateTime.Now.ToString(@"yyyy MM dd HH mm ss ffffff");

                foreach (Order o in orders)
                {
                    o.OCOGroup = oco;

                    SendOrder(o);
                }

                UpdateOcoOrders();
            }
            else
            {
                _ocoOrders.Add(order);
            }

            // Runs after either buffering the first order or sending the pair.
            OnOcoStateUpdated();

            return true;
        }

        _orderSender.OnOrderSent(order, TPlusLimit);

        return true;
    }

    protected virtual void OnOcoActiveChanged()
    {
    }

    protected virtual void OnOcoStateUpdated()
    {
    }

    /// <summary>
    /// Cancels active Limit orders for the current Portfolio and Security after confirmation.
    /// </summary>
    public bool CancelLimitOrders()
    {
        try
        {
            if (!ConfirmAction(Strings.QuestionCancelLimitOrders))
            {
                return false;
            }

            Order[] filter = Orders.Where(IsLimitOrder).ToArray();

            for (int i = 0; i < filter.Length; i++)
            {
                Order order = filter[i];

                _orderSender.OnOrderCanceled(order, TPlusLimit);
            }

            return true;
        }
        catch (Exception e)
        {
            this.LogError("Cant cancel orders!", e, true);

            return false;
        }
    }

    /// <summary>
    /// Cancels active Stop and StopLimit orders for the current Portfolio and Security after
    /// confirmation.
    /// </summary>
    public bool CancelStopOrders()
    {
        try
        {
            if (!ConfirmAction(Strings.QuestionCancelStopOrders))
            {
                return false;
            }

            Order[] filter = Orders.Where(IsStopOrder).ToArray();

            for (int i = 0; i < filter.Length; i++)
            {
                Order order = filter[i];

                _orderSender.OnOrderCanceled(order, TPlusLimit);
            }

            return true;
        }
        catch (Exception e)
        {
            this.LogError("Cant cancel orders!", e, true);

            return false;
        }
    }

    /// <summary>
    /// Returns the trigger price and may rewrite type and price. A sell Stop at 100 with tick 0.25
    /// and offset 4 becomes a StopLimit at 99. If conversion is not allowed, it stays a Stop with
    /// price 0 and trigger 100.
    /// </summary>
    private decimal LimitOrderPriceConverting(OrderDirections direction, ref OrderTypes type, ref decimal price)
    {
        decimal target = price;

        if (type == OrderTypes.Stop)
        {
            if (CanConvertToMarket())
            {
                type = OrderTypes.StopLimit;

                price = direction == OrderDirections.Buy
                    ? target + GetPriceOffsetTicks() * Security.TickSize
                    : target - GetPriceOffsetTicks() * Security.TickSize;
            }
            else
            {
                price = decimal.Zero;
            }
        }

        return type == OrderTypes.Limit ? decimal.Zero : target;
    }

    /// <summary>
    /// Materializes the batch once and raises NewOrder for every order matching Security and
    /// Portfolio. Under the lock it then appends active non-market orders for Security that are not
    /// cached yet. A throwing subscriber or filter lands in the catch, and the cache is not
    /// updated.
    /// </summary>
    private void OnNewOrders(IEnumerable<Order> orders)
    {
        try
        {
            Order[] actual = orders.ToArray();

            Order[] eventNewOrders = actual.Where(IsAvailableOrder).ToArray();

            foreach (Order order in eventNewOrders)
            {
                _newOrder?.Invoke(order);
            }

            lock (_orders)
            {
                Order[] appends = actual
                                  .Where(OrderAvailable)
                                  .Where(o => !_orders.Contains(o))
                                  .ToArray();

                _orders.AddRange(appends);

                // The variable is reused for the whole cache snapshot, so subscribers are notified
                // whenever the cache is non-empty, even if nothing was appended.
                eventNewOrders = _orders.ToArray();
            }

            if (eventNewOrders.Length != 0)
            {
                OnOrdersChanged(eventNewOrders);
            }
        }
        catch (Exception e)
        {
            this.LogError("Cant process new orders!", e, true);
        }
    }

    /// <summary>
    /// Ignores orders for another Security or Portfolio and raises OrderChanged for the rest.
    /// Failed and Done orders are removed if cached, and active non-market orders are added if
    /// missing. Subscribers are notified only when the cache changed, outside the lock.
    /// </summary>
    private void OnOrderChanged(Order order)
    {
        //filter by our _portfolio
        if (order.Security != Security || order.Portfolio != Portfolio)
        {
            return;
        }

        _orderChanged?.Invoke(order);

        List<Order> orders = null;

        switch (order.State)
        {
            case OrderStates.Failed:
            case OrderStates.Done:

                lock (_orders)
                {
                    if (!_orders.Contains(order))
                    {
                        return;
                    }

                    _orders.Remove(order);

                    orders = _orders.ToList();
                }

                break;

            case OrderStates.Active:

                if (order.Type == OrderTypes.Market)
                {
                    return;
                }

                lock (_orders)
                {
                    if (_orders.Contains(order))
                    {
                        return;
                    }

                    _orders.Add(order);

                    orders = _orders.ToList();
                }

                break;
        }

        if (orders is not null)
        {
            OnOrdersChanged(orders);
        }
    }

    /// <summary>
    /// Empties the bag by taking items until none remain.
    /// </summary>
    private void UpdateOcoOrders()
    {
        while (!_ocoOrders.IsEmpty)
        {
            _ocoOrders.TryTake(out _);
        }
    }

    private void ModifyOrderInternal(Order target, Order source)
    {
        _orderSender.OnOrderModified(target, source, TPlusLimit);
    }

    /// <summary>
    /// Assigns the value, raises PropertyChanged and runs the callback only when the value differs
    /// from the current one according to Equals.
    /// </summary>
    private void SetProperty<TProperty>(ref TProperty field, TProperty value, string name, Action changed)
    {
        if (Equals(field, value))
        {
            return;
        }

        field = value;

        OnPropertyChanged(name);

        changed?.Invoke();
    }

    /// <summary>
    /// Only Forex and Option securities with a LotSize other than 1 are checked. When the quantity
    /// is not a multiple of the lot, the user picks Yes to round it, No to keep it or Cancel to
    /// reject the order. Max keeps the proposed quantity at one lot or more.
    /// </summary>
    private bool CheckVolumeStep(Order order)
    {
        if (Security is null || Security.LotSize == 1)
        {
            return true;
        }

        if (Security.Type != SecType.Forex && Security.Type != SecType.Option)
        {
            return true;
        }

        if (order.QuantityToFill % order.Security.LotSize == 0)
        {
            return true;
        }

        decimal current = order.QuantityToFill;

        decimal needed = Math.Max(current.RoundDown(order.Security.LotSize), order.Security.LotSize);

        var result = ShowMessage(Strings.NeedToRoundVolumeQuestion.Put(
                                                                       order.Security.SecurityId, order.Security.LotSize.Normalize(), needed.Normalize()),
                                 Strings.CantPlaceOrder, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

        switch (result)
        {
            case MessageBoxResult.Cancel:

                return false;

            case MessageBoxResult.Yes:

                this.LogWarn("Round volume for placing order: {0} -> {1}", current, needed);

                order.QuantityToFill = needed;

                return true;

            case MessageBoxResult.No:

                return true;

            default:

                // Any answer other than Yes, No or Cancel throws.
                throw new ArgumentOutOfRangeException(nameof(result), result, null);
        }
    }

    /// <summary>
    /// Active orders for the current Portfolio and Security.
    /// </summary>
    private bool IsAvailableForCancellation(Order o) => o.Portfolio == Portfolio
                                                        && o.State == OrderStates.Active
                                                        && o.Security == Security;

    private bool OrderBidAvailable(Order o) => o.Direction == OrderDirections.Buy
                                               && o.Portfolio == Portfolio
                                               && o.State == OrderStates.Active
                                               && o.Security == Security;

    private bool OrderAskAvailable(Order o) => o.Direction == OrderDirections.Sell
                                               && o.Portfolio == Portfolio
                                               && o.State == OrderStates.Active
                                               && o.Security == Security;

    /// <summary>
    /// Decides what enters the cache: the current Security, active state and any type except
    /// Market, with no Portfolio check.
    /// </summary>
    private bool OrderAvailable(Order o) => o.Security == Security
                                            && o.State == OrderStates.Active
                                            && o.Type != OrderTypes.Market;

    private bool IsLimitOrder(Order o) => o.Portfolio == Portfolio
                                          && o.Security == Security
                                          && o.Type == OrderTypes.Limit
                                          && o.State == OrderStates.Active;

    private bool IsStopOrder(Order o) => o.Portfolio == Portfolio
                                         && o.Security == Security
                                         && (o.Type == OrderTypes.Stop || o.Type == OrderTypes.StopLimit)
                                         && o.State == OrderStates.Active;

    /// <summary>
    /// Used for raising NewOrder: matches on Security and Portfolio only, in any state and of any
    /// type.
    /// </summary>
    private bool IsAvailableOrder(Order o) => o.Security == Security && o.Portfolio == Portfolio;


    #region IDisposable

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    /// <summary>
    /// Removes the session handlers added in the constructor. Overrides should call this base so
    /// those handlers are still detached.
    /// </summary>
    protected virtual void DisposeCore(bool disposing)
    {
        _connector.NewOrders -= OnNewOrders;
        _connector.OrderChanged -= OnOrderChanged;
    }

    /// <summary>
    /// Runs DisposeCore and suppresses finalization.
    /// </summary>
    public void Dispose()
    {
        DisposeCore(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
