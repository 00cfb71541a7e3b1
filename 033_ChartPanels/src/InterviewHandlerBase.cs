/*
 * Wizard page base class that leaves the handling of interview data to subclasses.
 */
using BRARIVIA.SystemStatistics.Models;

internal abstract class InterviewHandlerBase : WizardPageViewModel, IInterviewHandler
{
	public abstract void Handle(InterviewData data);
}
