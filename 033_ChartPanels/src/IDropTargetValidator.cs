/*
 * Decides whether a problem tree node may be dragged, and whether it may be dropped at a given
 * DropTargetType.
 */
using DevExpress.Xpf.Grid;

internal interface IDropTargetValidator
{
	bool CanDrop(IProblemTreeNode p0, DropTargetType p1);

	bool CanDrag(IProblemTreeNode p0);
}
