/*
 * Settings panel for positions-list templates. It opens a positions view from a chosen template
 * and manages favorite templates through FavoriteDialogs. From construction on, changes to the
 * TemplatesSource collection of the injected FavoriteTemplatesViewModel are passed to
 * SyncFavoriteFlags for the recommended templates. Added favorites go into the position-template
 * group of the shared settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Positions;
using Utils.Common.Serialization;
using Utils.Common.Settings;

internal sealed class PositionsSettingsPanel : SettingsPanelBase<PositionsListSettings>
{
    private readonly SettingsGroup _settings;
    private readonly FavoriteTemplatesViewModel _source;

    public PositionsSettingsPanel(IItemExpander d, ISerializer s, Func<string> titleGet, SettingsGroup settings, FavoriteTemplatesViewModel source)
        : base(d, s, WindowKind.Positions, titleGet)
    {
        _settings = settings;
        _source = source;
        _source.TemplatesSource.CollectionChanged += OnTemplatesChanged;
    }

    private void OnTemplatesChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The handler casts the sender to ICollection<ITemplate>, so it depends on TemplatesSource
        // being such a collection.
        var templates = (ICollection<ITemplate>)sender;
        FavoriteDialogs.SyncFavoriteFlags<ITemplate>(RecommendedTemplatesSource, templates, false, e);
    }

    protected override bool ApplyTemplate(PositionsListSettings settings)
    {
        // Only the common settings and grid layout are copied into the new settings. Success is
        // judged by ShowPanelViewModel returning a non-blank string.
        var str = this.ShowPanelViewModel<PositionsListViewModel>(() => new PositionsListSettings()
        {
            CommonSettings = settings.CommonSettings,
            GridLayout = settings.GridLayout,
        }, panelParameter: new PanelParameter { TargetName = string.Empty });

        return !string.IsNullOrWhiteSpace(str);
    }

    protected override void OnFavoriteAdded(TemplateItemViewModel template, ParameterTemplateSettings templateSettings)
    {
        var group = PositionTemplatesExtensions.GetPositionTemplates(_settings);
        FavoriteDialogs.AddFavorite<ParameterTemplateSettings, ITemplate>(this.GetService<IDialogService>(), this, _source, group, template, templateSettings, _source.TemplatesSource);
    }

    protected override void OnFavoriteRemoved(TemplateItemViewModel template)
    {
        var templates = _source.TemplatesSource;
        FavoriteDialogs.RemoveFavorite<ITemplate>(this.GetService<IDialogService>(), this, templates, _source, template);
    }

    protected override bool IsFavoriteTemplate(TemplateItemViewModel template)
    {
        // A template counts as a favorite when any stored template has a name equal to its title.
        return _source.TemplatesSource.Any(e => e.Name == template.Title);
    }
}
