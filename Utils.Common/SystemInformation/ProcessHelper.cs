/*
 * Gives the running process's name, without path or extension.
 */
namespace Utils.Common
{
	using System.Diagnostics;

	public static class ProcessHelper
	{
		public static string GetProcessName() => Process.GetCurrentProcess().ProcessName;
	}
}
