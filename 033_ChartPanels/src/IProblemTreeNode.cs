/*
 * Tree node with a name and a drawing object type. It has a tri-state nullable expansion flag, an
 * observable problem list and a refresh call.
 */
using System.Collections.ObjectModel;
using ChartPanels;

internal interface IProblemTreeNode
{
	bool? IsExpanded { get; set; }

	string Name { get; }

	DrawingObjectType ItemType { get; }

	ObservableCollection<FixItemViewModel> Problems { get; }

	void Refresh();
}
