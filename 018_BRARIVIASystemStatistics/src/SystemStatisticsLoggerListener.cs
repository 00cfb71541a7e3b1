/*
 * Turns error log entries into statistics records. The logger calls Add for each item, and only
 * Error and ConnectorError pass through. TraceError then combines the item with session, user,
 * account and instance values read from the session store and writes the result to the trace as an
 * Error statistic.
 */
namespace BRARIVIA.SystemStatistics
{
	using System;
	using BRARIVIA.SystemStatistics.Models;
	using Utils.Common.Logging;
	using Utils.Common.SystemStatistics;


	public class SystemStatisticsLoggerListener : ILoggerListener
	{
		private readonly ISystemStatisticSessionStore sessionStore;
		private readonly ISystemStatisticsTrace trace;


		public SystemStatisticsLoggerListener(ISystemStatisticSessionStore sessionStore, ISystemStatisticsTrace trace)
		{
			if(sessionStore == null)
				throw new ArgumentNullException(nameof(sessionStore));

			if(trace == null)
				throw new ArgumentNullException(nameof(trace));

			this.sessionStore = sessionStore;
			this.trace = trace;
		}


		private void TraceError(LoggerItem item)
		{
			// Message prefers the full exception text and falls back to the log message. The
			// connection token is read only for ConnectorError, and a null expiry flag counts as
			// not expired.
			var data = new ErrorData
			{
				LogLevel = item.LogLevel,
				ShortMessage = item?.Message,
				Message = item.Exception?.ToString() ?? item.Message,
				SessionToken = this.sessionStore.GetSessionToken(),
				ConnectionToken = item.LogLevel == LoggingLevel.ConnectorError ? this.sessionStore.GetConnectionToken() : null,
				InstanceId = this.sessionStore.GetInstanceId(),
				ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId,
				Source = item.Source,
				UserToken = this.sessionStore.GetUserToken(),
				AccountType = this.sessionStore.GetAccountType(),
				IsExpired = this.sessionStore.GetAccountIsExpired() ?? false, 
				Time = item.Time
			};

			this.trace.Write(SystemStatisticTypes.Error, data);
		}


		public void Add(LoggerItem item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			switch(item.LogLevel)
			{
				case LoggingLevel.Error:
				case LoggingLevel.ConnectorError:
					this.TraceError(item);
					break;
				// Every other level is ignored without tracing.
				default:
					break;
			}
		}
	}
}
