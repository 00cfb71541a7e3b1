/*
 * Strategy picker for a chart panel: a grouped combo box listing a placeholder entry, the saved
 * strategy templates and at most one live strategy for the current portfolio, security and T+
 * limit. SetupPanel must run before anything else, because it resolves the template store,
 * strategy collection and data feed connector, builds the list and subscribes to their events. A
 * change to any of the four selection properties goes through OnPropertyChanged to ItemsChanged,
 * which looks up the strategy for the new combination, swaps the live item and may release the
 * previous strategy. Picking a template instantiates and applies a strategy, and routed commands
 * add, edit, activate, stop and manage templates. A static list of set-up instances keeps one
 * control from releasing a strategy that another still shows, and closing the hosting dock panel
 * undoes every subscription.
 */
#pragma warning disable CS1591

namespace ChartPanels
{
	using DevExpress.Mvvm;
	using DevExpress.Mvvm.POCO;
	using DevExpress.Xpf.Editors;
	using BRARIVIA.Core.Models;
	using BRARIVIA.Docking.Extensions;
	using BRARIVIA.Docking.ViewModels;
	using BRARIVIA.Localization;
	using BRARIVIA.Platform.Settings.Strategies;
	using Utils.Common;
	using Utils.Common.Collections;
	using Utils.Common.Logging;
	using OBVENO.DataFeedsCore;
	using OBVENO.Strategies;
	using OBVENO.Strategies.ATM;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using DevExpress.Xpf.Core.Native;
	using DevExpress.Xpf.Docking;
	using DevExpress.Xpf.Docking.Base;

	internal sealed partial class StrategyToolSelect : UserControl
	{
		/// <summary>
		/// Shared log text for failures while instantiating or editing templates; the user sees the
		/// exception's own message instead.
		/// </summary>
		private const string _templateErrorMessage = "Strategy template operation failed.";

		private ITemplateStore _settingsService;
		private IStrategyCollection _strategyCollection;
		private IDataFeedConnector _dataFeedConnector;
		/// <summary>
		/// Single placeholder kept at index 0 of ItemsSource; SelectedStrategyChanged falls back to
		/// it when no strategy applies, and OnEditValueChanged maps it to a null SelectedStrategy.
		/// </summary>
		private PlaceholderItem _disabledItem;
		
		public StrategyToolSelect()
		{
			InitializeComponent();
		}

		#region ThreadInstances
		/// <summary>
		/// Static and shared by every instance: a control is added at the end of SetupPanel and
		/// removed when its dock panel closes. SaveSelectedStrategy scans it so that a strategy is
		/// not released while another control still has the same portfolio, security and T+ limit
		/// selected.
		/// </summary>
		private static readonly ICollection<StrategyToolSelect> _threadInstances = new List<StrategyToolSelect>();
		#endregion

		public Security SelectedSecurity
		{
			get => (Security)this.GetValue(SelectedSecurityProperty);
			set => this.SetValue(SelectedSecurityProperty, value);
		}

		public static readonly DependencyProperty SelectedSecurityProperty =
			DependencyProperty.Register(nameof(SelectedSecurity), typeof(Security), typeof(StrategyToolSelect), new PropertyMetadata(null));

		public Portfolio SelectedPortfolio
		{
			get => (Portfolio)this.GetValue(SelectedPortfolioProperty);
			set => this.SetValue(SelectedPortfolioProperty, value);
		}

		public static readonly DependencyProperty SelectedPortfolioProperty =
			DependencyProperty.Register(nameof(SelectedPortfolio), typeof(Portfolio), typeof(StrategyToolSelect), new PropertyMetadata(null));

		public IATMStrategy SelectedStrategy
		{
			get => (IATMStrategy)this.GetValue(SelectedStrategyProperty);
			set => this.SetValue(SelectedStrategyProperty, value);
		}

		public static readonly DependencyProperty SelectedStrategyProperty =
			DependencyProperty.Register(nameof(SelectedStrategy), typeof(IATMStrategy), typeof(StrategyToolSelect), new PropertyMetadata(null));

