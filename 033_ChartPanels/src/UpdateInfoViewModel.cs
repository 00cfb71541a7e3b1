/*
 * Prepares update details for display: change notes filtered to the UI language, the offered and
 * running versions, and a product identifier taken from the updater's Guid.
 */
using BRARIVIA.Platform.Globalization;

using System;
using System.Text.RegularExpressions;
using System.Threading;

using Utils.Common;
using Utils.Common.AutomaticUpdater;
using DevExpress.Mvvm;
using System.Reflection;

internal sealed class UpdateInfoViewModel : ViewModelBase
{
	private string _changes;
	private string _newVersion;
	private string _currentVersion;
	private string _productName;
	
	public UpdateInfoViewModel(AutoUpdater updateInfo)
	{
		if (updateInfo == null)	
			throw new ArgumentNullException(nameof(updateInfo));

		Changes = ExtractChanges(updateInfo.Changes);	
		NewVersion = updateInfo.Version;
		// Null when there is no entry assembly.
		CurrentVersion = Assembly.GetEntryAssembly()?.GetName().Version.ToString();
		ProductName = updateInfo.Guid;
	}

	public string Changes 
	{ 
		get => _changes; 
		set => SetProperty(ref _changes, value); 
	}
	
	public string NewVersion 
	{ 
		get => _newVersion; 
		set => SetProperty(ref _newVersion, value); 
	}
	
	public string CurrentVersion 
	{ 
		get => _currentVersion; 
		set => SetProperty(ref _currentVersion, value); 
	}

	public string ProductName 
	{
		get => _productName; 
		set => SetProperty(ref _productName, value); 
	}

	/// <summary>
	/// Sections wrapped in the other language's code are deleted, then sections wrapped in the
	/// current language's code are unwrapped. Any UI culture other than English is treated as
	/// Russian. The (.*) is greedy and stops at line breaks, so a match spans from the first to the
	/// last marker on a line. Under English, a line of EN code, "Fixed", EN code, RU code, text, RU
	/// code becomes "Fixed".
	/// </summary>
	private string ExtractChanges(string text)
	{
		if (text.IsNullOrWhiteSpace())
		{
			return null;
		}

		bool isENCulture = StringExtensions.CompareInvariant(Thread.CurrentThread.CurrentUICulture.Name, LanguageService.EN.Code);
		string langCodePattern = isENCulture ? LanguageService.RU.Code : LanguageService.EN.Code;
		string rangeLangCode = isENCulture ? LanguageService.EN.Code : LanguageService.RU.Code;

		var result = Regex.Replace(text, langCodePattern + @"(.*)" + langCodePattern, string.Empty);
		return Regex.Replace(result, rangeLangCode + @"(.*)" + rangeLangCode, m => m.Groups[1].Value);			
	}
}
