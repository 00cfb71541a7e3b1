/*
 * Switches on drag and drop for a DevExpress tree list and lets the content objects behind the
 * rows decide each step: starting a drag, hovering over a target and dropping.
 */
using System;
using System.Linq;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.DragDrop;

	internal static class DragDropExtensions {
		public static void EnableDragDrop(this TreeListDragDropManager d) {
			if (d == null) {
				throw new ArgumentNullException("d");
			}
			d.AllowDrag = true;
			d.AllowDrop = true;
			d.StartDrag += delegate(object sender, TreeListStartDragEventArgs s) {
				// Rows whose content is not an IDropTargetValidator are left out, so
				// ArrayValidator only sees validators.
				IDropTargetValidator[] array = s.Manager.DraggingRows.OfType<TreeListNode>().Select((TreeListNode x) => x.Content).OfType<IDropTargetValidator>().ToArray();
				s.CanDrag = ArrayValidator.CheckDragDrop(array);
			};
			d.DragOver += delegate(object sender, TreeListDragOverEventArgs s) {
				IProblemTreeNode targetObject = s.TargetNode?.Content as IProblemTreeNode;
				if (targetObject != null) {
					s.AllowDrop = s.DraggedRows.OfType<TreeListNode>().Select((TreeListNode x) => x.Content).OfType<IDropTargetValidator>().Any((IDropTargetValidator p) => p.CanDrop(targetObject, s.DropTargetType));
				} else {
					// With no target node, or a target whose content is not an IProblemTreeNode,
					// the drop is refused.
					s.AllowDrop = false;
				}
				s.Handled = true;
			};
			d.Drop += delegate(object sender, TreeListDropEventArgs s) {
				TreeListNode targetNode = s.TargetNode;
				if (targetNode == null) {
					return;
				}
				IProblemTreeNode p = targetNode.Content as IProblemTreeNode;
				if (p == null) {
					return;
				}
				// Handled becomes true only when at least one dragged validator passes CanDrag for
				// the target content, and stays false when none is dragged.
				s.Handled = s.DraggedRows.OfType<TreeListNode>().Select((TreeListNode x) => x.Content).OfType<IDropTargetValidator>().Any((IDropTargetValidator dd) => dd.CanDrag(p));
			};
		}
	}
