/*
 * Holds two observable lists of favourite chart entries, templates and snapshots, and moves their
 * names to and from one key in a settings group. LoadSettings reads the stored name lists, passing
 * built-in default names to Load as a factory. It then clears both lists and refills each with
 * only the names found in its matching settings subgroup. Save writes the current names back.
 * Change handlers keep HasTemplates and HasSnapshots in step with the list counts. Both lists stay
 * empty until LoadSettings is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Mvvm;
using Utils.Common.Settings;
using Utils.Common.Serialization;
using Utils.Common.Collections;

using ChartPanels;

using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Charting;

internal sealed class FavoriteChartTemplatesViewModel : ViewModelBase, ISaveable
{
    private readonly SettingsGroup settings;

    private bool hasTemplates;
    private bool hasSnapshots;

    private readonly ObservableCollection<ChartTemplate2> templates;
    private readonly ObservableCollection<ChartTemplate2> snapshots;

    public FavoriteChartTemplatesViewModel(SettingsGroup settings)
    {
        if (settings == null)
            throw new ArgumentNullException(nameof(settings));

        this.settings = settings;

        this.templates = new ObservableCollection<ChartTemplate2>();
        // The handlers are attached before any item is added, so the flags track every change from
        // the start.
        this.Templates.CollectionChanged += OnTemplatesCollectionChanged;

        this.snapshots = new ObservableCollection<ChartTemplate2>();
        this.Snapshots.CollectionChanged += (_, __) => HasSnapshots = this.Snapshots.Count > 0;
    }

    public bool HasTemplates
    {
        get => hasTemplates;
        set => SetProperty(ref hasTemplates, value, nameof(HasTemplates));
    }

    public ObservableCollection<ChartTemplate2> Templates => templates;

    public bool HasSnapshots
    {
        get => hasSnapshots;
        set => SetProperty(ref hasSnapshots, value, nameof(HasSnapshots));
    }

    public ObservableCollection<ChartTemplate2> Snapshots => snapshots;

    public void LoadSettings()
    {
        var settings = this.settings.Load(FavoriteChartTemplatesSettings.Key, () => new FavoriteChartTemplatesSettings
        {
            Templates = new[]
            {
                "Candlesticks",
                "Open-High-Low-Close Bars",
                "Point & Figure Bars",
                "Renko Bars",
                "Line Break Bars",
                "Heikin-Ashi",
            },
            Snapshots = new[]
            {
                "Value Chart",
                "TPO Profile",
                "Depth of Market",
                "Market Maker's Alert",
                "Chart on Chart",
                "Window Split",
                "Time Scale",
                "Orientation",
            }
        });

        // Clearing raises change events, so both flags drop to false before the lists are
        // refilled.
        this.Templates.Clear();
        this.Snapshots.Clear();

        // The local settings holds the loaded name lists, while this.settings is the group the
        // subgroups are taken from.
        var templates = Create(SettingsExtensions2.GetTemplatesGroup(this.settings), settings.Templates);
        var snapshots = Create(SettingsExtensions2.GetStrategySubGroup(this.settings), settings.Snapshots);

        // Create is a lazy iterator, so the subgroup names are read and filtered only here, as
        // AddRange enumerates it.
        this.Templates.AddRange(templates);
        this.Snapshots.AddRange(snapshots);
    }

    /// <summary>
    /// Only names are stored, in list order, and LoadSettings rebuilds the entries from them.
    /// </summary>
    public void Save() => settings.Save(FavoriteChartTemplatesSettings.Key, new FavoriteChartTemplatesSettings
    {
        Templates = this.Templates.Select(a => a.Name).ToArray(),
        Snapshots = this.Snapshots.Select(a => a.Name).ToArray()
    });

    /// <summary>
    /// Yields nothing for a null list and keeps the favourites' order and any duplicates; with
    /// favourites ["Renko Bars", "Missing"] and group names ["Renko Bars"], one entry results.
    /// </summary>
    private IEnumerable<ChartTemplate2> Create(SettingsGroup settings, IEnumerable<string> favourites)
    {
        if (favourites == null)
            yield break;

        // The group's names are read once per enumeration rather than once for each favourite.
        var names = settings.GetNames().CastToArray();

        foreach (var favourite in favourites.Where(name => names.Contains(name)))
            yield return new ChartTemplate2 { Name = favourite };
    }

    private void OnTemplatesCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => this.HasTemplates = Templates.Count > 0;
}
