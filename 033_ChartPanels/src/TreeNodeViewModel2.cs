/*
 * A tree node view model whose children wrap arbitrary objects, with a separate filtered child
 * list for display. The root constructor wraps each subitem in a child node titled with that
 * subitem's text. Setting ItemsSource copies it into FilteredItemsSource. ExpandAll recursively
 * resets every filtered list to the full children and expands each node. ApplyFilter then prunes
 * recursively from the current filtered lists, so running ExpandAll first restores nodes pruned by
 * an earlier filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Mvvm.POCO;
using System.Linq;
using DevExpress.Mvvm;

internal sealed class TreeNodeViewModel2 : ViewModelBase
{
	private bool isExpanded;
	private ObservableCollection<TreeNodeViewModel2> itemssource;
	private ObservableCollection<TreeNodeViewModel2> filteredItemsSource;
	private string title;
	private TreeNodeViewModel2 parent;

	public TreeNodeViewModel2(object d, TreeNodeViewModel2 s)
	{
		if (d is null)
		{
			throw new ArgumentNullException("model");
		}

		if (s is null)
		{
			throw new ArgumentNullException(nameof(parent));
		}

		Parent = s;

		this.SetParentViewModel(Parent);
		ItemsSource = new();

		Model = d;
	}

	public TreeNodeViewModel2(object d, IEnumerable<object> s)
	{
		if (d is null)
		{
			throw new ArgumentNullException("model");
		}

		if (s is null)
		{
			throw new ArgumentNullException("subitems");
		}

		this.SetParentViewModel(d);

		var subs = s.Select(CreateSubitem);
		ItemsSource = new(subs);
	}

	public bool IsExpanded
	{
		get => isExpanded;
		set => SetProperty(ref isExpanded, value, () => IsExpanded);
	}

	public ObservableCollection<TreeNodeViewModel2> ItemsSource
	{
		get => itemssource;
		// The change callback gives FilteredItemsSource its own copy, so assigning a pruned
		// filtered list leaves ItemsSource intact.
		set => SetProperty(ref itemssource, value, () => ItemsSource, () => ItemsSourceChanged(value));
	}

	public ObservableCollection<TreeNodeViewModel2> FilteredItemsSource
	{
		get => filteredItemsSource;
		set => SetProperty(ref filteredItemsSource, value, () => FilteredItemsSource);
	}

	public object Model
	{
		get => GetProperty(() => Model);
		set => SetProperty(() => Model, value);
	}

	public string Title
	{
		get => title;
		set => SetProperty(ref title, value, () => Title);
	}

	public TreeNodeViewModel2 Parent
	{
		get => parent;
		set => SetProperty(ref parent, value, () => Parent);
	}

	public void ExpandAll()
	{
		FilteredItemsSource = new (ItemsSource);

		if (FilteredItemsSource != null)
		{
			foreach (var item in FilteredItemsSource)
			{
				item.ExpandAll();
			}
		}
		IsExpanded = true;
	}

	public bool ApplyFilter(string filterStr)
	{
		if (FilteredItemsSource != null && FilteredItemsSource.Any())
		{
			// ToArray runs ApplyFilter on every child before reassigning, so each child prunes its
			// own subtree. For children A matching and B not, the filtered list becomes [A].
			var filteredChildren = FilteredItemsSource.Where(item => item.ApplyFilter(filterStr)).ToArray();

			if (filteredChildren.Length > 0)
			{
				FilteredItemsSource = new (filteredChildren);

				if (Parent != null)
					Parent.IsExpanded = true;

				return true;
			}
			else
			{
				// When no child matches, the node shows all its children again, collapses, and is
				// kept only if its own title matches.
				FilteredItemsSource = ItemsSource;
				var result = checkFilter(filterStr.ToLower());

				if (result && Parent != null)
					Parent.IsExpanded = true;
				
				IsExpanded = false;

				return result;
			}
		}
		else
		{
			var result = checkFilter(filterStr.ToLower());
			
			if (!result) 
				return false;
			else
			{
				if (Parent != null)
					Parent.IsExpanded = true;
				
				return true;
			}
		}
	}

	private bool checkFilter(string filterStr)
	{
		if (Title == null)
			return false;
		// Callers lower-case the filter, so a title "Sales" with filter "LE" compares "sales" with
		// "le" and matches.
		return Title.ToLower().Contains(filterStr);
	}

	private void ItemsSourceChanged(ICollection<TreeNodeViewModel2> value)
	{
		FilteredItemsSource = new(value);
	}

	private TreeNodeViewModel2 CreateSubitem(object subitem)
	{
		// Passing this as the parent lets a match in the child expand this node.
		var result = new TreeNodeViewModel2(subitem, this);
		result.Title = subitem.ToString();

		return result;
	}
}
