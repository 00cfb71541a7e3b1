// Stand-in for the GF API, which no registry serves: only the members the Gain Futures connector calls.
// Packets travel over TCP, each as its length (4 bytes, little-endian) followed by its bytes.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanguageExt;

namespace GF.Api.Impl.Connection
{
	using GF.Net;

	/// <summary>Opens the client's connection to the server.</summary>
	public static class BeginServerStream
	{
		public static Socket Connect(string host, int port)
		{
			var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
			socket.Connect(host, port);
			return socket;
		}
	}

	/// <summary>Makes the client's connection for requests of one type and responses of another.</summary>
	public interface IConnectProtoClient
	{
		IProtoClient<TRequestMsg, TResponseMsg> Connect<TRequestMsg, TResponseMsg>(Func<int, Type> typeResolver, string host, int port);
	}
}

namespace GF.Net
{
	public interface IProtoClient<TRequestMsg, TResponseMsg> : IDisposable
	{
		void Send(TRequestMsg request);

		Option<TResponseMsg> Receive();
	}

	public interface IProtoSocket : IDisposable
	{
		bool NoDelay { set; }

		Option<string> RemoteEndPointAddress { get; }

		Option<EndPoint> RemoteEndPoint { get; }

		Option<EndPoint> LocalEndPoint();

		T Read<T>() where T : class, new();

		Option<T> Read<T>(Func<byte[], T> converter);

		IAsyncResult BeginRead(AsyncCallback callback);

		void Write<T>(T data);

		void Write<TOutput>(TOutput data, Func<TOutput, byte[]> converter);

		IAsyncResult BeginWrite<T>(T data, AsyncCallback callback);

		void EndWrite(IAsyncResult asyncResult);

		void Close();

		IAsyncResult WriteHeartbeatAsync(AsyncCallback callback);

		void WriteHeartbeat();

		string GetStats();

		void SetCryptoProvider(SymmetricAlgorithm algorithm);
	}

	/// <summary>The messages' wire form: JSON text.</summary>
	public static class Serializer
	{
		public static byte[] Serialize<T>(T data) => JsonSerializer.SerializeToUtf8Bytes(data);

		public static T Deserialize<T>(byte[] data) => JsonSerializer.Deserialize<T>(data);
	}

	/// <summary>Whole packets over a connected socket, counted in both directions.</summary>
	public sealed class PacketSocket : IDisposable
	{
		private readonly Socket _socket;
		private readonly NetworkStream _stream;
		private long _packetsRead, _packetsWritten, _bytesRead, _bytesWritten;

		public PacketSocket(Socket socket)
		{
			_socket = socket ?? throw new ArgumentNullException(nameof(socket));
			_stream = new NetworkStream(socket, ownsSocket: false);
		}

		public bool NoDelay
		{
			set => _socket.NoDelay = value;
		}

		public Option<string> RemoteEndPointAddress => RemoteEndPoint.Map(e => (e as IPEndPoint)?.Address.ToString() ?? e.ToString());

		public Option<EndPoint> RemoteEndPoint => Prelude.Optional(_socket.RemoteEndPoint);

		public Option<EndPoint> LocalEndPoint => Prelude.Optional(_socket.LocalEndPoint);

		/// <summary>The next packet; null once the other end has closed.</summary>
		public byte[] Read()
		{
			var length = new byte[4];
			if (!ReadExactly(length))
				return null;

			var data = new byte[BitConverter.ToInt32(length, 0)];
			if (!ReadExactly(data))
				return null;

			Interlocked.Increment(ref _packetsRead);
			Interlocked.Add(ref _bytesRead, data.Length);
			return data;
		}

		/// <summary>Waits for the next packet off the caller's thread; the result's state is the packet.</summary>
		public IAsyncResult BeginRead(AsyncCallback callback)
		{
			var task = Task.Run(Read);
			if (callback != null)
				task.ContinueWith(t => callback(t));
			return task;
		}

