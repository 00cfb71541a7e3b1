/*
 * Gives a ComboBoxEdit its items through an attached Source property. When Source changes,
 * synchronization is turned off for the old collection, and the editor is bound to the new
 * collection's default view with cross-thread collection synchronization enabled. Detaching turns
 * synchronization off again for the collection behind the current view.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace ChartPanels
{
    internal sealed class ComboBoxItemsSourceBehavior : Behavior<ComboBoxEdit>
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805331932), typeof(object), typeof(ComboBoxItemsSourceBehavior), new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// The target must be a ComboBoxEdit, or this cast throws. A null or non-IEnumerable new
        /// value returns early and leaves the previous ItemsSource in place.
        /// </summary>
        private static void OnSourceChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ComboBoxEdit comboBoxEdit = (ComboBoxEdit)target;
            IEnumerable oldSource = e.OldValue as IEnumerable;
            if (oldSource != null)
            {
                BindingOperations.DisableCollectionSynchronization(oldSource);
            }
            IEnumerable newSource = e.NewValue as IEnumerable;
            if (newSource == null)
            {
                return;
            }
            comboBoxEdit.ItemsSource = CollectionViewSource.GetDefaultView(newSource);
            // The collection serves as its own lock, so other threads changing it must lock on
            // that same instance.
            BindingOperations.EnableCollectionSynchronization(newSource, newSource);
        }

        public static void SetSource(DependencyObject target, object value)
        {
            target.SetValue(SourceProperty, value);
        }

        public static object GetSource(DependencyObject target)
        {
            return target.GetValue(SourceProperty);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Synchronization is undone only when ItemsSource is a collection view, so a source
            // assigned some other way is left alone.
            ICollectionView collectionView = ((LookUpEditBase)base.AssociatedObject).ItemsSource as ICollectionView;
            if (collectionView == null)
            {
                return;
            }
            IEnumerable enumerable = collectionView.SourceCollection;
            if (enumerable != null)
            {
                BindingOperations.DisableCollectionSynchronization(enumerable);
            }
        }
    }
}
