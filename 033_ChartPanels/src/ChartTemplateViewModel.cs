/*
 * Lets the user pick a chart template or snapshot, open a chart panel from it, and mark entries as
 * favourites. The two favourite lists in the shared FavoriteChartTemplatesViewModel hold the
 * stored state. Adding and removing go through FavoriteDialogs with the list for the item's kind.
 * Each change to either list is pushed onto RecommendedTemplatesSource by the collection-change
 * handlers. Templates and snapshots follow the same path and are told apart by
 * TemplateItemViewModel.IsSnapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common.Serialization;
using Utils.Common.Settings;

sealed class ChartTemplateViewModel : TemplatePickerBase<ChartTemplateSettings, ChartSettings>
{
    /// <summary>
    /// Root settings group. OnFavoriteAdded stores each new favourite under a subgroup of it,
    /// chosen by the item's kind.
    /// </summary>
    readonly SettingsGroup _snapshotsSettings;
    readonly FavoriteChartTemplatesViewModel _settings;

    /// <summary>
    /// The favourite templates and snapshots are kept in step with the lists shown.
    /// </summary>
    public ChartTemplateViewModel(IItemExpander d, ISerializer s, Func<string> titleGet, SettingsGroup snapshotsSettings, FavoriteChartTemplatesViewModel settings)
        : base(d, s, WindowKind.Chart, titleGet)
    {
        _snapshotsSettings = snapshotsSettings ?? throw new ArgumentNullException(nameof(snapshotsSettings));
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        _settings.Templates.CollectionChanged += OnRecommendedTemplatesSourceOnCollectionChanged;
        _settings.Snapshots.CollectionChanged += OnSnapshotsSourceOnCollectionChanged;
    }

    void OnRecommendedTemplatesSourceOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        var source = (ICollection<ChartTemplate2>)sender;

        FavoriteDialogs.SyncFavoriteFlags<ChartTemplate2>(RecommendedTemplatesSource, source, false, e);
    }

    void OnSnapshotsSourceOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        var source = (ICollection<ChartTemplate2>)sender;

        // Targets the same list as the templates handler. The only difference is the flag, which
        // is true here because the change came from the snapshot list.
        FavoriteDialogs.SyncFavoriteFlags<ChartTemplate2>(RecommendedTemplatesSource, source, true, e);
    }

    protected override bool ApplyTemplate(ChartSettings dialogContext)
    {
        // The panel gets a new ChartSettings that holds only these five fields from the chosen
        // context.
        var result = this.ShowPanelViewModel<ChartPanelViewModel2>(() => new ChartSettings
        {
            Template = dialogContext.Template,
            DrawingObjectses = dialogContext.DrawingObjectses,
            TimeFrame = dialogContext.TimeFrame,
            Width = dialogContext.Width,
            ScaleByLowerValue = dialogContext.ScaleByLowerValue,
        });

        // A non-blank returned string counts as applied. Null, empty or whitespace counts as not
        // applied.
        return result != null && !string.IsNullOrWhiteSpace(result);
    }

    protected override void OnFavoriteAdded(TemplateItemViewModel dialogContext, ChartTemplateSettings settings)
    {
        // Snapshots go to the subgroup from GetStrategySubGroup and templates to the one from
        // GetTemplatesGroup. Both subgroups sit under _snapshotsSettings.
        var group = dialogContext.IsSnapshot
            ? SettingsExtensions2.GetStrategySubGroup(_snapshotsSettings)
            : SettingsExtensions2.GetTemplatesGroup(_snapshotsSettings);
        var dialogService = this.GetService<IDialogService>();
        // The same flag picks the in-memory list, so the stored group and the list agree for each
        // call.
        var templates = dialogContext.IsSnapshot ? _settings.Snapshots : _settings.Templates;

        FavoriteDialogs.AddFavorite<ChartTemplateSettings, ChartTemplate2>(dialogService, this, _settings, group, dialogContext, settings, templates);
    }

    protected override bool IsFavoriteTemplate(TemplateItemViewModel dialogContext)
    {
        // An item is a favourite when its title matches a name in the list for its own kind. A
        // template and a snapshot with the same name are judged separately.
        if (dialogContext.IsSnapshot)
            return _settings.Snapshots.Any(x => x.Name == dialogContext.Title);

        return !dialogContext.IsSnapshot && _settings.Templates.Any(x => x.Name == dialogContext.Title);
    }

    protected override void OnFavoriteRemoved(TemplateItemViewModel dialogContext)
    {
        var settings = dialogContext.IsSnapshot ? _settings.Snapshots : _settings.Templates;
        FavoriteDialogs.RemoveFavorite<ChartTemplate2>(this.GetService<IDialogService>(), this, settings, _settings, dialogContext);
    }
}
