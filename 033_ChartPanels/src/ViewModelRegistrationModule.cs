using System;
using Autofac;
using ChartPanels;
using BRARIVIA.Controls.Chart;
using Utils.Common.Settings;

/// <summary>
/// Registers the time-frame view model, the hot-key settings objects and the view models the
/// start resolves as container-wide singletons.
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

        // The main window's view model and those the sign-in preloads for it, one shared instance
        // each, so the main window gets them loaded.
        builder.RegisterType<MainViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<LicenseViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<FavoriteChartTemplatesViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<FavoriteTemplatesViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<ConnectionMenuViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<VolumeSelectorViewModel2>().AsSelf().SingleInstance();
        builder.RegisterType<TimeZoneSettingsViewModel2>().AsSelf().SingleInstance();
        builder.RegisterType<InstrumentSelectionViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<ConnectionSettingsViewModel>().AsSelf().SingleInstance();

        // The view models the workspace editor and manager views take, a new one for each view.
        builder.RegisterType<WorkspaceEditorViewModel>();
        builder.RegisterType<WorkspaceManagerViewModel>();
    }
}