		/// <summary>
		/// The combo box's EditValue is bound to this in SetupPanel; setting it to a strategy item
		/// also sets SelectedStrategy through OnPropertyChanged.
		/// </summary>
		public ListItemViewModelBase SelectedItem
		{
			get => (ListItemViewModelBase)this.GetValue(SelectedItemProperty);
			set => this.SetValue(SelectedItemProperty, value);
		}
		

		public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register(nameof(SelectedItem), typeof(ListItemViewModelBase), typeof(StrategyToolSelect), new PropertyMetadata(null));

		/// <summary>
		/// Holds the placeholder, the template items and the live strategy item. The combo box
		/// shows the grouped default view over this same collection, so adds and removes here
		/// appear in the list directly.
		/// </summary>
		public ObservableCollection<ListItemViewModelBase> ItemsSource
		{
			get => (ObservableCollection<ListItemViewModelBase>)this.GetValue(ItemsSourceProperty);
			set => this.SetValue(ItemsSourceProperty, value);
		}
		

		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register(nameof(ItemsSource), typeof(ObservableCollection<ListItemViewModelBase>), typeof(StrategyToolSelect), new PropertyMetadata(null));

		/// <summary>
		/// Key used to fetch the dialog service from a service container; see
		/// GetDialogServiceService.
		/// </summary>
		public string DialogServiceName
		{
			get => ((string)(this.GetValue(DialogServiceNameProperty)));
			set =>
			this.SetValue(DialogServiceNameProperty, value);
		}

		public static readonly DependencyProperty DialogServiceNameProperty =
			DependencyProperty.Register(nameof(DialogServiceName), typeof(string), typeof(StrategyToolSelect), new PropertyMetadata(null));

		public string MessageBoxServiceName
		{
			get => ((string)(this.GetValue(MessageBoxServiceNameProperty)));
			set => this.SetValue(MessageBoxServiceNameProperty, value);
		}

		public static readonly DependencyProperty MessageBoxServiceNameProperty =
			DependencyProperty.Register(nameof(MessageBoxServiceName), typeof(string), typeof(StrategyToolSelect), new PropertyMetadata(null));

		public Contract SelectedContract
		{
			get => ((Contract)(this.GetValue(SelectedContractProperty)));
			set => this.SetValue(SelectedContractProperty, value);
		}

		public static readonly DependencyProperty SelectedContractProperty =
			DependencyProperty.Register(nameof(SelectedContract), typeof(Contract), typeof(StrategyToolSelect), new PropertyMetadata(null));

		public TPlusLimits? SelectedTPlusLimit
		{
			get => ((TPlusLimits?)(this.GetValue(SelectedTPlusLimitProperty)));
			set => this.SetValue(SelectedTPlusLimitProperty, value);
		}

		public static readonly DependencyProperty SelectedTPlusLimitProperty =
			DependencyProperty.Register(nameof(SelectedTPlusLimit), typeof(TPlusLimits?), typeof(StrategyToolSelect), new PropertyMetadata(null));

		#region Commands

		/// <summary>
		/// Static commands shared by all instances; the public properties below expose them for
		/// command bindings.
		/// </summary>
		private static readonly RoutedCommand _addStrategyCommand = new RoutedCommand(nameof(AddStrategyCommand), typeof(StrategyToolSelect));
		private static readonly RoutedCommand _editStrategyCommand = new RoutedCommand(nameof(EditStrategyCommand), typeof(StrategyToolSelect));
		private static readonly RoutedCommand _activateStrategyCommand = new RoutedCommand(nameof(ActivateStrategyCommand), typeof(StrategyToolSelect));
		private static readonly RoutedCommand _strategyOperationCommand = new RoutedCommand(nameof(StrategyOperationCommand), typeof(StrategyToolSelect));
		private static readonly RoutedCommand _saveAsTemplateCommand = new RoutedCommand(nameof(SaveAsTemplateCommand), typeof(StrategyToolSelect));
		private static readonly RoutedCommand _removeTemplateCommand = new RoutedCommand(nameof(RemoveTemplateCommand), typeof(StrategyToolSelect));
		private static readonly RoutedCommand _editTemplateCommand = new RoutedCommand(nameof(EditTemplateCommand), typeof(StrategyToolSelect));

