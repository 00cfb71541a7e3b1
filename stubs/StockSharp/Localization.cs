// Stand-in for StockSharp.Localization: the texts 036 calls (each its own name, no library text), and the languages added from .loc streams.
namespace StockSharp.Localization
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	public static class LocalizedStrings
	{
		private static readonly Dictionary<string, Dictionary<string, string>> _languages = new()
		{
			["en"] = new Dictionary<string, string>
			{
				[nameof(Str2959Params1)] = nameof(Str2959Params1),
				[nameof(Str2967)] = nameof(Str2967),
				[nameof(Str724)] = nameof(Str724),
			}
		};

		/// <summary>The language the texts are given in; "en" unless a caller sets another that was added.</summary>
		public static string ActiveLanguage { get; set; } = "en";

		/// <summary>Adds a language from a stream of Name=Text lines.</summary>
		public static void AddLanguage(string language, Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			var texts = new Dictionary<string, string>();
			using var reader = new StreamReader(stream);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				var eq = line.IndexOf('=');
				if (eq > 0)
					texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
			_languages[language] = texts;
		}

		private static string Get(string name)
			=> _languages.TryGetValue(ActiveLanguage, out var texts) && texts.TryGetValue(name, out var text) ? text : _languages["en"][name];

		public static string Str2959Params1 => Get(nameof(Str2959Params1));
		public static string Str2967 => Get(nameof(Str2967));
		public static string Str724 => Get(nameof(Str724));
	}
}
