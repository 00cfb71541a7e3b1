// Stand-in for the IB API client library (IBApi): the reader signals and the reader that hands the queued answers to the wrapper.
using System.Threading;

namespace IBApi
{
	public interface EReaderSignal
	{
		void issueSignal();

		void waitForSignal();
	}

	/// <summary>Wakes one waiter per signal; a signal given while nobody waits is kept for the next wait.</summary>
	public class EReaderMonitorSignal : EReaderSignal
	{
		private readonly object _sync = new();
		private bool _open;

		public void issueSignal()
		{
			lock (_sync)
			{
				_open = true;
				Monitor.PulseAll(_sync);
			}
		}

		public void waitForSignal()
		{
			lock (_sync)
			{
				while (!_open)
					Monitor.Wait(_sync);
				_open = false;
			}
		}
	}

	/// <summary>Takes the socket's answers as they come and signals; processMsgs hands them to the wrapper on the caller's thread.</summary>
	public class EReader
	{
		private readonly EClientSocket _socket;
		private readonly EReaderSignal _signal;

		public EReader(EClientSocket socket, EReaderSignal signal)
		{
			_socket = socket;
			_signal = signal;
		}

		public void Start() => _socket.Attach(_signal);

		public void processMsgs()
		{
			while (_socket.TryTake(out var answer))
				answer(_socket.Wrapper);
		}
	}
}
