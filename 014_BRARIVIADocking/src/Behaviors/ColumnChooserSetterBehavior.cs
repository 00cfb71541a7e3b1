/*
 * Sets the attached TableView's ColumnChooserFactory from this behavior's ColumnChooserFactory
 * property. The value is applied when the property changes while the behavior is attached, and
 * again each time the view raises Loaded. The Loaded handler covers a factory that was set before
 * the behavior was attached.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System.Windows;

namespace BRARIVIA.Docking.Behaviors {
    public class ColumnChooserSetterBehavior : Behavior<TableView> {
        public ColumnChooserSetterBehavior() : base() {
        }
        public static readonly DependencyProperty ColumnChooserFactoryProperty =
            DependencyProperty.Register("ColumnChooserFactory", typeof(IColumnChooserFactory), typeof(ColumnChooserSetterBehavior), new PropertyMetadata(null, (d, e) => {
                var behavior = (ColumnChooserSetterBehavior)d;
                if(behavior.AssociatedObject != null) {
                    var factory = e.NewValue as IColumnChooserFactory;
                    // A null new value is ignored, so the TableView keeps whatever factory it
                    // already had.
                    if(factory != null) {
                        behavior.AssociatedObject.ColumnChooserFactory = factory;
                    }
                }
            }));
        public IColumnChooserFactory ColumnChooserFactory {
            get { return (IColumnChooserFactory)GetValue(ColumnChooserFactoryProperty); }
            set { SetValue(ColumnChooserFactoryProperty, value); }
        }
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;
        }
        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
        }
        /// <summary>
        /// Loaded can fire again when the view re-enters the visual tree, and the factory is
        /// reassigned each time.
        /// </summary>
        void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e) {
            if(ColumnChooserFactory != null)
                AssociatedObject.ColumnChooserFactory = ColumnChooserFactory;
        }
    }
}
