/*
 * Implements a tree node for a searchable filter tree. MatchesSearch walks the tree depth first
 * and scores each node by a regex test plus edit distance. It rebuilds every node's
 * FilteredChildsSource from the matching children, sorted best first. Setting IsChecked recomputes
 * the parent's check state from its filtered children, and that setter repeats the step upward to
 * the root. Nodes sort by ordinal comparison of Name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using OBVENO.DataFeedsCore;
using BRARIVIA.Controls;

internal abstract class FilterNode : NotifyPropertyChangedBase, IComparable, ISearchableTreeItem
{
    private bool _isExpanded;
    private ObservableCollection<FilterNode> _filteredChildsSource;
    /// <summary>
    /// Nullable so that a parent can show a mixed state when its children differ; a new node starts
    /// unchecked.
    /// </summary>
    private bool? _isChecked = false;

    public abstract string Name { get; }
    public FilterNode Parent { get; set; }
    public int SearchMetric { get; set; }
    public DXObservableCollection<FilterNode> ChildsSource { get; set; }

    public ObservableCollection<FilterNode> FilteredChildsSource
    {
        get => _filteredChildsSource;
        set => SetProperty(ref _filteredChildsSource, value, () => FilteredChildsSource);
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value, () => IsExpanded);
    }

    public bool? IsChecked
    {
        get => _isChecked;
        // The callback passes the change up: it sets Parent.IsChecked, whose own callback then
        // updates the grandparent, and so on.
        set => SetProperty(ref _isChecked, value, () => IsChecked, () => UpdateParentChecked(value));
    }

    /// <summary>
    /// Returns true when this node or any descendant matches. Side effects: sets SearchMetric,
    /// replaces FilteredChildsSource with the matching children (all children when only the node's
    /// own name matches), and expands the parent of every matching node.
    /// </summary>
    public bool MatchesSearch(Regex regex, string searchString)
    {
        // A leaf is judged only by its own name, and it leaves FilteredChildsSource untouched.
        if (ChildsSource == null || !ChildsSource.Any())
        {
            var ownMetric = GetMatchMetric(regex, searchString);
            if (ownMetric < 0)
                return false;

            if (Parent != null)
                Parent.IsExpanded = true;

            SearchMetric = ownMetric;
            return true;
        }

        int? bestMetric = null;
        // The Where predicate is evaluated by ToArray and calls MatchesSearch on every child, so
        // all descendants get their filtered lists and metrics updated, not only the first match.
        var matched = ChildsSource
            .Where(y =>
            {
                if (!y.MatchesSearch(regex, searchString))
                    return false;

                // A lower edit distance is a better match. For example, if children match with
                // metrics 3 and 1, bestMetric becomes 1 and matched is ordered 1, 3.
                bestMetric = Math.Min(bestMetric.GetValueOrDefault(int.MaxValue), y.SearchMetric);
                return true;
            })
            .OrderBy(y => y.SearchMetric)
            .ToArray();

        // When no child matches, the node falls back to its own name. If it matches, its
        // FilteredChildsSource holds all its children again, and the metric is not stored on a
        // root node.
        if (matched.Length == 0)
        {
            var metric = GetMatchMetric(regex, searchString);
            if (metric > -1)
                FilteredChildsSource = new ObservableCollection<FilterNode>(ChildsSource);
            if (metric > -1 && Parent != null)
            {
                SearchMetric = metric;
                Parent.IsExpanded = true;
            }

            return metric > -1;
        }

        // At least one child matched here, so bestMetric was set and the default is never used.
        SearchMetric = bestMetric.GetValueOrDefault();

        FilteredChildsSource = new ObservableCollection<FilterNode>(matched);

        if (Parent != null)
            Parent.IsExpanded = true;

        return true;
    }

    protected virtual void UpdateParentChecked(bool? value)
    {
        if (Parent == null)
            return;

        // The parent's state is computed from its filtered children, not all children, so hidden
        // nodes do not affect it.
        Parent.IsChecked = TreeSearchExtensions.CommonIsChecked(Parent.FilteredChildsSource);
    }

    protected virtual int GetMatchMetric(Regex regex, string searchString)
    {
        var name = Name ?? string.Empty;
        // A name the regex rejects gets -1, which callers treat as no match. Otherwise the score
        // is the edit distance from the search text, so 0 is an exact match.
        return !regex.IsMatch(name)
            ? -1
            : TreeSearchExtensions.LevenshteinDistance(searchString, name);
    }

    protected virtual int CompareNodes(FilterNode other)
    {
        if (this == other)
            return 0;

        if (other == null)
            return 1;

        return string.CompareOrdinal(Name, other.Name);
    }

    /// <summary>
    /// If obj is not a FilterNode, the cast gives null and this node sorts after it.
    /// </summary>
    int IComparable.CompareTo(object obj) => CompareNodes(obj as FilterNode);
}
