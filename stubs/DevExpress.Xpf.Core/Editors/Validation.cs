// Stand-in for DevExpress.Xpf.Editors.Validation and Editors.Helpers (DevExpress WPF editors): a validation error and
// the helper that sets it on an editor.
namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType
    {
        None,
        Default,
        Information,
        Warning,
        Critical,
        User1,
        User2,
        User3,
        User4,
        User5,
        User6,
        User7,
        User8,
        User9,
    }
}

namespace DevExpress.Xpf.Editors.Validation
{
    using DevExpress.XtraEditors.DXErrorProvider;

    public class BaseValidationError
    {
        public BaseValidationError(object errorContent)
            : this(errorContent, ErrorType.Default)
        {
        }

        public BaseValidationError(object errorContent, ErrorType errorType)
        {
            ErrorContent = errorContent;
            ErrorType = errorType;
        }

        public object ErrorContent { get; }

        public ErrorType ErrorType { get; }
    }
}

namespace DevExpress.Xpf.Editors
{
    using System.Windows;
    using DevExpress.XtraEditors.DXErrorProvider;

    public class ValidationEventArgs : RoutedEventArgs
    {
        public ValidationEventArgs(RoutedEvent routedEvent, object source, object value)
            : base(routedEvent, source)
        {
            Value = value;
        }

        public object Value { get; }

        public object ErrorContent { get; set; }

        public ErrorType ErrorType { get; set; } = ErrorType.Default;

        public bool IsValid { get; set; } = true;
    }

    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}

namespace DevExpress.Xpf.Editors.Helpers
{
    using DevExpress.Xpf.Editors.Validation;

    public static class BaseEditHelper
    {
        public static void SetValidationError(BaseEdit edit, BaseValidationError error)
        {
            edit.ValidationError = error;
        }
    }
}

namespace DevExpress.Xpf.Editors.Helpers
{
    using System.Windows.Input;

    public static class CommandExtensions
    {
        public static bool TryExecute(this ICommand command, object parameter)
        {
            if (command == null || !command.CanExecute(parameter))
                return false;
            command.Execute(parameter);
            return true;
        }
    }
}
