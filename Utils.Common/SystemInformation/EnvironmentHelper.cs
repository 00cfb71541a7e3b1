namespace Utils.Common.SystemInformation
{
	using System;

	public static class EnvironmentHelper
	{
		/// <summary>
		/// Whether the system has the web sockets of .NET: everywhere but on Windows before 8.
		/// </summary>
		public static bool IsDotNetWebsocketsSupported() => !OperatingSystem.IsWindows() || OperatingSystem.IsWindowsVersionAtLeast(6, 2);
	}
}
