// Stand-in for the statistics service (the maker's, not to be had): an HTTP listener on
// 127.0.0.1 that records each request's body and Authorization header, and answers with the
// status codes it is given, then 200.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Program.Tests.SystemStatistics
{
    internal sealed class StatisticsServiceStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentQueue<int> _statuses;

        public StatisticsServiceStandIn(params int[] statuses)
        {
            _statuses = new ConcurrentQueue<int>(statuses);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Uri = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/statistics/");
            probe.Stop();
            _listener.Prefixes.Add(Uri.ToString());
            _listener.Start();
            Task.Run(Serve);
        }

        public Uri Uri { get; }

        public ConcurrentQueue<(string Body, string Authorization)> Received { get; } = new ConcurrentQueue<(string, string)>();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                using (var reader = new StreamReader(context.Request.InputStream))
                    Received.Enqueue((reader.ReadToEnd(), context.Request.Headers["Authorization"]));
                context.Response.StatusCode = _statuses.TryDequeue(out var status) ? status : 200;
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
