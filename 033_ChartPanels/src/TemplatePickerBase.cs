/*
 * Base view model for a panel that lists recommended templates of one window kind. On the first
 * OnShown it asks the item expander for matching items. Each item is wrapped as a
 * TemplateItemViewModel parented to this panel and added to the bound collection. Opening an item
 * deserializes its bytes into TSettings and passes Value to ApplyTemplate when it is a TWindow.
 * Toggling favorite also deserializes the bytes, then calls the add or remove hook for derived
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.Settings;
using Utils.Common.Collections;
using Utils.Common.Serialization;

internal abstract class TemplatePickerBase<TSettings, TWindow> : TitledViewModel, IRecommendedTemplatesPanel
    where TSettings : ParameterTemplateSettings
    where TWindow : class
{
    private readonly IItemExpander _dockingManager;
    private readonly ISerializer _serializer;
    private readonly WindowKind _templateType;
    private readonly ObservableCollection<TemplateItemViewModel> _recommendedTemplatesSource = new ObservableCollection<TemplateItemViewModel>();
    /// <summary>
    /// This is 0 until the first OnShown loads the list, then 1. It is set with Interlocked so the
    /// list is filled at most once.
    /// </summary>
    private int _recommendedTemplatesInitialized;
    private readonly ICommand _launchTemplateCommand;
    private readonly ICommand _changeFavoriteCommand;

    protected TemplatePickerBase(IItemExpander d, ISerializer s, WindowKind t, Func<string> titleGet)
        : base(t.ToString(), titleGet)
    {
        // Only the serializer is checked here. The expander is stored as given and is first used
        // in OnShown.
        if (s == null)
            throw new ArgumentNullException(nameof(s));

        _dockingManager = d;
        _serializer = s;
        _templateType = t;
        _launchTemplateCommand = new DelegateCommand<TemplateItemViewModel>(OpenTemplate, CanOpenTemplate);
        _changeFavoriteCommand = new DelegateCommand<TemplateItemViewModel>(ChangeFavorite, CanChangeFavorite);
    }

    public ObservableCollection<TemplateItemViewModel> RecommendedTemplatesSource => _recommendedTemplatesSource;

    protected abstract bool ApplyTemplate(TWindow window);

    protected virtual TSettings DeserializeSettings(byte[] d)
    {
        return _serializer.Deserialize<TSettings>(d);
    }

    protected virtual void OnFavoriteAdded(TemplateItemViewModel d, TSettings s)
    {
    }

    protected virtual bool IsFavoriteTemplate(TemplateItemViewModel d)
    {
        return false;
    }

    protected virtual void OnFavoriteRemoved(TemplateItemViewModel d)
    {
    }

    private IEnumerable<TemplateItemViewModel> GetRecommendedTemplates()
    {
        return _dockingManager.ExpandItems(_templateType)
            .Select(CreateTemplateItem);
    }

    private TemplateItemViewModel CreateTemplateItem(FeedItemInfo d)
    {
        var container = new TemplateItemViewModel(d);

        container.SetParentViewModel(this);

        // The base IsFavoriteTemplate returns false, so items start unfavored unless a derived
        // class overrides it.
        container.IsFavorite = IsFavoriteTemplate(container);

        return container;
    }

    public override void OnShown()
    {
        base.OnShown();

        // CompareExchange swaps 0 for 1 and returns the old value, so only the first call sees 0
        // and loads items. Later shows keep the existing list.
        if (Interlocked.CompareExchange(ref _recommendedTemplatesInitialized, 1, 0) > 0)
            return;

        RecommendedTemplatesSource.AddRange(GetRecommendedTemplates());
    }

    public override void RefreshTitle()
    {
        base.RefreshTitle();

        foreach (var template in RecommendedTemplatesSource)
        {
            template.Refresh();
        }
    }

    public ICommand OpenRecommendedTemplateCommand => _launchTemplateCommand;

    private bool CanOpenTemplate(TemplateItemViewModel t) => t != null;

    private void OpenTemplate(TemplateItemViewModel t)
    {
        TWindow uiElement = null;

        // If Value is null or of another type, nothing is opened and ApplyTemplate is not called.
        // When it is called, its result is discarded.
        if (DeserializeSettings(t.TemplateData).Value is TWindow window)
        {
            uiElement = window;
        }

        if (uiElement != null)
            ApplyTemplate(uiElement);
    }

    public ICommand ChangeFavoriteCommand => _changeFavoriteCommand;

    private bool CanChangeFavorite(TemplateItemViewModel w) => w != null;

    private void ChangeFavorite(TemplateItemViewModel t)
    {
        var settings = DeserializeSettings(t.TemplateData);

        // The branch depends on the item's current flag. Neither branch flips IsFavorite here, so
        // any change to the flag must come from the hooks.
        if (t.IsFavorite)
        {
            OnFavoriteRemoved(t);
        }
        else
        {
            OnFavoriteAdded(t, settings);
        }
    }
}
