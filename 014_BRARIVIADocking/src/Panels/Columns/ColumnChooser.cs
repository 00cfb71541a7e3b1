/*
 * Places the grid's column chooser before showing it. When the view sits inside a floating pane
 * window, that window becomes the chooser's owner. The chooser is aligned to the view's
 * bottom-right corner and pushed back inside the screen work area. That point is then written to
 * the enclosing float group's location before the base Show runs.
 */
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Platform;
using DevExpress.Xpf.Grid;
using BRARIVIA.Docking.Extensions;
using System;
using System.Linq;
using System.Windows;

namespace BRARIVIA.Docking.Panels.Columns
{
    internal sealed class ColumnChooser : DefaultColumnChooser
    {
        public override void Show()
        {
            FloatingPaneWindow parentWindow = LayoutHelper.FindParentObject<FloatingPaneWindow>(View);
            if (parentWindow != null)
            {
                ((Window)Container).Owner = (Window)parentWindow;
            }

            #region Не удалять. В Дев 18.2 ошибка в позиционировании при открытии в стеке панели

            double width = ((FrameworkElement)Container).ActualWidth;
            double height = ((FrameworkElement)Container).ActualHeight;

            // This lines up the chooser's right and bottom edges with the view's. For example, a
            // 300-wide view and a 400-wide chooser give -100, which is clamped to 0 so the chooser
            // starts at the view's left edge.
            var newX = Math.Max(((FrameworkElement)View).ActualWidth - width, 0);
            var newY = Math.Max(((FrameworkElement)View).ActualHeight - height, 0);

            var win = ScreenHelper.GetScreenLocation(new Point(newX, newY), (FrameworkElement)View, false);

            var workArena = ScreenHelper.GetScreenWorkArea((FrameworkElement)View);

            newX = win.X;
            newY = win.Y;

            if (newX + width > workArena.X + workArena.Width)
                newX -= Math.Abs(newX + width - (workArena.X + workArena.Width));

            if (newY + height > workArena.Y + workArena.Height)
                newY -= Math.Abs(newY + height - (workArena.Y + workArena.Height));

            // This runs after the overflow shifts, so a chooser larger than the work area keeps
            // its top-left corner on screen.
            newX = Math.Max(workArena.X, newX);
            newY = Math.Max(workArena.Y, newY);

            var owner = parentWindow as FrameworkElement ?? View;

            var floatGroup = PanelsExtensions.GetParentFloatGroup(Container);

            // The screen point is converted back to coordinates relative to the floating window,
            // or to the view when there is none.
            floatGroup.FloatLocation = ScreenHelper.GetClientLocation(new Point(newX, newY), owner, false);

            #endregion

            base.Show();
        }
    }
}
