/*
 * Frames a socket byte stream into whole messages and batches queued outgoing messages for
 * sending. Receiving is a two-phase state machine. First the session reads exactly 10 header bytes
 * into tempBuffer and checks them. It then allocates a buffer of header plus TotalLength and reads
 * the body straight into it. Each complete message, with its header, goes to the handler passed to
 * the constructor. That handler also gets the logout message built by SendLogout. SchemaId and
 * SchemaVersion default to 1 and 6 and are stamped into that logout.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.SessionServer;
using BRARIVIA.Sbe.Base;
using BRARIVIA.Sbe.Messages;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Sbe
{
    public sealed class SbeSession : SocketSession<DirectBuffer>
    {
        /// <summary>
        /// Filled with random bytes in the constructor, and used as the 180-byte logout text when
        /// no reason is given.
        /// </summary>
        private readonly byte[] connectionErrorBytes = new byte[180];
        /// <summary>
        /// Holds exactly one 10-byte header, and serves as the receive target during the header
        /// phase.
        /// </summary>
        private readonly byte[] tempBuffer = new byte[10];

        /// <summary>
        /// A 1 MiB staging area into which queued outgoing buffers are packed end to end for a
        /// single send.
        /// </summary>
        private readonly byte[] tempSendBuffer = new byte[1048576];

        private readonly DirectBuffer tempWrapBuffer;
        private readonly Action<SbeSession, DirectBuffer> messageHandler;
        private readonly MessageHeader header;


        private byte[] messageBytes;
        private int receivedCount;
        private DirectBuffer messageBuffer;

        /// <summary>
        /// Switches Process between the header phase (false) and the body phase (true).
        /// </summary>
        private bool isReadingBody;

        public SbeSession(Socket socket, Action<SbeSession, DirectBuffer> handler, int maxQueueSize = 0)
            : base(SessionInfoType.Client, socket, maxQueueSize)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            messageHandler = handler;
            tempWrapBuffer = new DirectBuffer(tempBuffer);
            header = new MessageHeader();
            new Random().NextBytes(connectionErrorBytes);
            SchemaId = 1;
            SchemaVersion = 6;
        }

        public byte[] ConnectionErrorBytes => connectionErrorBytes;

        public ushort SchemaId { get; set; }

        public ushort SchemaVersion { get; set; }

        protected override void SetSendBuffer(ConcurrentQueue<DirectBuffer> items, SocketAsyncEventArgs e)
        {
            // Copies whole buffers from the front of the queue while they fit, dequeuing each only
            // after it has been copied. The first buffer that would overflow the space left stays
            // queued for the next send.
            var bufferedLength = 0;
            while (true)
            {
                if (items.TryPeek(out DirectBuffer byteBuffer))
                {
                    var length = byteBuffer.Buffer.Length;
                    if (bufferedLength + length <= tempSendBuffer.Length)
                    {
                        Buffer.BlockCopy(byteBuffer.Buffer, 0, tempSendBuffer, bufferedLength, length);
                        bufferedLength += length;
                        items.TryDequeue(out byteBuffer);
                        continue;
                    }
                }

                break;
            }

            // Length is zero when the queue was empty or its first buffer alone is larger than 1
            // MiB.
            if (bufferedLength == 0)
                LoggerHelper.LogError(this,
                    "Empty buffer send request. This throws excaption in socket.SendAsync method.");
            e.SetBuffer(tempSendBuffer, 0, bufferedLength);
        }

        protected override void SetReceiveBuffer(SocketAsyncEventArgs e)
        {
            e.SetBuffer(tempBuffer, 0, tempBuffer.Length);
        }

        protected override void SendLogout(string reason = null)
        {
            // 190 bytes are the 10-byte header followed by the 180-byte logout block.
            var directBuffer = new DirectBuffer(190);
            var logout = new Logout();
            // The body is encoded at offset 10, just after the header that is written below.
            logout.WrapForEncode(directBuffer, 10);
            logout.SetText(!reason.IsNullOrWhiteSpace() ? reason.ToBytes(180) : connectionErrorBytes, 0);
            var messageHeader = new MessageHeader();
            messageHeader.Wrap(directBuffer, 0, 0);
            messageHeader.BlockLength = 180;
            messageHeader.TemplateId = (ushort)SbeMessageType.Logout;
            messageHeader.SchemaId = SchemaId;
            messageHeader.Version = SchemaVersion;
            messageHeader.TotalLength = (ushort)logout.Size;
            messageHandler(this, directBuffer);
        }

        protected override void Process(SocketAsyncEventArgs e)
        {
            // Counts the bytes of the current message so far, header included.
            receivedCount += e.BytesTransferred;
            if (!isReadingBody)
            {
                // A header can arrive in pieces, so it is only decoded once all 10 bytes are in.
                if (receivedCount == 10)
                {
                    header.Wrap(tempWrapBuffer, 0, 0);
                    if (IsValidHeader())
                    {
                        // For example, TotalLength 180 gives a 190-byte array: the header is
                        // copied to 0–9 and the body is read into 10–189.
                        messageBytes = new byte[10 + header.TotalLength];
                        messageBuffer = new DirectBuffer(messageBytes);
                        Array.Copy(tempBuffer, 0, messageBytes, 0, 10);
                        if (header.TotalLength == 0)
                        {
                            // A header with no body is a whole message on its own.
                            messageHandler(this, messageBuffer);
                            e.SetBuffer(tempBuffer, 0, tempBuffer.Length);
                            receivedCount = 0;
                            return;
                        }
                        // The body phase starts with receivedCount at 10, so the count matches
                        // offsets in messageBytes.
                        e.SetBuffer(messageBytes, 10, messageBytes.Length - 10);
                        isReadingBody = true;
                        receivedCount = 10;
                        return;
                    }

                    LoggerHelper.LogError(this, "Invalid SbeHeader", this);
                    CloseClientSocket();
                    return;
                }

                // Partial header: after 4 bytes, the next read fills tempBuffer from offset 4 for
                // the remaining 6.
                e.SetBuffer(tempBuffer, receivedCount, tempBuffer.Length - receivedCount);
                return;
            }

            // The body is complete when the bytes past the header equal TotalLength. In the
            // example, receivedCount reaches 190.
            if (receivedCount - 10 == header.TotalLength)
            {
                messageHandler(this, messageBuffer);
                e.SetBuffer(tempBuffer, 0, tempBuffer.Length);
                isReadingBody = false;
                receivedCount = 0;
                return;
            }

            // Partial body: the next read continues at receivedCount and asks for the rest of the
            // array.
            e.SetBuffer(messageBytes, receivedCount, messageBytes.Length - receivedCount);
        }

        /// <summary>
        /// Accepts only schema id 1, a template id from 1 to 256 and a version from 4 to 100. Any
        /// other header closes the connection.
        /// </summary>
        private bool IsValidHeader()
        {
            if (header.SchemaId != 1) return false;
            ushort templateId = header.TemplateId;
            if (templateId is < 1 or > 256) return false;
            templateId = header.Version;
            if (templateId is < 4 or > 100) return false;
            return true;
        }
    }
}
