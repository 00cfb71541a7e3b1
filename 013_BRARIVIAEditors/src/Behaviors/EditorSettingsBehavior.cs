/*
 * Applies per-property editor settings in a DevExpress property grid by reading attributes from a
 * cell's RowData and turning them into editor properties. OnAttached runs setup at once if the
 * RowData attached property is already set; otherwise it waits for the editor's first Loaded
 * event. Setup may bind the ValidationError attached property to the enclosing CellEditor, which
 * forwards errors to the editor through BaseEditHelper. It then walks the property's attributes
 * and hands each one to an overload that sets masks, ranges, lengths, null text, select-all or
 * post modes. A PostValueModeAttribute decides whether the EditValue binding to FieldName updates
 * on every change or only on lost focus.
 */
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Internal;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.Xpf.PropertyGrid;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Editors.Extensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Editors.Behaviors
{
    public class EditorSettingsBehavior : Behavior<BaseEdit>
    {
        #region properties

        /// <summary>
        /// Supplies the attributes that setup reads. If it is still null when the editor loads, the
        /// editor gets no settings.
        /// </summary>
        public static readonly DependencyProperty RowDataProperty =
            DependencyProperty.RegisterAttached("RowData", typeof(RowData), typeof(EditorSettingsBehavior),
                                                new PropertyMetadata(null));

        /// <summary>
        /// Path of the two-way EditValue binding. When it is null or blank, no EditValue binding is
        /// created.
        /// </summary>
        public static readonly DependencyProperty FieldNameProperty = 
            DependencyProperty.RegisterAttached("FieldName", typeof(string), typeof(EditorSettingsBehavior),
                                                new PropertyMetadata(null));

        /// <summary>
        /// Bound from the enclosing CellEditor's ValidationError. The change callback pushes each
        /// new value to the editor; a value that is not a BaseValidationError is passed as null.
        /// </summary>
        public static readonly DependencyProperty ValidationErrorProperty =
            DependencyProperty.RegisterAttached("ValidationError", typeof(BaseValidationError), typeof(EditorSettingsBehavior),
                                                new PropertyMetadata(null, OnValidationErrorChanged));

        /// <summary>
        /// Defaults to true, so validation forwarding stays on unless it is explicitly turned off.
        /// </summary>
        public static readonly DependencyProperty ValidationCellEnabledProperty =
            DependencyProperty.RegisterAttached("ValidationCellEnabled", typeof(bool), typeof(EditorSettingsBehavior),
                                                new PropertyMetadata(BooleanBoxes.True));
        #endregion

        #region methods

        public static void SetRowData(DependencyObject element, RowData value)
            => element.SetValue(RowDataProperty, value);

        public static RowData GetRowData(DependencyObject element)
            => (RowData)element.GetValue(RowDataProperty);

        public static void SetFieldName(DependencyObject element, string value)
            => element.SetValue(FieldNameProperty, value);

        public static string GetFieldName(DependencyObject element)
            => (string)element.GetValue(FieldNameProperty);

        static void OnValidationErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => BaseEditHelper.SetValidationError((BaseEdit)d, e.NewValue as BaseValidationError);

        public static void SetValidationError(DependencyObject element, BaseValidationError value)
            => element.SetValue(ValidationErrorProperty, value);

        public static BaseValidationError GetValidationError(DependencyObject element)
            => (BaseValidationError)element.GetValue(ValidationErrorProperty);

        public static void SetValidationCellEnabled(DependencyObject element, bool value)
            => BooleanBoxes.SetValue(element, ValidationCellEnabledProperty, value);

        /// <summary>
        /// The value is compared with the boxed true, so null or false both read as false.
        /// </summary>
        public static bool GetValidationCellEnabled(DependencyObject element)
            => object.Equals(element.GetValue(ValidationCellEnabledProperty), BooleanBoxes.True);

        protected override void OnAttached()
        {
            base.OnAttached();

            // When RowData is already set, Loaded is never subscribed, so setup runs exactly once,
            // here.
            var rd = GetRowData(AssociatedObject);
            if (rd is not null)
                AssociatedObject_Loaded(AssociatedObject, rd);
            else
                AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Only the validation binding is cleared; the EditValue binding and the editor
            // settings stay in place.
            BindingOperations.ClearBinding(AssociatedObject, ValidationErrorProperty);
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            var be = (BaseEdit)sender;
            // Unsubscribes first, so setup runs only on the first Loaded.
            be.Loaded -= AssociatedObject_Loaded;
            if (GetRowData(be) is RowData rd)
            {
                AssociatedObject_Loaded(be, rd);
            }
        }

        private void AssociatedObject_Loaded(BaseEdit be, RowData rd)
        {
            object parentObject = null;
            // The cancel button part, and editors with ValidationCellEnabled set to false, get no
            // validation forwarding. Attribute processing still runs for them.
            if (be.Name != "PART_CancelButton" && GetValidationCellEnabled(be))
            {
                // FindAncestor with level 1 targets the nearest CellEditor up the tree. If there
                // is none, the binding produces no value.
                var validationErrorBinding = new Binding
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor,
                                                        typeof(CellEditor), 
                                                        1),
                    Path = new PropertyPath(nameof(BaseEdit.ValidationError))
                };
                be.SetBinding(ValidationErrorProperty, validationErrorBinding);
            }
            // parentObject is filled by this call and is later used for the MaskAttribute method
            // lookup. A null result ends setup after the validation binding.
            var attributes = rd?.TryGetPropertyAttributes(out parentObject);
            if (attributes is null)
                return;
            try
            {
                // Stays true unless a Manual PostValueModeAttribute is met; Delayed and all other
                // modes also give true.
                bool isImmediate = true;
                foreach (var attr in attributes)
                {
                    // A type pattern switch takes the first case that matches, so the order of the
                    // cases decides which overload handles an attribute.
                    switch (attr)
                    {
                        case NumericMaskAttribute numericMask:
                            AssociatedObject_Loaded(be, MaskType.Numeric, numericMask);
                            break;
                        case DateTimeMaskAttribute dtMask:
                            AssociatedObject_Loaded(be, MaskType.DateTime, dtMask);
                            break;
                        case RegExMaskAttribute regExMask:
                            AssociatedObject_Loaded(be, MaskType.RegEx, regExMask);
                            break;
                        case SimpleMaskAttribute simMask:
                            AssociatedObject_Loaded(be, MaskType.Simple, simMask);
                            break;
                        case RegularMaskAttribute regularMask:
                            AssociatedObject_Loaded(be, MaskType.Regular, regularMask);
                            break;
                        case RangeAttribute rangeAttribute:
                            AssociatedObject_Loaded(be, rangeAttribute);
                            break;
                        case MaskAttribute maskAttribute:
                            AssociatedObject_Loaded(parentObject, be, maskAttribute);
                            break;
                        case DisplayFormatAttribute displayFormatAttribute:
                            AssociatedObject_Loaded(be, displayFormatAttribute);
                            break;
                        case PostValueModeAttribute postValueModeAttribute:
                            isImmediate = AssociatedObject_Loaded(be, postValueModeAttribute);
                            break;
                        case StringLengthAttribute stringLengthAttribute:
                            AssociatedObject_Loaded(be, stringLengthAttribute);
                            break;
                        case NumericEditorAttribute numericEditorAttribute:
                            AssociatedObject_Loaded(be, numericEditorAttribute);
                            break;
                        default:
                            break;
                    }
                    // The EditValue binding is rebuilt after each attribute, so the binding left
                    // in place uses isImmediate as it stands after the last attribute. An empty
                    // attribute list creates no EditValue binding.
                    var fieldName = GetFieldName(be);
                    if (fieldName is not null && !string.IsNullOrWhiteSpace(fieldName))
                    {
                        // With isImmediate false (Manual mode), the source is written only when
                        // the editor loses focus.
                        var binding = new Binding
                        {
                            Path = new PropertyPath(fieldName),
                            UpdateSourceTrigger = isImmediate ? UpdateSourceTrigger.PropertyChanged : UpdateSourceTrigger.LostFocus,
                            Mode = BindingMode.TwoWay
                        };
                        be.SetBinding(BaseEdit.EditValueProperty, binding);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from any overload, such as an unknown culture name or a failing
                // reflected mask method, is logged and skips the remaining attributes.
                this.LogError("Error", ex, true);
            }
        }

        private void AssociatedObject_Loaded(BaseEdit be, BRARIVIA.Attributes.Editors.NumericEditorAttribute na)
        {
            // Only spin and track bar editors take numeric limits; every other editor ignores the
            // attribute.
            switch (be)
            {
                case SpinEdit se:
                    AssociatedObject_Loaded(se, na);
                    break;
                case TrackBarEdit te:
                    AssociatedObject_Loaded(te, na);
                    break;
                default:
                    break;
            }
        }

        private void AssociatedObject_Loaded(TrackBarEdit e, BRARIVIA.Attributes.Editors.NumericEditorAttribute attr)
        {
            // A null bound leaves the track bar's current limit unchanged.
            if (attr.MinValue is { } minValue)
                e.Minimum = minValue;
            if (attr.MaxValue is { } maxValue)
                e.Maximum = maxValue;
        }

        private void AssociatedObject_Loaded(SpinEdit e, BRARIVIA.Attributes.Editors.NumericEditorAttribute attr)
        {
            // The pattern is a non-null check, so only bounds that are present are copied to the
            // spin editor.
            if (attr.MinValue is var minValue and { })
                e.MinValue = (decimal)minValue;
            if (attr.MaxValue is var maxValue and { })
                e.MaxValue = (decimal)maxValue;
        }

        private void AssociatedObject_Loaded(BaseEdit be, StringLengthAttribute attr)
        {
            if (be is TextEditBase tb)
            {
                // MaximumLength is applied unchanged to any TextEditBase.
                tb.MaxLength = attr.MaximumLength;
            }
        }

        private bool AssociatedObject_Loaded(BaseEdit be, PostValueModeAttribute attr)
        {
            if (be is TextEditBase tb)
            {
                // The two flags are set as a pair, so at most one select-all trigger is active.
                // Any other mode turns both off.
                switch (attr.SelectAllOnMode)
                {
                    case SelectAllOnModes.GotFocus:
                        tb.SelectAllOnMouseUp = false;
                        tb.SelectAllOnGotFocus = true;
                        break;
                    case SelectAllOnModes.MouseUp:
                        tb.SelectAllOnGotFocus = false;
                        tb.SelectAllOnMouseUp = true;
                        break;
                    default:
                        tb.SelectAllOnMouseUp = false;
                        tb.SelectAllOnGotFocus = false;
                        break;
                }
            }
            // The return value feeds isImmediate. Manual returns false; Delayed sets the post
            // delay and mode and returns true; any other mode returns true and leaves
            // EditValuePostMode untouched.
            switch (attr.Mode)
            {
                case PostValueModes.Manual:
                    return false;
                case PostValueModes.Delayed:
                    be.EditValuePostDelay = attr.DelayMilliseconds;
                    be.EditValuePostMode = PostMode.Delayed;
                    return true;
                default:
                    return true;
            }
        }

        private void AssociatedObject_Loaded(BaseEdit be, DisplayFormatAttribute attr)
        {
            // Only TextEdit editors and their subclasses are affected.
            if (be is not TextEdit tb)
                return;
            if (!attr.NullDisplayText.IsNullOrWhiteSpace())
            {
                be.NullText = attr.NullDisplayText;
            }
            if (!attr.DataFormatString.IsNullOrWhiteSpace())
            {
                // The format string becomes the mask, but MaskType is not set, so the editor reads
                // it under its current mask type.
                tb.Mask = attr.DataFormatString;
                tb.MaskUseAsDisplayFormat = true;
            }
        }

        private void AssociatedObject_Loaded(object model, BaseEdit be, MaskAttribute attr)
        {
            if (be is not TextEdit e)
                return;
            e.Mask = attr.Mask;
            e.MaskType = attr.MaskType.ToMaskType();
            e.MaskUseAsDisplayFormat = attr.MaskAsDisplayFormat;
            // When MethodName is set, an instance method of that name on the owning object, public
            // or not, is invoked with no arguments. A non-blank string result replaces the
            // attribute's mask, and a missing method keeps it. An ambiguous name or a method that
            // needs parameters throws, which ends in the caller's catch.
            if (attr.MethodName is var methodName and { } && !methodName.IsNullOrWhiteSpace())
            {
                var method = model.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (method is not null)
                {
                    if (method.Invoke(model, null) is string mask and { } && !mask.IsNullOrWhiteSpace())
                    {
                        e.Mask = mask;
                    }
                }
            }
            if (!attr.Culture.IsNullOrWhiteSpace())
            {
                // Culture is a culture name such as "en-US". An unknown name throws, and the
                // caller's handler catches it.
                e.MaskCulture = new CultureInfo(attr.Culture);
            }
        }

        private void AssociatedObject_Loaded(BaseEdit be, RangeAttribute attr)
        {
            // Bounds become nullable decimals. A spin editor takes them as they are, while a track
            // bar falls back to 0 and 100 when a bound is null. For example, Range(5, 50) gives a
            // track bar range of 5 to 50; a null Minimum would make it 0 to 50.
            var minimun = attr.Minimum.ToDecimal();
            var maximum = attr.Maximum.ToDecimal();
            switch (be)
            {
                case SpinEdit se:
                    se.MinValue = minimun;
                    se.MaxValue = maximum;
                    break;
                case TrackBarEdit te:
                    te.Minimum = (double)(minimun ?? 0);
                    te.Maximum = (double)(maximum ?? 100);
                    break;
            }
        }

        /// <summary>
        /// Shared by the typed mask attributes. The mask type comes from the switch case that
        /// called it, not from the attribute.
        /// </summary>
        private void AssociatedObject_Loaded(BaseEdit be, MaskType maskType, MaskAttributeBase ma)
        {
            if (be is not TextEdit e)
                return;
            e.Mask = ma.Mask;
            e.MaskType = maskType;
            e.MaskUseAsDisplayFormat = ma.UseAsDisplayFormat;
        }
    }
    #endregion
}
