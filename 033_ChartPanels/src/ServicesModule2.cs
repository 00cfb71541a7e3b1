/*
 * Registers in Autofac the market data history chain, the shared messenger and serializer, the
 * template and snapshot importers, the strategy loader and the screenshot share service. The
 * history providers build on each other. The server provider feeds the cached candles source,
 * which feeds the cached history provider, which feeds the replay provider. The history source and
 * the replay connector both come from the replay provider. Every registration is a single
 * instance, so each factory runs at most once per container and all consumers share its result.
 */
using System;
using Autofac;
using DevExpress.Mvvm;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.Server;
using BRARIVIA.Core.Server.MarketData;
using BRARIVIA.Core.Storage;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Platform.Providers;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common.Logging;
using Utils.Common.Queue;
using Utils.Common.Settings;

public sealed class ServicesModule2 : Module
{
    /// <summary>
    /// Registers the factories below, one shared instance each. The template importers are the
    /// platform's asynchronous lifecycles, which sign-in starts together.
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        // Each factory resolves its dependencies when it is first asked for. The chain is built on
        // demand from whichever service is requested first, not in the order listed here.
        builder.Register(CreateServerHistoryMarketDataProvider).As<IServerHistoryMarketDataProvider>().SingleInstance();
        builder.Register(CreateCachedCandlesSource).As<ICachedCandlesSource>().SingleInstance();
        builder.Register(CreateCachedHistoryMarketDataProvider).As<ICachedHistoryMarketDataProvider>().SingleInstance();
        builder.Register(CreateReplayHistoryProvider).As<IReplayHistoryProvider>().SingleInstance();
        builder.Register(CreateHistoryMarketDataSource).AsSelf().SingleInstance();
        builder.Register(CreateReplayDataConnector).As<IReplayDataConnector>().SingleInstance();
        builder.Register(CreateMessenger).As<IMessenger>().SingleInstance();
        // Registered as SurrogateSerializer and under the platform serializer key only. It is
        // reached by that type or that name; a plain ISerializer resolve does not return this
        // registration.
        builder.Register(CreateConfig).AsSelf().Named<Utils.Common.Serialization.ISerializer>(BRARIVIA.Platform.Constants.DiKeys.PlatformSerializerKey).SingleInstance();
        // Five registrations share IAsyncLifecycle. Resolving an IEnumerable of it returns all
        // five, while a single resolve returns the last one registered.
        builder.Register(CreateSmartDomTemplates).As<IAsyncLifecycle>().SingleInstance();
        builder.Register(CreateChartTemplates).As<IAsyncLifecycle>().SingleInstance();
        builder.Register(CreateSmartTapeTemplates).As<IAsyncLifecycle>().SingleInstance();
        builder.Register(CreateChartSnapshots).As<IAsyncLifecycle>().SingleInstance();
        builder.Register(CreatePositionsTemplates).As<IAsyncLifecycle>().SingleInstance();
        // Both services map to the same StrategyLoader instance.
        builder.Register(CreateAccountInfo).AsSelf().As<ContractWatcher>().SingleInstance();
        builder.Register(CreateShareService).As<IAsyncTextService>().SingleInstance();
    }

    private static IServerHistoryMarketDataProvider CreateServerHistoryMarketDataProvider(IComponentContext cc)
    {
        // The queue is resolved by a named key. CreateMarketDataClient is passed as a factory
        // rather than a built client, so the provider builds clients on queues it supplies.
        var queue = cc.ResolveNamed<IQueue>(EmbeddedStringLoader.Lookup(1805334343));
        var client = cc.Resolve<IAuthClient>();
        var serverDescriptionProvider = cc.Resolve<IServerDescriptionProvider>();
        return new ServerHistoryMarketDataProvider(queue, client, serverDescriptionProvider, CreateMarketDataClient);
    }

    private static ICachedCandlesSource CreateCachedCandlesSource(IComponentContext cc)
    {
        var serverHistoryMarketDataProvider = cc.Resolve<IServerHistoryMarketDataProvider>();
        var queue = cc.ResolveNamed<IQueue>(EmbeddedStringLoader.Lookup(1805334343));
        var accountInfoProvider = cc.Resolve<IAccountInfoProvider>();
        var serverConnector = cc.Resolve<IServerConnector>();
        var dialogService = cc.Resolve<IDialogService2>();
        var path = PlatformPathExtensions.GetPlatformPath(cc.Resolve<PathProvider>(), true);
        var connectorManager = cc.Resolve<IConnectorManager>();
        var securityProvider = cc.Resolve<ISecurityProvider>();
        var platformSettings = cc.Resolve<PlatformSettings>();

        // The concrete type is CachedHistoryProvider, exposed only as ICachedCandlesSource. Its
        // logging is chained under the server connector.
        var cachedHistoryProvider = new CachedHistoryProvider(queue, serverHistoryMarketDataProvider, connectorManager, securityProvider, dialogService, path, accountInfoProvider, platformSettings)
        {
            ParentLoggerSource = serverConnector,
        };
        return cachedHistoryProvider;
    }

    private static ICachedHistoryMarketDataProvider CreateCachedHistoryMarketDataProvider(IComponentContext cc)
    {
        var candlesSource = cc.Resolve<ICachedCandlesSource>();
        var queue = cc.ResolveNamed<IQueue>(EmbeddedStringLoader.Lookup(1805334343));
        var accountInfoProvider = cc.Resolve<IAccountInfoProvider>();
        var serverConnector = cc.Resolve<IServerConnector>();
        var securityProvider = cc.Resolve<ISecurityProvider>();
        var path = PlatformPathExtensions.GetPlatformPath(cc.Resolve<PathProvider>(), true);
 
        var storageProvider = new StorageProvider(path);
        // The cached storage layer is driven by a timer queue with a 10 second period. It sits
        // over a StorageProvider rooted at the same platform path as the candles cache.
        var cachedStorageProvider = new CachedStorageProvider(storageProvider, new TimerQueue
        {
            LoggerName = "CachedStorageProvider",
            Period = TimeSpan.FromSeconds(10)
        });
 
        var btsmClient = new CachedHistoryMarketDataProvider(queue, accountInfoProvider, candlesSource, cachedStorageProvider, securityProvider)
        {
            ParentLoggerSource = serverConnector,
        };
        return btsmClient;
    }

    private static IReplayHistoryProvider CreateReplayHistoryProvider(IComponentContext cc)
    {
        var cachedHistoryMarketDataProvider = cc.Resolve<ICachedHistoryMarketDataProvider>();
        var client = cc.Resolve<IServerConnector>();
        var securityProvider = cc.Resolve<ISecurityProvider>();
        var sessionProvider = cc.Resolve<ISession>();
        // Reads history through the cached provider, not the server one, and logs under the server
        // connector.
        var replayProvider = new ReplayMarketDataProvider(cachedHistoryMarketDataProvider, securityProvider, sessionProvider)
        {
            ParentLoggerSource = client
        };
        return replayProvider;
    }

    private static HistoryMarketDataSource CreateHistoryMarketDataSource(IComponentContext cc)
    {
        var securityProvider = cc.Resolve<ISecurityProvider>();
        var replayHistoryProvider = cc.Resolve<IReplayHistoryProvider>();
        var logger = cc.Resolve<Logger>();
        var client = cc.Resolve<IAuthClient>();
        // Ids come from the auth client's IdGenerator. Logging is parented to the shared Logger
        // after construction.
        var source = new HistoryMarketDataSource(securityProvider, replayHistoryProvider, client.IdGenerator);
        source.SetParentLoggerSource(logger);
        return source;
    }

    private static IReplayDataConnector CreateReplayDataConnector(IComponentContext cc)
    {
        // Returns the connector owned by the replay provider singleton, so both registrations
        // expose the same object.
        return cc.Resolve<IReplayHistoryProvider>().ReplayConnector;
    }

    private static IMessenger CreateMessenger(IComponentContext _)
    {
        // Messenger.Default is the process-wide DevExpress messenger, so injected and static users
        // share one message bus.
        return Messenger.Default;
    }

    private static SurrogateSerializer CreateConfig(IComponentContext _)
    {
        var serializer = new SurrogateSerializer();
        // The font settings surrogate provider is attached before the serializer is handed out.
        serializer.SetSurrogateProvider(new FontSettingsSurrogateProvider());
        return serializer;
    }

    private static SettingsFileImporter<ParameterTemplateSettings> CreateSmartDomTemplates(IComponentContext cc)
    {
        var pathProvider = cc.Resolve<PathProvider>();
        // The second subgroup key is also the importer's first argument; the SmartTape and
        // Positions importers follow the same pattern.
        var settingsGroup = cc.Resolve<SettingsGroup>().GetTemplatesSubGroup(EmbeddedStringLoader.Lookup(1805347781), EmbeddedStringLoader.Lookup(1805347796));
        var serializer = cc.Resolve<Utils.Common.Serialization.ISerializer>();
        var result = new SettingsFileImporter<ParameterTemplateSettings>(EmbeddedStringLoader.Lookup(1805347796), PlatformPaths.SmartDOMLocalTemplates, pathProvider, settingsGroup, serializer);
        return result;
    }

    private static SettingsFileImporter<ParameterTemplateSettings> CreateChartTemplates(IComponentContext cc)
    {
        var pathProvider = cc.Resolve<PathProvider>();
        // Chart templates use the templates group itself, not a subgroup. It is the same group
        // TabsViewModel gives to ChartTemplatesViewModel.
        var settingsGroup = SettingsExtensions2.GetTemplatesGroup(cc.Resolve<SettingsGroup>());
        var serializer = cc.Resolve<Utils.Common.Serialization.ISerializer>();
        var result = new SettingsFileImporter<ParameterTemplateSettings>(EmbeddedStringLoader.Lookup(1805349878), PlatformPaths.ChartLocalTemplates, pathProvider, settingsGroup, serializer);
        return result;
    }

    private static SettingsFileImporter<ParameterTemplateSettings> CreateSmartTapeTemplates(IComponentContext cc)
    {
        var pathProvider = cc.Resolve<PathProvider>();
        var settingsGroup = cc.Resolve<SettingsGroup>().GetTemplatesSubGroup(EmbeddedStringLoader.Lookup(1805347823), EmbeddedStringLoader.Lookup(1805347839));
        var serializer = cc.Resolve<Utils.Common.Serialization.ISerializer>();
        var result = new SettingsFileImporter<ParameterTemplateSettings>(EmbeddedStringLoader.Lookup(1805347839), PlatformPaths.SmartTapeLocalTemplates, pathProvider, settingsGroup, serializer);
        return result;
    }

    private static SettingsFileImporter<ParameterTemplateSettings> CreateChartSnapshots(IComponentContext cc)
    {
        var pathProvider = cc.Resolve<PathProvider>();
        // Snapshots use the strategy subgroup. The snapshots tab in TabsViewModel uses the same
        // subgroup and the same looked-up extension key.
        var settingsGroup = SettingsExtensions2.GetStrategySubGroup(cc.Resolve<SettingsGroup>());
        var serializer = cc.Resolve<Utils.Common.Serialization.ISerializer>();
        var result = new SettingsFileImporter<ParameterTemplateSettings>(EmbeddedStringLoader.Lookup(1805349853), PlatformPaths.ChartLocalSnapshots, pathProvider, settingsGroup, serializer);
        return result;
    }

    private static SettingsFileImporter<ParameterTemplateSettings> CreatePositionsTemplates(IComponentContext cc)
    {
        var pathProvider = cc.Resolve<PathProvider>();
        var settingsGroup = cc.Resolve<SettingsGroup>().GetTemplatesSubGroup(EmbeddedStringLoader.Lookup(1805347738), EmbeddedStringLoader.Lookup(1805349803));
        var serializer = cc.Resolve<Utils.Common.Serialization.ISerializer>();
        var result = new SettingsFileImporter<ParameterTemplateSettings>(EmbeddedStringLoader.Lookup(1805349803), PlatformPaths.PositionsLocalTemplates, pathProvider, settingsGroup, serializer);
        return result;
    }

    private static StrategyLoader CreateAccountInfo(IComponentContext cc)
    {
        // Uses the tertiary platform path rather than the one the history caches use.
        var path = PlatformPathExtensions.GetTertiaryPlatformPath(cc.Resolve<PathProvider>(), true);
        var accountInfoProvider = cc.Resolve<IAccountInfoProvider>();
        return new StrategyLoader(path, accountInfoProvider);
    }

    private static IAsyncTextService CreateShareService(IComponentContext cc)
    {
        var platformSettings = cc.Resolve<PlatformSettings>();
        var client = cc.Resolve<IAccountInfoProvider>();
        
        // MultipartUploader is picked only when ScreenshotTarget is MyObveno and BaseUrl is not
        // null, empty or whitespace. With that target but a blank BaseUrl, the service falls back
        // to GyazoUploader.
        if (platformSettings.ScreenshotTarget == ScreenshotTargets.MyObveno &&
            string.IsNullOrWhiteSpace(client.BaseUrl) == false)
            return new MultipartUploader(cc.Resolve<IHttpClientProvider>());

        return new GyazoUploader(cc.Resolve<IProductInfo>());
    }

    /// <summary>
    /// Each call builds a new client with its own message wrapper and two separate
    /// DirectBufferSerializer instances, none shared between clients.
    /// </summary>
    private static BRARIVIA.Core.Server.IMarketDataClient CreateMarketDataClient(IQueue queue) => new MarketDataClient(queue, new BRARIVIA.Core.Sbe.LongSbeMessageWrapper(), new BRARIVIA.Core.Network.DirectBufferSerializer(), new BRARIVIA.Core.Network.DirectBufferSerializer());
}
