/// <summary>
/// Panel with a title whose extra buttons can be shown or hidden, either through the flag or by
/// calling a method.
/// </summary>
internal interface IAdditionalButtonsPanel
{
	bool ShowAdditionalButtons { get; set; }

	string DisplayTitle { get; set; }

	void ShowButtons();

	void HideButtons();
}
