/*
 * Binding helpers. MessageBoxImageConverter turns a MessageBoxImage into an SVG image source.
 * EndPointBinding is a ready-made two-way binding that shows an EndPoint as address-and-port text
 * through EndPointStringConverter, parses the text back on every change and validates it with
 * EndPointValidationRule. FlyoutBehavior watches an ItemsControl's items and closes a linked
 * flyout once the list is empty.
 */
namespace ChartPanels
{
    using System;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Net;
    using System.Windows;
    using System.Windows.Data;
    using DevExpress.Mvvm.UI.Interactivity;
    using DevExpress.Xpf.Editors.Flyout;
    using BRARIVIA.Docking.Extensions;
    using Utils.Common.Network;

    internal sealed class MessageBoxImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a MessageBoxImage, including null, yields null, so no image is
            // shown.
            if (value is MessageBoxImage image)
                return image.ToSvgImageSource();
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public sealed class EndPointBinding : Binding
    {
        /// <summary>
        /// Chains to the parameterless constructor so the converter, rule and mode are in place
        /// before the path is set.
        /// </summary>
        public EndPointBinding(PropertyPath path) : this()
        {
            Path = path;
        }

        public EndPointBinding()
        {
            Converter = new EndPointStringConverter();
            ValidationRules.Add(new EndPointValidationRule());
            // The source updates on each text change rather than on focus loss, and
            // NotifyOnValidationError raises the Validation.Error event for failed input.
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            Mode = BindingMode.TwoWay;
            NotifyOnValidationError = true;
        }
    }

    internal sealed class EndPointStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not EndPoint endPoint)
                return string.Empty;

            return endPoint.GetAddressWithPort();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string input and text that ToEndPoint cannot parse both give null; any exception
            // from parsing is swallowed here.
            if (value is not string text)
                return null;

            try
            {
                return text.ToEndPoint();
            }
            catch
            {
                return null;
            }
        }
    }

    internal sealed class FlyoutBehavior
        : Behavior<System.Windows.Controls.ItemsControl>
    {
        public static readonly DependencyProperty FlyoutControlProperty =
            DependencyProperty.RegisterAttached("FlyoutControl", typeof(FlyoutControl), typeof(FlyoutBehavior), new PropertyMetadata(null));

        public static void SetFlyoutControl(DependencyObject element, FlyoutControl value)
        {
            element.SetValue(FlyoutControlProperty, value);
        }

        public static FlyoutControl GetFlyoutControl(DependencyObject element)
        {
            return (FlyoutControl)element.GetValue(FlyoutControlProperty);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            INotifyCollectionChanged items = AssociatedObject.Items;
            if (items is not null)
                items.CollectionChanged += OnItemsCollectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            INotifyCollectionChanged items = AssociatedObject.Items;
            if (items is not null)
                items.CollectionChanged -= OnItemsCollectionChanged;
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var items = (System.Windows.Controls.ItemCollection)sender;
            // The FlyoutControl attached property must be set on this same ItemsControl, since it
            // is read without a null check. Any change that leaves zero items, such as a clear,
            // closes the flyout; nothing here opens it.
            var btnFlyout = GetFlyoutControl(AssociatedObject);
            if (items.Count == 0) btnFlyout.IsOpen = false;
        }
    }
}
