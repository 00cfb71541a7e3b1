/*
 * Builds a filterable tree over StrategyDescriptor items, where the root creates one child node
 * per item, titled by its Name. Each node keeps all its children in ItemsSource and the shown ones
 * in FilteredItemsSource. ApplyTextFilter recurses down the tree, narrowing each node's shown
 * children to matching subtrees and expanding the parents of matches, while ResetFilter restores
 * and expands every node.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

internal sealed class TreeNodeViewModel : ViewModelBase
{
    /// <summary>
    /// Null only on a root node, because the root constructor never assigns it, so the filter
    /// methods check it before expanding a parent.
    /// </summary>
    public TreeNodeViewModel? Parent
    {
        get { return GetProperty(() => Parent); }
        set
        {
            SetProperty(() => Parent, value);
        }
    }

    public bool IsExpanded
    {
        get { return GetProperty(() => IsExpanded); }
        set
        {
            SetProperty(() => IsExpanded, value);
        }
    }

    public TreeNodeViewModel(StrategyDescriptor model, TreeNodeViewModel parent)
    {
        if (model == null)
        {
            throw new ArgumentNullException(nameof(model));
        }
        if (parent == null)
        {
            throw new ArgumentNullException(nameof(parent));
        }
        this.Parent = parent;
        this.SetParentViewModel(Parent);
        ItemsSource = new ObservableCollection<TreeNodeViewModel>();
        Model = model;
    }

    public TreeNodeViewModel(object parent, IEnumerable<StrategyDescriptor> items)
    {
        if (parent == null)
        {
            throw new ArgumentNullException(nameof(parent));
        }
        if (items == null)
        {
            throw new ArgumentNullException(nameof(items));
        }
        this.SetParentViewModel(parent);
        // Select is lazy, so the nodes are created once, when the collection constructor below
        // enumerates it, and each Title is assigned after its constructor runs.
        var collection = items.Select(i => new TreeNodeViewModel(i, this) { Title = i.Name });
        ItemsSource = new(collection);
    }

    public ObservableCollection<TreeNodeViewModel> ItemsSource
    {
        get { return GetProperty(() => ItemsSource); }
        set
        {
            // A newly set list starts unfiltered because the callback copies it into
            // FilteredItemsSource.
            SetProperty(() => ItemsSource, value, () =>
            {
                FilteredItemsSource = new ObservableCollection<TreeNodeViewModel>(value);
            });
        }
    }

    public ObservableCollection<TreeNodeViewModel> FilteredItemsSource
    {
        get { return GetProperty(() => FilteredItemsSource); }
        set
        {
            SetProperty(() => FilteredItemsSource, value);
        }
    }

    public StrategyDescriptor Model
    {
        get { return GetProperty(() => Model); }
        set
        {
            SetProperty(() => Model, value);
        }
    }

    public string Title
    {
        get { return GetProperty(() => Title); }
        set
        {
            SetProperty(() => Title, value);
        }
    }

    public void ResetFilter()
    {
        FilteredItemsSource = new ObservableCollection<TreeNodeViewModel>(ItemsSource);
        if (FilteredItemsSource != null)
            foreach (var child in FilteredItemsSource)
                child.ResetFilter();
        IsExpanded = true;
    }

    /// <summary>
    /// Returns true when this node's title or any descendant's title contains filter, ignoring
    /// case. It narrows FilteredItemsSource, not ItemsSource, so children removed by an earlier
    /// call stay out until ResetFilter. For example, a root with children Alpha and Beta filtered
    /// by "al" keeps only Alpha and returns true.
    /// </summary>
    public bool ApplyTextFilter(string filter)
    {
        if (FilteredItemsSource != null && FilteredItemsSource.Any())
        {
            // ToArray runs the filter on every child, so each child updates its own subtree even
            // after an earlier child matched.
            var newItems = FilteredItemsSource.Where(i => i.ApplyTextFilter(filter)).ToArray();
            if (newItems.Length != 0)
            {
                FilteredItemsSource = new ObservableCollection<TreeNodeViewModel>(newItems);
                if (Parent != null) Parent.IsExpanded = true;
                return true;
            }
            else
            {
                // With no matching child, this node shows all its children again and collapses,
                // and it stays visible only if its own title matches.
                FilteredItemsSource = ItemsSource;
                var contain = StringContains(filter.ToLower());
                if (contain && Parent != null)
                    Parent.IsExpanded = true;
                IsExpanded = false;
                return contain;
            }
        }
        else
        {
            if (StringContains(filter.ToLower()))
            {
                if (Parent != null) Parent.IsExpanded = true;
                return true;
            }
            return false;
        }
    }

    bool StringContains(string sub)
    {
        // A null Title never matches.
        return Title?.ToLower().Contains(sub) ?? false;
    }
}
