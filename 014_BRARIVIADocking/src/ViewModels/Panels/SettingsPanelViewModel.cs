/*
 * Holds the view models for a settings dialog made of tabs. Each SettingTabItemViewModel is
 * configured through plain properties and builds its view through the view factory the first time
 * Content is read. If that view implements IPropertySettingsView, it also receives the tab's
 * property path. SettingsPanelViewModel owns the tab collection, a toolbar with one preset
 * command, and the selected tab index, which an int navigation parameter can set.
 */
using System;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Factories;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace BRARIVIA.Docking.ViewModels.Panels;

public class SettingTabItemViewModel : ViewModelBase
{
    private readonly IViewFactory viewFactory;
    /// <summary>
    /// Because the view is built only once, set ContentViewKey, DataContext, ParentViewModel and
    /// PropertyPath before anything reads Content. Changing them afterwards does not rebuild the
    /// view.
    /// </summary>
    private readonly Lazy<object> lazyContent;
    private object header;
    private string contentViewKey;
    private object dataContext;
    private object parentViewModel;
    private string propertyPath;

    public SettingTabItemViewModel(IViewFactory viewFactory)
    {
        // Fails here rather than later, when Content is first read and the factory is needed.
        if(viewFactory == null)
            throw new ArgumentNullException(nameof(viewFactory));
        this.viewFactory = viewFactory;
        lazyContent = new Lazy<object>(OnLazyInitializing);
    }

    public object Header
    {
        get => header;
        set => SetProperty(ref header, value);
    }
    public string ContentViewKey
    {
        get => contentViewKey;
        set => contentViewKey = value;
    }
    public object DataContext
    {
        get => dataContext;
        set => dataContext = value;
    }
    public object ParentViewModel
    {
        get => parentViewModel;
        set => parentViewModel = value;
    }
    /// <summary>
    /// The first read runs OnLazyInitializing. Every later read returns that same view instance.
    /// </summary>
    public object Content => lazyContent.Value;

    public string PropertyPath
    {
        get => propertyPath;
        set => propertyPath = value;
    }

    private object OnLazyInitializing()
    {
        var result = viewFactory.CreateView(ContentViewKey, DataContext, ParentViewModel, null);
        // A view that does not implement the interface is returned as is, and PropertyPath is
        // ignored for it.
        var propertyView = result as IPropertySettingsView;
        if(propertyView != null)
        {
            propertyView.PropertyPath = PropertyPath;
        }
        return result;
    }
}

public class SettingsPanelViewModel : ViewModelBase, ISettingsViewModel, IWithDefaultDialogSize
{
    public SettingsPanelViewModel()
    {
        // Seeds the toolbar with one command whose id is "RemovePropertyFromSettings". It has an
        // empty caption, is neither default nor cancel, and is placed and aligned to the right.
        ToolBarItemsSource = new ObservableCollection<UICommand>(new[] {
                new UICommand("RemovePropertyFromSettings", string.Empty, null, false, false, null, true, Dock.Right, DialogButtonAlignment.Right)
            });
        TabsSource = new ObservableCollection<SettingTabItemViewModel>();
    }

    public ObservableCollection<UICommand> ToolBarItemsSource
    {
        get => GetProperty(() => ToolBarItemsSource);
        set => SetProperty(() => ToolBarItemsSource, value);
    }
    public ObservableCollection<SettingTabItemViewModel> TabsSource
    {
        get => GetProperty(() => TabsSource);
        set => SetProperty(() => TabsSource, value);
    }
    public int? SelectedIndex
    {
        get => GetProperty(() => SelectedIndex);
        set => SetProperty(() => SelectedIndex, value);
    }
    public string DisplayTitle
    {
        get => GetProperty(() => DisplayTitle);
        set => SetProperty(() => DisplayTitle, value);
    }
    public bool Topmost
    {
        get => GetProperty(() => Topmost);
        set => SetProperty(() => Topmost, value);
    }
    public Size DefaultDialogSize
    {
        get => GetProperty(() => DefaultDialogSize);
        set => SetProperty(() => DefaultDialogSize, value);
    }

    protected override void OnParameterChanged(object parameter)
    {
        base.OnParameterChanged(parameter);
        // Any other parameter, including null, leaves SelectedIndex unchanged. For example,
        // passing 2 selects the third tab, assuming the view binds SelectedIndex to the tab
        // control.
        if(parameter is int)
            SelectedIndex = (int)parameter;
    }
}
