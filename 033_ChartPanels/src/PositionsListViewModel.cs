/*
 * Backs a docking panel that lists positions. Each Position from a PositionEventRelay over the
 * connector and session is shown as a PositionViewModel row, and three commands act on a row. The
 * panel title is rebuilt by GetDisplayTitle when the UI culture or the Name in CommonSettings
 * changes. ParameterOnChanged restores the settings and grid layout, and GetParameter saves them.
 * Changing a position opens a dialog and sends the size difference to the session as a completed
 * trade; average-price changes go through the session's ISupportChangePosition, and margin changes
 * through a margin dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using OBVENO.DataFeedsCore;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common;
using Utils.Xaml.Localization;
using LocalizationProvider = Utils.Xaml.Localization.LocalizationProvider;

/// <summary>
/// 仓位列表视图模型。
/// </summary>
[Guid("09D45030-A4E9-42CD-9B64-E02BFA6FC1C4")]
[ClassFeature]
internal sealed class PositionsListViewModel : DataSourceViewModel<PositionViewModel, Position>, IParameterizedViewModel<PositionsListSettings>, IWithDisplayTitle
{
	/// <summary>
	/// The session feeds the relay and is given to every row view model. The commands also cast it
	/// to ITradeHandler and ISupportChangePosition, so it must implement both for those commands to
	/// work.
	/// </summary>
	private readonly IDataFeedSession _orderManager;
	private readonly IProductInfo _productInfo;
	private readonly IOrderExecutionHandler _orderExecutionHandler;
	private readonly LocalizationProvider _localizationProvider;
	private readonly PositionEventRelay _positionSourceAdapter;

	[FieldDescription]
	private string _displayTitle;

	private readonly PositionsSettingsViewModel _commonSettings;

	private readonly PanelViewModel _panelViewModel;

	private readonly ConnectorLogoViewModel _connectorLogo;

	/// <summary>
	/// The command backing fields are created the first time the properties at the end of the class
	/// are read, and are reused after that.
	/// </summary>
	private DelegateCommand<PositionViewModel> _changePositionCommand;

	private DelegateCommand<PositionViewModel> _setPositionAveragePriceCommand;

	private DelegateCommand<PositionViewModel> _adjustMarginCommand;

	public PositionsListViewModel(
		IDataFeedConnector dataFeedConnector,
		IDataFeedSession orderManager,
		PanelViewModel panelViewModel,
		IProductInfo productInfo,
		IConnectorNameProvider connectorNameProvider,
		MarketDepthGate marketDepthGate,
		IOrderExecutionHandler orderExecutionHandler,
		LocalizationProvider localizationProvider)
	{
		// Arguments are validated before any field is set or any event is subscribed, so a
		// constructor that throws leaves no handler attached to the localization provider.
		if (dataFeedConnector is null) throw new ArgumentNullException(nameof(dataFeedConnector));
		if (orderManager is null) throw new ArgumentNullException(nameof(orderManager));
		if (panelViewModel is null) throw new ArgumentNullException(nameof(panelViewModel));
		if (productInfo is null) throw new ArgumentNullException(nameof(productInfo));
		if (orderExecutionHandler is null) throw new ArgumentNullException(nameof(orderExecutionHandler));
		if (localizationProvider is null) throw new ArgumentNullException(nameof(localizationProvider));

		_orderManager = orderManager;
		_panelViewModel = panelViewModel;
		_productInfo = productInfo;
		_orderExecutionHandler = orderExecutionHandler;
		_localizationProvider = localizationProvider;

		// This handler is removed again in Dispose2; it rebuilds the title so the localized
		// Strings.Positions prefix follows a culture switch.
		_localizationProvider.CultureChanged += OnCultureChanged;

		_connectorLogo = new ConnectorLogoViewModel(connectorNameProvider, marketDepthGate);

		_commonSettings = new PositionsSettingsViewModel().SetParentViewModel(this);

		// This is the starting title, set before any saved settings arrive; a Name applied later
		// through ParameterOnChanged updates it via the PropertyChanged handler.
		DisplayTitle = Strings.Positions;

		CommonSettings.PropertyChanged += OnCommonSettingsPropertyChanged;

		// This view model owns the relay and disposes it in Dispose2; CreateDataSource uses it as
		// the Source of the row collection.
		_positionSourceAdapter = new PositionEventRelay(dataFeedConnector, orderManager);
	}

	public PositionsSettingsViewModel CommonSettings => _commonSettings;

	public PanelViewModel PanelViewModel => _panelViewModel;

	public ConnectorLogoViewModel ConnectorLogo => _connectorLogo;

	private void OnCultureChanged() => DisplayTitle = GetDisplayTitle();

	private void OnCommonSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Only a change to Name affects the title; other settings changes are ignored here.
		if (e.PropertyName == nameof(PositionsSettingsViewModel.Name))
			DisplayTitle = GetDisplayTitle();
	}

	private string GetDisplayTitle()
	{
		var name = CommonSettings.Name;

		// A null, empty or whitespace name gives the bare title; for example, the name "Main"
		// yields Strings.Positions + " - Main".
		if (name is null ||
			string.IsNullOrWhiteSpace(name))
			return Strings.Positions;

		return Strings.Positions + " - " + name;
	}

	#region IParameterizedViewModel<PositionsListSettings>

	void IParameterizedViewModel<PositionsListSettings>.ParameterOnChanged(ParameterSource source, PositionsListSettings parameter)
	{
		// Missing saved settings fall back to a new PositionsCommonSettings, so the settings child
		// is never given a null model; the grid layout is restored afterwards.
		CommonSettings.Model = parameter.CommonSettings ?? new PositionsCommonSettings();

		this.RestoreGridControl(parameter.GridLayout);
	}

	/// <summary>
	/// SaveGridControl passes the grid layout to the callback, which pairs it with a snapshot of
	/// the common settings made by CreateItem.
	/// </summary>
	PositionsListSettings IParameterizedViewModel<PositionsListSettings>.GetParameter(ParameterTargets targets) => this.SaveGridControl(gridLayout => new PositionsListSettings
	{
		GridLayout = gridLayout,
		CommonSettings = CommonSettings.CreateItem()
	});
	#endregion

	/// <summary>
	/// The factory lambda ignores the Position it is given and builds every row view model from the
	/// same session and execution handler; the rows are fed from the relay.
	/// </summary>
	protected override IBindableCollection<PositionViewModel, Position> CreateDataSource() =>
		new FactoryCache<PositionViewModel, Position>(_ => new PositionViewModel(_orderManager, _orderExecutionHandler)) { Source = _positionSourceAdapter };

	#region IDispose

	protected override void Dispose2(bool disposing)
	{
		// Base disposal runs first; the cleanup below runs only when disposing is true.
		base.Dispose2(disposing);

		if (!disposing)
			return;

		_localizationProvider.CultureChanged -= OnCultureChanged;

		_positionSourceAdapter.Dispose();
		ConnectorLogo.Dispose();
	}
	#endregion

	/// <summary>
	/// The command is enabled only when the row's position has a portfolio with at least one
	/// account; a null anywhere in that chain disables it.
	/// </summary>
	private bool CanChangePosition(PositionViewModel p) => p?.Model?.Portfolio?.Accounts?.Any() == true;

	[MethodOptions(Category = "CanChangePosition")]
	private void ChangePosition(PositionViewModel p)
	{
		var position = p.Model;
		// The dialog model starts from the row's current average price and volume and is stamped
		// with the current UTC time.
		var viewModel = new TradeParameter(new MyTrade
		{
			Time = DateTime.UtcNow,
			Portfolio = position.Portfolio,
			Security = position.Security,
			Order = new Order
			{
				Portfolio = position.Portfolio,
				Security = position.Security
			},
			Price = p.AveragePrice,
			Volume = p.Volume
		});

		// Any result other than OK, including a dialog that returns None, leaves the position
		// untouched.
		var result = ViewExtension.GetMessageBoxResult(this.GetService<IDialogService>("DialogService").ShowDialog(
			new[]
			{
				new UICommand(MessageBoxResult.OK, Strings.OKButton, (ICommand<CancelEventArgs>)null, true, false),
				new UICommand(MessageBoxResult.Cancel, Strings.CancelButton, (ICommand<CancelEventArgs>)null, false, true)
			},
			Strings.ChangeGroupPositionTitle,
			typeof(DialogView).GetViewKey(),
			viewModel,
			null,
			this), MessageBoxResult.None);

		if (result != MessageBoxResult.OK) return;

		var myTrade = viewModel.ApplyToModel();
		// The edited Volume is the target position size, not an amount to close; if it is
		// unchanged, no trade is sent.
		var quantityToClose = myTrade.Volume;
		if (quantityToClose == p.Volume) return;

		// 调整头寸大小，type == Sell 表示减小头寸，type == Buy 表示增加头寸
		if (quantityToClose > p.Volume)
		{
			myTrade.OrderDirection = OrderDirections.Buy;
			var volume = quantityToClose - p.Volume;
			myTrade.Volume = volume;
			myTrade.OpenVolume = volume;
		}
		else
		{
			myTrade.OrderDirection = OrderDirections.Sell;
			var volume = p.Volume - quantityToClose;
			myTrade.Volume = volume;
			myTrade.OpenVolume = volume;
		}

		// The attached order is filled in as fully executed at the trade's time, direction, price
		// and volume, with Unfilled 0 and state Done, before the trade is passed to the session.
		myTrade.Order.Time = myTrade.Time;
		myTrade.Order.Direction = myTrade.OrderDirection;
		myTrade.Order.Price = myTrade.Price;
		myTrade.Order.QuantityToFill = myTrade.Volume;
		myTrade.Order.Unfilled = 0;
		myTrade.Order.State = OrderStates.Done;

		((ITradeHandler)_orderManager).OnTrade(myTrade);
	}

	/// <summary>
	/// The command is enabled only for a row with a model that the session accepts; the cast to
	/// ISupportChangePosition throws if the session lacks that interface.
	/// </summary>
	private bool CanSetPositionAveragePrice(PositionViewModel p) => p?.Model is not null && ((ISupportChangePosition)_orderManager).CanSetPositionAveragePrice(p.Model);

	[MethodOptions(Category = "CanSetPositionAveragePrice")]
	private void SetPositionAveragePrice(PositionViewModel p)
	{
		try
		{
			var position = p.Model;
			// The new price starts equal to the current one, so confirming without editing sends
			// the same average price back.
			var viewModel = new PositionViewModel2
			{
				Volume = position.Volume,
				AveragePrice = position.AveragePrice,
				NewAveragePrice = position.AveragePrice
			};

			var result = ViewExtension.GetMessageBoxResult(this.GetService<IDialogService>("DialogService").ShowDialog(
				new[]
				{
					new UICommand(MessageBoxResult.OK, Strings.OKButton, (ICommand<CancelEventArgs>)null, true, false),
					new UICommand(MessageBoxResult.Cancel, Strings.CancelButton, (ICommand<CancelEventArgs>)null, false, true)
				},
				Strings.ChangePositionAveragePriceTitle,
				typeof(DashboardView).GetViewKey(),
				viewModel,
				null,
				this), MessageBoxResult.None);

			if (result != MessageBoxResult.OK) return;

			((ISupportChangePosition)_orderManager).SetPositionAveragePrice(position, viewModel.NewAveragePrice);
		}
		catch (Exception e)
		{
			// An exception from the dialog or from the session call is shown in an error box
			// captioned with the application name, instead of reaching the command.
			DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ChangePositionAveragePriceError.Put(e.Message),
				_productInfo.GetApplicationName(), MessageBoxButton.OK, MessageBoxImage.Error, "DialogService");
		}
	}

	[MethodOptions(Category = "CanAdjustMargin")]
	private void AdjustMargin(PositionViewModel p)
	{
		var dialogService = this.GetService<IDialogService>("DialogService");
		// Without a registered dialog service the command does nothing instead of throwing.
		if (dialogService is null) return;

		DialogExtensions2.ShowAdjustMargin(dialogService, p.Model, this);
	}

	public string DisplayTitle
	{
		get => _displayTitle;
		set
		{
			// The notification is raised only on a real change, so rebuilding the same title text
			// raises no event.
			if (EqualityComparer<string>.Default.Equals(_displayTitle, value))
				return;

			_displayTitle = value;
			RaisePropertyChanged(nameof(DisplayTitle));
		}
	}

	public DelegateCommand<PositionViewModel> ChangePositionCommand => _changePositionCommand ??=
		new DelegateCommand<PositionViewModel>(ChangePosition, CanChangePosition, true);

	public DelegateCommand<PositionViewModel> SetPositionAveragePriceCommand => _setPositionAveragePriceCommand ??=
		new DelegateCommand<PositionViewModel>(SetPositionAveragePrice, CanSetPositionAveragePrice, true);

	/// <summary>
	/// Margin adjustment is offered only for rows flagged as isolated; a null row disables it.
	/// </summary>
	public DelegateCommand<PositionViewModel> AdjustMarginCommand => _adjustMarginCommand ??=
		new DelegateCommand<PositionViewModel>(AdjustMargin, p => p?.IsIsolated == true, true);
}
