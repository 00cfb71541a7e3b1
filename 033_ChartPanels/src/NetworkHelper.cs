/*
 * Opens URLs with the system shell and changes the process-wide TLS settings. The string OpenLink
 * can first run the URL through TranslateUrl. That method asks GetAppenedLanguage for a code taken
 * from the current UI culture and appends it as a lang query parameter. Any failure while opening
 * is logged and returned as false instead of being thrown. The protocol helpers OR extra flags
 * into ServicePointManager.SecurityProtocol, which affects later connections anywhere in the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using Utils.Common;
using Utils.Common.Logging;

/// <summary>
/// 网络工具类
/// </summary>
public static class NetworkHelper
{
	/// <summary>
	/// Looked up by the two-letter name of the current UI culture (Chinese by its simplified or
	/// traditional key), and a culture with no entry adds
	/// no lang parameter.
	/// </summary>
	private static readonly IDictionary<string, string> LanguageDictionary = new Dictionary<string, string>
	{
		{"en", "en"},
		{"zh-CN", "zh-CN"},
		{"zh-TW", "zh-TW"},
	};

	/// <summary>
	/// 打开url地址,translateUrl为true时追加语言参数
	/// </summary>
	public static bool OpenLink(this Uri url, bool translateUrl)
	{
		// AbsoluteUri hands the string overload a full absolute URL, so TranslateUrl can parse it
		// when translation is requested.
		return url.AbsoluteUri.OpenLink(translateUrl);
	}

	/// <summary>
	/// 打开url地址,translateUrl为true时追加语言参数
	/// </summary>
	public static bool OpenLink(this string url, bool translateUrl)
	{
		try
		{
			if (translateUrl)
			{
				url = TranslateUrl(url);
			}

			// UseShellExecute lets the operating system pass the URL to its registered handler,
			// such as the default browser, instead of starting it as an executable file.
			Process.Start(new ProcessStartInfo(url) { UseShellExecute = true, Verb = "open" });
			return true;
		}
		catch (Exception e)
		{
			// The logger gets the URL as it stands at this point (translated, if translation ran)
			// plus the exception; the caller only sees false.
			LoggerHelper.LogError(
				url,
				"打开url: " + url + "出错!",
				e,
				true);
			return false;
		}
	}

	/// <summary>
	/// 开启TLS11和TLS12协议
	/// </summary>
	public static void EnableModernTls()
	{
		AddProtocolType(SecurityProtocolType.Tls11);
		AddProtocolType(SecurityProtocolType.Tls12);
	}

	/// <summary>
	/// 开启SSL3协议
	/// </summary>
	public static void EnableSsl3()
	{
		AddProtocolType(SecurityProtocolType.Ssl3);
	}

	private static void AddProtocolType(SecurityProtocolType protocolType)
	{
		// The flag is OR-ed in only when its bits are not all set already, and protocols that are
		// already enabled stay enabled.
		if ((ServicePointManager.SecurityProtocol & protocolType) != protocolType)
		{
			ServicePointManager.SecurityProtocol |= protocolType;
		}
	}

	private static string GetAppenedLanguage()
	{
		var twoLetterISOLanguageName = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		if (twoLetterISOLanguageName == "zh")
		{
			var cultureName = CultureInfo.CurrentUICulture.Name;
			// Any Traditional-script culture, or zh-TW, zh-HK, zh-MO or zh-CHT, maps to zh-TW;
			// every other Chinese culture maps to zh-CN.
			twoLetterISOLanguageName = cultureName.Contains("Hant") || cultureName == "zh-TW" || cultureName == "zh-HK" || cultureName == "zh-MO" || cultureName == "zh-CHT"
				? "zh-TW"
				: "zh-CN";
		}

		// Example: a German UI culture gives "de", which has no entry, so an empty string is
		// returned and TranslateUrl leaves the URL unchanged.
		if (!LanguageDictionary.TryGetValue(twoLetterISOLanguageName, out var retVal))
		{
			return string.Empty;
		}

		return retVal;
	}

	private static string TranslateUrl(string url)
	{
		var language = GetAppenedLanguage();
		if (language.IsNullOrWhiteSpace())
		{
			return url;
		}

		// A relative or unparsable URL is returned as given, with no lang parameter.
		if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
		{
			return url;
		}

		var uriBuilder = new UriBuilder(uri);

		// A URL with no query gets lang=<code> as its only parameter; otherwise "&lang=<code>" is
		// appended after the existing query.
		uriBuilder.Query = uri.Query.IsNullOrWhiteSpace() ? "lang=" + language : uri.Query + "&lang=" + language;

		return uriBuilder.ToString();
	}
}
