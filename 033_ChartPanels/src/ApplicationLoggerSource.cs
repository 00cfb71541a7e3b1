/*
 * Registers a logger source named after the module caption, with a fixed identifier.
 */
using System;

using Utils.Common.Logging;

internal sealed class ApplicationLoggerSource : BaseLoggerSource
{
	public ApplicationLoggerSource()
	{
		this.LoggerName = ModuleInfo.Caption;
		this.LoggerId = Guid.Parse("B9215B8F-69E8-4a3b-9E2F-9BD3242C415E");
	}
}
