namespace Utils.Common.Logging
{
	using System;

	/// <summary>
	/// Logging for a source outside the logger tree, under its name (or its type's name). A source in
	/// the tree takes <see cref="LoggerExtensions"/>' overloads instead, being the closer match.
	/// </summary>
	public static class ObjectLoggerExtensions
	{
		public static void LogError(this object source, string message, Exception exception, bool forceShow = false)
			=> LoggerHelper.LogError(source as string ?? source?.GetType().Name, message, exception, forceShow);

		public static void LogInfo(this object source, string message, params object[] args) => LoggerHelper.LogInfo(source, message, args);

		public static void LogWarn(this object source, string message, params object[] args) => LoggerHelper.LogWarn(source, message, args);

		public static void LogDebug(this object source, string message, params object[] args) => LoggerHelper.LogDebug(source, message, args);
		public static void LogError(this object source, string message, params object[] args) => LoggerHelper.LogError(source, message, args);

		public static void LogDebug(this object source, string message) => LoggerHelper.LogDebug(source, message);

		/// <summary>
		/// Writes the exception under its own message; a source in the logger tree writes it there.
		/// </summary>
		public static void LogError(this object source, Exception exception)
		{
			if (source is ILoggerSource loggerSource)
				LoggerHelper.LogError(loggerSource, exception.Message, exception);
			else
				LoggerHelper.LogError(source as string ?? source?.GetType().Name, exception.Message, exception, false);
		}
	}
}
