using DevExpress.Mvvm.Native;

/// <summary>
/// A node of a problems tree (drawings, workspaces, panels) with its child items.
/// </summary>
internal interface IItemsHost<TItem> : IProblemTreeNode
{
	DXObservableCollection<TItem> ItemsSource { get; }
}
