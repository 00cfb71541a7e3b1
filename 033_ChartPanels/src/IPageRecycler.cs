/// <summary>
/// A wizard page that builds the page after it and hands the one it built before back to the
/// wizard for removal (WizardViewModelBase).
/// </summary>
internal interface IPageRecycler
{
	WizardPageViewModel OldGeneratedPage { get; set; }

	bool TryGetOldPage(out WizardPageViewModel page);
}
