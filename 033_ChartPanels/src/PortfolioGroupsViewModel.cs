/*
 * Backs a grid of portfolios that the data feed session supplies through a PortfolioCollection,
 * which is wrapped as the bindable data source. Commands add, edit, delete and reset portfolios.
 * Add and edit open an editor dialog and link the portfolio to the session only when the dialog
 * reports success. Delete asks for confirmation, refuses while the portfolio has non-zero
 * positions or active orders, then locks it and closes its positions. Reset refreshes the selected
 * portfolio asynchronously while a wait indicator is shown, and the grid layout is saved and
 * restored through PortfoliosListSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using OBVENO.DataFeedsCore;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using Utils.Common;
using BRARIVIA.Attributes;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Controls.GridColumns;
using BRARIVIA.Platform.Settings.Common;

[Guid("E32484C2-1D0D-4DD8-A0F4-9E16364B2E89")]
[ClassFeature]
internal sealed class PortfolioGroupsViewModel : DataSourceViewModel<PortfolioModel, Portfolio>,
	IParameterizedViewModel<PortfoliosListSettings>
{
	/// <summary>
	/// Session that supplies positions, orders and portfolio operations, and feeds the portfolio
	/// collection.
	/// </summary>
	private readonly IDataFeedSession _connector;
	private readonly IProductInfo _workplaceService;
	/// <summary>
	/// Created from the session in the constructor and disposed in Dispose2 only on managed
	/// disposal.
	/// </summary>
	private readonly PortfolioCollection _portfoliosListSource;

	[FieldDescription]
	private PortfolioModel _selectedPortfolio;

	[FieldDescription]
	private bool _isWaitIndicatorVisible;

	private DelegateCommand _addPortfolioGroupCommand;
	private DelegateCommand _editPortfolioGroupCommand;
	private DelegateCommand _deletePortfolioGroupCommand;
	private DelegateCommand _resetPortfolioCommand;

	[CanBeNull]
	public PortfolioModel SelectedPortfolio
	{
		get => _selectedPortfolio;
		set
		{
			// Equal values return early, so bindings get no redundant change notification.
			if (EqualityComparer<PortfolioModel>.Default.Equals(_selectedPortfolio, value))
				return;

			_selectedPortfolio = value;
			RaisePropertyChanged(nameof(SelectedPortfolio));
		}
	}

	public bool IsWaitIndicatorVisible
	{
		get => _isWaitIndicatorVisible;
		set
		{
			if (EqualityComparer<bool>.Default.Equals(_isWaitIndicatorVisible, value))
				return;

			_isWaitIndicatorVisible = value;
			RaisePropertyChanged(nameof(IsWaitIndicatorVisible));
		}
	}

	/// <summary>
	/// Each command is built on first access and cached in its field; edit, delete and reset are
	/// gated by their can-execute checks on SelectedPortfolio.
	/// </summary>
	public DelegateCommand AddPortfolioGroupCommand
		=> _addPortfolioGroupCommand ??= new DelegateCommand(AddPortfolioGroup, null, true);

	public DelegateCommand EditPortfolioGroupCommand
		=> _editPortfolioGroupCommand ??= new DelegateCommand(EditPortfolioGroup, CanEditPortfolioGroup, true);

	public DelegateCommand DeletePortfolioGroupCommand
		=> _deletePortfolioGroupCommand ??= new DelegateCommand(DeletePortfolioGroup, CanDeletePortfolioGroup, true);

	public DelegateCommand ResetPortfolioCommand
		=> _resetPortfolioCommand ??= new DelegateCommand(ResetPortfolio, CanResetPortfolio, true);

	public PortfolioGroupsViewModel(
        IDataFeedSession connector,
        IProductInfo workplaceService,
		IConnectorNameProvider settingsManager,
		MarketDepthGate connectorLogoLoader)
	{
		// The session and product info are required up front because every command path depends on
		// them.
		if (connector is null)
			throw new ArgumentNullException(nameof(connector));

		if (workplaceService is null)
			throw new ArgumentNullException(nameof(workplaceService));

		_connector = connector;
		_workplaceService = workplaceService;
		_portfoliosListSource = new PortfolioCollection(connector);
		ConnectorLogo = new ConnectorLogoViewModel(settingsManager, connectorLogoLoader);
	}

    public ConnectorLogoViewModel ConnectorLogo { get; }

	/// <summary>
	/// Applies the stored grid layout from the settings to the grid control.
	/// </summary>
	public void ParameterOnChanged(ParameterSource source, PortfoliosListSettings viewModel) 
		=> this.RestoreGridControl(viewModel.GridStore);

	/// <summary>
	/// Captures the current grid layout into a new settings object.
	/// </summary>
	public PortfoliosListSettings GetParameter(ParameterTargets targets) 
		=> this.SaveGridControl(data => new PortfoliosListSettings { GridStore = data });

	/// <summary>
	/// Resolves the editor dialog service by its shared identifier name; callers treat a false
	/// result as a cancelled edit.
	/// </summary>
	private bool ShowViewModel(Portfolio portfolio, bool unlockVisibility)
	{
		var viewModel = GetService<IDialogService>(nameof(SharedIdentifiers.PortfolioViewService));
		return viewModel.ShowPortfolioGroupEditor(portfolio, unlockVisibility, this);
	}

	/// <summary>
	/// The grid's rows come from _portfoliosListSource, with a PortfolioModel for each Portfolio.
	/// </summary>
	protected override IBindableCollection<PortfolioModel, Portfolio> CreateDataSource() 
		=> new ActivatorFactory<PortfolioModel, Portfolio> { Source = _portfoliosListSource };

	protected override void Dispose2(bool disposing)
	{
		// The base cleanup runs first; owned resources are released only when disposing is true.
		base.Dispose2(disposing);

		if (!disposing)
			return;

		_portfoliosListSource.Dispose();
		ConnectorLogo.Dispose();
	}

	[MethodOptions]
	private void AddPortfolioGroup()
	{
		// A new portfolio is discarded if the editor is cancelled and is linked to the session
		// only after confirmation.
		var portfolio = new Portfolio();
		if (!ShowViewModel(portfolio, unlockVisibility: true))
			return;

		_connector.LinkPortfolio(portfolio);
	}

	/// <summary>
	/// False whenever there is no selection, no model, null accounts or an empty account list.
	/// </summary>
	private bool CanEditPortfolioGroup() => 
		SelectedPortfolio?.Model?.Accounts?.Any() == true;

	[MethodOptions(Category = nameof(CanEditPortfolioGroup))]
	private void EditPortfolioGroup()
	{
		// Through the command, the can-execute check guarantees that the selection and its model
		// are non-null here.
		var portfolio = SelectedPortfolio.Model;
		if (!ShowViewModel(portfolio, unlockVisibility: false))
			return;

		_connector.SelectPortfolio(portfolio);
		_connector.LinkPortfolio(portfolio);
	}

	private bool CanDeletePortfolioGroup() => 
		SelectedPortfolio?.Model?.Accounts?.Any() == true;

	[MethodOptions(Category = nameof(CanDeletePortfolioGroup))]
	private void DeletePortfolioGroup()
	{
		var portfolio = SelectedPortfolio.Model;
		var serviceName = nameof(SharedIdentifiers.MessageBoxService);
		var dialogResult = this.ShowConfiguredMessageBox(
			Strings.RemovePortfolioGroupMessage.Put(portfolio.AccountID),
			_workplaceService.GetProductName(),
			MessageBoxButton.YesNo,
			MessageBoxImage.Question,
			serviceName);
		if (dialogResult != MessageBoxResult.Yes)
			return;

		// Any position with non-zero volume blocks deletion; a short position of -5 counts as
		// open, just like +5.
		var hasOpenedPositions = _connector.Positions.Any(p => p.Portfolio == portfolio && p.Volume != 0m);
		if (hasOpenedPositions)
		{
			this.ShowConfiguredMessageBox(
				Strings.PortfolioHasOpenedPositionsMessage.Put(portfolio.AccountID),
				_workplaceService.GetProductName(),
				MessageBoxButton.OK,
				MessageBoxImage.Error,
				serviceName);
			return;
		}

		var hasActiveOrders = _connector.Orders.Any(o => o.Portfolio == portfolio && o.State == OrderStates.Active);
		if (hasActiveOrders)
		{
			this.ShowConfiguredMessageBox(
				Strings.PortfolioHasActiveOrdersMessage.Put(portfolio.AccountID),
				_workplaceService.GetProductName(),
				MessageBoxButton.OK,
				MessageBoxImage.Error,
				null);
			return;
		}

		// Locking comes before closing. Because the check above stopped on any non-zero volume,
		// every position collected here has zero volume.
		portfolio.IsLocked = true;
		var positions = _connector.Positions.Where(x => x.Portfolio == portfolio).ToArray();
		_connector.ClosePositions2(positions);
		
		_connector.SelectPortfolio(portfolio);
	}

	/// <summary>
	/// Reset requires a selected model that the session reports as known.
	/// </summary>
	private bool CanResetPortfolio() 
		=> SelectedPortfolio?.Model is not null && _connector.HasPortfolio(SelectedPortfolio.Model);

	[MethodOptions(Category = nameof(CanResetPortfolio))]
	private async void ResetPortfolio()
	{
		try
		{
			var portfolio = SelectedPortfolio.Model;
			if (this.ShowConfiguredMessageBox(
				Strings.ResetPortfolioQuestion.Put(portfolio.AccountID), 
				_workplaceService.GetProductName(),
				MessageBoxButton.YesNo,
				MessageBoxImage.Question,
				nameof(SharedIdentifiers.MessageBoxService)) != MessageBoxResult.Yes)
			{
				return;
			}

			// The indicator stays visible for the whole refresh await.
			IsWaitIndicatorVisible = true;
			await _connector.RefreshPortfolioAsync(portfolio);
			this.ShowConfiguredMessageBox(
				Strings.ResetPortfolioDone.Put(portfolio.AccountID),
				_workplaceService.GetProductName(),
				MessageBoxButton.OK,
				MessageBoxImage.Information,
				nameof(SharedIdentifiers.MessageBoxService));
		}
		catch (Exception ex)
		{
			this.ShowConfiguredMessageBox(
				Strings.ResetPortfolioError.Put(ex.Message),
				_workplaceService.GetProductName(),
				MessageBoxButton.OK,
				MessageBoxImage.Error,
				nameof(SharedIdentifiers.MessageBoxService));
		}
		finally
		{
			IsWaitIndicatorVisible = false;
		}
	}
}
