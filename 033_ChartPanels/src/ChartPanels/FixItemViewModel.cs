/*
 * Wraps an optional asynchronous fix delegate as a bindable command, alongside a read-only
 * identifier and an editable message. A busy flag is raised while the fix runs.
 */
using System.Threading.Tasks;

namespace ChartPanels;

internal sealed class FixItemViewModel : DevExpress.Mvvm.ViewModelBase
{
    private readonly System.Func<System.Threading.Tasks.Task> _fix;
    private string _message;
    private bool _isBusy;
    private readonly string _id;
    private readonly bool _allowAutoFix;
    private readonly System.Windows.Input.ICommand _fixCommand;

    public FixItemViewModel(string id, string message, System.Func<System.Threading.Tasks.Task> fix = null) {
        _id = id;
        _fix = fix;
        Message = message;
        _allowAutoFix = fix != null;
        // The command can run only when a fix delegate was supplied; since _fix is readonly, this
        // never changes after construction.
        _fixCommand = new DevExpress.Mvvm.AsyncCommand(new System.Func<System.Threading.Tasks.Task>(FixAsync), new System.Func<bool>(CanFix), default(bool?));
    }

    public string Id => _id;

    public string Message
           {
        get => _message;
        set => SetProperty(ref _message,value);
    }

    public bool IsBusy {
        get => _isBusy;
        set => SetProperty(ref _isBusy,value);
    }

    public bool AllowAutoFix => _allowAutoFix;

    public System.Windows.Input.ICommand FixCommand => _fixCommand;

    private bool CanFix() => _fix != null;

    private async System.Threading.Tasks.Task FixAsync() {
        IsBusy = true;
        try {
            await _fix();
        } finally {
            IsBusy = false;
        }
    }
}
