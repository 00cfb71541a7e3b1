// Stand-in for DevExpress.Xpf.Editors.Validation and Editors.Helpers (DevExpress WPF editors): a validation error and
// the helper that sets it on an editor.
namespace DevExpress.Xpf.Editors.Validation
{
    public class BaseValidationError
    {
        public BaseValidationError(object errorContent)
        {
            ErrorContent = errorContent;
        }

        public object ErrorContent { get; }
    }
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
