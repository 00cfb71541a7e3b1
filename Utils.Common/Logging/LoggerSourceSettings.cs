namespace Utils.Common.Logging
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Stored settings of a logger source and of its children, matched to the sources by id.
	/// </summary>
	public class LoggerSourceSettings
	{
		public Guid LoggerId { get; set; }

		public LoggingLevel LoggingLevel { get; set; }

		public List<LoggerSourceSettings> ChildLoggerSources { get; set; }
	}
}
