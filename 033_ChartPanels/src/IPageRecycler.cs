/// <summary>
/// Wizard page that generates the page after it; the page generated on an earlier pass is kept so
/// it can be removed.
/// </summary>
internal interface IPageRecycler
{
	WizardPageViewModel OldGeneratedPage { get; set; }

	bool TryGetOldPage(out WizardPageViewModel page);
}
