/*
 * Keeps a list of favorite position templates that is read from and written to a settings group.
 * Loading reads the stored template names and keeps only those that still exist among the group's
 * position templates. It then exposes each kept name as an ITemplate in TemplatesSource. Saving
 * writes the current names back in collection order. HasTemplates follows the collection through
 * its CollectionChanged event, so it stays in step with any edit to TemplatesSource. The list
 * stays empty until LoadTemplates is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Positions;
using BRARIVIA.Platform.Windows;
using Utils.Common.Collections;
using Utils.Common.Settings;

internal sealed class FavoriteTemplatesViewModel : ViewModelBase, ISaveable
{
    private readonly SettingsGroup settings;
    private bool hasTemplates;

    public FavoriteTemplatesViewModel(SettingsGroup settings)
    {
        if (settings == null) throw new ArgumentNullException(nameof(settings));

        this.settings = settings;
        TemplatesSource.CollectionChanged += OnDictionaryChanged;
    }

    public bool HasTemplates
    {
        get => hasTemplates;
        set => SetValue(ref hasTemplates, value);
    }

    /// <summary>
    /// Items source with linked templates.
    /// </summary>
    public ObservableCollection<ITemplate> TemplatesSource { get; } = new();

    public void LoadTemplates()
    {
        // The lambda supplies a default value holding the gimme, stop-loss and take-profit
        // template names.
        var view = settings.Load(FavoritePositionTemplatesSettings.Key, static () => new FavoritePositionTemplatesSettings
        {
            Templates = new[]
            {
                PositionTabViewModel.GimmeTemplate.Name, 
                PositionTabViewModel.StopLossTemplate.Name,
                PositionTabViewModel.TakeProfitTemplate.Name
            }
        });

        // Clearing first makes a reload replace the list rather than append to it, and it drops
        // HasTemplates to false until items are added.
        TemplatesSource.Clear();

        // A stored value with null Templates is treated as an empty list, leaving TemplatesSource
        // empty.
        var n_templates = view.Templates ?? Array.Empty<string>();
        TemplatesSource.AddRange(ProjectTemplates(n_templates));
    }

    /// <summary>
    /// Only names are stored, so the stored order follows the current order of TemplatesSource.
    /// </summary>
    public void Save()
    {
        settings.Save(FavoritePositionTemplatesSettings.Key, new FavoritePositionTemplatesSettings
        {
            Templates = TemplatesSource.Select(static n => n.Name).ToArray()
        });
    }

    private ITemplate CreateBy(string name)
    {
        return new ITemplate { Name = name };
    }

    /// <summary>
    /// Stored order and duplicates are kept, and unknown names are dropped: stored ["A", "B", "A"]
    /// with existing templates {"A"} yields two items named A. The query is lazy and runs when
    /// AddRange enumerates it.
    /// </summary>
    private IEnumerable<ITemplate> ProjectTemplates(IEnumerable<string> templates)
    {
        var collection = settings.GetPositionTemplates();
        var set = new HashSet<string>(collection.GetNames());
        return templates.Where(n => set.Contains(n)).Select(CreateBy);
    }

    private void OnDictionaryChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        HasTemplates = TemplatesSource.Any();
    }
}
