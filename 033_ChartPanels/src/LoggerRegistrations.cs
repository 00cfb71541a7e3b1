/*
 * Autofac extension methods that wire logger sources into a tree. An application logger source
 * sits under the resolved Logger. Panel sources get an id and the application source as parent
 * when activated. Workspace view-model sources are registered under the view-model type's full
 * name, so a panel's data context can later find its parent by that name. The two Register methods
 * make their sources single instances that are activated when the container is built.
 */
using Autofac;
using Autofac.Builder;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Panels;
using System;
using Utils.Common.Logging;

/// <summary>
/// Регистрация источников логирования в контейнере
/// </summary>
internal static class LoggerRegistrations
{
    /// <summary>
    /// Key shared by RegisterLogger and WithPanelLoggerId; both must use the same value for panel
    /// sources to find their parent.
    /// </summary>
    private const string ApplicationLoggerName = "ApplicationLogger";

    /// <summary>
    /// Назначение идентификатора логгера и привязка к корневому логгеру при активации
    /// </summary>
    public static IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> WithLoggerId<TLimit, TActivatorData, TRegistrationStyle>(
        this IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> builder, Guid loggerId)
        where TLimit : class, ILoggerSource
    {
        // Runs on each activation of the registered type, setting the id and attaching the
        // instance under the container's Logger.
        return builder.OnActivated(args =>
        {
            var logger = args.Context.Resolve<Logger>();
            var instance = args.Instance;
            instance.LoggerId = loggerId;
            instance.SetParentLoggerSource(logger);
        });
    }

    /// <summary>
    /// Регистрация логгера рабочего пространства для модели представления
    /// </summary>
    public static void RegisterViewModel<TViewModel>(this ContainerBuilder builder, string name, Guid loggerId)
    {
        // The key is typeof(TViewModel).FullName, which SetParentLoggerFromPanel rebuilds from the
        // data context's runtime type. The two match only when the data context is exactly
        // TViewModel and not a subclass.
        builder.Register(context => new WorkspaceLoggerSource(context.Resolve<WorkspaceSession>(), name) { LoggerId = loggerId })
            .AsSelf()
            .Named<ILoggerSource>(typeof(TViewModel).FullName)
            .AutoActivate()
            .SingleInstance();
    }

    /// <summary>
    /// Привязка логгера контекста панели к родительскому логгеру
    /// </summary>
    public static void SetParentLoggerFromPanel(this IPanelViewModel panel)
    {
        if (panel == null)
            throw new ArgumentNullException(nameof(panel));

        // Panels whose data context is not a logger source are left unchanged.
        var source = panel.DataContext as ILoggerSource;
        if (source == null)
            return;

        var parent = ResolveExtension.Resolve<ILoggerSource>(panel, source.GetType().FullName);
        source.SetParentLoggerSource(parent);
    }

    /// <summary>
    /// Регистрация логгера приложения
    /// </summary>
    public static void RegisterLogger(this ContainerBuilder builder)
    {
        builder.Register(context =>
            {
                var logger = context.Resolve<Logger>();
                var source = new ApplicationLoggerSource();
                source.SetParentLoggerSource(logger);
                return source;
            })
            .AsSelf()
            .Named<ILoggerSource>(ApplicationLoggerName)
            .AutoActivate()
            .SingleInstance();
    }

    /// <summary>
    /// Назначение идентификатора логгера и привязка к логгеру приложения при активации
    /// </summary>
    public static IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> WithPanelLoggerId<TLimit, TActivatorData, TRegistrationStyle>(
        this IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> builder, Guid loggerId)
        where TLimit : class, ILoggerSource
    {
        return builder.OnActivated(args =>
        {
            // Needs RegisterLogger on the same container, since the parent is looked up by
            // ApplicationLoggerName.
            var parent = ResolveExtension.Resolve<ILoggerSource>(args, ApplicationLoggerName);
            var instance = args.Instance;
            instance.LoggerId = loggerId;
            instance.SetParentLoggerSource(parent);
        });
    }
}
