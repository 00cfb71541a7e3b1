/*
 * A password editor whose typed characters are appended to the current value and stored back as a
 * SecureString. CoerceEditValue turns any SecureString into a plain string with ToSimpleString and
 * passes other values to the base class.
 */
using Utils.Common;

public sealed class SecurePasswordBoxEdit : DevExpress.Xpf.Editors.PasswordBoxEdit
{
    protected override void EditValueConverterChanged(System.Windows.Data.IValueConverter converter)
    {
        //ignore
    }

    protected override object CoerceEditValue(System.Windows.DependencyObject element, object value)
    {
        if (value is System.Security.SecureString secureString)
            return secureString.ToSimpleString();

        return base.CoerceEditValue(element, value);
    }

    protected override void OnPreviewTextInput(System.Windows.Input.TextCompositionEventArgs e)
    {
        // Empty input returns without being marked handled.
        if (string.IsNullOrEmpty(e.Text))
            return;

        // EditValue may hold either a SecureString or a string, and null counts as empty: current
        // "ab" plus typed "c" becomes "abc".
        var current = EditValue is System.Security.SecureString currentSecure ? currentSecure.ToSimpleString() : EditValue as string;
        EditValue = ((current ?? string.Empty) + e.Text).ToSecureString();
        // Marking the input handled stops further routing of the event; this override does not
        // call the base handler.
        e.Handled = true;
    }
}
