/*
 * Raises a docking item to topmost while the dock layout manager moves it, and puts back its
 * earlier topmost value when the operation completes. The starting, dragging and completed
 * handlers share one saved value, so only one operation is tracked at a time and each new save
 * overwrites the last. Tabbed-document and tabbed-group operations are skipped at both start and
 * completion, so those items keep the value they had.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Extensions;

namespace BRARIVIA.Docking.Behaviors
{
    public class TopmostDockingLayoutItemBehavior : Behavior<DockLayoutManager>
    {
        private bool _savedValue = false;
        private Point? _mouseDownPoint;
        private bool _mouseDownCached = false;
        private readonly DockOperation[] _excludeTopmostOperations =
        new[]
        {
            DockOperation.DockAsTabbedDocument,
            DockOperation.DockAsTabbedGroup,
            DockOperation.FloatAsTabbedDocument
        };

        /// <summary>
        /// Acts only while a start point is held and the pointer has moved more than one unit from
        /// it; the point is then cleared, so the save happens once. Example: with a start of
        /// (100,100), a pointer at (100.6,100.6) gives a length of about 0.85 and returns, while
        /// (102,100) gives 2, saves the value and raises topmost.
        /// </summary>
        private void despachedDockItemDragging(object sender, DevExpress.Xpf.Docking.Base.DockItemDraggingEventArgs e)
        {
            if (_mouseDownCached)
            {
                _mouseDownPoint = e.ScreenPoint;
                _mouseDownCached = false;
            }


            if (!_mouseDownPoint.HasValue)
                return;

            if ((_mouseDownPoint.Value - e.ScreenPoint).Length <= 1)
                return;


            _mouseDownPoint = null;

            _savedValue = e.Item.GetPanelTopmost();
            e.Item.SetPanelTopmost(true);
        }

        private void dispatchedDockOperationCompleted(object sender, DevExpress.Xpf.Docking.Base.DockOperationCompletedEventArgs e)
        {
            // Excluded operations never saved a value at start, so restoring here would apply a
            // value left over from an earlier item.
            if (_excludeTopmostOperations.Contains(e.DockOperation))
                return;

            e.Item.SetPanelTopmost(_savedValue);
        }

        private void dispatchedDockOperationStarting(object sender, DevExpress.Xpf.Docking.Base.DockOperationStartingEventArgs e)
        {
            // Cleared before the exclusion check, so any pending drag start point is dropped even
            // for excluded operations.
            _mouseDownPoint = null;

            if (_excludeTopmostOperations.Contains(e.DockOperation))
                return;

            _mouseDownCached = false;

            // Example: an item with Topmost false starts a float, so false is saved and the item
            // becomes topmost, and completion sets it back to false.
            _savedValue = e.Item.GetPanelTopmost();
            e.Item.SetPanelTopmost(true);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DockOperationStarting += dispatchedDockOperationStarting;
            AssociatedObject.DockOperationCompleted += dispatchedDockOperationCompleted;
            AssociatedObject.DockItemDragging += despachedDockItemDragging;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DockOperationStarting -= dispatchedDockOperationStarting;
            AssociatedObject.DockOperationCompleted -= dispatchedDockOperationCompleted;
            AssociatedObject.DockItemDragging -= despachedDockItemDragging;
        }
    }
}
