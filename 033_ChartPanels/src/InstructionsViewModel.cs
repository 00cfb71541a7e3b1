/*
 * An interview step that only shows localized instructions: it has no cancel button, always
 * validates as true, and Handle leaves the interview data untouched.
 */
using System.Threading.Tasks;

using BRARIVIA.Localization;
using BRARIVIA.SystemStatistics.Models;

internal sealed class InstructionsViewModel : InterviewHandlerBase
{
	private string _content;

	public InstructionsViewModel()
	{
		Title = string.Format(Strings.InstructionsFormat);
		Content = Strings.DefaultInstructions;
		ShowCancel = false;
	}

	public string Content
	{
		get => _content;
		set => SetValue(ref _content, value, nameof(Content));
	}

	public override Task<bool> ValidateAsync(object parameter)
	{
		return Task.FromResult(true);
	}

	public override void Handle(InterviewData data)
	{
	}
}
