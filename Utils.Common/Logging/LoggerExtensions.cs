namespace Utils.Common.Logging
{
	using System;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// The Log… methods of <see cref="LoggerHelper"/> as extension methods of a logger source.
	/// </summary>
	public static class LoggerExtensions
	{
		public static void LogTrace(this ILoggerSource source, string message, params object[] args) => LoggerHelper.LogTrace(source, message, args);

		public static void LogDebug(this ILoggerSource source, [CallerMemberName] string message = "", params object[] args) => LoggerHelper.LogDebug(source, message, args);

		public static void LogInfo(this ILoggerSource source, string message, params object[] args) => LoggerHelper.LogInfo(source, message, args);

		public static void LogWarn(this ILoggerSource source, string message, params object[] args) => LoggerHelper.LogWarn(source, message, args);

		public static void LogWarnWithFloodProtection(this ILoggerSource source, string message, Exception exception = null) => LoggerHelper.LogWarnWithFloodProtection(source, message, exception);

		public static void LogError(this ILoggerSource source, string message, params object[] args) => LoggerHelper.LogError(source, message, args);

		public static void LogError(this ILoggerSource source, string message, Exception exception, bool forceShow = false) => LoggerHelper.LogError(source, message, exception, forceShow);

		/// <summary>
		/// Writes an error for a source outside the logger tree, under its type's name.
		/// </summary>
		public static void LogError(this object source, string message, Exception exception) => LoggerHelper.LogError(source, message, exception);

		public static void LogFatal(this ILoggerSource source, string message, Exception exception, bool forceShow = false) => LoggerHelper.LogFatal(source, message, exception, forceShow);
	}
}
