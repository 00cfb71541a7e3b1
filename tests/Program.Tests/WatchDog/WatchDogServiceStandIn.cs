// Stand-in for the WatchDog service (the maker's, not to be had): listens on 127.0.0.1, decodes
// each length-led Message a WatchDog client sends, and records it.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf;
using WatchDog.Common.Monitoring;

namespace Program.Tests.WatchDogCommon
{
    internal sealed class WatchDogServiceStandIn : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public WatchDogServiceStandIn()
        {
            _listener.Start();
            Task.Run(Receive);
        }

        public IPEndPoint EndPoint => (IPEndPoint)_listener.LocalEndpoint;

        public ConcurrentQueue<Message> Received { get; } = new ConcurrentQueue<Message>();

        /// <summary>
        /// Waits for a received message that matches, ten seconds unless told otherwise.
        /// </summary>
        public Message WaitFor(Func<Message, bool> match, TimeSpan timeout = default)
        {
            var until = DateTime.UtcNow + (timeout == default ? TimeSpan.FromSeconds(10) : timeout);
            while (DateTime.UtcNow < until)
            {
                var found = Received.FirstOrDefault(match);
                if (found != null)
                    return found;
                Thread.Sleep(20);
            }
            return null;
        }

        private async Task Receive()
        {
            var client = await _listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            Message message;
            while ((message = Serializer.DeserializeWithLengthPrefix<Message>(stream, PrefixStyle.Base128)) != null)
                Received.Enqueue(message);
        }

        public void Dispose() => _listener.Stop();
    }
}
