namespace BRARIVIA.Platform.Globalization
{
	/// <summary>
	/// A language the update notes are written in; its code is the culture name it matches and the
	/// marker around its block of notes.
	/// </summary>
	internal sealed class Language
	{
		public Language(string code)
		{
			Code = code;
		}

		public string Code { get; }
	}

	/// <summary>
	/// The two languages the update notes come in.
	/// </summary>
	internal static class LanguageService
	{
		public static readonly Language EN = new Language("en");

		public static readonly Language RU = new Language("ru");
	}
}
