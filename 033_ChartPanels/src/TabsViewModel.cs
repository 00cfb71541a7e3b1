/*
 * Builds the two tabs of a chart panel's template area: a chart templates view and a snapshots
 * view. TabsSource holds them in display order for binding. The templates tab takes its extensions
 * from the panel config. The snapshots tab takes its new and old extensions from looked-up strings
 * and reads from the strategy subgroup of the chart settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ChartPanels;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels;
using Utils.Common.Settings;

[Guid("158D8BC6-4042-451C-BB9D-F49D615E8935")]
internal sealed class TabsViewModel : LoggerSourceViewModelBase
{
    public IEnumerable<object> TabsSource
    {
        get => GetProperty(() => TabsSource);
        set => SetProperty(() => TabsSource, value);
    }

    internal TabsViewModel(ChartPanelViewModel2 panelViewModel,
        SettingsGroup chartSettings,
        FavoriteChartTemplatesViewModel favoriteTemplates,
        IDefaultParameterTemplateProvider templateProvider,
        ChartTemplateSettingsMapper templateSettingsMapper,
        ChartSettingsMapper settingsMapper,
        PanelConfig panelConfig)
    {
        if (panelViewModel == null)
            throw new ArgumentNullException(nameof(panelViewModel));
        if (chartSettings == null)
            throw new ArgumentNullException(nameof(chartSettings));
        if (favoriteTemplates == null)
            throw new ArgumentNullException(nameof(favoriteTemplates));
        if (templateProvider == null)
            throw new ArgumentNullException(nameof(templateProvider));
        if (settingsMapper == null)
            throw new ArgumentNullException(nameof(settingsMapper));
        
        // Set first, so the tab view models created below, each parented to this one, sit under
        // the panel in the view model tree.
        this.SetParentViewModel(panelViewModel);

        var templatesVm = new ChartTemplatesViewModel(panelViewModel,
            SettingsExtensions2.GetTemplatesGroup(chartSettings),
            favoriteTemplates,
            templateProvider,
            templateSettingsMapper)
        {
            AllowImportOldTemplate = panelConfig.AllowImportOldTemplate, 
            TemplateExtension = panelConfig.TemplateExtension, 
            OldTemplateExtension = panelConfig.OldTemplateExtension
        }.SetParentViewModel(this);
        
        var snapshotsVm = new SnapshotTemplateViewModel(panelViewModel,
            SettingsExtensions2.GetStrategySubGroup(chartSettings),
            favoriteTemplates,
            settingsMapper)
        {
            AllowImportOldTemplate = panelConfig.AllowImportOldTemplate, 
            TemplateExtension = EmbeddedStringLoader.Lookup(1805349853), 
            OldTemplateExtension = EmbeddedStringLoader.Lookup(1805373847)
        }.SetParentViewModel(this);

        // Templates come first and snapshots second, which fixes the tab order.
        TabsSource = new object[] { templatesVm, snapshotsVm };
    }
}
