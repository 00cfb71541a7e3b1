/*
 * Wraps a CultureInfo as a checkable menu entry; its name is captured once at construction, and
 * afterwards only IsChecked changes, raising notification.
 */
using System.Globalization;
using DevExpress.Mvvm;

internal sealed class CultureMenuItem : ViewModelBase
{
	private bool _isChecked;
	private readonly string _name;
	private readonly CultureInfo _culture;

	public CultureMenuItem(CultureInfo culture)
	{
		_name = culture.Name;
		_culture = culture;
	}

	public bool IsChecked { get => _isChecked; set => SetProperty(ref _isChecked, value); }

	public string Name => _name;

	public CultureInfo Culture => _culture;

	public override string ToString() => Name;
}
