using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using BRARIVIA.Core.Server;
using BRARIVIA.Core.Server.Auth;
using BRARIVIA.Docking;
using BRARIVIA.Platform.Providers.Notifications.Sounds;
using BRARIVIA.Platform.Settings.Common;
using OBVENO.DataFeedsCore;
using Utils.Common.AutomaticUpdater;
using Utils.Common.Logging;
using Utils.Common.Queue;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.Platform
{
    // The program's container as PlatformApplication.BuildContainer builds it, without the modules
    // that register views and view models (they load WPF types): what the start resolves first must
    // be registered. The statistics trace and the amplitude service are made past the statistics
    // address, a hidden string, so the trading session, which takes the amplitude service, is not
    // resolved here.
    public class PlatformContainerTests
    {
        // The storage's registries over a folder; the program's storage runs them on a WPF dispatcher.
        internal class Storage : DispatchProxy, IEntityResolver
        {
            /// <summary>
            /// Calls made through IDataStorage go to Invoke. Only GetRegistries answers there;
            /// every other call returns null.
            /// </summary>
            public string Folder;
            public IDataFeedBase[] Registries;
            protected override object Invoke(MethodInfo method, object[] args) => method.Name == "GetRegistries" ? Registries : null;
            /// <summary>
            /// First throws if no registry of the asked type is in the array.
            /// </summary>
            public IDataFeedBase GetDataFeed(Type type) => Registries.First(type.IsInstanceOfType);
            public string ResolveKey(string name) => Path.Combine(Folder, name + ".db");
            public string ResolveAlias(string name) => Path.Combine(Folder, name + ".bak");
            public void RegisterEntity<TEntity>(ISettingsPage page) where TEntity : class { }
        }

        // Windows plays the sounds; here the sound player stays silent.
        private sealed class Silence : ISoundPlayer
        {
            public Task<bool> PlaySoundAsync(PlatformSounds sound, bool replaceAll = false) => Task.FromResult(false);
            public Task<bool> PlaySoundByNameAsync(string fileName, bool replaceAll = false) => Task.FromResult(false);
        }

        [Fact]
        public void The_start_resolves_one_connector_manager_the_instruments_and_the_portfolios()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var storage = DispatchProxy.Create<IDataStorage, Storage>();
            // The proxy's static type is the interface. The object itself derives from Storage, so
            // the cast has to pass through object.
            var resolver = (Storage)(object)storage;
            resolver.Folder = dir;
            // Order matters: index 2, the PortfolioStore, is what IPortfolioRepository must
            // resolve to.
            resolver.Registries = new IDataFeedBase[]
            {
                new ExchangeWorkingTimesCollection(resolver, storage), new SecurityTypeConverter(resolver, storage), new PortfolioStore(resolver, storage),
                new OrderRepository(resolver), new TradeStore(resolver), new PositionRepository(resolver),
            };
            var serializer = new NewtonsoftJsonSerializer { IncludeTypeName = true };
            var settingsGroup = new SettingsGroup(dir, ".json", serializer);
            var appConfig = new HostAppConfig();
            var queue = new SingleThreadQueue();
            var authClient = new AuthClient(queue);

            var builder = new ContainerBuilder();
            builder.RegisterModule<IndicatorsModule>();
            builder.RegisterModule<ServicesModule2>();
            builder.RegisterModule<ServicesModule>();
            builder.RegisterModule(new EntityFactoryModule(storage));
            builder.RegisterInstance(new Logger(dir, 7));
            builder.RegisterInstance(new PlatformPathProvider(appConfig)).As<PathProvider>().As<IApplicationPathsProvider>();
            builder.RegisterInstance(appConfig).AsSelf().As<IProductInfo>().As<IDockingHostAppConfig>();
            builder.RegisterInstance(settingsGroup);
            builder.RegisterInstance(serializer).As<ISerializer>();
            builder.RegisterInstance(new PlatformSettings());
            // Registered only under this name, so a plain IQueue dependency does not receive this
            // queue.
            builder.RegisterInstance(queue).Named<IQueue>(EmbeddedStringLoader.Lookup(1805334343));
            builder.RegisterInstance(authClient).As(new[] { typeof(IAuthClient), typeof(IAccountInfoProvider), typeof(IExchangesProvider), typeof(ICqgDemoProvider), typeof(IServerDescriptionProvider), });
            // A lambda, so the exchange lookup and connector manager come from the container on
            // first resolve. SingleInstance gives ISecurityProvider and IInstrumentsProvider the
            // same object.
            builder.Register(c => new CachedInstrumentsProvider(authClient, c.Resolve<IExchangeLookup>(), c.Resolve<IConnectorManager>(), settingsGroup, authClient)).AsSelf().As<ISecurityProvider, IInstrumentsProvider>().SingleInstance();
            builder.RegisterInstance(new ServerConnector(authClient)).As<IServerConnector>();
            builder.RegisterInstance(new Silence()).As<ISoundPlayer>();
            using var container = builder.Build();
            // A static setting, set after Build and before the first Resolve. It stays set for
            // later tests.
            SerializerExtensions.Serializer = serializer;

            var manager = container.Resolve<IConnectorManager>();
            // The start needs one connector manager: a second resolve must return the same object.
            Assert.Same(manager, container.Resolve<IConnectorManager>());
            Assert.NotNull(container.Resolve<ISecurityProvider>());
            // The repository resolved must be the storage's own PortfolioStore, not a new store.
            Assert.Same(resolver.Registries[2], container.Resolve<IPortfolioRepository>());
            Directory.Delete(dir, true);
        }
    }
}
