/*
 * Autofac module registering the program's services as single shared instances, each exposed under
 * its listed interfaces or, for TradingSession, its own type. All but two use RegisterType, so
 * Autofac builds them through constructor injection. The id generator and the time-and-sales setup
 * are built by lambdas from other registered services when first requested.
 */
using Autofac;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels.Workspaces;
using Utils.Common;
using Utils.Common.Logging;

public sealed class ServicesModule : Module
{
	/// <summary>
	/// Registers the program's own services that the start resolves, one shared instance each:
	/// connections and connectors, the trading session and its stores, what the panels of a restored
	/// workspace take, and the docking factories.
	/// </summary>
	protected override void Load(ContainerBuilder builder)
	{
		// Base registrations run before these.
		base.Load(builder);
		builder.RegisterType<ConnectorSettingsManager2>().As<IConnectorSettingsCollection>().SingleInstance();
		builder.RegisterType<ConnectorManager>().As<IConnectorManager>().SingleInstance();
		builder.RegisterType<ConnectorLoader>().As<IRecommendedTemplateSource>().SingleInstance();
		builder.RegisterType<ConnectionErrorTracker>().As<IConnectorNameProvider>().SingleInstance();
		builder.RegisterType<DataFeedConnectorManager>().As<IConnectorRegistry>().SingleInstance();
		builder.RegisterType<DataFeedConnectorFilter>().As<MarketDepthGate>().SingleInstance();
		builder.RegisterType<MessengerNotifier>().As<IDialogService2>().SingleInstance();
		// One SoundSettingsManager instance serves both sound interfaces, because a
		// single-instance registration is shared across every service it is exposed as.
		builder.RegisterType<SoundSettingsManager>().As<IPlatformSoundProvider, ISoundsSettingsProvider>().SingleInstance();
		builder.RegisterType<SoundQueuePlayer>().As<ISoundPlayer>().SingleInstance();
		// Orders get their ids from the auth client's generator, as the history source does.
		builder.Register(context => context.Resolve<IAuthClient>().IdGenerator).As<IdGenerator>().SingleInstance();
		// The lambda supplies the constructor arguments, so Logger and PathProvider must be
		// resolvable in the container, or resolution fails on first use.
		builder.Register(context => new TimeAndSalesSetup(context.Resolve<Logger>(), context.Resolve<PathProvider>())).SingleInstance();
		builder.RegisterType<TradingSession>().SingleInstance();
		// All three feed interfaces resolve to the same TradingFeedConnector, so code asking for
		// the session, the host or the connector shares one object and its state.
		builder.RegisterType<TradingFeedConnector>().As<IDataFeedSession, IDataFeedHost, OBVENO.DataFeedsCore.IDataFeedConnector>().SingleInstance();
		builder.RegisterType<CommissionStore>().As<ICommissionStore>().SingleInstance();
		builder.RegisterType<ExchangeRepository>().As<IExchangeLookup>().SingleInstance();
		builder.RegisterType<InstrumentExchangeStore>().As<IInstrumentExchangeRepository>().SingleInstance();
		// Recorder and provider resolve to one instance, so what is recorded is what is provided.
		builder.RegisterType<TradingStatisticsProvider>().As<ITradeStatisticsRecorder, ITradingStatisticsProvider>().SingleInstance();
		builder.RegisterType<StrategyManager>().As<IStrategyCollection>().SingleInstance();
		builder.RegisterType<OrderForwarder>().As<IOrderExecutionHandler>().SingleInstance();
		builder.RegisterType<PositionTradeFeed>().As<ITimeAxisFormatter>().SingleInstance();
		builder.RegisterType<MarketCatalog>().As<IMarketCatalog>().SingleInstance();
		builder.RegisterType<ExcelStatisticsExporter>().As<IStatisticsExporter>().SingleInstance();
		builder.RegisterType<StrategyTemplateManager>().As<ITemplateStore>().SingleInstance();
		builder.RegisterType<ConnectorSetStore>().As<IItemCollectionHandler>().SingleInstance();
		builder.RegisterType<AlertService>().As<IAlertsSettingsProvider>().SingleInstance();
		builder.RegisterType<DrawingObjectCollection>().As<IDrawingObjectStore>().SingleInstance();
		builder.RegisterType<HttpClientProvider>().As<IHttpClientProvider>().SingleInstance();
		builder.RegisterType<RemoteStatusFetcher>().As<IAsyncSettingsLoader>().SingleInstance();
		// AsSelf keeps WorkspaceSession resolvable by its class as well as through ISession, both
		// giving the same instance.
		builder.RegisterType<WorkspaceSession>().AsSelf().As<ISession>().SingleInstance();
		builder.RegisterType<DefaultParameterTemplateProvider>().As<IDefaultParameterTemplateProvider>().SingleInstance();
		builder.RegisterType<ViewFactory>().As<IViewFactory>().SingleInstance();
		builder.RegisterType<PanelViewModelFactory>().As<IPanelViewModelFactory>().SingleInstance();
		builder.RegisterType<WorkspaceViewModelFactory>().As<IWorkspaceViewModelFactory>().SingleInstance();
		// Two registrations share IExtendedWorkspaceParameterWrapper. Resolving the interface
		// alone gives the last one registered, the strategies wrapper. Resolving an IEnumerable of
		// it gives both, in registration order.
		builder.RegisterType<GlobalTradingObjectsParameterWrapper>().As<IExtendedWorkspaceParameterWrapper>().SingleInstance();
		builder.RegisterType<StrategiesWorkspaceParameterWrapper>().As<IExtendedWorkspaceParameterWrapper>().SingleInstance();
	}
}