		public static RoutedCommand AddStrategyCommand => _addStrategyCommand;

		public static RoutedCommand EditStrategyCommand => _editStrategyCommand;

		public static RoutedCommand ActivateStrategyCommand => _activateStrategyCommand;

		public static RoutedCommand StrategyOperationCommand => _strategyOperationCommand;

		public static RoutedCommand SaveAsTemplateCommand => _saveAsTemplateCommand;

		public static RoutedCommand RemoveTemplateCommand => _removeTemplateCommand;

		public static RoutedCommand EditTemplateCommand => _editTemplateCommand;

		#endregion

		#region Implementation

		/// <summary>
		/// Resolves the three services and builds the list before any event is wired, so the
		/// handlers below always find ItemsSource and the services set.
		/// </summary>
		public void SetupPanel()
		{
			_settingsService = this.Resolve<ITemplateStore>();
			_strategyCollection = this.Resolve<IStrategyCollection>();
			_dataFeedConnector = this.Resolve<IDataFeedConnector>();
			_disabledItem = new PlaceholderItem();

			var items = new ObservableCollection<ListItemViewModelBase>(_settingsService.Templates.Select(StrategyTemplateToModel));

			// Puts the placeholder ahead of the templates so that it is the first entry.
			items.Insert(0, _disabledItem);

			this.ItemsSource = items;

			var view = CollectionViewSource.GetDefaultView(this.ItemsSource);
			// Groups entries by a property named Group on each item view model.
			view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

			StrategyComboBox.ItemsSource = view;

			// Set before the binding is made so that the combo box starts on the placeholder.
			this.SelectedItem = _disabledItem;
			
			StrategyComboBox.SetBinding(BaseEdit.EditValueProperty, new Binding(nameof(SelectedItem)) { Source = this });

			// The dock close event can only be hooked once a LayoutPanel parent exists, which
			// Ctrl_OnLoaded waits for.
			Loaded += this.Ctrl_OnLoaded;

			_settingsService.TemplateAdded += this.SettingsServiceOnTemplateCreated;
			_settingsService.TemplateDeleted += this.SettingsServiceOnTemplateChanged;
			_settingsService.TemplateChanged += this.SettingsServiceOnTemplateRemoved;
			_strategyCollection.AddPositionOpenedHandler(this.StrategiesOnStrategyChanged);

			_threadInstances.Add(this);
		}

		/// <summary>
		/// Each of the four context properties calls ItemsChanged with the changed property's old
		/// and new values and passes the current value twice for the other three, so ItemsChanged
		/// always receives a full old and new combination.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			switch (e.Property.Name)
			{
				case nameof(SelectedSecurity):
					this.ItemsChanged(SelectedPortfolio, SelectedPortfolio, SelectedContract, SelectedContract, e.OldValue as Security, e.NewValue as Security, SelectedTPlusLimit, SelectedTPlusLimit);
					break;
				
				case nameof(SelectedContract):
					this.ItemsChanged(SelectedPortfolio, SelectedPortfolio, e.OldValue as Contract, e.NewValue as Contract, SelectedSecurity, SelectedSecurity, SelectedTPlusLimit, SelectedTPlusLimit);
					break;

				case nameof(SelectedPortfolio):
					this.ItemsChanged(e.OldValue as Portfolio, e.NewValue as Portfolio, SelectedContract, SelectedContract, SelectedSecurity, SelectedSecurity, SelectedTPlusLimit, SelectedTPlusLimit);
					break;
				
				case nameof(SelectedTPlusLimit):
					this.ItemsChanged(SelectedPortfolio, SelectedPortfolio, SelectedContract, SelectedContract, SelectedSecurity, SelectedSecurity, e.OldValue as TPlusLimits?, e.NewValue as TPlusLimits?);
					break;

				// Only strategy items update SelectedStrategy here; selecting the placeholder
				// clears it in OnEditValueChanged instead.
				case nameof(SelectedItem) when SelectedItem is StrategyItemViewModel model:
					SelectedStrategy = model.Strategy;
					break;
			}
		}

