/*
 * Gives the floating window that hosts a docking item the behavior's Icon and a title taken from
 * the item. On Loaded it finds the enclosing floating pane window and sets the title by item kind.
 * A tabbed group uses the selected tab's caption and updates it on each selection change. Any
 * other layout group binds the window title to its ActualCaption, and a panel copies its
 * ActualCaption once.
 */
using System.Windows;
using System.Windows.Data;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Docking.Platform;
using System.Windows.Media;

namespace BRARIVIA.Docking.Behaviors
{
    /// <summary>
    /// Поведение задает изображение и заголовок окну эл-та отображаемого в этом окне.
    /// </summary>
    public class TaskBarFloatWindowBehavior : Behavior<BaseLayoutItem>
    {
        /// <summary>
        /// The metadata has no change callback, so a new Icon reaches the window only at the next
        /// Loaded event.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon),
            typeof(ImageSource),
            typeof(TaskBarFloatWindowBehavior),
            new PropertyMetadata(null));

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += OnAssociatedObjectLoaded;
            // Only a tabbed group subscribes to selection changes, because its window title
            // follows the selected tab.
            if (AssociatedObject is TabbedGroup tabbedGroup)
                tabbedGroup.SelectedItemChanged += OnSelectedItemChanged;

        }

        /// <summary>
        /// Can run on each Loaded, applying the icon and title again every time; it does nothing
        /// when the item is not inside a floating pane window.
        /// </summary>
        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            var window = GetFloatingPaneWindow();
            if (window == null)
                return;

            window.Icon = Icon;

            switch (AssociatedObject)
            {
                // Listed before the general layout-group case, so a tabbed group takes the
                // selected-tab title.
                case TabbedGroup tabbedGroup:
                    window.Title = tabbedGroup.SelectedItem?.ActualCaption ?? string.Empty;
                    break;

                case LayoutGroup:
                    // The binding keeps the window title in step with the group's ActualCaption.
                    window.SetBinding(Window.TitleProperty, new Binding
                    {
                        Path = new PropertyPath(BaseLayoutItem.ActualCaptionProperty.Name),
                        Source = AssociatedObject
                    });
                    break;

                case LayoutPanel panel:
                    // Copied once, so later caption changes on the panel are not shown until the
                    // next Loaded.
                    window.Title = panel.ActualCaption ?? string.Empty;
                    break;
            }
        }

        private Window GetFloatingPaneWindow()
        {
            // Walks up the ancestors; the result is null while the item sits outside a floating
            // window.
            var parentFloatPane = AssociatedObject.FindParentObject<FloatingPaneWindow>();
            return parentFloatPane;
        }

        private void OnSelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            var window = GetFloatingPaneWindow();
            if (window != null)
            {
                window.Title = e.Item?.ActualCaption ?? string.Empty;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;

            // A tabbed group only unsubscribes, and a plain layout group also loses its title
            // binding. A panel's copied title stays on the window.
            if (AssociatedObject is TabbedGroup tabbedGroup)
            {
                tabbedGroup.SelectedItemChanged -= OnSelectedItemChanged;
                return;
            }

            if (AssociatedObject is not LayoutGroup layoutGroup)
                return;

            var window = GetFloatingPaneWindow();
            if (window != null)
                BindingOperations.ClearBinding(window, Window.TitleProperty);
        }
    }
}
