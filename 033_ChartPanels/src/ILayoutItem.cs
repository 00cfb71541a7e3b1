using System.Windows.Input;

/// <summary>
/// Layout node in the workspace tree that can be deleted.
/// </summary>
internal interface ILayoutItem
{
	void Delete();

	ICommand DeleteCommand { get; }
}
