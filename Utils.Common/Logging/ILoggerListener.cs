namespace Utils.Common.Logging
{
	/// <summary>
	/// Receives every item that a <see cref="Logger"/> writes.
	/// </summary>
	public interface ILoggerListener
	{
		void Add(LoggerItem item);
	}
}
