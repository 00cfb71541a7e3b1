using OBVENO.DataFeedsCore;

/// <summary>
/// The DOM's trading manager: order placing for one SmartDomViewModel, with its trading settings
/// deciding one-click mode and the stop-limit conversion.
/// </summary>
internal sealed class OneClickOrderPanel : TradingViewModelBase
{
    private readonly SmartDomSettingsViewModel settings;

    public OneClickOrderPanel(SmartDomViewModel viewModel, IDataFeedSession session, SmartDomSettingsViewModel settings,
        IOrderExecutionHandler orderSender, IDialogService2 dialogService)
        : base(viewModel, session, orderSender, dialogService)
    {
        this.settings = settings;
    }

    /// <summary>
    /// One click mode
    /// </summary>
    protected override bool ExtConfirmation() => settings.OneClickMode;

    protected override bool IsAutoConfirmEnabled() => false;

    protected override int GetPriceOffsetTicks() => settings.StopLimitSlippage;

    protected override bool CanConvertToMarket() => settings.IsStopLimit;

    protected override void SetTradingEnabled(bool enabled) => settings.OneClickMode = enabled;

    /// <summary>
    /// Places the order the DOM's order form describes. A stop-limit sends the limit price with the
    /// stop as its trigger; a missing price sends nothing.
    /// </summary>
    public bool TryPlaceOrder(OrderTypes type, OrderDirections direction, decimal? stopPrice, decimal? limitPrice)
    {
        switch (type)
        {
            case OrderTypes.Limit when limitPrice.HasValue:
                return SubmitOrder(direction, type, limitPrice.Value, null, null, null, null, null, false, false);

            case OrderTypes.Stop when stopPrice.HasValue:
                return SubmitOrder(direction, type, stopPrice.Value, null, null, null, null, null, false, false);

            case OrderTypes.StopLimit when stopPrice.HasValue && limitPrice.HasValue:
                return SubmitOrder(direction, type, limitPrice.Value, null, null, stopPrice, null, null, false, true);

            default:
                return false;
        }
    }
}
