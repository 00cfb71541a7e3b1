/*
 * Registers the chart services with Autofac: a template converter, two settings mappers, a
 * workspace loader and a keyed indicator binder, each built once per container. Every factory
 * resolves the serializer registered under the platform serializer key. The two mappers receive
 * both the keyed binder registered here and an unkeyed binder resolved by type. Resolution is
 * lazy, so the order of registrations does not matter, but the loader needs the converter and
 * ChartSettingsMapper registered above.
 */
using System;
using Autofac;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Platform.Constants;
using Utils.Common.Serialization;

public sealed class ServiceRegistrationModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        // AsSelf lets the loader factory below resolve the converter by its concrete type;
        // AsImplementedInterfaces also exposes it through its interfaces, and SingleInstance
        // shares one object across both.
        builder.Register(context => new OldTemplateConverter(context.ResolveNamed<ISerializer>(DiKeys.PlatformSerializerKey))).AsImplementedInterfaces().AsSelf().SingleInstance();
        builder.Register(context => DoWithPlatformDependencies(context, (serializer, namedBinder, binder) => new ChartTemplateSettingsMapper(serializer, namedBinder, binder))).AsImplementedInterfaces().AsSelf().SingleInstance();
        builder.Register(context => DoWithPlatformDependencies(context, (serializer, namedBinder, binder) => new ChartSettingsMapper(serializer, namedBinder, binder))).AsImplementedInterfaces().AsSelf().SingleInstance();
        builder.Register(context =>
        {
            var serializer = context.ResolveNamed<ISerializer>(DiKeys.PlatformSerializerKey);
            var historySource = context.Resolve<HistoryMarketDataSource>();
            var templateConverter = context.Resolve<OldTemplateConverter>();
            var settingsMapper = context.Resolve<ChartSettingsMapper>();
            var layoutManager = context.Resolve<ICurrentDockLayoutManagerService>();
            var loader = new OldWorkspaceLoader(serializer, layoutManager, historySource, templateConverter, settingsMapper);
            return loader;
        }).AsImplementedInterfaces().AsSelf().SingleInstance();
        // This binder is registered only under the key, so the plain
        // Resolve<IndicatorSerializationBinder>() in DoWithPlatformDependencies does not return
        // this instance.
        builder.Register(context =>
        {
            var serializer = context.ResolveNamed<ISerializer>(DiKeys.PlatformSerializerKey);
            var binder = new IndicatorSerializationBinder(context.Resolve<DataUpdater>(), serializer);
            return binder;
        }).Keyed<IndicatorSerializationBinder>(DiKeys.PlatformSerializerKey).SingleInstance();
    }
    /// <summary>
    /// Resolves the three shared dependencies the same way for both mappers and hands them to the
    /// factory; Autofac throws if any of them is not registered.
    /// </summary>
    private static T DoWithPlatformDependencies<T>(IComponentContext context, Func<ISerializer, IndicatorSerializationBinder, IndicatorSerializationBinder, T> factory)
    {
        var serializer = context.ResolveNamed<ISerializer>(DiKeys.PlatformSerializerKey);
        var namedBinder = context.ResolveNamed<IndicatorSerializationBinder>(DiKeys.PlatformSerializerKey);
        var binder = context.Resolve<IndicatorSerializationBinder>();
        return factory(serializer, namedBinder, binder);
    }
}
