/*
 * Last wizard page: only its Finish button, labelled Close, is shown and enabled, and validation
 * always succeeds.
 */
using System.Threading.Tasks;
using BRARIVIA.Localization;

internal sealed class ResultPage : WizardPageViewModel
{
    public ResultPage()
    {
        FinishText = Strings.CloseButton;

        ShowCancel = false;
        ShowBack = false;
        ShowNext = false;
        ShowFinish = true;

        AllowFinish = true;
    }

    public override Task<bool> ValidateAsync(object context)
    {
        return Task.FromResult(true);
    }
}
