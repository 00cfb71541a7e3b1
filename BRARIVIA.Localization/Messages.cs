namespace BRARIVIA.Localization
{
	/// <summary>
	/// Error messages the platform raises, looked up in the strings resource like <see cref="Strings"/>.
	/// </summary>
	public static class Messages
	{
		public static string StrategyTemplateCreationError => Strings.ResourceManager.GetString("StrategyTemplateCreationError");
	}
}
