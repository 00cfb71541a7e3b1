using System;
using Autofac;
using BRARIVIA.Controls.Chart;
using Utils.Common.Settings;

/// <summary>
/// Registers the time-frame view model and the hot-key settings objects as container-wide
/// singletons.
/// </summary>
public sealed class ViewModelRegistrationModule : Module
{
    /// <summary>
    /// Each settings object is built once from a sub-group derived from the root SettingsGroup and
    /// the PathProvider. It is exposed only through its interfaces, so consumers cannot resolve it
    /// by its concrete type.
    /// </summary>
    private static void RegisterSettingsGroup<T>(ContainerBuilder builder, Func<SettingsGroup, T> factory)
        where T : notnull
    {
        builder
            .Register(c =>
            {
                var pathProvider = c.Resolve<PathProvider>();
                var settings = ResourceHelpers.GetSettingsSubGroup(c.Resolve<SettingsGroup>(), pathProvider);
                return factory(settings);
            })
            .AsImplementedInterfaces()
            .SingleInstance();
    }

    protected override void Load(ContainerBuilder builder)
    {
        // Registered by its concrete type only, not by its interfaces, with a single shared
        // instance.
        builder
            .Register(c => new TimeFrameViewModel())
            .AsSelf()
            .SingleInstance();

        RegisterSettingsGroup(builder, s => new GlobalHotKeysSettings(s));
        RegisterSettingsGroup(builder, s => new TradingHotKeysViewModel(s));
        RegisterSettingsGroup(builder, s => new ChartingHotKeySettings(s));
        RegisterSettingsGroup(builder, s => new SmartDomHotKeySettings(s));
    }
}
