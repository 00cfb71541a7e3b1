/*
 * Shows the connector's orders in a grid whose rows come from an order feed subscription on the
 * given session. It listens for the connector's cancel, register and modify failures; each failure
 * shows a confirmation dialog and logs a warning. When the panel itself is being closed, the view
 * model asks for confirmation if any orders are still active. The grid layout is saved to and
 * restored from OrdersListSettings through the parameter interface. Disposing detaches the
 * connector events and releases the subscription and the logo view model.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using OBVENO.DataFeedsCore;
using ChartPanels;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common;
using Utils.Common.Logging;

[Guid("6ED048B7-8C22-44A7-9CDF-33E46AE88EA0"), ClassFeature]
internal sealed class OrdersListViewModel : DataSourceViewModel<OrderViewModel, Order>, IParameterizedViewModel<OrdersListSettings>, IClosableViewModel
{
    private readonly IDataFeedConnector connector;
    private readonly IDataFeedSession session;
    private readonly IOrderExecutionHandler executionHandler;
    private readonly IDialogService2 dialogService;
    private readonly OrderFeedSubscription subscription;

    public OrdersListViewModel(IDataFeedConnector connector, IDataFeedSession session, IOrderExecutionHandler executionHandler, IDialogService2 dialogService, IConnectorNameProvider connectorNameProvider, MarketDepthGate marketDepthGate)
    {
        if(connector == null) throw new ArgumentNullException(nameof(connector));
        if(session == null) throw new ArgumentNullException(nameof(session));
        if(executionHandler == null) throw new ArgumentNullException(nameof(executionHandler));
        if(dialogService == null) throw new ArgumentNullException(nameof(dialogService));

        this.connector = connector;
        this.session = session;
        this.executionHandler = executionHandler;
        this.dialogService = dialogService;

        ConnectorLogo = new(connectorNameProvider, marketDepthGate);

        // These handlers are detached in Dispose2, so the connector holds a reference to this view
        // model until it is disposed.
        this.connector.OrdersCancelFailed += OnCancelOrderFailed;
        this.connector.OrdersRegisterFailed += OnRegisterOrderFailed;
        this.connector.OrderModifyFailed += Connector_OrdersModifyFailed;

        subscription = new(session, connector);
    }

    public ConnectorLogoViewModel ConnectorLogo { get; }

    public ClosingResponse RequestClose(CloseReason reason)
    {
        // Any other close reason gets a default-constructed response without counting orders.
        if (reason != CloseReason.ClosePanel) return new();

        // Only orders in the Active state count. For example, three active orders give Cancel true
        // and a message built from the count 3, while zero gives Cancel false.
        var workingOrders = connector.Orders.Count(static n => n.State == OrderStates.Active);
        return new()
        {
            Cancel = workingOrders > 0,
            Message = Strings.YouHaveOrders.Put(workingOrders)
        };
    }

    /// <summary>
    /// Cleanup is done in Dispose2, not here.
    /// </summary>
    public void OnClose(CloseReason reason)
    {
    }

    private void OnCancelOrderFailed(string reason, Order order)
    {
        // Only the cancel failure puts the order itself in the dialog title. The others show just
        // a fixed text and the reason.
        dialogService.ShowConfirmation($"{Strings.FailedToCancelOrder} ({order})", reason, true, null);
        LoggerHelper.LogWarn(this, "Order cancel failed {0}, reason: {1}", order, reason);
    }

    private void OnRegisterOrderFailed(string reason, Order order)
    {
        dialogService.ShowConfirmation(Strings.FailedToRegisterOrder, reason, true, null);
        LoggerHelper.LogWarn(this, "Order register failed {0}, reason: {1}", order, reason);
    }

    private void Connector_OrdersModifyFailed(Order request, Order response, string message)
    {
        dialogService.ShowConfirmation(Strings.FailedToModifyOrder, message, true, null);
        LoggerHelper.LogWarn(this, "Order modification failed {0}, reason: {1}", request, message);
    }

    /// <summary>
    /// Restores the grid layout carried by the incoming settings. The source and kind of parameter
    /// are not used.
    /// </summary>
    void IParameterizedViewModel<OrdersListSettings>.ParameterOnChanged(ParameterSource source, OrdersListSettings parameter) =>
        this.RestoreGridControl(parameter.GridLayout);

    /// <summary>
    /// Captures the current grid layout into a new settings object, whatever targets are requested.
    /// </summary>
    OrdersListSettings IParameterizedViewModel<OrdersListSettings>.GetParameter(ParameterTargets targets) => this.SaveGridControl<OrdersListSettings>(static layout => new()
    {
        GridLayout = layout
    });

    protected override IBindableCollection<OrderViewModel, Order> CreateDataSource()
    {
        // Row view models are built per order through ConvertEntity and fed from the order
        // subscription.
        var dataSource = new FactoryCache<OrderViewModel, Order>(ConvertEntity);
        dataSource.Source = subscription;
        return dataSource;
    }

    protected override void Dispose2(bool disposing)
    {
        base.Dispose2(disposing);
        // On the finalizer path only the base cleanup runs. The connector, subscription and logo
        // are touched only when disposing explicitly.
        if(!disposing) return;

        connector.OrdersCancelFailed  -= OnCancelOrderFailed;
        connector.OrdersRegisterFailed -= OnRegisterOrderFailed;
        connector.OrderModifyFailed -= Connector_OrdersModifyFailed;

        subscription.Dispose();
        ConnectorLogo.Dispose();
    }

    private OrderViewModel ConvertEntity(Order order) => new OrderViewModel(executionHandler, session);
}
