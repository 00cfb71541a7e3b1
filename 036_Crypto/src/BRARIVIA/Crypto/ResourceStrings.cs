using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace BRARIVIA.Crypto;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceStrings
{
	private static ResourceManager _resourceManager;

	private static CultureInfo _culture;

	internal static ResourceManager GetResourceManager()
	{
		if (_resourceManager == null)
		{
			_resourceManager = new ResourceManager((EmbeddedTextResolver.GetString(-1261790224)), typeof(ResourceStrings).Assembly);
		}
		return _resourceManager;
	}

	internal static CultureInfo GetCulture()
	{
		return _culture;
	}

	internal static void SetCulture(CultureInfo culture)
	{
		_culture = culture;
	}

	internal static string GetPrimaryText()
	{
		return GetResourceManager().GetString((EmbeddedTextResolver.GetString(-1261790246)), _culture);
	}

	internal static string GetSecondaryText()
	{
		return GetResourceManager().GetString((EmbeddedTextResolver.GetString(-1261790432)), _culture);
	}

	internal static string GetWarningText()
	{
		return GetResourceManager().GetString((EmbeddedTextResolver.GetString(-1261790410)), _culture);
	}

	internal static string GetInfoText()
	{
		return GetResourceManager().GetString((EmbeddedTextResolver.GetString(-1261790407)), _culture);
	}

	internal static string GetLabelText()
	{
		return GetResourceManager().GetString((EmbeddedTextResolver.GetString(-1261790456)), _culture);
	}
}
