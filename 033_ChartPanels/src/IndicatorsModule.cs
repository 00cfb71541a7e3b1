/*
 * Registers an indicator catalog, an indicator serialization binder and a chart strategy manager
 * with Autofac, each built from services resolved out of the container. The factory delegates are
 * cached in static fields on the first Load and bound to one shared RegistrationFactories
 * instance, so later loads reuse the same delegates. Each registration is single-instance and
 * exposed both as its own type and as every interface it implements. Nothing is constructed until
 * first resolution.
 */
using System;
using Autofac;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Platform.Providers.Interfaces;
using Utils.Common.Serialization;

public sealed class IndicatorsModule : Module
{
	[Serializable]
	private sealed class RegistrationFactories
	{
		public static Func<IComponentContext, IndicatorCatalog> PathsFactory;

		public static Func<IComponentContext, IndicatorSerializationBinder> StoreFactory;

		public static Func<IComponentContext, ChartStrategyManager> HotKeysFactory;

		public static readonly RegistrationFactories Instance = new RegistrationFactories();

		/// <summary>
		/// Runs at resolution time, so every service it resolves must already be registered in the
		/// same container, or Autofac throws.
		/// </summary>
		internal IndicatorCatalog CreatePaths(IComponentContext context)
		{
			IAppDataPathProvider<PlatformPaths> pathProvider = context.Resolve<PathProvider>();
			var indicatorsPath = pathProvider.GetPath(PlatformPaths.Indicators, true);
			IAccountInfoProvider accountInfo = context.Resolve<IAccountInfoProvider>();

			return new IndicatorCatalog(indicatorsPath, accountInfo);
		}

		internal IndicatorSerializationBinder CreateStore(IComponentContext context)
		{
			var serializer = context.Resolve<ISerializer>();
			return new IndicatorSerializationBinder(context.Resolve<DataUpdater>(), serializer);
		}

		internal ChartStrategyManager CreateHotKeys(IComponentContext context)
		{
			var serializer = context.Resolve<ISerializer>();
			var contractWatcher = context.Resolve<ContractWatcher>();
			var accountInfo = context.Resolve<IAccountInfoProvider>();
			var dialogService = context.Resolve<IDialogService2>();

			return new ChartStrategyManager(serializer, contractWatcher, accountInfo, dialogService);
		}
	}

	/// <summary>
	/// Registers the three factories' products, one shared instance each, under their own types
	/// and their interfaces (the catalog is the platform's DataUpdater).
	/// </summary>
	protected override void Load(ContainerBuilder builder)
	{
		base.Load(builder);
		// ??= assigns the method-group delegate only while the field is null, so it is created
		// once per process.
		builder.Register(RegistrationFactories.PathsFactory ??= RegistrationFactories.Instance.CreatePaths).AsImplementedInterfaces().AsSelf().SingleInstance();
		builder.Register(RegistrationFactories.StoreFactory ??= RegistrationFactories.Instance.CreateStore).AsImplementedInterfaces().AsSelf().SingleInstance();
		builder.Register(RegistrationFactories.HotKeysFactory ??= RegistrationFactories.Instance.CreateHotKeys).AsImplementedInterfaces().AsSelf().SingleInstance();
	}
}
