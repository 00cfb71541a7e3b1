using System.Collections.Generic;
using System.Threading.Tasks;
using Utils.Common.Logging;

/// <summary>
/// Logger that can be switched off; also writes chart markers.
/// </summary>
public interface IEnableableLogger : ILoggerSource
{
	bool IsEnabled { get; set; }

	Task WriteAsync(IEnumerable<ChartMarker> markers);
}
