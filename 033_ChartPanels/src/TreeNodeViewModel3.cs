/*
 * Lazy-loading tree node: a one-item placeholder stands in for children until first expansion,
 * when a subclass's GetChildItems supplies them.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using DevExpress.Mvvm;

public abstract class TreeNodeViewModel3:ViewModelBase
{
	private bool childrenLoaded;

	public string Name
	{
		get
		{
			return GetProperty(() => Name);
		}
		set
		{
			SetProperty(() => Name, value);
		}
	}

	public bool IsExpanded
	{
		get
		{
			return GetProperty(() => IsExpanded);
		}
		set
		{
			SetProperty(() => IsExpanded, value, delegate
			{
				OnIsExpandedChanged(value);
			});
		}
	}

	public ObservableCollection<object> ChildsSource
	{
		get
		{
			return GetProperty(() => ChildsSource);
		}
		set
		{
			SetProperty(() => ChildsSource, value);
		}
	}

	public TreeNodeViewModel3()
	{
		// The placeholder keeps the collection non-empty before any children load.
		ChildsSource = new ObservableCollection<object>(new object[1] { new object() });
	}

	private void OnIsExpandedChanged(bool isExpanded)
	{
		// Only the first expansion loads; collapsing and reopening reuse the list.
		if (isExpanded && !childrenLoaded)
		{
			RefreshChildren();
		}
	}

	protected void RefreshChildren()
	{
		// A new collection drops the placeholder and raises a ChildsSource change.
		ChildsSource = new ObservableCollection<object>(GetChildItems());
		childrenLoaded = true;
	}

	protected abstract System.Collections.Generic.IEnumerable<object> GetChildItems();
}
