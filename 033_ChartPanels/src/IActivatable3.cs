/// <summary>
/// Contract with two parameterless calls, Show and Hide, neither of which returns a value.
/// </summary>
internal interface IActivatable3
{
	void Show();

	void Hide();
}
