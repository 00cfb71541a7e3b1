/*
 * Specializes the generic network Client for the monitoring protocol, pairing a Message serializer
 * with a CommandValue serializer over socket sessions.
 */
using Utils.Common.Network.Client;
using Utils.Common.Network.Serialization;
using Utils.Common.Network.Sessions;
using Utils.Common.Network.Sessions.Sockets;
using Utils.Common.Queue;

namespace WatchDog.Common.Monitoring
{
    internal sealed class WatchDogClient : Client<Message, CommandValue>
    {
        /// <summary>
        /// Builds the base client with a SingleThreadQueue and one protobuf serializer per message
        /// type.
        /// </summary>
        public WatchDogClient()
            : base(new SingleThreadQueue(), new ProtobufSerializer<Message>(), new ProtobufSerializer<CommandValue>())
        {
            ReconnectOnConnecting = true;
            LoggerName = "WDC";
        }

        protected override INetworkSession CreateSession(System.Net.EndPoint endPoint)
        {
            // Each endpoint gets a new SocketSession framed by DynamicHeaderDataFormatter.
            return new SocketSession(endPoint, new DynamicHeaderDataFormatter());
        }

        protected override void OnProcess(CommandValue message)
        {

        }
    }
}
