/// <summary>
/// Panel whose content can be hidden, e.g. while the main menu is open over it.
/// </summary>
internal interface IContentVisibility
{
	bool IsContentVisible { get; set; }
}
