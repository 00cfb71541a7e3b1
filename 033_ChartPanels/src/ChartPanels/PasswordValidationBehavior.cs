/*
 * Validates a password editor hosted in a property grid row. On each Validate event it converts
 * the entered text to a secure string and checks it against the row's full property path on the
 * object bound to EditModel. Only the first reported error is shown, as a critical, invalid
 * result. Editors whose DataContext is not RowData are never validated here.
 */
using System.Linq;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;
using Utils.Common;
using DevExpress.XtraEditors.DXErrorProvider;

namespace ChartPanels
{
    internal sealed class PasswordValidationBehavior : Behavior<PasswordBoxEdit>
    {
        #region Dependency Properties

        public static readonly DependencyProperty EditModelProperty =
            DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805332393), typeof(object), typeof(PasswordValidationBehavior));

        public object EditModel
        {
            get { return GetValue(EditModelProperty); }
            set { SetValue(EditModelProperty, value); }
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Validate += OnValidate;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Validate -= OnValidate;
        }

        private void OnValidate(object sender, ValidationEventArgs e)
        {
            var editor = sender as PasswordBoxEdit;
            if (editor == null)
                return;

            var row = editor.DataContext as RowData;
            if (row == null)
                return;

            var value = (e.Value as string).ToSecureString();

            // Success, or a failure that reports no errors, leaves the input valid, so
            // errors.First() below is reached only with at least one error.
            if (ValidationExtensions2.ValidatePropertyValue(EditModel, value, row.FullPath, out var errors) || errors.Count == 0)
                return;

            e.ErrorContent = errors.First().ErrorMessage;
            e.ErrorType = ErrorType.Critical;
            e.IsValid = false;
        }
    }
}
