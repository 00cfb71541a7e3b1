/// <summary>
/// A wizard page that puts the next page in place itself (the setup interview's steps): the
/// wizard asks it for that page, and hands back the one it generated before.
/// </summary>
internal interface IPageRecycler
{
	WizardPageViewModel OldGeneratedPage { get; set; }

	bool TryGetOldPage(out WizardPageViewModel page);
}