		public void Write(byte[] data)
		{
			var packet = new byte[4 + data.Length];
			BitConverter.GetBytes(data.Length).CopyTo(packet, 0);
			data.CopyTo(packet, 4);
			lock (_stream)
				_stream.Write(packet, 0, packet.Length);
			Interlocked.Increment(ref _packetsWritten);
			Interlocked.Add(ref _bytesWritten, data.Length);
		}

		public IAsyncResult BeginWrite(byte[] data, AsyncCallback callback, object state)
		{
			var task = Task.Factory.StartNew(_ => Write(data), state);
			if (callback != null)
				task.ContinueWith(t => callback(t));
			return task;
		}

		public void EndWrite(IAsyncResult asyncResult) => ((Task)asyncResult).GetAwaiter().GetResult();

		public string GetStats() => $"read {_packetsRead} packets ({_bytesRead} bytes), written {_packetsWritten} packets ({_bytesWritten} bytes)";

		private void Close() => _socket.Close();

		public void Dispose()
		{
			_stream.Dispose();
			_socket.Dispose();
		}

		private bool ReadExactly(byte[] buffer)
		{
			try
			{
				_stream.ReadExactly(buffer);
				return true;
			}
			catch (EndOfStreamException)
			{
				return false;
			}
		}
	}
}

namespace GF.ProtoSharp
{
	using GF.Net;

	/// <summary>Requests and responses over one packet socket, each packet a message.</summary>
	public sealed class ProtoClient<TRequestMsg, TResponseMsg> : IProtoClient<TRequestMsg, TResponseMsg>
	{
		private readonly IProtoSocket _socket;
		private readonly Func<TRequestMsg, byte[]> _serialize;
		private readonly Func<byte[], TResponseMsg> _deserialize;

		public ProtoClient(IProtoSocket socket, Func<TRequestMsg, byte[]> serialize, Func<byte[], TResponseMsg> deserialize)
		{
			_socket = socket ?? throw new ArgumentNullException(nameof(socket));
			_serialize = serialize ?? throw new ArgumentNullException(nameof(serialize));
			_deserialize = deserialize ?? throw new ArgumentNullException(nameof(deserialize));
		}

		public void Send(TRequestMsg request) => _socket.Write(request, _serialize);

		public Option<TResponseMsg> Receive() => _socket.Read(_deserialize);

		public void Dispose() => _socket.Dispose();
	}

	public static class SerializeMsg<T>
	{
		/// <summary>A message as its type's number (4 bytes) followed by its JSON.</summary>
		public static byte[] Serialize(T message)
		{
			var body = JsonSerializer.SerializeToUtf8Bytes(message, message.GetType());
			var data = new byte[4 + body.Length];
			BitConverter.GetBytes(MessageTypes.NumberOf(message.GetType())).CopyTo(data, 0);
			body.CopyTo(data, 4);
			return data;
		}
	}

	public static class DeserializeMsg
	{
		/// <summary>The message whose type the resolver gives for the packet's type number.</summary>
		public static T DeserializeTopMsg<T>(Func<int, Type> typeResolver, Serialization.MessageReader reader)
		{
			var type = typeResolver(reader.ReadInt32());
			return (T)JsonSerializer.Deserialize(reader.ReadRest(), type);
		}
	}

	/// <summary>A message type's number: its name's stable hash, the same on both ends.</summary>
	public static class MessageTypes
	{
		public static int NumberOf(Type type)
		{
			var hash = 17;
			foreach (var c in type.FullName)
				hash = unchecked(hash * 31 + c);
			return hash;
		}
	}
}

namespace GF.ProtoSharp.Serialization
{
	/// <summary>Reads one received packet of the given size.</summary>
	public sealed class MessageReader
	{
		private readonly byte[] _data;
		private readonly int _size;
		private int _position;

		public MessageReader(bool needsToBeFreed, int size, byte[] data)
		{
			NeedsToBeFreed = needsToBeFreed;
			_size = size;
			_data = data;
		}

		public bool NeedsToBeFreed { get; }

		public int ReadInt32()
		{
			var value = BitConverter.ToInt32(_data, _position);
			_position += 4;
			return value;
		}

		public byte[] ReadRest() => _data.AsSpan(_position, _size - _position).ToArray();
	}
}
