namespace Utils.Common.Logging
{
	using System;
	using System.IO;
	using Utils.Common.Collections.Synchronized;

	/// <summary>
	/// Root of the logger tree. Writes each item to a daily file in its folder, keeping the files of
	/// the last days only, and hands it to the listeners.
	/// </summary>
	public class Logger : BaseLoggerSource
	{
		private readonly SyncList<ILoggerListener> listeners = new SyncList<ILoggerListener>();
		private readonly object fileSync = new object();
		private readonly string path;
		private readonly int days;
		private DateTime fileDate;
		private StreamWriter writer;

		/// <param name="path">Folder of the log files.</param>
		/// <param name="days">How many days of log files are kept.</param>
		public Logger(string path, int days)
		{
			this.path = path;
			this.days = days;
			LoggerName = nameof(Logger);
			LoggingLevel = LoggingLevel.Info;
		}

		public void AddListener(ILoggerListener listener) => this.listeners.Add(listener);

		/// <summary>
		/// Applies stored settings to a source and, by id, to its children.
		/// </summary>
		public static void SetSettings(ILoggerSource source, LoggerSourceSettings settings)
		{
			source.LoggingLevel = settings.LoggingLevel;
			if (settings.ChildLoggerSources == null)
				return;

			foreach (var child in source.ChildLoggerSources.Cache)
			{
				var childSettings = settings.ChildLoggerSources.Find(s => s.LoggerId == child.LoggerId);
				if (childSettings != null)
					SetSettings(child, childSettings);
			}
		}

		/// <summary>
		/// The levels of a source and its children, as SetSettings applies them again.
		/// </summary>
		public static LoggerSourceSettings GetSettings(ILoggerSource source)
		{
			var children = new System.Collections.Generic.List<LoggerSourceSettings>();
			foreach (var child in source.ChildLoggerSources.Cache)
				children.Add(GetSettings(child));

			return new LoggerSourceSettings { LoggerId = source.LoggerId, LoggingLevel = source.LoggingLevel, ChildLoggerSources = children };
		}

		/// <summary>The levels of this logger and its children.</summary>
		public LoggerSourceSettings GetSettings() => GetSettings(this);

		internal void Write(LoggerItem item)
		{
			lock (this.fileSync)
			{
				if (this.writer == null || this.fileDate != item.Time.Date)
					OpenFile(item.Time.Date);

				this.writer.WriteLine(item.ToString());
			}

			foreach (var listener in this.listeners)
				listener.Add(item);
		}

		private void OpenFile(DateTime date)
		{
			this.writer?.Dispose();
			Directory.CreateDirectory(this.path);

			// A new day's file is the moment to drop the files older than the kept days.
			foreach (var file in Directory.GetFiles(this.path, "*.log"))
			{
				if (File.GetLastWriteTime(file) < date.AddDays(-this.days))
					File.Delete(file);
			}

			this.fileDate = date;
			this.writer = new StreamWriter(Path.Combine(this.path, date.ToString("yyyy-MM-dd") + ".log"), true) { AutoFlush = true };
		}
	}
}
