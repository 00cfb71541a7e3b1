/*
 * Keeps a sorted, fixed copy of a node's child items and an observable list of the items currently
 * shown. Filtering rebuilds that list in place, so bound views see the changes. Both filtering and
 * clearing expand the node again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using DevExpress.Mvvm;

using Utils.Common.Collections;

/// <summary>
/// Represents a named node whose child items can be filtered by name.
/// </summary>
internal sealed class FilterableTreeNode : ViewModelBase
{
    #region Fields

    private bool isExpanded;
    private readonly string name;
    private readonly IEnumerable<ActionItemViewModel> childsSource;
    private readonly ObservableCollection<ActionItemViewModel> filterChildsSource;

    #endregion

    #region Constructor

    /// <exception cref="System.ArgumentNullException">
    /// Parameter <paramref name="name"/> or <paramref name="childsSource"/> is null.
    /// </exception>
    public FilterableTreeNode(string name, IEnumerable<ActionItemViewModel> childsSource)
    {
        if (name == null) throw new ArgumentNullException(nameof(name));
        if (childsSource == null) throw new ArgumentNullException(nameof(childsSource));

        this.name = name;
        IsExpanded = true;
        // Sorting by name and copying to an array fixes the order and contents once, so later
        // changes to the passed sequence are not seen.
        this.childsSource = childsSource.OrderBy(i => i.Name).ToArray();
        filterChildsSource = new ObservableCollection<ActionItemViewModel>(ChildsSource);
    }

    #endregion

    #region Properties

    public string Name => name;

    public bool IsExpanded
    {
        get => isExpanded;
        set => SetProperty(ref isExpanded, value);
    }

    public IEnumerable<ActionItemViewModel> ChildsSource => childsSource;

    public ObservableCollection<ActionItemViewModel> FilterChildsSource => filterChildsSource;

    #endregion

    #region Methods

    public bool ApplyNameFilter(string text)
    {
        FilterChildsSource.Clear();

        // The match is a case-insensitive substring test. An empty text matches every child, and a
        // null text makes IndexOf throw.
        FilterChildsSource.AddRange(ChildsSource.Where(i => i.Name.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) > -1).OrderBy(i => i.Name));

        IsExpanded = true;

        // Tells the caller whether any child matched, for example so that a node with no hits can
        // be hidden.
        return FilterChildsSource.Count > 0;
    }

    public FilterableTreeNode ClearFilter()
    {
        FilterChildsSource.Clear();
        
        // Restores every child in the sorted order fixed by the constructor; returning this allows
        // calls to be chained.
        FilterChildsSource.AddRange(ChildsSource);

        IsExpanded = true;

        return this;
    }
    #endregion
}
