/*
 * View model for a failed automatic update. It copies the link, the link title and the error title
 * and message from the failure arguments into bindable properties, and exposes a command that
 * opens the link. Every setter goes through SetProperty, so bound views receive change
 * notifications. The command is enabled only while Link holds non-whitespace text. Opening hands
 * the link to the shell, and a failure there is logged as a warning instead of being thrown.
 */
using System.Diagnostics;
using System.Windows.Input;
using DevExpress.Mvvm;
using Utils.Common.AutomaticUpdater;
using Utils.Common.Logging;

sealed class UpdateFailureViewModel : ViewModelBase
{
    private string link;
    private string errorTitle;
    private string errorMessage;
    private string linkTitle;
    private readonly ICommand openLinkCommand;
    public UpdateFailureViewModel(FailArgs args)
    {

        if (args == null)
        {
            throw new System.ArgumentNullException("args");
        }
        this.Link = args.Link;
        this.LinkTitle = args.LinkTitle;
        this.ErrorTitle = args.ErrorTitle;
        this.ErrorMessage = args.ErrorMessage;
        // The command is created after the properties are set; its CanOpenLink check reads Link
        // directly.
        this.openLinkCommand = new DelegateCommand(this.OpenLink, this.CanOpenLink);
    }
    public string Link
    {
        get
        {
            var result = this.link;
            return result;
        }
        set
        {
            base.SetProperty(ref this.link, value, "Link");
        }
    }
    public string ErrorTitle
    {
        get
        {
            var result = this.errorTitle;
            return result;
        }
        set
        {
            base.SetProperty(ref this.errorTitle, value, "ErrorTitle");
        }
    }
    public string ErrorMessage
    {
        get
        {
            var result = this.errorMessage;
            return result;
        }
        set
        {
            base.SetProperty(ref this.errorMessage, value, "ErrorMessage");
        }
    }
    public string LinkTitle
    {
        get
        {
            var result = this.linkTitle;
            return result;
        }
        set
        {
            base.SetProperty(ref this.linkTitle, value, "LinkTitle");
        }
    }
    public ICommand OpenLinkCommand
    {
        get
        {
            var result = this.openLinkCommand;
            return result;
        }
    }
    private bool CanOpenLink()
    {
        // A null, empty or whitespace-only link disables the command.
        var result = !string.IsNullOrWhiteSpace(this.Link);
        return result;
    }
    private void OpenLink()
    {
        try
        {
            // UseShellExecute makes the operating system open the link with its default handler;
            // on .NET Core, where it defaults to false, a URL could not be started without it.
            Process.Start(new ProcessStartInfo(this.Link)
            {
                UseShellExecute = true,
                Verb = "open"
            });
        }
        catch (System.Exception exception)
        {
            // A failure to launch is only logged, so the command never throws into the view.
            LoggerHelper.LogWarn(this, "Не удалось открыть страницу загрузки актуальной версии BRARIVIA", exception);
            return;
        }
    }
}
