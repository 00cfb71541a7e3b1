/*
 * Base for wizard steps that hide Cancel and Back, label Next with the Ready resource, and always
 * pass validation.
 */
using BRARIVIA.Localization;

abstract class WizardStepBase : WizardPageViewModel
{
	public WizardStepBase() : base()
	{
		this.ShowCancel = false;
		this.ShowBack = false;
		this.NextTitle = Strings.Ready;
	}

	public override System.Threading.Tasks.Task<bool> ValidateAsync(object parameter) =>
		System.Threading.Tasks.Task.FromResult(true);
}
