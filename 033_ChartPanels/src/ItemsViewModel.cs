/*
 * Holds a sequence of hotkey view models as given, for binding under ItemsSource.
 */
using System.Collections.Generic;
using ChartPanels;
using DevExpress.Mvvm;

internal sealed class ItemsViewModel : ViewModelBase
{
    private readonly IEnumerable<HotKeyViewModel> _itemsSource;

    public ItemsViewModel(IEnumerable<HotKeyViewModel> itemsSource)
    {
        _itemsSource = itemsSource;
    }

    public IEnumerable<HotKeyViewModel> ItemsSource => _itemsSource;
}
