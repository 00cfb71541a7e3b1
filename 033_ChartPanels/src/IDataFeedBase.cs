/*
 * Base contract for a data feed that can connect, disconnect and report whether it is connected;
 * it is also an ILoggerSource.
 */
using Utils.Common.Logging;

internal interface IDataFeedBase : ILoggerSource
{
	bool IsConnected();

	void Connect();

	void Disconnect();
}
