/// <summary>
/// A panel whose content the main view model hides while the main menu covers it.
/// </summary>
internal interface IContentVisibility
{
	bool IsContentVisible { get; set; }
}
