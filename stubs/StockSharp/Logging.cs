// Stand-in for StockSharp.Logging: the log levels and messages a message adapter reports.
namespace StockSharp.Logging
{
	public enum LogLevels
	{
		Inherit,
		Verbose,
		Debug,
		Info,
		Warning,
		Error,
		Off,
	}

	public class LogMessage
	{
		public LogMessage(LogLevels level, string message)
		{
			Level = level;
			Message = message;
		}

		public LogLevels Level { get; }

		public string Message { get; }

		public override string ToString() => $"{Level}: {Message}";
	}
}
