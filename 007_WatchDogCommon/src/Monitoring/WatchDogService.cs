using System;
using System.Net;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network.Client;

namespace WatchDog.Common.Monitoring
{
    /// <summary>
    /// The WatchDog service reached through a WatchDogClient: each metric value, and each log item
    /// the logger hands it, goes out at once as one Message with this process's id. Dates travel
    /// as Unix milliseconds (UTC), durations as milliseconds. While the client is not connected, values
    /// are dropped; the reporter sends them again every period.
    /// </summary>
    public class WatchDogService : IWatchDogService, ILoggerListener
    {
        private readonly WatchDogClient _client = new WatchDogClient();

        public WatchDogService(EndPoint endPoint)
        {
            EndPoint = endPoint;
        }

        public EndPoint EndPoint { get; }

        public void Start()
        {
            _client.EndPoint = EndPoint;
            _client.Connect();
        }

        public void SetValue(string name, string value) =>
            SendMetric(new MetricValue { Name = name, StringValue = new StringMetricValue { Value = value } });

        public void SetValue(string name, DateTime value) =>
            SendMetric(new MetricValue { Name = name, DateValue = new DateTimeMetricValue { Value = value.ToUniversalTime().ToUnixTimestampMs() } });

        public void SetValue(string name, bool value) =>
            SendMetric(new MetricValue { Name = name, BooleanValue = new BooleanMetricValue { Value = value } });

        public void SetValue(string name, decimal value) =>
            SendMetric(new MetricValue { Name = name, DecimalValue = new DecimalMetricValue { Value = (double)value } });

        public void SetValue(string name, TimeSpan value) =>
            SendMetric(new MetricValue { Name = name, TimeSpanValue = new TimeSpanMetricValue { Value = (long)value.TotalMilliseconds } });

        public void Add(LoggerItem item)
        {
            var message = new Message();
            message.Logs.Add(new LogItem
            {
                Time = item.Time.ToUniversalTime().ToUnixTimestampMs(),
                Level = (int)item.LogLevel,
                Source = item.Source,
                Message = item.Message
            });
            Send(message);
        }

        private void SendMetric(MetricValue metric)
        {
            var message = new Message();
            message.Metrics.Add(metric);
            Send(message);
        }

        private void Send(Message message)
        {
            if (_client.ConnectionState != ConnectionStates.Connected)
                return;

            message.ProcessId = Environment.ProcessId;
            _client.Send(message);
        }
    }
}