		/// <summary>
		/// Template items stay enabled only while both portfolio and security are set. WPF is then
		/// asked to requery CanExecute on every command, which refreshes buttons such as add and
		/// activate.
		/// </summary>
		private void InvalidateCanExecute()
		{
			foreach (var item in this.ItemsSource.OfType<StrategyTemplateViewModel>())
				item.IsEnabled = this.CanNew();

			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Example: the portfolio changes from A to B with security S. current is strategy X, shown
		/// for A and S, and FindStrategy(B, S, limit) returns Y or null. If that differs from X,
		/// the list is rebuilt around Y, and X is passed on with the old values A and S so that it
		/// can be released.
		/// </summary>
		private void ItemsChanged(Portfolio oldPortfolio, Portfolio newPortfolio, Contract oldContract, Contract newContract, Security oldSecurity, Security newSecurity, TPlusLimits? oldTPlusLimit, TPlusLimits? newTPlusLimit)
		{
			InvalidateCanExecute();

			var current = this.GetSelectedStrategy();
			var strategy = _strategyCollection.FindStrategy(newPortfolio, newSecurity, newTPlusLimit);
			if (current == strategy)
				return;

			SelectedStrategyChanged(strategy);

			SaveSelectedStrategy(oldPortfolio, oldSecurity, oldTPlusLimit, current);
		}

		/// <summary>
		/// Releases a strategy that no longer has any visible owner. A null strategy, or a
		/// combination still shown by any registered control, leaves it untouched.
		/// </summary>
		private void SaveSelectedStrategy(Portfolio portfolio, Security security, TPlusLimits? limits, IATMStrategy strategy)
		{
			// When called from ItemsChanged, this control already holds the new values, so it
			// matches only the combinations other controls still show. OnDockItemClosed removes
			// this control from the list first so that its own entry cannot block the release.
			if (strategy is null || _threadInstances.Any(i => i.SelectedPortfolio == portfolio && i.SelectedSecurity == security && i.SelectedTPlusLimit == limits))
				return;

			// A strategy whose State equals the enum's default value is not released.
			if (strategy.State != default(StrategyStates))
				_strategyCollection.ReleaseStrategy(strategy);
		}
		
		private IATMStrategy GetSelectedStrategy()
		{
			if (SelectedItem is StrategyItemViewModel model)
				return model.Strategy;

			return null;
		}

		/// <summary>
		/// Rebuilds the live part of the list. Every strategy item is removed, so at most one
		/// remains, while the placeholder and templates stay. With a null strategy the selection
		/// falls back to the placeholder.
		/// </summary>
		private void SelectedStrategyChanged(IATMStrategy info)
		{
			ListItemViewModelBase defaultValue = _disabledItem;

			this.ItemsSource.RemoveWhere(i => i is StrategyItemViewModel);

			if (info != null)
			{
				defaultValue = this.StrategyTemplateToModel(info);
				this.ItemsSource.Add(defaultValue);

				// A strategy without a security takes this control's security, and only then can a
				// strategy that is pending activation be started.
				if (info.Security == null)
					info.Security = this.SelectedSecurity;

				if (info.Security != null && info.State == StrategyStates.ActivationPending)
					_strategyCollection.StartStrategy(info);
			}

			SelectedItem = defaultValue;
		}

		/// <summary>
		/// The strategy collection calls this handler. Its work runs through GuiAsync, and an event
		/// for a combination other than this control's current portfolio, security and T+ limit is
		/// ignored.
		/// </summary>
		private void StrategiesOnStrategyChanged(Portfolio portfolio, Security security, TPlusLimits? tPlusLimit, IATMStrategy strategy)
		{
			this.GuiAsync(() =>
			{
				if (SelectedSecurity == security && SelectedPortfolio == portfolio && SelectedTPlusLimit == tPlusLimit)
					SelectedStrategyChanged(strategy);
			});
		}
		
		/// <summary>
		/// Without a LayoutPanel parent, the handler logs and stays subscribed, so a later Loaded
		/// event tries again.
		/// </summary>
		private void Ctrl_OnLoaded(object sender, RoutedEventArgs e)
		{
			var container = LayoutHelper.FindParentObject<LayoutPanel>(this);
			if (container == null)
			{
				LoggerHelper.LogInfo(this, nameof(Ctrl_OnLoaded));
				return;
			}

			// Unsubscribes from Loaded once the panel is found, so the close handler is attached
			// only once. The manager is taken from the panel's attached property or else from the
			// nearest parent manager.
			this.Loaded -= this.Ctrl_OnLoaded;
			
			(DockLayoutManager.GetDockLayoutManager(container) ??
			 LayoutHelper.FindParentObject<DockLayoutManager>(container)).DockItemClosed += this.OnDockItemClosed;
		}

		/// <summary>
		/// The manager raises this for every closed dock item, so only the panel hosting this
		/// control continues. The handler then undoes each subscription made in SetupPanel and
		/// Ctrl_OnLoaded.
		/// </summary>
		private void OnDockItemClosed(object sender, DockItemClosedEventArgs e)
		{
			var container = LayoutHelper.FindParentObject<LayoutPanel>(this);
			if (e.Item != container)
				return;

			var manager = (DockLayoutManager)sender;

			manager.DockItemClosed -= this.OnDockItemClosed;
			
			_settingsService.TemplateAdded -= this.SettingsServiceOnTemplateCreated;
			_settingsService.TemplateDeleted -= this.SettingsServiceOnTemplateChanged;
			_settingsService.TemplateChanged -= this.SettingsServiceOnTemplateRemoved;
			_strategyCollection.RemovePositionOpenedHandler(this.StrategiesOnStrategyChanged);
			
			// Removed before saving so that this control's own selection does not count as another
			// viewer of the strategy.
			_threadInstances.Remove(this);
			
			if (this.SelectedPortfolio != null && this.SelectedSecurity != null)
				this.SaveSelectedStrategy(this.SelectedPortfolio, this.SelectedSecurity, this.SelectedTPlusLimit, this.SelectedStrategy);
		}

		/// <summary>
		/// The live strategy item takes the DataContext as its parent view model, while template
		/// items take the control itself.
		/// </summary>
		private ListItemViewModelBase StrategyTemplateToModel(IATMStrategy info)
			=> new StrategyItemViewModel { Strategy = info }.SetParentViewModel(this.DataContext);

		private bool CanNew()
			=> this.SelectedPortfolio != null && this.SelectedSecurity != null;

		private ListItemViewModelBase StrategyTemplateToModel(StrategyTemplateSettings info)
		{
			var model = new StrategyTemplateViewModel { Template = info, IsEnabled = this.CanNew() };
			return model.SetParentViewModel(this);
		}

		/// <summary>
		/// Looks in the DataContext's service container first, then in the main window's. The
		/// result is null when neither supports services.
		/// </summary>
		private IDialogService GetDialogServiceService(string serviceName)
		{
			if (this.DataContext is ISupportServices services)
				return services.ServiceContainer.GetService<IDialogService>(serviceName);

			return (Application.Current?.MainWindow?.DataContext as ISupportServices)?.ServiceContainer.GetService<IDialogService>(serviceName);
		}

		/// <summary>
		/// Returns None when the DataContext offers no services, which callers comparing against
		/// Yes treat as a refusal.
		/// </summary>
		private MessageBoxResult MessageBoxAction(string text, MessageBoxButton button, MessageBoxImage image)
		{
			var title = string.Empty;

			if (this.DataContext is IWithDisplayTitle withTitle)
				title = withTitle.DisplayTitle;

			if (this.DataContext is ISupportServices dispatcherService)
				return DialogExtensions3.ShowConfiguredMessageBox(dispatcherService, text, title, button, image, MessageBoxServiceName);

			return MessageBoxResult.None;
		}

		/// <summary>
		/// Only the placeholder or a strategy item updates SelectedStrategy; any other value,
		/// including a template, stops here.
		/// </summary>
		private void OnEditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			if (e.NewValue is PlaceholderItem)
				SelectedStrategy = null;
			else if (e.NewValue is StrategyItemViewModel model)
				SelectedStrategy = model.Strategy;
			else
				return;

			var contract = SelectedContract;
			var portfolio = SelectedPortfolio;
			var security = SelectedSecurity;
			var tPlusLimit = SelectedTPlusLimit;
			var strategy = SelectedStrategy;

			if (portfolio is null || security is null)
				return;

			// Applies only when the collection holds a different strategy. A selection made by
			// SelectedStrategyChanged already matches FindStrategy and is not applied again, while
			// picking the placeholder applies a null strategy to the combination.
			if (_strategyCollection.FindStrategy(portfolio, security, tPlusLimit) != strategy)
				_strategyCollection.ApplyStrategy(contract, portfolio, security, tPlusLimit, strategy, true);
		}

