namespace Utils.Common.Logging
{
	using System;
	using Utils.Common.Collections.Synchronized;

	/// <summary>
	/// A node of the logger tree: it names the messages it writes and passes them up to its parent,
	/// the root being a <see cref="Logger"/>.
	/// </summary>
	public interface ILoggerSource
	{
		Guid LoggerId { get; set; }

		string LoggerName { get; set; }

		LoggingLevel LoggingLevel { get; set; }

		ILoggerSource ParentLoggerSource { get; set; }

		ICachedCollection<ILoggerSource> ChildLoggerSources { get; }

		event Action LoggerSettingsChanged;
	}
}
