namespace OBVENO.Strategies
{
	using BRARIVIA.Localization;

	/// <summary>
	/// The group a strategy or a platform action is listed under.
	/// </summary>
	public enum StrategyCategory
	{
		PLATFORM,
	}

	public static class StrategyCategoryExtensions
	{
		/// <summary>The category's text in the current language, or its name where none is given.</summary>
		public static string ToLocalizedString(this StrategyCategory category) =>
			Strings.ResourceManager.GetString(category.ToString()) ?? category.ToString();
	}
}