		private void SettingsServiceOnTemplateCreated(StrategyTemplateSettings template)
		{
			var model = StrategyTemplateToModel(template);
			ItemsSource.Add(model);
		}

		private void SettingsServiceOnTemplateChanged(StrategyTemplateSettings template)
		{
			ItemsSource.OfType<StrategyTemplateViewModel>().FirstOrDefault(i => i.Template == template)?.UpdateTitle(template);
		}

		private void SettingsServiceOnTemplateRemoved(StrategyTemplateSettings template)
		{
			var model = ItemsSource.OfType<StrategyTemplateViewModel>().FirstOrDefault(i => i.Template == template);

			if (model != null)
				ItemsSource.Remove(model);
		}

		/// <summary>
		/// Picking a template never selects the template item: the edit is cancelled first, and the
		/// template is turned into a new strategy instead.
		/// </summary>
		private void OnEditValueChangingTemplateMenuItem(object sender, EditValueChangingEventArgs e)
		{
			if (e.NewValue is not StrategyTemplateViewModel model)
				return;

			e.IsCancel = true;
			e.Handled = true;

			try
			{
				var strategy = _settingsService.InstantiateTemplate(model.Template);

				// Templates marked for quick creation skip the confirmation dialog; a refused
				// dialog leaves the event handled and applies nothing.
				if (!model.Template.QuickCreateStrategy && !DialogExtensions2.ConfirmStrategyGroup(GetDialogServiceService(DialogServiceName), strategy, this, true, null))
					return;

				e.Handled = false;
				// Queued through GuiAsync rather than applied inline while the combo box is still
				// processing the edit.
				this.GuiAsync(() => ApplyStrategy(strategy));
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(_settingsService, _templateErrorMessage, ex, true);
				MessageBoxAction(ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// The dialog result is ignored; any change is made by the dialog to the strategy object
		/// itself.
		/// </summary>
		private void EditStrategy(IATMStrategy strategy)
		{
			DialogExtensions2.ConfirmStrategyGroup(GetDialogServiceService(DialogServiceName), strategy, this.DataContext, false, null);
		}

		/// <summary>
		/// Applies the strategy to the control's current four selection values.
		/// </summary>
		private void ApplyStrategy(IATMStrategy strategy)
		{
			_strategyCollection.ApplyStrategy(SelectedContract, SelectedPortfolio, SelectedSecurity, SelectedTPlusLimit, strategy, true);
		}

		/// <summary>
		/// Add requires both a portfolio and a security, the same rule that enables the template
		/// items.
		/// </summary>
		private void OnAddStrategyCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.CanNew();
			e.Handled = true;
		}

		private void OnAddStrategyExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var result = DialogExtensions2.SelectStrategy(GetDialogServiceService(DialogServiceName), this.DataContext);

			if (!result.IsOk)
				return;

			ApplyStrategy(result.Result);
		}

		/// <summary>
		/// Enabled when there is no live strategy or it is not activated; Handled is not set, so
		/// other handlers can still answer.
		/// </summary>
		private void OnEditStrategyCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			var strategy = GetSelectedStrategy();
			e.CanExecute = strategy == null || !strategy.IsActivated;
		}

