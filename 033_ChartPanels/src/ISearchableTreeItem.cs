/*
 * Node in a checkable, searchable filter tree. IsChecked is a nullable bool, so it can hold a
 * third state, and children are kept both as a full list and as a filtered list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using DevExpress.Mvvm.Native;

internal interface ISearchableTreeItem : INotifyPropertyChanged
{
	string Name { get; }

	bool? IsChecked { get; set; }

	bool IsExpanded { get; set; }

	FilterNode Parent { get; }

	int SearchMetric { get; set; }

	DXObservableCollection<FilterNode> ChildsSource { get; }

	ObservableCollection<FilterNode> FilteredChildsSource { get; set; }

	bool MatchesSearch(Regex regex, string text);
}
