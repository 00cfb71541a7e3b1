namespace Utils.Xaml.Localization
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Threading;
	using System.Windows.Data;

	/// <summary>
	/// The program's language: views and view models that show localized text listen for its change.
	/// It knows the cultures the program offers and the resource providers the XAML binds its texts
	/// to, which are refreshed when the culture changes.
	/// </summary>
	public class LocalizationProvider
	{
		private readonly List<ObjectDataProvider> providers = new List<ObjectDataProvider>();
		private readonly bool isDesignMode;

		public LocalizationProvider()
			: this(false)
		{
		}

		/// <param name="isDesignMode">In design mode the threads' cultures are left as they are.</param>
		public LocalizationProvider(bool isDesignMode)
		{
			this.isDesignMode = isDesignMode;
		}

		public event Action CultureChanged;

		public ICollection<CultureInfo> Cultures { get; } = new List<CultureInfo>();

		public void AddProvider(ObjectDataProvider provider) => this.providers.Add(provider);

		/// <summary>
		/// Makes the culture the program's one, for this thread and the threads to come, refreshes
		/// the texts bound through the providers and tells the listeners.
		/// </summary>
		public void SetCulture(CultureInfo culture)
		{
			if (!this.isDesignMode)
			{
				CultureInfo.DefaultThreadCurrentCulture = culture;
				CultureInfo.DefaultThreadCurrentUICulture = culture;
				Thread.CurrentThread.CurrentCulture = culture;
				Thread.CurrentThread.CurrentUICulture = culture;
			}

			foreach (var provider in this.providers)
				provider.Refresh();

			CultureChanged?.Invoke();
		}
	}
}
