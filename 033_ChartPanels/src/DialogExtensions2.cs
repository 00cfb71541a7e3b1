/*
 * Extension methods that open the platform's modal dialogs and load saved templates, plus small
 * popup and feature-filter helpers. Most dialog methods follow one pattern: resolve a view model
 * from the parent view model, set its inputs, show it through the dialog service with a view key
 * and optional command buttons, then read the outcome either from the returned command or from a
 * flag on the view model once the call returns. Template loading runs from LoadTemplate to
 * LoadTemplateWithMessageBox, which tries the settings group through LoadSettings first and then
 * the installed file through LoadPlatformPath. A file-based template is used only after the user
 * agrees, and it is then saved back into the group under the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using OBVENO.DataFeedsCore;
using OBVENO.Strategies.ATM;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;
using BRARIVIA.Core;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Models.AccountsInformation;
using BRARIVIA.Platform.Plugins;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Strategies;
using BRARIVIA.SystemStatistics.Models;
using Utils.Common.Logging;
using Utils.Common.Settings;

internal static partial class DialogExtensions2
{
	/// <summary>
	/// Returns the selected contracts only when the dialog ended with OK, and a failed result
	/// otherwise. A missing filter is replaced by a new SelectionOptions. The last argument passes
	/// a callback that clears the selection on the view model it is given.
	/// </summary>
	public static DialogResult<IEnumerable<Contract>> SelectContracts(this IDialogServiceEx dialogService,
		object parentViewModel, SelectionOptions connFilterSetting = null, Window ownerWindow = null)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		// Assigned only inside the factory lambda, so it stays null if the factory never runs. The
		// final check relies on that.
		InstrumentSelectionViewModel dataContext = null;
		var result = dialogService.ShowDialogAndCreateViewModel(
			Strings.ManageInstrumentsTitle,
			IoCExtension.GetViewKey(typeof(InstrumentSelectionView)),
			() => dataContext = parentViewModel.Resolve<InstrumentSelectionViewModel>(),
			connFilterSetting ?? new(),
			parentViewModel,
			viewModel => new[]
			{
				new UICommand(MessageBoxResult.OK, Strings.OKButton, viewModel.OkCommand, isDefault: true),
				new(MessageBoxResult.Cancel, Strings.CancelButton, null, isCancel: true)
			},
			ownerWindow,
			(window, viewModel) => viewModel.ClearSelection());

		// Both conditions must hold. For example, pressing Cancel with three contracts ticked
		// still yields CreateFail, because the chosen command is not OK.
		return dataContext != null && result.GetMessageBoxResult(MessageBoxResult.None) == MessageBoxResult.OK
			? DialogResult.Create<IEnumerable<Contract>>(dataContext.EnumerateSelectedContracts())
			: DialogResult.CreateFail<IEnumerable<Contract>>();
	}

	/// <summary>
	/// Shows the connection list with no buttons, so the view itself must offer a way to close. The
	/// optional onShown callback is handed to the view model, not called here.
	/// </summary>
	public static void ShowConnectionsList(this IDialogService dialogService, object parentViewModel, Action<ConnectionSettingsViewModel> onShown = null)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		TraceExtensions.LogAndTraceInfo(parentViewModel, nameof(parentViewModel));
		var connectionsListViewModel = parentViewModel.Resolve<ConnectionSettingsViewModel>();
		// Set before ShowDialog so the callback is already on the view model when the dialog
		// opens.
		connectionsListViewModel.OnShowed = onShown;
		connectionsListViewModel.SetParentViewModel(parentViewModel);

		dialogService.ShowDialog(Array.Empty<UICommand>(),
			Strings.ConnectionsListTitle,
			IoCExtension.GetViewKey(typeof(GridDialogView2)),
			connectionsListViewModel,
			null,
			parentViewModel);
	}

	/// <summary>
	/// Unlike most methods here, it has no null guard, and the key goes to ShowDialog as its
	/// parameter argument.
	/// </summary>
	public static void ShowConnectorTypeSelector(this IDialogService dialogService, object parentViewModel, string key)
	{
		var connectorViewModel = parentViewModel.Resolve<ConnectorSelectionViewModel>();
		connectorViewModel.SetParentViewModel(parentViewModel);

		dialogService.ShowDialog(null,
			Strings.SelectConnectorTypeTitle,
			IoCExtension.GetViewKey(typeof(DialogsView)),
			connectorViewModel,
			key,
			parentViewModel);
	}

	/// <summary>
	/// The view model is created by the factory inside ShowDialogAndCreateViewModel rather than up
	/// front. The dialog's result is ignored.
	/// </summary>
	public static void ShowSoundsSettings(this IDialogServiceEx dialogService, object parentViewModel)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		TraceExtensions.LogAndTraceInfo(parentViewModel, nameof(parentViewModel));
		dialogService.ShowDialogAndCreateViewModel(
			Strings.SoundsSettingsTitle,
			IoCExtension.GetViewKey(typeof(GridDialogView)),
			() => parentViewModel.Resolve<SoundsSettingsViewModel>(),
			parentResolver: parentViewModel);
	}

	/// <summary>
	/// Opens hot-key settings with no command buttons and ignores the result.
	/// </summary>
	public static void ShowHotKeysSettings(this IDialogService dialogService, object parentViewModel)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		TraceExtensions.LogAndTraceInfo(parentViewModel, nameof(parentViewModel));
		var dataContext = parentViewModel.Resolve<HotKeySettingsViewModel>();
		dialogService.ShowDialog(null,
			Strings.HotKeysSettingsTitle,
			IoCExtension.GetViewKey(typeof(HostedView)),
			dataContext,
			null,
			parentViewModel);
	}

	/// <summary>
	/// The only button has the Cancel id and isCancel set, so the window's cancel action and this
	/// button lead to the same result.
	/// </summary>
	public static void ShowAbout(this IDialogService dialogService, object parentViewModel)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		TraceExtensions.LogAndTraceInfo(parentViewModel, nameof(parentViewModel));
		var aboutProgramViewModel = parentViewModel.Resolve<ViewModelStatus>();
		dialogService.ShowDialog(new UICommand[] {
				new(
					id: MessageBoxResult.Cancel,
					caption: Strings.CloseButton,
					command: null,
					isDefault: false,
					isCancel: true)
			},
			Strings.AboutPropgram,
			IoCExtension.GetViewKey(typeof(SimpleView)),
			aboutProgramViewModel,
			null,
			parentViewModel);
	}

	/// <summary>
	/// The editor view model is disposed by the using declaration when the method returns, which
	/// happens after ShowDialog comes back. The title appends the drawing object's string form, and
	/// the chart host of that object serves as the parent.
	/// </summary>
	public static void ShowChartSettings(this IDialogServiceEx dialogService, DrawingObject drawingObject)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		using var viewModel = new DrawingObjectEditorViewModel
		{
			SelectedObject = drawingObject
		};
		((IDialogService)dialogService).ShowDialog(
			dialogCommands: null,
			title: $"{Strings.SettingsText} {drawingObject}",
			IoCExtension.GetViewKey(typeof(DrawingObjectSettingsView)),
			viewModel,
			parameter: null,
			parentViewModel: drawingObject.ChartCore.GetChartHost());
	}

	/// <summary>
	/// Has no null guard on dialogService. Here the view model is resolved before logging, the
	/// reverse of the other methods.
	/// </summary>
	public static void ShowExchangesSettings(this IDialogService dialogService, object parentViewModel)
	{
		var exchangesListViewModel = parentViewModel.Resolve<ExchangeSettingsViewModel>();
		TraceExtensions.LogAndTraceInfo(parentViewModel, nameof(parentViewModel));

		dialogService.ShowDialog(new UICommand[]
			{
				new(MessageBoxResult.Cancel, Strings.CloseButton, null, isCancel: true)
			},
			Strings.ExchangesSettings,
			IoCExtension.GetViewKey(typeof(EmptyView)),
			exchangesListViewModel,
			null,
			parentViewModel);
	}

	/// <summary>
	/// Apply carries the OK id and runs ApplyCommand. The outcome is not returned, so only the
	/// command applies any change.
	/// </summary>
	public static void ShowTimeZoneSettings(this IDialogService dialogService, object parentViewModel)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		TraceExtensions.LogAndTraceInfo(parentViewModel, nameof(parentViewModel));
		var timeZoneInfoListVM = parentViewModel.Resolve<TabbedWindowViewModel>();

		dialogService.ShowDialog(new[]
			{
				new UICommand(MessageBoxResult.OK, Strings.Apply, timeZoneInfoListVM.ApplyCommand),
				new(MessageBoxResult.Cancel, Strings.Cancel, null, isCancel: true)
			},
			Strings.ChangeTimeZone,
			IoCExtension.GetViewKey(typeof(DataContextAwareView)),
			timeZoneInfoListVM,
			null,
			parentViewModel);
	}

	/// <summary>
	/// Builds the view model directly around the cloned settings, with services resolved from the
	/// parent. It returns the view model's IsOk flag, so the caller learns whether to keep the
	/// edited clone.
	/// </summary>
	public static bool ShowCommonSettings(this IDialogService dialogService, object parentViewModel, PlatformSettings clonedSettings)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		TraceExtensions.LogAndTraceInfo(parentViewModel, nameof(parentViewModel));
		var dataContext = new GeneralSettingsViewModel(
			clonedSettings,
			parentViewModel.Resolve<HistoryMarketDataSource>(),
			parentViewModel.Resolve<IDialogService2>(),
			parentViewModel.Resolve<IProductInfo>(),
			parentViewModel.Resolve<PathProvider>());

		dialogService.ShowDialog(null, Strings.CommonSettingsTitle, IoCExtension.GetViewKey(typeof(DialogHostView)), dataContext, null, parentViewModel);
		return dataContext.IsOk;
	}

	/// <summary>
	/// The trade goes into the view model before display. Returns true only when the OK command
	/// closed the dialog.
	/// </summary>
	public static bool ShowTradeDialog(this IDialogServiceEx dialogService, MyTrade item, string title, object parentViewModel)
	{
		var dataContext = parentViewModel.Resolve<PortfolioDialogViewModel>();
		dataContext.Model = item;
		var result = ((IDialogService) dialogService).ShowDialog(new[]
			{
				new UICommand(MessageBoxResult.OK, Strings.OKButton, dataContext.OkCommand, isDefault: true),
				new(MessageBoxResult.Cancel, Strings.CancelButton, null, isCancel: true)
			},
			title,
			IoCExtension.GetViewKey(typeof(TradeEditView)),
			dataContext,
			null,
			parentViewModel);

		return result.GetMessageBoxResult() == MessageBoxResult.OK;
	}

	/// <summary>
	/// The caller's callback gets the view model before it is shown, so it can add buttons. The
	/// explicit cast throws if the view model does not implement IAdditionalButtonsPanel.
	/// </summary>
	public static DialogResult<IEnumerable<MyTrade>> SelectTrades(this IDialogServiceEx dialogService, Action<IAdditionalButtonsPanel> onInitialized, object parentViewModel)
	{
		var dataContext = parentViewModel.Resolve<TradeSelectionViewModel>();
		onInitialized?.Invoke((IAdditionalButtonsPanel)dataContext);
		((IDialogService) dialogService).ShowDialog(null, dataContext.DisplayTitle, IoCExtension.GetViewKey(typeof(GridColumnsView3)), dataContext, null, parentViewModel);

		// CheckedTrades is returned whatever IsOk is, so callers must test IsOk before using
		// Result.
		var result = new DialogResult<IEnumerable<MyTrade>> { IsOk = dataContext.IsOk, Result = dataContext.CheckedTrades };
		return result;
	}

	/// <summary>
	/// The Reset button has a null id, so it is not tied to any MessageBoxResult. Only OK and
	/// Cancel carry ids.
	/// </summary>
	public static void ShowCommissionRates(this IDialogService dialogService, object parentViewModel)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		TraceExtensions.LogAndTraceInfo(parentViewModel, nameof(parentViewModel));
		var dataContext = parentViewModel.Resolve<CommissionSettingsViewModel2>();
		dialogService.ShowDialog(new[]
			{
				new UICommand(null, Strings.Reset, dataContext.ResetCommand),
				new UICommand(MessageBoxResult.OK, Strings.OKButton, dataContext.OkCommand, isDefault: true),
				new(MessageBoxResult.Cancel, Strings.CancelButton, null, isCancel: true)
			},
			Strings.CommissionRates,
			IoCExtension.GetViewKey(typeof(SearchGridView)),
			dataContext,
			null,
			parentViewModel);
	}

	/// <summary>
	/// isNew picks both the title and the OK caption. For example, true gives
	/// AddPortfolioGroupTitle with AddButton, and false gives EditPortfolioGroupTitle with
	/// AlterButton. The positional true on the OK command is isDefault.
	/// </summary>
	public static bool ShowPortfolioGroupEditor(this IDialogService dialogService, Portfolio item, bool isNew, object parentViewModel)
	{
		var dataContext = parentViewModel.Resolve<PortfolioEditViewModel>();
		var title = isNew ? Strings.AddPortfolioGroupTitle : Strings.EditPortfolioGroupTitle;
		var okButtonName = isNew ? Strings.AddButton : Strings.AlterButton;
		dataContext.IsNew = isNew;
		dataContext.Model = item;
		var result = dialogService.ShowDialog(new[]
			{
				new UICommand(MessageBoxResult.OK, okButtonName, dataContext.OkCommand, true),
				new(MessageBoxResult.Cancel, Strings.CancelButton, null, isCancel: true)
			},
			title,
			IoCExtension.GetViewKey(typeof(LinkedGridView)),
			dataContext,
			null,
			parentViewModel);

		return result.GetMessageBoxResult() == MessageBoxResult.OK;
	}

	/// <summary>
	/// Returns true only when the OK command closed the dialog.
	/// </summary>
	public static bool ShowStrategyTemplateSettings(this IDialogService dialogService, StrategyTemplateSettings template, object parentViewModel)
	{
		var dataContext = parentViewModel.Resolve<StrategyTemplateViewModel2>();
		dataContext.Model = template;
		var result = dialogService.ShowDialog(new[]
			{
				new UICommand(MessageBoxResult.OK, Strings.OKButton, dataContext.OkCommand, isDefault: true),
				new(MessageBoxResult.Cancel, Strings.CancelButton, null, isCancel: true)
			},
			Strings.StrategyTemplateSettingsTitle,
			IoCExtension.GetViewKey(typeof(PanelUserControl)),
			dataContext,
			null,
			parentViewModel);

		return result.GetMessageBoxResult() == MessageBoxResult.OK;
	}

	/// <summary>
	/// When dialogService is null, no dialog opens and the answer comes from the view model's
	/// IsAccepted as resolved.
	/// </summary>
	public static DialogResult<IATMStrategy> SelectStrategy(this IDialogService dialogService, object parentViewModel)
	{
		var dataContext = parentViewModel.Resolve<StrategyPickerViewModel>();
		dialogService?.ShowDialog(dialogCommands: null,
			title: Strings.AddStrategyTitle,
			IoCExtension.GetViewKey(typeof(PlaceholderView4)),
			dataContext,
			null,
			parentViewModel);

		// A rejected pick returns a default DialogResult, with IsOk left at its default and Result
		// unset.
		return dataContext.IsAccepted 
			? new DialogResult<IATMStrategy> { IsOk = true, Result = dataContext.SelectedStrategy } 
			: new DialogResult<IATMStrategy>();
	}

	/// <summary>
	/// The strategy travels as the dialog parameter, not as a view model property. A null header
	/// falls back to SettingsStrategyGrupHeader.
	/// </summary>
	public static bool ConfirmStrategyGroup(this IDialogService dialogService, IATMStrategy strategy,
		object parentViewModel, bool yesNoButtons, string header)
	{
		var dataContext = parentViewModel.Resolve<StrategyTemplateDialogViewModel>();
		dataContext.YesNoButtons = yesNoButtons;
		dialogService?.ShowDialog(dialogCommands: null, title: header ?? Strings.SettingsStrategyGrupHeader,
			IoCExtension.GetViewKey(typeof(StrategyGroupSettingsView)), dataContext, strategy,
			parentViewModel);
		return dataContext.IsOk;
	}

	public static void ShowSystemMessage(this IDialogService dialogService, SystemMessage systemMessage, object parentViewModel)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));
		if (systemMessage == null)
			throw new ArgumentNullException(nameof(systemMessage));

		var dataContext = parentViewModel.Resolve<SystemMessageViewModel>();
		// Model must be set first, because the title is read from Header on the next statement.
		dataContext.Model = systemMessage;
		dialogService.ShowDialog(dialogCommands: null, title: dataContext.Header, 
			IoCExtension.GetViewKey(typeof(ViewUserControl)), dataContext, 
			parameter: null,
			parentViewModel);
	}

	/// <summary>
	/// The title depends on isWorkspaceLoading. The factory resolves the instruments provider from
	/// root and calls RebuildPanels before handing the view model over, so the panel list exists
	/// when the view binds.
	/// </summary>
	public static void ShowWorkspaceLoading(this IDialogServiceEx dialogService, WorkspaceViewModel workspace, bool isWorkspaceLoading, object root)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));
		if (workspace == null)
			throw new ArgumentNullException(nameof(workspace));

		dialogService.ShowDialogAndCreateViewModel(
			title: isWorkspaceLoading ? Strings.LoadingWorkspace : Strings.NotLoadedModules,
			IoCExtension.GetViewKey(typeof(TwoColumnView)),
			viewModelFactory: () =>
			{
				var instrumentsProviderVM = root.Resolve<IInstrumentsProvider>();
				var vm = new SkipPanelsDialogViewModel(workspace, instrumentsProviderVM) { ShowInLoading = isWorkspaceLoading };
				vm.RebuildPanels();
				return vm;
			},
			rootParameter: null,
			parentResolver: root);
	}

	public static void ShowAdjustMargin(this IDialogService dialogService, Position item, object parentViewModel)
	{
		// Resolved from the dialog service, not from parentViewModel. The parent is only passed on
		// as the owner.
		var dataContext = ResolveExtension.Resolve<AdjustMarginViewModel>(dialogService);
		dataContext.Position = item;
		dialogService.ShowDialog(new[]
			{
				new UICommand(MessageBoxResult.OK, Strings.OKButton, dataContext.ConfirmCommand, isDefault: true),
				new(MessageBoxResult.Cancel, Strings.CancelButton, null, isCancel: true)
			},
			Strings.AdjustMargin,
			IoCExtension.GetViewKey(typeof(AdjustMarginView)),
			dataContext,
			null,
			parentViewModel);
	}

	/// <summary>
	/// The &amp;&amp; short-circuits, so the stop-orders agreement is shown only after the OCO one
	/// has been accepted or was not required. Either refusal returns false.
	/// </summary>
	public static bool ConfirmConnectorSettings(this IItemCollectionHandler handler, IDialogService dialogService,
		IConnectorSettings connectorSettings, object parentViewModel)
	{
		return ShowAgreementDialog(handler, dialogService, connectorSettings,
			       OrderAgreementExtensions.GetOcoOrdersAgreement(handler, connectorSettings), parentViewModel) &&
		       ShowAgreementDialog(handler, dialogService, connectorSettings,
			       OrderAgreementExtensions.GetStopOrdersAgreement(handler, connectorSettings), parentViewModel);
	}

	private static bool ShowAgreementDialog(IItemCollectionHandler handler, IDialogService dialogService,
		IConnectorSettings connectorSettings, ValueKey agreement, object parentViewModel)
	{
		// A null agreement means none is required for these settings, and it counts as accepted.
		if (agreement == null)
			return true;

		var dlgVM = (new ConnectorDialogViewModel(connectorSettings, agreement))
			.SetParentViewModel(parentViewModel);

		// Uses the short ShowDialog overload with an empty title and no parent, then reads
		// acceptance from IsOk.
		dialogService.ShowDialog(
			dialogCommands: null,
			title: string.Empty,
			IoCExtension.GetViewKey(typeof(SettingsPanelControl)),
			dlgVM);

		if (!dlgVM.IsOk)
			return false;

		// Recorded in the handler only after acceptance. A refusal adds nothing.
		handler.AddItem(agreement);
		return true;
	}

	public static InterviewData ShowInterviewSetup(this IDialogService dialogService, bool isDemo, bool isExpired, object parentViewModel)
	{
		var viewModel = ResolveExtension.Resolve<SetupInterviewViewModel>(parentViewModel);
		viewModel.IsDemo = isDemo;
		viewModel.IsExpired = isExpired;
		// The demo and expired flags are set before display. Whatever the view model holds in
		// Model afterwards is returned, whether it was filled or not.
		dialogService.ShowDialog(null, Strings.SetUpWorkspaceTitle, IoCExtension.GetViewKey(typeof(InterviewSetupView)),
			viewModel, null, parentViewModel);
		return viewModel.Model;
	}

	public static bool ShowRatePlatform(this IDialogService dialogService, object parentViewModel)
	{
		var viewModel = ResolveExtension.Resolve<QuickStartDialogViewModel>(parentViewModel);

		// Returns the view model's IsFinished flag once ShowDialog returns.
		dialogService.ShowDialog(null, Strings.RatePlatform, IoCExtension.GetViewKey(typeof(DelegateHostView)), viewModel, null,
			parentViewModel);

		return viewModel.IsFinished;
	}

	public static void ShowFeatureRequest(this IDialogService dialogService, object parentViewModel)
	{
		var dataContext = ResolveExtension.Resolve<SuggestFunctionViewModel>(parentViewModel);

		// Only the Send button is offered, so no command carries a Cancel id.
		dialogService.ShowDialog(new[]
			{
				new UICommand(MessageBoxResult.OK, Strings.SendButton, dataContext.OkCommand, isDefault: true),
			},
			Strings.RequestNewFunction,
			IoCExtension.GetViewKey(typeof(PlaceholderView5)),
			dataContext,
			null,
			parentViewModel);
	}

	public static bool ShowDemoTariffs(this IDialogService dialogService, object parentViewModel)
	{
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));
		if (parentViewModel == null)
			throw new ArgumentNullException(nameof(parentViewModel));
		
		// Exceptions from resolving, from starting the load or from the dialog are logged and
		// turned into false. A true result means the dialog was shown, not that the user did
		// anything.
		try
		{
			var viewModel = ResolveExtension.Resolve<SettingsViewModel>(parentViewModel);

			viewModel.LoadModelAsync();
			
			dialogService.ShowDialog(null, Strings.DemoTariffsHeader,
				IoCExtension.GetViewKey(typeof(PlaceholderView3)),
				viewModel, null,
				parentViewModel);

			return true;
		}
		catch (Exception Ex)
		{
			LoggerHelper.LogError(parentViewModel, "Failed to show demo tariffs.", Ex, true);
			return false;
		}
	}

	/// <summary>
	/// The chart template of that name: the stored copy, or after asking the installed one; null
	/// when neither loads. Without messages only the stored copy is tried.
	/// </summary>
	public static ChartSettings SelectChartTemplate(SettingsGroup settings, string template, IDialogService dialogService, object parentViewModel, bool showMessages) =>
		LoadChartSettings(settings.GetTemplatesGroup(), template, dialogService, parentViewModel, showMessages);

	/// <summary>
	/// The chart template of that name from the chart templates group itself.
	/// </summary>
	public static ChartSettings LoadChartSettings(SettingsGroup templates, string template, IDialogService dialogService, object parentViewModel, bool showMessages) =>
		LoadTemplate<ChartSettings>(templates, template, dialogService, EmbeddedStringLoader.Lookup(1805349878), PlatformPaths.ChartLocalTemplates, parentViewModel, showMessages);

	/// <summary>
	/// The chart snapshot of that name, found as <see cref="SelectChartTemplate"/> finds a template.
	/// </summary>
	public static ChartSettings SelectChartSnapshot(SettingsGroup settings, string snapshot, IDialogService dialogService, object parentViewModel, bool showMessages) =>
		LoadTemplate<ChartSettings>(settings.GetStrategySubGroup(), snapshot, dialogService, EmbeddedStringLoader.Lookup(1805349853), PlatformPaths.ChartLocalSnapshots, parentViewModel, showMessages);

	/// <summary>
	/// The positions list template of that name from the positions templates group, found as
	/// <see cref="SelectChartTemplate"/> finds a template.
	/// </summary>
	public static PositionsListSettings SelectPositionsTemplate(SettingsGroup templates, string template, IDialogService dialogService, object parentViewModel) =>
		LoadTemplate<PositionsListSettings>(templates, template, dialogService, EmbeddedStringLoader.Lookup(1805349803), PlatformPaths.PositionsLocalTemplates, parentViewModel, true);

	/// <summary>
	/// With showMessages false, only the settings group is read. The as cast yields null when the
	/// entry is missing, fails to load or holds another type. With messages, the fallback to the
	/// installed file and the user prompt are added.
	/// </summary>
	private static TTemplate LoadTemplate<TTemplate>(SettingsGroup group, string template, IDialogService dialogService, string extension, PlatformPaths platformPaths, object parentViewModel, bool showMessages)
		where TTemplate : class
	{
		if (!showMessages)
			return group.LoadSettings<ParameterTemplateSettings>(template, out var stored) ? stored.Value as TTemplate : null;

		return group.LoadTemplateWithMessageBox<TTemplate, ParameterTemplateSettings>(template, dialogService, extension, platformPaths,
			Strings.TemplateFileDamaged, Strings.LoadDefaultPanelParamtersMessage, parentViewModel);
	}

	private static TTemplate LoadTemplateWithMessageBox<TTemplate, TParameter>(this SettingsGroup settings, string template, IDialogService dialogService,
		string extension, PlatformPaths platformPaths, string errorMessage, string confirmMessage,
		object parant)
		where TTemplate : class
		where TParameter : ParameterTemplateSettings, new()
	{
		if (settings == null)
			throw new ArgumentNullException(nameof(settings));
		if (template == null)
			throw new ArgumentNullException(nameof(template));
		if (dialogService == null)
			throw new ArgumentNullException(nameof(dialogService));

		if (settings.LoadSettings<TParameter>(template, out var templateParameter))
			return templateParameter.Value as TTemplate;

		var productInfo = settings.Resolve<IProductInfo>();
		var path = System.IO.Path.ChangeExtension(template, extension);
		if (!settings.LoadPlatformPath<TParameter>(path, platformPaths, out var path_template))
		{
			// Reached when the group has no usable entry and the installed file, named as the
			// template with its extension swapped for the given one, is missing or unreadable. The
			// user gets a warning with the product name as caption.
			dialogService.ShowMessageBox(parant, message => message
				.Caption(productInfo.GetProductName())
				.Message(errorMessage)
				.Buttons(MessageBoxButton.OK)
				.Icon(MessageBoxImage.Warning));
			// For the class constraint this is null. When the file did load, the user is asked
			// next. Only Yes saves that copy into the group under the template name and returns
			// its Value, through a direct cast that throws on a wrong type, unlike the as cast
			// used for stored entries.
			return default;
		}

		var result = dialogService.ShowMessageBox(parant, message => message
			.Caption(productInfo.GetProductName())
			.Message(confirmMessage)
			.Icon(MessageBoxImage.Question)
			.Buttons(MessageBoxButton.YesNo));

		if (result == null || result.GetMessageBoxResult(MessageBoxResult.None) != MessageBoxResult.Yes) 
			return default;

		settings.Save(template, path_template);
		return (TTemplate)(object)path_template.Value;
	}

	/// <summary>
	/// Reports success only when something loaded and its Value is non-null. Any exception during
	/// loading is logged and reported as false.
	/// </summary>
	private static bool LoadSettings<TTemplate>(
		this SettingsGroup settings, string template, out TTemplate templateParameter) 
		where TTemplate : ParameterTemplateSettings, new()
	{
		try
		{
			templateParameter = settings.Load<TTemplate>(template);
			
			// A loaded object whose Value is null still sits in the out parameter while false is
			// returned.
			return (templateParameter?.Value != null) ? true : false;
		}
		catch (Exception ex)
		{
			// The out parameter must be assigned on every path, so it is cleared here before the
			// failure is reported.
			templateParameter = null;
			LoggerHelper.LogError("LoadTemplateWithMessageBox", "Failed to load attached template. Default will be used.", ex, true);
			return false;
		}
	}

	/// <summary>
	/// Looks up the file through the PathProvider and deserializes it with the group's own
	/// serializer. A missing file gives false without logging, while a read or deserialize failure
	/// is logged.
	/// </summary>
	private static bool LoadPlatformPath<TTemplate>(
		this SettingsGroup settings, string template, PlatformPaths applicationPaths, out TTemplate templateParameter) where TTemplate : ParameterTemplateSettings, new()
	{
		var path_platform = settings.Resolve<PathProvider>();
		var serializer = settings.Serializer;
		// The explicit cast throws if the resolved PathProvider does not implement
		// IAppDataPathProvider<PlatformPaths>.
		var path = ((IAppDataPathProvider<PlatformPaths>)path_platform).GetPath(applicationPaths, template, true);

		if (!System.IO.File.Exists(path))
		{
			templateParameter = null;
			return false;
		}

		try
		{
			// The whole file is read into memory, and the byte array is handed to the serializer.
			var pathTemplate = System.IO.File.ReadAllBytes(path);
			templateParameter = serializer.Deserialize<TTemplate>(pathTemplate);
			return true;
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError("Extension.LoadPlatformPath()", "Error load platform settings.", ex, true);
			templateParameter = null;
			return false;
		}
	}

	/// <summary>
	/// The body is empty, so a call has no effect on the dispatcher.
	/// </summary>
	public static void Touch(this Dispatcher dispatcher)
	{
	}

	public static void OpenPopupFor(this Popup popup, FrameworkElement element)
	{
		// The theme is applied first, so the popup's content is styled like the application before
		// it opens.
		ThemeManager.SetThemeName(popup, ApplicationThemeHelper.ApplicationThemeName);
		// Placement follows the mouse pointer. The element is used only for its DataContext, not
		// as a placement target.
		popup.Placement = PlacementMode.MousePoint;
		popup.DataContext = element.DataContext;
		// Opening comes last, so placement, theme and DataContext are all in place when the popup
		// shows.
		popup.IsOpen = true;
	}
	
	public static IEnumerable<string> GetAvailableFeatures(this IAccountInfoProvider service)
	{
		// Where is deferred, so CheckFeature runs on each enumeration of the result, not here.
		// Three order types are kept only when the account has the matching feature, and every
		// other name passes through.
		return ThemeNames.GetThemeNames().Where(d =>
			d switch
			{
				NetTradingPlatformOrderTypes.HwPrdStpMkt => service.CheckFeature(FeatureNames.HwPrdStpMkt()),
				NetTradingPlatformOrderTypes.HwPrdStpLmt => service.CheckFeature(FeatureNames.HwPrdStpLmt()),
				NetTradingPlatformOrderTypes.PrdStpLmt => service.CheckFeature(FeatureNames.PrdStpLmt()),
				_ => true
			});
	}
}
