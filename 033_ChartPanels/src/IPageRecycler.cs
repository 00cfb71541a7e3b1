/// <summary>
/// A wizard page that makes the page that follows it; the wizard keeps the page it made last so it
/// can drop it when the next one is made.
/// </summary>
internal interface IPageRecycler
{
	WizardPageViewModel? OldGeneratedPage { get; set; }

	bool TryGetOldPage(out WizardPageViewModel page);
}
