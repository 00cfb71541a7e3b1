// Stand-in for DevExpress.Xpf.Ribbon (DevExpress WPF ribbon): the backstage view and its button, and the ribbon page
// group's items panel, which lays its children out in columns through a replaceable layout calculator.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon
{
    public class RibbonPropertyChangedEventArgs : RoutedEventArgs
    {
        public RibbonPropertyChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public delegate void RibbonPropertyChangedEventHandler(object sender, RibbonPropertyChangedEventArgs e);

    public class BackstageViewControl : TabControl
    {
        public event RibbonPropertyChangedEventHandler SelectedTabChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            object newItem = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
            SelectedTabChanged?.Invoke(this, new RibbonPropertyChangedEventArgs(oldItem, newItem));
        }
    }

    public class BackstageButtonItem : Button
    {
        public bool ActualIsEnabled => IsEnabled;

        public void RaiseClick()
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
        }

        public void ExecuteCommand()
        {
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    public class RibbonControl : Control
    {
        public static readonly DependencyProperty ColumnIndentProperty = DependencyProperty.Register(
            nameof(ColumnIndent), typeof(double), typeof(RibbonControl), new PropertyMetadata(0d));

        public double ColumnIndent
        {
            get => (double)GetValue(ColumnIndentProperty);
            set => SetValue(ColumnIndentProperty, value);
        }
    }

    public abstract class RibbonPageGroupLayoutCalculator
    {
        protected RibbonPageGroupLayoutCalculator()
        {
        }

        protected RibbonPageGroupLayoutCalculator(RibbonPageGroupItemsPanel panel)
        {
            Panel = panel;
        }

        public RibbonPageGroupItemsPanel Panel { get; internal set; }

        public RibbonControl Ribbon => Panel == null ? null : FindRibbon(Panel);

        protected UIElementCollection Children => Panel.Children;

        private static RibbonControl FindRibbon(DependencyObject d)
        {
            for (DependencyObject current = d; current != null; current = System.Windows.Media.VisualTreeHelper.GetParent(current))
                if (current is RibbonControl ribbon)
                    return ribbon;
            return null;
        }

        protected internal abstract Size UpdateLayout(Size constraint);
    }

    public class DefaultRibbonPageGroupLayoutCalculator : RibbonPageGroupLayoutCalculator
    {
        protected DefaultRibbonPageGroupLayoutCalculator()
        {
        }

        public DefaultRibbonPageGroupLayoutCalculator(RibbonPageGroupItemsPanel panel)
            : base(panel)
        {
        }

        protected int GetChildrenCount() => Children.Count;

        protected int FindLastColumnElementIndex(UIElementCollection children, int firstIndex, double availableHeight)
        {
            double height = 0;
            int index = firstIndex;
            for (; index < children.Count; index++)
            {
                children[index].Measure(new Size(double.PositiveInfinity, availableHeight));
                height += children[index].DesiredSize.Height;
                if (height > availableHeight && index > firstIndex)
                    return index - 1;
            }
            return children.Count - 1;
        }

        protected Size LayoutColumn(UIElementCollection children, int firstIndex, int lastIndex, double availableHeight, double offset, int columnIndex)
        {
            double width = 0;
            double height = 0;
            for (int i = firstIndex; i <= lastIndex && i < children.Count; i++)
            {
                Size desired = children[i].DesiredSize;
                width = Math.Max(width, desired.Width);
                height += desired.Height;
            }
            return new Size(width, height);
        }

        protected double CalcBestHeight()
        {
            double height = 0;
            foreach (UIElement child in Children)
                height = Math.Max(height, child.DesiredSize.Height);
            return height;
        }

        /// <summary>
        /// Measures every child at the whole constraint and puts them side by side in a single row,
        /// summing widths and taking the tallest height; DevExpress's calculator instead breaks the
        /// group's items into columns that fit the available height.
        /// </summary>
        protected internal override Size UpdateLayout(Size constraint)
        {
            double width = 0;
            double height = 0;
            foreach (UIElement child in Children)
            {
                child.Measure(constraint);
                width += child.DesiredSize.Width;
                height = Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(width, height);
        }
    }

    public class RibbonPageGroupItemsPanel : Panel
    {
        private RibbonPageGroupLayoutCalculator layoutCalculator;

        protected virtual RibbonPageGroupLayoutCalculator LayoutCalculator => layoutCalculator ??= new DefaultRibbonPageGroupLayoutCalculator(this);

        protected override Size MeasureOverride(Size availableSize)
        {
            RibbonPageGroupLayoutCalculator calculator = LayoutCalculator;
            calculator.Panel ??= this;
            return calculator.UpdateLayout(availableSize);
        }

        /// <summary>
        /// Places each child at its desired size left to right along the top edge, matching the
        /// single-row measure above, where DevExpress's panel arranges the items in the columns its
        /// calculator found.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0;
            foreach (UIElement child in Children)
            {
                child.Arrange(new Rect(new Point(x, 0), child.DesiredSize));
                x += child.DesiredSize.Width;
            }
            return finalSize;
        }
    }
}
