using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Utils.Common.Logging;

namespace Utils.Common.SystemStatistics
{
	/// <summary>
	/// Queues every written record as a SystemStatisticItem and hands the queue to the transport
	/// once every Interval while started, and on TrySend. A batch the transport refuses stays
	/// queued for the next try.
	/// </summary>
	public class QueuedSystemStatisticsTrace : BaseLoggerSource, ISystemStatisticsTrace
	{
		private readonly List<SystemStatisticItem> _items = new List<SystemStatisticItem>();
		private readonly object _sendSync = new object();
		private readonly string _source;
		private readonly string _description;
		private readonly ISystemStatisticsTransport _transport;
		private Timer _timer;

		public QueuedSystemStatisticsTrace(string source, string description, ISystemStatisticsTransport transport)
		{
			if (transport == null)
				throw new ArgumentNullException(nameof(transport));

			_source = source;
			_description = description;
			_transport = transport;
			LoggerName = nameof(QueuedSystemStatisticsTrace);
		}

		public TimeSpan Interval { get; set; }

		/// <summary>
		/// Records of these types are dropped when written; null drops none.
		/// </summary>
		public SystemStatisticTypes[] DenyTypes { get; set; }

		public bool IsDebug { get; set; }

		public void Write(SystemStatisticTypes type, ISystemStatisticData data)
		{
			if (DenyTypes != null && DenyTypes.Contains(type))
				return;

			var item = new SystemStatisticItem
			{
				Source = _source,
				Description = _description,
				IsDebug = IsDebug,
				Type = type,
				Time = DateTimeOffset.Now,
				Data = data
			};

			lock (_items)
				_items.Add(item);
		}

		public void Start()
		{
			_timer = new Timer(_ => TrySend(), null, Interval, Interval);
		}

		public void Stop()
		{
			_timer?.Dispose();
			_timer = null;
		}

		/// <summary>
		/// Sends what is queued now; items written meanwhile wait for the next call. One send at a
		/// time, so the timer and a last call at shutdown do not send the same items twice.
		/// </summary>
		public bool TrySend()
		{
			lock (_sendSync)
			{
				SystemStatisticItem[] items;
				lock (_items)
					items = _items.ToArray();

				if (items.Length == 0)
					return true;

				if (!_transport.TrySend(items))
					return false;

				lock (_items)
					_items.RemoveRange(0, items.Length);

				return true;
			}
		}
	}
}
