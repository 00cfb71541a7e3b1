namespace Utils.Xaml.Localization
{
	using System;

	/// <summary>
	/// The program's language: views and view models that show localized text listen for its change.
	/// </summary>
	public class LocalizationProvider
	{
		public event Action CultureChanged;
	}
}
