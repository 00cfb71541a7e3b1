using System.Collections.ObjectModel;
using ChartPanels;
using DevExpress.Mvvm.Native;

/// <summary>
/// Tree node that holds child items and the problems found in its own settings.
/// </summary>
internal interface IItemsHost<TItem>
{
	ObservableCollection<FixItemViewModel> Problems { get; }

	DXObservableCollection<TItem> ItemsSource { get; }
}
