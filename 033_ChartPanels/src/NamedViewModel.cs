/*
 * Base view model with a Name that raises change notification.
 */
using DevExpress.Mvvm;

internal abstract class NamedViewModel : ViewModelBase
{
	public string Name
	{
		get => _name;
		set => SetValue(ref _name, value);
	}

	private string _name;
}
