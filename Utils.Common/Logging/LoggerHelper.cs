namespace Utils.Common.Logging
{
	using System;
	using System.Collections.Concurrent;
	using System.Globalization;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Writes messages of a logger source: the message goes up the parent chain to the root
	/// <see cref="Logger"/>, or to the console when the chain has none. The Log… methods are
	/// plain static ones, so that a file may import them with "using static";
	/// <see cref="LoggerExtensions"/> gives them as extension methods.
	/// </summary>
	public static class LoggerHelper
	{
		/// <summary>Messages of the dialog service's log lines (014's dialog extensions).</summary>
		public const string TryShowingMoreThanOneDialogMessage = "A dialog is already shown; another one is not shown";
		public const string LoadingDialogViewModelBackgroundMessage = "Loading the view model of dialog {0} in the background";
		public const string PreShowingDialogViewMessage = "Showing dialog {0}";
		public const string PostShowingDialogViewMessage = "Dialog {0} closed";
		public const string SomeExceptionDuringShowingDialogViewMessage = "Error while showing a dialog";

		private static readonly TimeSpan FloodInterval = TimeSpan.FromSeconds(10);
		private static readonly ConcurrentDictionary<ILoggerSource, DateTime> LastFloodWarnings = new ConcurrentDictionary<ILoggerSource, DateTime>();
		private static readonly Regex Hole = new Regex(@"\{([^{}:,]+)([,:][^{}]*)?\}", RegexOptions.Compiled);

		public static void LogTrace(ILoggerSource source, string message, params object[] args) => Write(source, LoggingLevel.Trace, message, args, null, false);

		/// <param name="message">The message; left out, the calling member's name.</param>
		public static void LogDebug(ILoggerSource source, [CallerMemberName] string message = "", params object[] args) => Write(source, LoggingLevel.Debug, message, args, null, false);

		public static void LogInfo(ILoggerSource source, string message, params object[] args) => Write(source, LoggingLevel.Info, message, args, null, false);

		public static void LogWarn(ILoggerSource source, string message, params object[] args) => Write(source, LoggingLevel.Warn, message, args, null, false);

		public static void LogError(ILoggerSource source, string message, params object[] args) => Write(source, LoggingLevel.Error, message, args, null, false);

		/// <param name="forceShow">Write the error even where the source's level would leave it out.</param>
		public static void LogError(ILoggerSource source, string message, Exception exception, bool forceShow = false) => Write(source, LoggingLevel.Error, message, null, exception, forceShow);

		/// <summary>
		/// Writes for a source outside the logger tree, under its name (or its type's name).
		/// </summary>
		public static void LogError(object source, string message, params object[] args) => Write(Named(source), LoggingLevel.Error, message, args, null, false);

		public static void LogError(object source, string message, Exception exception) => Write(Named(source), LoggingLevel.Error, message, null, exception, false);

		public static void LogWarn(object source, string message, params object[] args) => Write(Named(source), LoggingLevel.Warn, message, args, null, false);

		public static void LogInfo(object source, string message, params object[] args) => Write(Named(source), LoggingLevel.Info, message, args, null, false);

		public static void LogError(string source, string message, Exception exception, bool forceShow) => Write(Named(source), LoggingLevel.Error, message, null, exception, forceShow);

		public static void LogDebug(object source, [CallerMemberName] string message = "") => Write(Named(source), LoggingLevel.Debug, message, null, null, false);

		public static void LogDebug(object source, string message, params object[] args) => Write(Named(source), LoggingLevel.Debug, message, args, null, false);

		public static void LogError(object source, string message, Exception exception, bool forceShow) => Write(Named(source), LoggingLevel.Error, message, null, exception, forceShow);

		public static void LogDebug(string source, string message) => Write(Named(source), LoggingLevel.Debug, message, null, null, false);


		public static void LogFatal(ILoggerSource source, string message, Exception exception, bool forceShow = false) => Write(source, LoggingLevel.Fatal, message, null, exception, forceShow);

		/// <summary>
		/// Writes a warning, but at most one in a while for each source; the rest are dropped.
		/// </summary>
		public static void LogWarnWithFloodProtection(ILoggerSource source, string message, Exception exception = null)
		{
			var now = DateTime.UtcNow;
			if (LastFloodWarnings.TryGetValue(source, out var last) && now - last < FloodInterval)
				return;

			LastFloodWarnings[source] = now;
			Write(source, LoggingLevel.Warn, message, null, exception, false);
		}

		/// <summary>
		/// The level the source writes at: its own, or the first set one up the parent chain.
		/// </summary>
		public static LoggingLevel GetLoggingLevel(this ILoggerSource source)
		{
			for (var s = source; s != null; s = s.ParentLoggerSource)
			{
				if (s.LoggingLevel != LoggingLevel.Inherit)
					return s.LoggingLevel;
			}

			return LoggingLevel.Info;
		}

		/// <summary>
		/// Moves the source under a new parent in the logger tree.
		/// </summary>
		public static void SetParentLoggerSource(this ILoggerSource source, ILoggerSource parent)
		{
			var old = source.ParentLoggerSource;
			if (old != null && old != parent)
				old.ChildLoggerSources.Remove(source);

			source.ParentLoggerSource = parent;

			if (parent != null && !parent.ChildLoggerSources.Contains(source))
				parent.ChildLoggerSources.Add(source);
		}

		/// <summary>
		/// Takes the source out of the logger tree.
		/// </summary>
		public static void DisposeLogger(this ILoggerSource source)
		{
			if (source == null)
				return;

			SetParentLoggerSource(source, null);
			LastFloodWarnings.TryRemove(source, out _);
		}

		private static ILoggerSource Named(object source) => source as ILoggerSource ?? new BaseLoggerSource { LoggerName = source as string ?? source?.GetType().Name };

		private static void Write(ILoggerSource source, LoggingLevel level, string message, object[] args, Exception exception, bool forceShow)
		{
			if (!forceShow && level < GetLoggingLevel(source))
				return;

			var root = source;
			while (root.ParentLoggerSource != null)
				root = root.ParentLoggerSource;

			var item = new LoggerItem
			{
				Time = DateTime.Now,
				LogLevel = level,
				Source = source.LoggerName,
				Message = args == null || args.Length == 0 ? message : Format(message, args),
				Exception = exception
			};

			if (root is Logger logger)
				logger.Write(item);
			else
				Console.WriteLine(item);
		}

		/// <summary>
		/// Fills the holes of the message: "{0}" by index, "{Name}" by position.
		/// </summary>
		private static string Format(string message, object[] args)
		{
			var next = 0;
			return Hole.Replace(message ?? string.Empty, m =>
			{
				var index = int.TryParse(m.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out var i) ? i : next++;
				if (index >= args.Length)
					return m.Value;

				return string.Format(CultureInfo.InvariantCulture, "{0" + m.Groups[2].Value + "}", args[index]);
			});
		}
	}
}
