/*
 * Binds an IStoreCollection to a DevExpress grid through the attached DataSource property and
 * brackets the collection's updates in the grid's BeginDataUpdate and EndDataUpdate calls. Setting
 * the property unhooks the old collection and wires the new one. The collection's empty-changed
 * event starts a data update and its items-changed event ends it. The collection holds the grid in
 * DataControl so the shared static handlers can find it. Detaching the behavior unhooks the
 * current collection.
 */
using System;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

namespace ChartPanels
{
    internal sealed class ReadOnlyGridDataControlBehavior : Behavior<DataControlBase>
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.RegisterAttached(
            "DataSource",
            typeof(IStoreCollection),
            typeof(ReadOnlyGridDataControlBehavior),
            new PropertyMetadata(
                null,
                DataContextChanged));

        /// <summary>
        /// Runs on each DataSource change, unhooking the old collection before wiring the new one.
        /// The direct cast means the property must be set on a DataControlBase.
        /// </summary>
        private static void DataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var associatedObject = (DataControlBase)d;
            ReadOnlyGridDataControlBehavior.RemoveDataContextHandlers(associatedObject, args.OldValue as IStoreCollection);
            ReadOnlyGridDataControlBehavior.AddDataContextHandlers(associatedObject, args.NewValue as IStoreCollection);
        }

        public static void SetDataSource(DependencyObject d, IStoreCollection s) => d.SetValue(DataSourceProperty, s);

        public static IStoreCollection GetDataSource(DependencyObject d) => (IStoreCollection)d.GetValue(DataSourceProperty);

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            RemoveDataContextHandlers(AssociatedObject, GetDataSource(AssociatedObject));
        }

        private static void AddDataContextHandlers(DataControlBase d, IStoreCollection? s)
        {
            if (s == null)
            {
                return;
            }
            
            s.AddEmptyChangedHandler(OnBeginUpdate);
            s.AddItemsChangedHandler(OnEndUpdate);
            // The static handlers reach the grid only through DataControl, so it must be set
            // before events arrive.
            s.DataControl = d;
            d.ItemsSource = s;
        }

        private static void RemoveDataContextHandlers(DataControlBase d, IStoreCollection? s)
        {
            if (s == null)
            {
                return;
            }
            
            s.RemoveEmptyChangedHandler(OnBeginUpdate);
            s.RemoveItemsChangedHandler(OnEndUpdate);
            // With DataControl cleared, later events from this collection do nothing; ItemsSource
            // is not reset here.
            s.DataControl = null;
        }

        private static void OnEndUpdate(object? d, EventArgs s)
        {
            if (d is not IStoreCollection dataManager)
            {
                return;
            }
            if (dataManager.DataControl is not DataControlBase dataControl)
            {
                return;
            }
            dataControl.EndDataUpdate();
        }

        private static void OnBeginUpdate(object? d, EventArgs s)
        {
            if (d is not IStoreCollection dataManager)
            {
                return;
            }
            if (dataManager.DataControl is not DataControlBase dataControl)
            {
                return;
            }
            dataControl.BeginDataUpdate();
        }
    }
}
