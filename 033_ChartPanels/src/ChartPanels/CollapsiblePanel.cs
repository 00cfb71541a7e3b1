/*
 * Shows a side region of content that slides open or shut when IsExpanded changes and whose width
 * can be dragged with a thumb. OnApplyTemplate looks up the template parts (thumb, content
 * presenter, column) and stores them in fields, and every other method null-checks those fields,
 * so changes made before the template exists only update property values. Expanding or collapsing
 * animates a private width property, and its change callback writes pixel widths to the column.
 * When the animation completes, a VisibilityUpdater shows or hides the thumb and content and
 * returns the column to Auto width. Thumb drags change CollapsableContentWidth, which resizes the
 * presenter while the panel is expanded.
 */
namespace ChartPanels
{
    internal sealed partial class CollapsiblePanel : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// Grid column from the template; during an animation its width is driven in pixels, and
        /// otherwise it is Auto so it sizes to the presenter.
        /// </summary>
        private System.Windows.Controls.ColumnDefinition contentColumn;

        /// <summary>
        /// Template thumb; OnApplyTemplate hooks its DragDelta handler and unhooks it before a new
        /// template's thumb replaces it.
        /// </summary>
        private System.Windows.Controls.Primitives.Thumb resizeThumb;

        /// <summary>
        /// Holds the collapsible content; its Width is the stored width while expanded and 0 while
        /// collapsed.
        /// </summary>
        private System.Windows.Controls.ContentPresenter contentPresenter;

