namespace Utils.Common.Logging
{
	using System;

	/// <summary>
	/// Logging for a source outside the logger tree, under its name (or its type's name).
	/// </summary>
	public static class ObjectLoggerExtensions
	{
		public static void LogError(this object source, string message, Exception exception, bool forceShow = false)
			=> LoggerHelper.LogError(source as string ?? source?.GetType().Name, message, exception, forceShow);
	}
}
