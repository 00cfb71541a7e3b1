/*
 * Autofac module that registers the docking views, each under a string name, and two view models
 * as plain types; Autofac runs Load when the module is added to a container builder.
 */
using Autofac;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Docking.Views;
using BRARIVIA.Docking.Views.Layouts;
using BRARIVIA.Docking.Views.Panels;
using BRARIVIA.Docking.Views.Workspaces;

namespace BRARIVIA.Docking.IoCModules
{
    /// <summary>
    /// Модуль со всем необходимым для работы View
    /// </summary>
    public class DockingViewModule : Module
    {
        /// <summary>
        /// Загрузить
        /// </summary>
        /// <param name="builder">Билдер</param>
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            // Each name comes from nameof, so renaming a view class also changes the name it is
            // registered under, and lookups that use the old string stop matching.
            builder.RegisterView<WorkspacesListView>(nameof(WorkspacesListView));
            builder.RegisterView<LayoutsSettingsView>(nameof(LayoutsSettingsView));
            builder.RegisterView<ClosingPanelsView>(nameof(ClosingPanelsView));
            builder.RegisterView<InputTextView>(nameof(InputTextView));
            builder.RegisterView<SettingsPanelView>(nameof(SettingsPanelView));
            builder.RegisterView<PropertyGridView>(nameof(PropertyGridView));
            builder.RegisterView<ParameterTemplatesListView>(nameof(ParameterTemplatesListView));
            // Unlike the other views, this one is registered under a literal name, which does not
            // change if MessageBoxView is renamed.
            builder.RegisterView<MessageBoxView>(
                "MessageBoxView");
            builder.RegisterView<ClosingWorkspaceView>(nameof(ClosingWorkspaceView));
            // The view models the workspaces list and the layouts settings views take.
            builder.RegisterType<WorkspacesListViewModel>();
            // No lifetime is set here, so under Autofac's default each resolve creates a new
            // instance.
            builder.RegisterType<LayoutsSettingsViewModel>();
        }
    }
}
