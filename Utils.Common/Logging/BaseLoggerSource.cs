/*
 * Holds a logger source's name, level and place in the tree. The name and level setters raise
 * LoggerSettingsChanged only on a real change. The parent setter updates both its own field and
 * the children lists of the old and new parents, so a caller sets only one side of the link.
 */
namespace Utils.Common.Logging
{
	using System;
	using Utils.Common.Collections.Synchronized;

	/// <summary>
	/// Logger source that keeps its place in the logger tree: setting the parent moves it into the
	/// parent's children. Messages go through <see cref="LoggerHelper"/>.
	/// </summary>
	public class BaseLoggerSource : ILoggerSource
	{
		private readonly SyncList<ILoggerSource> childLoggerSources = new SyncList<ILoggerSource>();
		private string loggerName;
		private LoggingLevel loggingLevel;
		private ILoggerSource parentLoggerSource;

		public BaseLoggerSource()
		{
			// GetType gives the runtime type, so a derived class starts with its own type name
			// rather than BaseLoggerSource.
			this.loggerName = GetType().Name;
		}

		public Guid LoggerId { get; set; }

		public string LoggerName
		{
			get => this.loggerName;
			set
			{
				// Setting the same name again returns before LoggerSettingsChanged, so subscribers
				// react only to real changes.
				if (this.loggerName == value)
					return;

				this.loggerName = value;
				LoggerSettingsChanged?.Invoke();
			}
		}

		public LoggingLevel LoggingLevel
		{
			get => this.loggingLevel;
			set
			{
				if (this.loggingLevel == value)
					return;

				this.loggingLevel = value;
				LoggerSettingsChanged?.Invoke();
			}
		}

		public ILoggerSource ParentLoggerSource
		{
			get => this.parentLoggerSource;
			set
			{
				// Setting the same parent again would otherwise remove this source from that
				// parent's children and add it back.
				if (this.parentLoggerSource == value)
					return;

				this.parentLoggerSource?.ChildLoggerSources.Remove(this);
				this.parentLoggerSource = value;

				// The Contains check keeps this source from being listed twice when the new
				// parent's children already hold it.
				if (value != null && !value.ChildLoggerSources.Contains(this))
					value.ChildLoggerSources.Add(this);
			}
		}

		public ICachedCollection<ILoggerSource> ChildLoggerSources => this.childLoggerSources;

		public event Action LoggerSettingsChanged;
	}
}
