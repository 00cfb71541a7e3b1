namespace Utils.Common.Logging
{
	using System;

	/// <summary>
	/// One written log message.
	/// </summary>
	public class LoggerItem
	{
		public DateTime Time { get; set; }

		public LoggingLevel LogLevel { get; set; }

		/// <summary>
		/// Name of the logger source that wrote the message.
		/// </summary>
		public string Source { get; set; }

		public string Message { get; set; }

		public Exception Exception { get; set; }

		/// <summary>
		/// Whether the log views show the message.
		/// </summary>
		public bool IsVisible { get; set; } = true;

		public override string ToString()
		{
			var text = $"{Time:yyyy-MM-dd HH:mm:ss.fff} [{LogLevel}] {Source}: {Message}";
			return Exception == null ? text : text + Environment.NewLine + Exception;
		}
	}
}
