/*
 * Extends the grid's TableView with a Content property that serves as the XAML content property,
 * and with plain double properties for scroll offsets, scroll maxima and row height. None of these
 * registrations has a change callback or validation, and nothing in the class reads them, so they
 * only hold values for bindings and styles; all default to null or 0.
 */
namespace ChartPanels
{
    /// <summary>
    /// Child elements written inside the view in XAML are assigned to Content.
    /// </summary>
    [System.Windows.Markup.ContentProperty(nameof(Content))]
    internal sealed class ScrollableTableView : DevExpress.Xpf.Grid.TableView
    {
        /// <summary>
        /// The registered name is fetched from EmbeddedStringLoader.Lookup; XAML bindings resolve
        /// by that name, while C# callers use the wrapper properties.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ContentDependencyProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331284), typeof(object), typeof(ScrollableTableView), new System.Windows.PropertyMetadata((object)null));
        /// <summary>
        /// Offsets and maxima accept any double, including negatives or an offset above its
        /// maximum; no coercion keeps an offset within 0 to its maximum.
        /// </summary>
        public static readonly System.Windows.DependencyProperty VerticalScrollOffsetProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331163), typeof(double), typeof(ScrollableTableView), new System.Windows.PropertyMetadata(0d));
        public static readonly System.Windows.DependencyProperty HorizontalScrollOffsetProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331238), typeof(double), typeof(ScrollableTableView), new System.Windows.PropertyMetadata(0d));
        public static readonly System.Windows.DependencyProperty VerticalScrollMaximumProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331199), typeof(double), typeof(ScrollableTableView), new System.Windows.PropertyMetadata(0d));
        public static readonly System.Windows.DependencyProperty HorizontalScrollMaximumProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331203), typeof(double), typeof(ScrollableTableView), new System.Windows.PropertyMetadata(0d));
        /// <summary>
        /// RowsHeight is stored like the others; nothing in this class uses it to size rows.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RowsHeightProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805331126), typeof(double), typeof(ScrollableTableView), new System.Windows.PropertyMetadata(0d));

        /// <summary>
        /// XAML and bindings call GetValue and SetValue directly and skip these wrappers, so logic
        /// added to an accessor would not run for them.
        /// </summary>
        public object Content
        {
            get
            {
                return base.GetValue(ContentDependencyProperty);
            }
            set
            {
                base.SetValue(ContentDependencyProperty, value);
            }
        }

        public double VerticalScrollOffset
        {
            get
            {
                return (double)base.GetValue(VerticalScrollOffsetProperty);
            }
            set
            {
                base.SetValue(VerticalScrollOffsetProperty, value);
            }
        }

        public double HorizontalScrollOffset
        {
            get
            {
                return (double)base.GetValue(HorizontalScrollOffsetProperty);
            }
            set
            {
                base.SetValue(HorizontalScrollOffsetProperty, value);
            }
        }

        public double VerticalScrollMaximum
        {
            get
            {
                return (double)base.GetValue(VerticalScrollMaximumProperty);
            }
            set
            {
                base.SetValue(VerticalScrollMaximumProperty, value);
            }
        }

        public double HorizontalScrollMaximum
        {
            get
            {
                return (double)base.GetValue(HorizontalScrollMaximumProperty);
            }
            set
            {
                base.SetValue(HorizontalScrollMaximumProperty, value);
            }
        }

        public double RowsHeight
        {
            get
            {
                return (double)base.GetValue(RowsHeightProperty);
            }
            set
            {
                base.SetValue(RowsHeightProperty, value);
            }
        }
    }
}