		private void OnEditStrategyExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The strategy comes from the command parameter, not from SelectedStrategy.
			if (e.Parameter is not StrategyItemViewModel model)
				return;

			EditStrategy(model.Strategy);
			e.Handled = true;
		}

		private void OnActivateStrategyCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = SelectedSecurity != null && SelectedPortfolio != null;
			e.Handled = true;
		}

		/// <summary>
		/// Checks the connector for open positions or active orders on the current portfolio and
		/// security before calling RemoveStrategy on the selected strategy.
		/// </summary>
		private void OnActivateStrategyExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var strategy = SelectedStrategy;
			var hasPositions = _dataFeedConnector.Positions.Any(IsOpenPosition);
			var hasOrders = _dataFeedConnector.Orders.Any(IsActiveOrder);

			// Non-short-circuit |, so both lookups always run; either one being true triggers the
			// warning, and the answer is logged.
			if (hasPositions | hasOrders)
			{
				var message = Strings.StrategyActivateWithActiveOrdersWarning;
				var messageBoxResult = MessageBoxAction(message, MessageBoxButton.YesNo, MessageBoxImage.Warning);

				LoggerHelper.LogWarn(strategy, "Strategy activation warning:{0}{1} Answer: {2}", Environment.NewLine, message, messageBoxResult);

				if (messageBoxResult != MessageBoxResult.Yes)
					return;
			}

			_strategyCollection.RemoveStrategy(strategy);
		}

		/// <summary>
		/// Stops whatever strategy is currently selected.
		/// </summary>
		private void OnStrategyOperationExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var strategy = SelectedStrategy;
			_strategyCollection.StopStrategy(strategy);
		}

		private void OnSaveAsTemplateExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Ignores parameters that are not strategy items and items without a strategy.
			if (e.Parameter is not StrategyItemViewModel model || model.Strategy is null)
				return;

			var result = TemplateValidationExtensions.PromptNewTemplate(GetDialogServiceService(DialogServiceName), _settingsService, model.Strategy, this.DataContext);

			// A cancelled dialog and an OK with no template both save nothing.
			if (!result.IsOk || result.Result == null)
				return;

			_settingsService.SaveTemplate(result.Result);
		}

		/// <summary>
		/// Deletion asks for confirmation first, with the item's title in the message; any answer
		/// other than Yes, including None, keeps the template.
		/// </summary>
		private void OnRemoveTemplateExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Parameter is not StrategyTemplateViewModel model)
				return;

			if (MessageBoxAction(Strings.RemoveStrategyTemplateMessage.Put(model.Title), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
				return;

			_settingsService.DeleteTemplate(model.Template);
		}

		private void OnEditTemplateExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Parameter is not StrategyTemplateViewModel model)
				return;

			// Errors from the settings dialog are logged and shown the same way as in the template
			// selection handler.
			try
			{
				DialogExtensions2.ShowStrategyTemplateSettings(GetDialogServiceService(DialogServiceName), model.Template, this);
				e.Handled = true;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(_settingsService, _templateErrorMessage, ex, true);
				MessageBoxAction(ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Any non-zero volume counts, so a short position of -3 on the selected portfolio and
		/// security triggers the activation warning just as +3 would.
		/// </summary>
		private bool IsOpenPosition(Position position)
			=> position.Portfolio == SelectedPortfolio && position.Security == SelectedSecurity && position.Volume != 0;

		/// <summary>
		/// Only orders in the Active state on the selected portfolio and security count.
		/// </summary>
		private bool IsActiveOrder(Order order)
			=> order.Portfolio == SelectedPortfolio && order.Security == SelectedSecurity && order.State == OrderStates.Active;

		#endregion
	}
}
