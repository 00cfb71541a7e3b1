/*
 * Turns a panel's registration into its settings dialog. CreateSettings reads the panel's content
 * and keeps only the configured tabs that accept that content. It wraps each kept tab in a tab
 * view model bound to the panel and hands them to a new dialog view model, together with the
 * registration's title and size. The factory keeps only what its constructor received, so one
 * instance can serve any number of calls.
 */
using System.Collections.ObjectModel;
using System.Linq;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Providers;
using Utils.Common.Settings;

namespace BRARIVIA.Docking.ViewModels.Panels.Settings
{
    /// <summary>
    /// Builds a panel's settings dialog from its registration: the title, the dialog size and one tab for each
    /// settings tab that the panel's content allows.
    /// </summary>
    public class PanelSettingsViewModelFactory : ISettingsViewModelFactory
    {
        private readonly SettingsGroup settings;
        private readonly IViewFactory viewFactory;
        private readonly PanelConfig config;

        public PanelSettingsViewModelFactory(SettingsGroup settings, IViewFactory viewFactory, PanelConfig config)
        {
            this.settings = settings;
            this.viewFactory = viewFactory;
            this.config = config;
        }

        public ISettingsViewModel CreateSettings(IPanelViewModel panel)
        {
            var content = panel.DataContext;
            // With no tab list the dialog simply gets no tabs. The query is lazy and runs once,
            // when the collection below copies it. A tab with a data-context getter gets the
            // getter's result; any other tab shares the panel's content.
            var tabs = (config.SettingsTabs ?? Enumerable.Empty<SettingsTabConfig>())
                .Where(tab => tab.CheckAllow(content))
                .Select(tab => new SettingTabItemViewModel(viewFactory)
                {
                    Header = tab.Title?.Invoke(),
                    ContentViewKey = tab.ContentViewKey,
                    DataContext = tab.DataContextGetter != null ? tab.DataContextGetter(content, config) : content,
                    ParentViewModel = panel,
                    PropertyPath = tab.PropertyPath,
                });

            // An unknown (null) topmost state counts as not topmost. The dialog opens on index 0
            // even when the filter left no tabs.
            return new SettingsPanelViewModel
            {
                DisplayTitle = config.SettingsTitle?.Invoke(),
                Topmost = panel.ActualTopmost ?? false,
                DefaultDialogSize = config.SettingsDialogSize,
                TabsSource = new ObservableCollection<SettingTabItemViewModel>(tabs),
                SelectedIndex = 0,
            };
        }
    }
}
