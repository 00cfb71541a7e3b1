/*
 * Groups chart-panel items of one drawing-object type under a name and keeps the bindable Count
 * equal to the size of ItemsSource. Items removed one at a time are kept so that Activate can pass
 * them to RefreshAll. Removing the last item, Close and the delete command all end in DeleteAll,
 * which detaches the group from its owner and closes each member element.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

using ChartPanels;

using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;

#nullable enable

internal sealed class ProblemGroup : ViewModelBase, IChartPanelElement, IActivatableItem, IItemsHost<IActivatableItem>, IProblemTreeNode
{
	private readonly ChartPanelViewModel owner;
	/// <summary>
	/// Items taken out through RemoveItem, later handed to RefreshAll by Activate.
	/// </summary>
	private readonly List<IActivatableItem> deletedItems = [];
	private readonly ObservableCollection<FixItemViewModel> problems = [];
	private int count;
	private bool? isExpanded;

	public int Count
	{
		get => count;
		set => SetProperty(ref count, value, nameof(Count));
	}

	public ProblemGroup(string name, ChartPanelViewModel owner, DrawingObjectType itemType)
	{
		this.owner = owner;
		Name = name;
		ItemsSource = new();
		ItemType = itemType;
		// Keeps Count matching ItemsSource.Count after every add, remove or reset.
		ItemsSource.CollectionChanged += OnCollectionChanged;
		DeleteCommand = new DelegateCommand(HandleDelete);
	}

	private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		Count = ItemsSource.Count;
	}

	public void RemoveItem(IActivatableItem item)
	{
		ItemsSource.Remove(item);
		deletedItems.Add(item);

		// An emptied group deletes itself: removing the only item drops Count to 0 and triggers
		// DeleteAll.
		if (ItemsSource.Count == 0)
			DeleteAll();
	}

	public bool? IsExpanded
	{
		get => isExpanded;
		set => SetProperty(ref isExpanded, value, nameof(IsExpanded));
	}

	public string Name { get; }

	public DrawingObjectType ItemType { get; }

	public ObservableCollection<FixItemViewModel> Problems => problems;

	public void Refresh()
	{
		ViewModelExtensions.FixAllProblems<IActivatableItem>(this);
	}

	public DXObservableCollection<IActivatableItem> ItemsSource { get; }

	public void DeleteAll()
	{
		owner.DetachDrawingObject(this);

		// ToArray takes a snapshot first, so the loop does not walk ItemsSource while closing
		// elements changes it.
		foreach (var item in ItemsSource.OfType<IChartPanelElement>().ToArray())
			item.Close();
	}

	public void Close() => DeleteAll();

	public void Activate()
	{
		ViewModelExtensions.RefreshAll(this, deletedItems);
	}

	public ICommand DeleteCommand { get; }

	private void HandleDelete()
	{
		DeleteAll();
	}
}
