namespace Utils.Common.Logging
{
	/// <summary>
	/// Level of a log message, and the lowest level a logger source writes. Inherit (None) takes
	/// the level of the parent source; Off writes nothing.
	/// </summary>
	public enum LoggingLevel
	{
		Inherit,
		None = Inherit,
		Trace,
		Debug,
		Info,
		Warn,
		Warning = Warn,
		Error,
		ConnectorError,
		Fatal,
		Off
	}
}