        /// <summary>
        /// Registered property names are fetched through EmbeddedStringLoader.Lookup; XAML and
        /// bindings resolve by that registered name, while C# callers go through the wrapper
        /// properties below.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CollapsableContentProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805284522), typeof(object), typeof(CollapsiblePanel), new System.Windows.PropertyMetadata((object)null));
        public static readonly System.Windows.DependencyProperty CollapsableContentTemplateProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805284483), typeof(System.Windows.DataTemplate), typeof(CollapsiblePanel), new System.Windows.PropertyMetadata((object)null));
        public static readonly System.Windows.DependencyProperty CollapsableContentTemplateSelectorProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805284704), typeof(System.Windows.Controls.DataTemplateSelector), typeof(CollapsiblePanel), new System.Windows.PropertyMetadata((object)null));
        /// <summary>
        /// The stored width defaults to 250; IsValidWidth rejects negatives and non-doubles, so
        /// setting such a value throws ArgumentException and never reaches the change callback.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CollapsableContentWidthProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805284681), typeof(double), typeof(CollapsiblePanel), new System.Windows.FrameworkPropertyMetadata(250d, new System.Windows.PropertyChangedCallback(OnCollapsableContentWidthPropertyChanged)), new System.Windows.ValidateValueCallback(IsValidWidth));
        /// <summary>
        /// Min and max have no validation or callback; only OnThumbDragDelta reads them, to bound
        /// drags.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CollapsableContentMinWidthProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805284651), typeof(double), typeof(CollapsiblePanel), new System.Windows.PropertyMetadata(0d));
        public static readonly System.Windows.DependencyProperty CollapsableContentMaxWidthProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805284616), typeof(double), typeof(CollapsiblePanel), new System.Windows.PropertyMetadata(0d));
        /// <summary>
        /// Defaults to collapsed; each change starts the width animation through
        /// OnIsExpandedChanged.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsExpandedProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805371824), typeof(bool), typeof(CollapsiblePanel), new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(OnIsExpandedPropertyChanged)));
        /// <summary>
        /// Private and only ever animated: it has no local value, so its base value is 0, and its
        /// callback copies each animated frame to the column width.
        /// </summary>
        private static readonly System.Windows.DependencyProperty AnimatedWidthProperty = System.Windows.DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805284841), typeof(double), typeof(CollapsiblePanel), new System.Windows.PropertyMetadata(0d, new System.Windows.PropertyChangedCallback(OnAnimatedWidthChanged)));

        public object CollapsableContent
        {
            get
            {
                return base.GetValue(CollapsableContentProperty);
            }
            set
            {
                base.SetValue(CollapsableContentProperty, value);
            }
        }

        public System.Windows.DataTemplate CollapsableContentTemplate
        {
            get
            {
                return (System.Windows.DataTemplate)base.GetValue(CollapsableContentTemplateProperty);
            }
            set
            {
                base.SetValue(CollapsableContentTemplateProperty, value);
            }
        }

        public System.Windows.Controls.DataTemplateSelector CollapsableContentTemplateSelector
        {
            get
            {
                return (System.Windows.Controls.DataTemplateSelector)base.GetValue(CollapsableContentTemplateSelectorProperty);
            }
            set
            {
                base.SetValue(CollapsableContentTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Validation callback for CollapsableContentWidth: returns true only for a double of at
        /// least 0, so 0 passes while -1 or a value of another type fails.
        /// </summary>
        private static bool IsValidWidth(object value)
        {
            bool isValid;
            if (value is double)
            {
                isValid = (double)value >= 0d;
            }
            else
            {
                isValid = false;
            }
            return isValid;
        }

        private static void OnCollapsableContentWidthPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((CollapsiblePanel)d).OnCollapsableContentWidthChanged((double)e.NewValue);
        }

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        public double CollapsableContentWidth
        {
            get
            {
                return (double)base.GetValue(CollapsableContentWidthProperty);
            }
            set
            {
                base.SetValue(CollapsableContentWidthProperty, value);
            }
        }

        public double CollapsableContentMinWidth
        {
            get
            {
                return (double)base.GetValue(CollapsableContentMinWidthProperty);
            }
            set
            {
                base.SetValue(CollapsableContentMinWidthProperty, value);
            }
        }

        public double CollapsableContentMaxWidth
        {
            get
            {
                return (double)base.GetValue(CollapsableContentMaxWidthProperty);
            }
            set
            {
                base.SetValue(CollapsableContentMaxWidthProperty, value);
            }
        }

        private static void OnIsExpandedPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((CollapsiblePanel)d).OnIsExpandedChanged((bool)e.NewValue);
        }

        public bool IsExpanded
        {
            get
            {
                return (bool)base.GetValue(IsExpandedProperty);
            }
            set
            {
                base.SetValue(IsExpandedProperty, value);
            }
        }

        /// <summary>
        /// Keeps a collapsed presenter at 0, so a width set while collapsed is only stored and the
        /// next expand applies it; setting 300 while collapsed leaves Width at 0 until IsExpanded
        /// turns true.
        /// </summary>
        private void OnCollapsableContentWidthChanged(double width)
        {
            if (contentPresenter == null)
            {
                return;
            }
            contentPresenter.Width = IsExpanded ? width : 0d;
        }

        /// <summary>
        /// Animates the content column from its current width to the stored width (expanding) or to
        /// nothing (collapsing); at the end the thumb and the content are shown or hidden and the
        /// column follows the content again. Before the template is applied there is nothing to
        /// animate: OnApplyTemplate sets the state.
        /// </summary>
        private void OnIsExpandedChanged(bool isExpanded)
        {
            if (contentPresenter == null || contentColumn == null)
            {
                return;
            }
            double targetWidth = isExpanded ? CollapsableContentWidth : 0d;
            // The presenter takes its final width at once and is made visible even when
            // collapsing, so the content stays drawn while the column shrinks around it; hiding
            // waits for the animation's end.
            contentPresenter.Width = targetWidth;
            contentPresenter.Visibility = System.Windows.Visibility.Visible;
            VisibilityUpdater updater = new VisibilityUpdater { panel = this, isVisible = isExpanded };
            // Starting from the column's ActualWidth lets a toggle in mid-animation continue from
            // where the column is now; reversing a collapse from 250 at about 125 animates 125 to
            // 250 over the full 200 ms.
            System.Windows.Media.Animation.DoubleAnimation animation = new System.Windows.Media.Animation.DoubleAnimation(
                contentColumn.ActualWidth, targetWidth, new System.Windows.Duration(System.TimeSpan.FromMilliseconds(200)));
            animation.Completed += (sender, e) => updater.ApplyVisibility();
            // With the default handoff, BeginAnimation replaces any running animation on
            // AnimatedWidthProperty.
            BeginAnimation(AnimatedWidthProperty, animation);
        }

        /// <summary>
        /// Each frame writes the animated value as a pixel width, overriding the column's Auto
        /// sizing for the length of the animation.
        /// </summary>
        private static void OnAnimatedWidthChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Controls.ColumnDefinition column = ((CollapsiblePanel)d).contentColumn;
            if (column != null)
            {
                column.Width = new System.Windows.GridLength((double)e.NewValue, System.Windows.GridUnitType.Pixel);
            }
        }

        private void OnThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Subtracting HorizontalChange means a leftward drag widens the content: width 250
            // with a change of -30 gives 280. Results out of range are dropped, not clamped, so
            // the step is ignored when 280 is below the min or above the max width.
            double width = CollapsableContentWidth + -e.HorizontalChange;
            if (width < CollapsableContentMinWidth || width > CollapsableContentMaxWidth)
            {
                return;
            }
            // Setting the property runs validation and then OnCollapsableContentWidthChanged,
            // which resizes the presenter if the panel is expanded.
            CollapsableContentWidth = width;
        }

        public override void OnApplyTemplate()
        {
            // Unhook the previous thumb before looking up the new one, so a re-applied template
            // does not leave the old thumb driving this panel.
            if (resizeThumb != null)
            {
                resizeThumb.DragDelta -= OnThumbDragDelta;
            }
            base.OnApplyTemplate();
            // Template parts are found by name; a missing or differently typed part yields null,
            // and the steps that depend on it are skipped here and in the other methods.
            resizeThumb = base.GetTemplateChild(EmbeddedStringLoader.Lookup(1805284860)) as System.Windows.Controls.Primitives.Thumb;
            bool isExpanded = IsExpanded;
            if (resizeThumb != null)
            {
                resizeThumb.DragDelta += OnThumbDragDelta;
                // The initial state is applied without animation: the thumb is visible only when
                // expanded.
                resizeThumb.Visibility = isExpanded ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            contentPresenter = base.GetTemplateChild(EmbeddedStringLoader.Lookup(1805284813))
                as System.Windows.Controls.ContentPresenter;
            contentColumn = base.GetTemplateChild(EmbeddedStringLoader.Lookup(1805284783))
                as System.Windows.Controls.ColumnDefinition;
            if (contentPresenter != null)
            {
                // Only the presenter's width is set here; the column keeps its template width and
                // the presenter's Visibility is not touched.
                contentPresenter.Width = isExpanded ? CollapsableContentWidth : 0d;
            }
        }

        /// <summary>
        /// Carries the panel and the target state into the animation's Completed handler, so that
        /// handler applies the state requested when its animation started.
        /// </summary>
        private sealed class VisibilityUpdater
        {
            public CollapsiblePanel panel;

            public bool isVisible;

            internal void ApplyVisibility()
            {
                if (panel.resizeThumb != null)
                {
                    panel.resizeThumb.Visibility = isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
                // Removing the animation drops AnimatedWidth back to its base value 0, and the
                // callback then sets the column to 0 pixels; the column must be reset to Auto
                // after this call, not before, or it would be left at 0.
                panel.BeginAnimation(AnimatedWidthProperty, null);
                if (panel.contentPresenter != null)
                {
                    // A collapse hides the presenter only at this point, after its column has
                    // finished shrinking.
                    panel.contentPresenter.Visibility = isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
                if (panel.contentColumn != null)
                {
                    panel.contentColumn.Width = System.Windows.GridLength.Auto;
                }
            }
        }
    }
}
