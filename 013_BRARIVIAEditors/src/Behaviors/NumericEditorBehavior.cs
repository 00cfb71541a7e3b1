/*
 * Applies a NumericEditorAttribute to spin and track bar editors each time the editor's
 * DataContext changes. The attribute is read from the new data context through the Config attached
 * property, so the context must be a DependencyObject that carries it. The editor's type then
 * picks the overload that sets the increment, the limits and the numeric display mask. Other
 * editor types, and contexts that are not DependencyObjects, are left alone.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using BRARIVIA.Attributes.Editors;
using Utils.Common;
using System.Windows;

namespace BRARIVIA.Editors.Behaviors
{
    public class NumericEditorBehavior : Behavior<BaseEdit>
    {
        #region properties

        public static readonly DependencyProperty ConfigProperty =
            DependencyProperty.RegisterAttached("Config", typeof(BRARIVIA.Attributes.Editors.NumericEditorAttribute), typeof(NumericEditorBehavior),
                                                new PropertyMetadata(null));

        #endregion

        #region methods

        public static void SetConfig(DependencyObject element, BRARIVIA.Attributes.Editors.NumericEditorAttribute value)
           => element.SetValue(ConfigProperty, value);

        public static BRARIVIA.Attributes.Editors.NumericEditorAttribute GetConfig(DependencyObject element)
            => (BRARIVIA.Attributes.Editors.NumericEditorAttribute)element.GetValue(ConfigProperty);

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
        }

        protected override void OnChanged()
        {
            base.OnChanged();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;

            base.OnDetaching();
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null context also returns here.
            if (e.NewValue is not DependencyObject dependencyObject)
                return;
            var config = GetConfig(dependencyObject);
            switch (sender)
            {
                case TrackBarEdit te:
                    AssociatedObject_DataContextChanged(te, config);
                    break;
                case SpinEdit se:
                    AssociatedObject_DataContextChanged(se, config);
                    break;
            }
        }

        private void AssociatedObject_DataContextChanged(SpinEdit e, BRARIVIA.Attributes.Editors.NumericEditorAttribute? na)
        {
            // Step becomes the spin increment. Bounds are set only when present, so a missing
            // bound keeps the editor's current limit.
            e.Increment = (decimal)na.Step;
            if (na.MaxValue.HasValue) e.MaxValue = (decimal)na.MaxValue.Value;
            if (na.MinValue.HasValue) e.MinValue = (decimal)na.MinValue.Value;
            // A non-blank DisplayFormat becomes a numeric mask that is also used for display; for
            // example, "n2" shows two decimal places.
            if (!na.DisplayFormat.IsNullOrWhiteSpace())
            {
                e.MaskUseAsDisplayFormat = true;
                e.MaskType = DevExpress.Xpf.Editors.MaskType.Numeric;
                e.Mask = na.DisplayFormat;
            }
        }

        private void AssociatedObject_DataContextChanged(TrackBarEdit e, BRARIVIA.Attributes.Editors.NumericEditorAttribute? na)
        {
            // A null config or a null bound leaves the track bar's limits as they were.
            if (na?.MaxValue is { } maxValue)
                e.Maximum = maxValue;
            if (na?.MinValue is { } minValue)
                e.Minimum = minValue;
        }
        #endregion
    }
}
