namespace Utils.Common
{
	using System;

	/// <summary>Time zones named the Olson (IANA) way, e.g. "America/Chicago", as Windows names them.</summary>
	public static class OlsonTimeZoneHelper
	{
		public static bool TryConvertOlsonTimeZoneToWindows(string olsonName, out string windowsName)
		{
			windowsName = null;
			return !string.IsNullOrWhiteSpace(olsonName) && TimeZoneInfo.TryConvertIanaIdToWindowsId(olsonName, out windowsName);
		}
	}
}
