/*
 * Autofac registration helpers that pair each view model or view type with a PanelConfig or
 * ViewInfo describing it, so the pair can be looked up by type key or by name. When no name is
 * given, GetViewKey supplies one from the type's GUID. Single-panel registrations share one view
 * model instance and mark the config as visible by default and single. The returned registrator
 * receives the builder and the config.
 */
using System;
using Autofac;
using Autofac.Builder;
using BRARIVIA.Docking.Providers;

namespace BRARIVIA.Docking.Extensions
{
public static class IoCExtension
{
/// <summary>
/// Регистрация модели представления
/// </summary>
/// <exception cref="ArgumentNullException"></exception>
public static IPanelRegistrator<TViewModel> RegisterPanelViewModel<
    TViewModel>(this ContainerBuilder builder)
    where TViewModel : class
{
    if (builder == null) throw new ArgumentNullException(nameof(builder));

    // Uses Autofac's default lifetime, so each resolve creates a new view model, unlike the
    // single-panel variants.
    builder.RegisterType<TViewModel>();
    var name = GetViewKey(typeof(TViewModel));
    var panelConfig = new PanelConfig(name, typeof(TViewModel));
    // One config instance is reachable as itself, keyed by the view model type, and named by the
    // GUID key.
    builder.RegisterInstance(panelConfig)
           .AsSelf()
           .Keyed<PanelConfig>(typeof(TViewModel))
           .Named<PanelConfig>(name)
           .SingleInstance();

    return new PanelRegistrator<TViewModel>(builder, panelConfig);
}

public static ISinglePanelRegistrator<TViewModel> RegisterSinglePanelViewModel<TViewModel>(
    this ContainerBuilder builder)
    where TViewModel : class
{
    if (builder == null) throw new ArgumentNullException(nameof(builder));

    builder.RegisterType<TViewModel>().SingleInstance();
    var name = GetViewKey(typeof(TViewModel));
    var panelConfig = new PanelConfig(name, typeof(TViewModel))
    {
        DefaultVisible = true,
        IsSingle = true
    };
    // Every single-panel config is also named "Single", besides its own name.
    builder.RegisterInstance(panelConfig).AsSelf()
           .Keyed<PanelConfig>(typeof(TViewModel))
           .Named<PanelConfig>(name)
           .Named<PanelConfig>("Single")
           .SingleInstance();

    return new SinglePanelRegistrator<TViewModel>(builder, panelConfig);
}

public static IPanelRegistrator<TViewModel> RegisterPanelViewModel<TViewModel>(this ContainerBuilder builder,
                                                                                          string name)
    where TViewModel : class
{
    if (builder == null) throw new ArgumentNullException(nameof(builder));
    if (name == null) throw new ArgumentNullException(nameof(name));

    builder.RegisterType<TViewModel>();
    var panelConfig = new PanelConfig(name, typeof(TViewModel));
    // Unlike the overload without a name, the config is not keyed by type, so it is found only as
    // itself or by the given name.
    builder
        .RegisterInstance(panelConfig)
        .AsSelf()
        .Named<PanelConfig>(name)
        .SingleInstance();

    return new PanelRegistrator<TViewModel>(builder, panelConfig);
}

public static ISinglePanelRegistrator<TViewModel> RegisterSinglePanelViewModel<TViewModel>(
    this ContainerBuilder builder, string name)
    where TViewModel : class
{
    if (builder == null) throw new ArgumentNullException(nameof(builder));
    if (name == null) throw new ArgumentNullException(nameof(name));

    // With an explicit name, the view model is still shared as one instance, like the overload that
    // takes no name.
    builder.RegisterType<TViewModel>().SingleInstance();
    var panelConfig = new PanelConfig(name, typeof(TViewModel))
    {
        DefaultVisible = true,
        IsSingle = true
    };
    builder
        .RegisterInstance(panelConfig)
        .AsSelf()
        .Named<PanelConfig>(name)
        .Named<PanelConfig>("Single")
        .SingleInstance();

    return new SinglePanelRegistrator<TViewModel>(builder, panelConfig);
}

public static void RegisterView<TView>(this ContainerBuilder builder, String name,
                                       Boolean singleView = false,
                                       Boolean registerOnlyName =
                                           false) where TView : class
{
    if (builder == null) throw new ArgumentNullException(nameof(builder));

    var viewType = typeof(TView);
    // The ViewInfo is created by a delegate and kept as one instance, even when the view type
    // itself is not registered.
    builder.Register(c => new ViewInfo {ViewType = viewType, Name = name}).Keyed<ViewInfo>(viewType)
           .Named<ViewInfo>(name)
           .SingleInstance();

    // Here the view type itself is left unregistered.
    if (registerOnlyName)
    {
        return;
    }

    var r = builder.RegisterType(viewType);

    // A single view is shared; otherwise each resolve creates a new view.
    if (singleView)
    {
        r.SingleInstance();
    }
    else
    {
        r.InstancePerDependency();
    }
}

public static void RegisterView<TView>(this ContainerBuilder builder, Boolean singleView = false,
                                       Boolean registerOnlyViewName =
                                           false) where TView : class
{
    if (builder == null) throw new ArgumentNullException(nameof(builder));

    // The ViewInfo name equals the key GetViewKey gives for the same type.
    builder.RegisterView<TView>(GetViewKey(typeof(TView)), singleView, registerOnlyViewName);
}

public static String GetViewKey(this Type viewType)
{
    if (viewType == null) throw new ArgumentNullException(nameof(viewType));
    // Default Guid formatting gives 32 hex digits in hyphenated groups; a given type always yields
    // the same key.
    return $"{viewType.GUID}";
}
}
}
