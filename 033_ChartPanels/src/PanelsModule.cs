/*
 * Registers the panels of a trading workspace with an Autofac container and, when a panel needs
 * instruments, asks the user to pick contracts. Load first registers named logger view models,
 * then sets up each panel type through a fluent builder chain: its content, caption and toolbar
 * views, its window region, floating and dialog sizes, settings tabs, parameter templates and
 * default parameter. The chart, smart tape, all-prices, smart DOM and bid/ask tape panels pass a
 * typed ShowSelectContractsDialog callback to UseParameter. The watchlist instead passes
 * ShowSelectContractsDialogForWatchlist, which reaches the contract dialog through the non-generic
 * ShowSelectContractsDialog. The members share no fields; all state flows through the builder and
 * the panel config objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Autofac;
using ChartPanels;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.Views.Layouts;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Properties;
using BRARIVIA.Platform.Settings.AllPrices;
using BRARIVIA.Platform.Settings.BidAskTape;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Positions;
using BRARIVIA.Platform.Settings.SmartDOM;
using BRARIVIA.Platform.Settings.SmartTape;
using Utils.Common.Logging;
using Utils.Common.Settings;

public sealed partial class PanelsModule : Module
{
    /// <summary>
    /// Opens the contract picker for a panel being shown and turns the dialog outcome into a
    /// DialogResult. A cancelled or failed pick gives a fail result with no contracts; a confirmed
    /// pick is wrapped unchanged, so its Result may still be empty.
    /// </summary>
    private DialogResult<IEnumerable<Contract>> ShowSelectContractsDialog(
        IShowPanelConfig config,
        SelectionOptions settings)
    {
        // The timing covers only the service lookups and owner-window resolution, since the
        // stopwatch stops before the dialog opens. The logged time therefore never includes the
        // user's time in the dialog.
        var stopwatch = Stopwatch.StartNew();
        // Both services come from the panel's parent view model, so the dialog is hosted in that
        // view model's context rather than a global one.
        var dpiVm = config.ParentViewModel;
        var dialogService = dpiVm.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805349171));
        var currentDockLayoutManagerService = dpiVm.GetService<ICurrentDockLayoutManagerService>();
        // The owner is looked up by the config's own target name and falls back to the target of
        // the panel it is centred on. If the dock layout service is missing, the conditional call
        // yields null and the check below takes over.
        var ownerWindow = currentDockLayoutManagerService?.GetOwnerWindow(config.TargetName ?? config.PanelParameter?.CenterByPanel?.TargetName);

        // A null owner, from a missing service or an unknown target, falls back to the
        // application's main window so the dialog always has an owner.
        if (ownerWindow is null)
            ownerWindow = Application.Current.MainWindow;

        stopwatch.Stop();
        LoggerHelper.LogInfo(this, "GetContracts after {Time}", stopwatch.Elapsed);
        // The dialog is shown with the caller's SelectionOptions, so single or multiple selection
        // is decided by the caller, as the watchlist does with MultiSelect.
        var contracts = DialogExtensions2.SelectContracts(dialogService, dpiVm, settings, ownerWindow);

        // Only the IsOk flag is checked; any other state of the returned result is collapsed into
        // a plain fail.
        if (!contracts.IsOk)
            return DialogResult.CreateFail<IEnumerable<Contract>>();

        return DialogResult.Create(contracts.Result);
    }

    /// <summary>
    /// Parameter callback for the watchlist panel. Returning false tells the caller the panel setup
    /// was cancelled; returning true means the settings are ready to use.
    /// </summary>
    private bool ShowSelectContractsDialogForWatchlist(IShowPanelConfig config, WatchlistSettings s)
    {
        // A panel that already carries a parameter, such as one restored with saved settings,
        // keeps it and never opens the dialog.
        if (config.Parameter is not null)
            return true;

        // The watchlist lets the user pick several contracts at once, unlike the single call shape
        // used elsewhere.
        var dialogResult = ShowSelectContractsDialog(config, new SelectionOptions { MultiSelect = true });

        if (!dialogResult.IsOk)
            return false;

        // The null check runs only after the dialog succeeds, so a null settings object still lets
        // the user pick contracts before the exception is thrown. settings and s are the same
        // object from here on.
        var settings = s ?? throw new InvalidOperationException("Invalid cast to WatchlistSettings");
        // A confirmed dialog with a null Result stores an empty identifier array rather than null,
        // so the line below can always enumerate it.
        settings.ContractIdentifiers = dialogResult.Result?.Select(d => d.Identifier).ToArray() ?? Array.Empty<ContractIdentifier>();
        var identifiers = settings.ContractIdentifiers;
        // OfType<long> drops any ObvenoId that is not a long value, such as a null. Contracts can
        // therefore be shorter than ContractIdentifiers. For example, three picked identifiers
        // with one missing ObvenoId give a Contracts array of length two.
        s.Contracts = identifiers.Select(by => by.ObvenoId).OfType<long>().ToArray();
        // Reached only after both arrays have been written, so the caller sees ContractIdentifiers
        // and Contracts set together.
        return true;
    }

    /// <summary>
    /// Called by Autofac when the module is registered; every registration is recorded on the given
    /// builder and nothing is resolved here.
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        // The base registrations run before the panel registrations that follow.
        base.Load(builder);
        // Each logger view model gets a name and an id from looked-up strings. new Guid throws
        // FormatException if a looked-up string is not a valid GUID, which would stop Load at that
        // line.
        LoggerRegistrations.RegisterViewModel<ChartPanelViewModel2>(builder, EmbeddedStringLoader.Lookup(1805348428), new Guid(EmbeddedStringLoader.Lookup(1805347366)));
        LoggerRegistrations.RegisterViewModel<SmartTapeViewModel>(builder, EmbeddedStringLoader.Lookup(1805348392), new Guid(EmbeddedStringLoader.Lookup(1805347341)));
        LoggerRegistrations.RegisterViewModel<AllPricesViewModel>(builder, EmbeddedStringLoader.Lookup(1805348364), new Guid(EmbeddedStringLoader.Lookup(1805347576)));
        LoggerRegistrations.RegisterViewModel<SmartDomViewModel>(builder, EmbeddedStringLoader.Lookup(1805348440), new Guid(EmbeddedStringLoader.Lookup(1805347495)));
        LoggerRegistrations.RegisterViewModel<BidAskTapeViewModel>(builder, EmbeddedStringLoader.Lookup(1805348409), new Guid(EmbeddedStringLoader.Lookup(1805347474)));
        LoggerRegistrations.RegisterViewModel<WatchlistViewModel>(builder, EmbeddedStringLoader.Lookup(1805347705), new Guid(EmbeddedStringLoader.Lookup(1805347657)));

        // The logs panel is created with defaults of 1000 entries, errors and warnings shown,
        // auto-scrolling on and seven days kept. The parameter lambda builds a new LogsSettings
        // each time it is invoked, so panels do not share one settings object.
        builder.RegisterSinglePanelViewModel<LogsViewModel>()
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805347636), true)
            .DefaultVisible(true)
            .ContentView<LogGridView>(false)
            .Title(_ => Strings.LogsPanel)
            .ShowIn(MainWindowRegions.Main)
            .ToolBar<ItemListView>()
            .UseParameter(static () => new LogsSettings
            {
                MaximumCount = 1000,
                IsError = true,
                IsWarning = true,
                AllowAutoScrolling = true,
                StoreDays = 7,
            })
            .SettingsTitle(static () => Strings.LogsSettingsTitle)
            .SettingsDialogSize(new Size(400, 450))
            .AddSettingsView<LogsSettingsView>(
                static (logsVm, _) => logsVm.Resolve<DeferredItemsViewModel>().SetParentViewModel(logsVm),
                static () => Strings.LogsLevel)
            .AddPropertyGridSettingsView(logsVm => logsVm.CommonSettings, static () => Strings.CommonSettingsTitle);

        // The chart name key passed to UseCustomParameterTemplates below is the same key used for
        // the chart logger in the block above. Two property-grid tabs edit the same
        // Core.Parameters object and differ only in their lookup key and title. Clone and
        // attach/detach are hidden for this panel.
        builder.RegisterPanelViewModel<ChartPanelViewModel2>()
            .ContentView<Chart>()
            .CaptionView<CaptionView>()
            .ShowIn(MainWindowRegions.Root)
            .UseInAttachMenu(static () => Strings.ChartMenu)
            .AllowGrouping()
            .AddPropertyGridSettingsView(static chartVm => chartVm.Core.Parameters, EmbeddedStringLoader.Lookup(1805332073), static () => Strings.VisualSettings)
            .AddPropertyGridSettingsView(static chartVm => chartVm.Core.Parameters, EmbeddedStringLoader.Lookup(1805347587), static () => Strings.ClustersSettings)
            .AddPropertyGridSettingsView(static chartVm => chartVm.Core.ChartTrader, EmbeddedStringLoader.Lookup(1805347605), static () => Strings.TradingSettings)
            .AddSettingsView<DataFeedView>(
                static (vm, settings) =>
                {
                    // The templates tab is built from four services resolved through the chart
                    // view model, plus its favourite templates and the settings value the builder
                    // passes in.
                    var settingsGroup = vm.Resolve<SettingsGroup>();
                    var templateProvider = vm.Resolve<IDefaultParameterTemplateProvider>();
                    var settingsAdapter = vm.Resolve<ChartTemplateSettingsMapper>();
                    var settingsStorage = vm.Resolve<ChartSettingsMapper>();

                    // TabsViewModel takes its arguments by position, so the order of the two
                    // mappers must match its constructor.
                    return new TabsViewModel(
                        vm,
                        settingsGroup,
                        vm.FavoriteChartTemplates,
                        templateProvider,
                        settingsAdapter,
                        settingsStorage,
                        settings);
                },
                static () => Strings.Templates)
            .UseCustomParameterTemplates(EmbeddedStringLoader.Lookup(1805348428), EmbeddedStringLoader.Lookup(1805349878), EmbeddedStringLoader.Lookup(1805334813))
            .SettingsTitle(static () => Strings.ChartSettings)
            .FloatingSize(new Size(1024, 800))
            .UseParameter<ChartSettings>(Resources.DefaultChartTemplate, ShowSelectContractsDialog<ChartSettings>)
            .OnCreated(panelViewModel => LoggerRegistrations.SetParentLoggerFromPanel(panelViewModel))
            .SetCloneVisible(false)
            .SetAttachDetachVisible(false);

        // The smart tape panel has visual, filter and alert property-grid tabs. Its markets tab
        // carries a third delegate that is true only when the panel's contract is a futures
        // instrument.
        builder.RegisterPanelViewModel<SmartTapeViewModel>()
            .ContentView<BigTradePanel>()
            .CaptionView<CaptionView>()
            .AllowGrouping()
            .ShowIn(MainWindowRegions.Root)
            .Title(static _ => Strings.SmartTapeTitle)
            .ToolBar<TilePanel>()
            .FloatingSize(new Size(550, 650))
            .UseInAttachMenu(static () => Strings.SmartTapeMenu)
            .SettingsTitle(static () => Strings.SmartTapeSettingsTitle)
            .AddPropertyGridSettingsView(static tsVm => tsVm.ColorSettings, static () => Strings.VisualSettingsTitle)
            .AddPropertyGridSettingsView(static tsVm => tsVm.FiltersSettings, static () => Strings.FiltersTitle)
            .AddPropertyGridSettingsView(static tsVm => tsVm.AlertSettings, static () => Strings.AlertsTitle)
            .AddSettingsView<SearchView>(
                static (tsVm, _) => tsVm.MarketsSettings,
                static () => Strings.MarketsTitle,
                static tsVm => tsVm.Contract.Type == InstrumentTypes.Futures)
            .UseParameterTemplates(EmbeddedStringLoader.Lookup(1805347823), EmbeddedStringLoader.Lookup(1805347839))
            .UseParameter<SmartTapeSettings>(ShowSelectContractsDialog<SmartTapeSettings>)
            .OnCreated(panelViewModel => LoggerRegistrations.SetParentLoggerFromPanel(panelViewModel))
            .SetCloneVisible(false)
            .SetAttachDetachVisible(false);

        // The all-prices panel has no settings tabs of its own; its setup is a content view, a
        // toolbar, a size and the contract callback.
        builder.RegisterPanelViewModel<AllPricesViewModel>()
            .ContentView<ColumnGridView>()
            .CaptionView<CaptionView>()
            .ShowIn(MainWindowRegions.Root)
            .ToolBar<ItemsHostControl>()
            .AllowGrouping()
            .FloatingSize(new Size(400, 550))
            .UseInAttachMenu(static () => Strings.AllPricesMenu)
            .UseParameter<AllPricesSettings>(ShowSelectContractsDialog<AllPricesSettings>)
            .OnCreated(panelViewModel => LoggerRegistrations.SetParentLoggerFromPanel(panelViewModel));

        // The smart DOM panel starts from a default template resource and asks for contracts
        // through the typed callback. It also registers a converter for templates stored in an
        // older format under a looked-up key.
        builder.RegisterPanelViewModel<SmartDomViewModel>()
            .ShowIn(MainWindowRegions.Root)
            .FloatingSize(new Size(500, 700))
            .ContentView<TimeAndSalesView>()
            .CaptionView<CaptionView>()
            .ToolBar<ItemsHost>()
            .AdditionalToolBar<ScaleSelector>()
            .AllowGrouping()
            .Title(static _ => Strings.SmartDOMTitle)
            .UseInAttachMenu(static () => Strings.SmartDOMMenu)
            .UseParameter<SmartDOMSettings>(Resources.DefaultSmartDOM, ShowSelectContractsDialog<SmartDOMSettings>)
            .SettingsDialogSize(new Size(750, 700))
            .AddSettingsView<ContentView>(
                static (vm, _) => vm.ColumnsSettings, static () => Strings.Columns)
            .AddPropertyGridSettingsView(static vm => vm.TradingSettings, static () => Strings.CommonSettingsTitle)
            .SettingsTitle(static () => Strings.SmartDOMSettings)
            .UseParameterTemplates(EmbeddedStringLoader.Lookup(1805347781), EmbeddedStringLoader.Lookup(1805347796))
            .ImportOldTemplate<OldTemplateConverter>(EmbeddedStringLoader.Lookup(1805347746))
            .OnCreated(panelViewModel => LoggerRegistrations.SetParentLoggerFromPanel(panelViewModel));

        // The portfolio, order and trade tables below follow one pattern: a logger name, a grid
        // content view, the main region, a title and a settings type created with no arguments.
        builder.RegisterSinglePanelViewModel<PortfolioGroupsViewModel>()
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805347752), true)
            .ContentView<GridColumnsView5>(false)
            .ToolBar<ItemsPanelView>()
            .ShowIn(MainWindowRegions.Main)
            .Title(static _ => Strings.PortfoliosTitle)
            .UseParameter<PortfoliosListSettings>();

        builder.RegisterSinglePanelViewModel<OrdersListViewModel>()
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805347769), true)
            .ContentView<GridControlView>(false)
            .ShowIn(MainWindowRegions.Main)
            .Title(static _ => Strings.OrdersTableTitle)
            .UseParameter<OrdersListSettings>();

        builder.RegisterSinglePanelViewModel<MyTradesViewModel>()
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805347722), true)
            .ContentView<GridColumnsView>(false)
            .ShowIn(MainWindowRegions.Main)
            .Title(static _ => Strings.MyTradesTableTitle)
            .UseParameter<MyTradesTableSettings>();

        // The positions panel starts from a default positions template and has a common-settings
        // tab plus a templates tab.
        builder.RegisterPanelViewModel<PositionsListViewModel>()
            .ContentView<PositionsGridView>()
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805347738), true)
            .ShowIn(MainWindowRegions.Main)
            .Title(static _ => Strings.PositionsListTitle)
            .SettingsTitle(static () => Strings.Settings)
            .UseInAttachMenu(static () => Strings.Positions)
            .FloatingSize(new Size(600, 500))
            .UseParameter<PositionsListSettings>(Resources.DefaultPositionsTemplate)
            .AddPropertyGridSettingsView(static positionsVm => positionsVm.CommonSettings, static () => Strings.CommonSettings)
            .AddSettingsView<LayoutGridView>(
                static (positionsVm, parentView) =>
                {
                    // The templates tab draws on the settings group for position templates and
                    // builds a parameter wrapper for the parent panel view model through the
                    // parent view's factory.
                    var settingsGroup = positionsVm.Resolve<SettingsGroup>();
                    var templateProvider = positionsVm.Resolve<IDefaultParameterTemplateProvider>();
                    var parameterWrapper = parentView.ParameterWrapperFactory(positionsVm.GetParentViewModel<IPanelViewModel>());
                    var favoriteTemplates = positionsVm.Resolve<FavoriteTemplatesViewModel>();

                    // The template list is saved under the store name supplied by the parent view,
                    // so it follows that view's setting.
                    return new ParameterTemplatesViewModel(
                        settingsGroup.GetPositionTemplates(),
                        parameterWrapper,
                        templateProvider,
                        favoriteTemplates,
                        parentView.ParameterTemplateStoreName);
                },
                static () => Strings.Templates)
            .UseCustomParameterTemplates(EmbeddedStringLoader.Lookup(1805347738), EmbeddedStringLoader.Lookup(1805349803), null);

        // The alerts panel opens its settings through the view model's notifier settings command
        // instead of registered settings tabs, and it starts hidden.
        builder.RegisterSinglePanelViewModel<AlertsListViewModel>()
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805345898), true)
            .SettingsCommand(vm => vm.ShowNotifiersSettingsCommand)
            .DefaultVisible(false)
            .ContentView<GridColumnsView4>(false)
            .ToolBar<AlertPanelToolbarButtons>()
            .Title(_ => Strings.AlertsTitle)
            .UseParameter<AlertsListSettings>();

        // The news panel starts hidden, and its parameter lambda creates fresh, empty
        // NewsListSettings each time.
        builder.RegisterSinglePanelViewModel<NewsListViewModel>()
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805345911), true)
            .ContentView<NewsView>(false)
            .ShowIn(MainWindowRegions.Root)
            .FloatingSize(new Size(600, 600))
            .DefaultVisible(false)
            .ToolBar<NewsPanelToolbarButtons>()
            .Title(_ => Strings.NewsTitle)
            .SettingsTitle(static () => Strings.Settings)
            .AddSettingsView<NewsFeedsSettingsView>(
                static (newsVm, _) => newsVm.NewsFeedsSettings, static () => Strings.NewsFeeds)
            .AddSettingsView<NewsCommonSettingsView>(
                static (newsVm, _) => newsVm.CommonSettings, static () => Strings.CommonSettingsTitle)
            .UseParameter(static () => new NewsListSettings());

        // The layouts list is marked Topmost, starts hidden and takes no parameter; its settings
        // action is the view model's own command.
        builder.RegisterSinglePanelViewModel<LayoutsListViewModel>()
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805345858), true)
            .DefaultVisible(false)
            .ContentView<LayoutsListView>(false)
            .Topmost()
            .ShowIn(MainWindowRegions.Root)
            .SettingsCommand(vm => vm.LayoutsSettingsCommand)
            .Title(_ => Strings.LayoutsListTitle);

        // The statistics panel is visible by default, shows in the main region and has a main and
        // an additional toolbar.
        builder.RegisterSinglePanelViewModel<StatisticsViewModel>()
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805345868), true)
            .DefaultVisible(true)
            .ContentView<TabLoadingView>(false)
            .UseParameter<StatisticsSettings>()
            .ShowIn(MainWindowRegions.Main)
            .Title(_ => Strings.Statistics)
            .ToolBar<ItemsViewControl>()
            .AdditionalToolBar<XamlItemsControl>();

        // The bid/ask tape panel has a common-settings tab in a 350 by 450 settings dialog and
        // asks for contracts through the typed callback.
        builder.RegisterPanelViewModel<BidAskTapeViewModel>()
            .ContentView<BidAskTapeView>()
            .CaptionView<CaptionView>()
            .ToolBar<ItemsView>()
            .ShowIn(MainWindowRegions.Root)
            .AllowGrouping()
            .FloatingSize(new Size(400, 550))
            .Title(static _ => Strings.BidAskTapeFormat)
            .UseInAttachMenu(static () => Strings.BidAskTape)
            .SettingsTitle(static () => Strings.BidAskTapeSettings)
            .SettingsDialogSize(new Size(350, 450))
            .AddPropertyGridSettingsView(static bidAskTapeVm => bidAskTapeVm.CommonSettings, static () => Strings.CommonSettingsTitle)
            .UseParameter<BidAskTapeSettings>(ShowSelectContractsDialog<BidAskTapeSettings>)
            .OnCreated(panelViewModel => LoggerRegistrations.SetParentLoggerFromPanel(panelViewModel));

        // The strategies panel has no parameter or settings tabs and is visible by default in the
        // main region.
        builder.RegisterSinglePanelViewModel<StrategiesListViewModel>()
            .ContentView<ColumnsGridView>(false)
            .SetLoggerName(EmbeddedStringLoader.Lookup(1805345885), true)
            .DefaultVisible(true)
            .ShowIn(MainWindowRegions.Main)
            .Title(_ => Strings.Strategies);

        // The watchlist is the only panel here whose parameter callback is the private method
        // above, so contracts are chosen with multi-select and written into WatchlistSettings.
        builder.RegisterPanelViewModel<WatchlistViewModel>()
            .ContentView<ChartVolumeProfile>()
            .CaptionView<CaptionView>()
            .UseParameter<WatchlistSettings>(ShowSelectContractsDialogForWatchlist)
            .AllowGrouping()
            .FloatingSize(new Size(700, 500))
            .ShowIn(MainWindowRegions.Root)
            .Title(static _ => Strings.Watchlist)
            .UseInAttachMenu(static () => Strings.Watchlist)
            .SettingsDialogSize(new Size(400, 500))
            .SettingsTitle(static () => Strings.WatchlistSettings)
            .AddPropertyGridSettingsView(static vm => vm.CommonSettings, static () => Strings.CommonSettingsTitle);

        // The replay player starts hidden, floats at 500 by 500 and uses a settings type created
        // with no arguments.
        builder.RegisterSinglePanelViewModel<ReplayPlayerViewModel>()
            .ContentView<SlideOutView>()
            .ToolBar<ToolbarItemsControl>()
            .DefaultVisible(false)
            .FloatingSize(new Size(500, 500))
            .ShowIn(MainWindowRegions.Root)
            .Title(static _ => Strings.Replay)
            .UseParameter<ReplayPlayerSettings>();
    }
}
