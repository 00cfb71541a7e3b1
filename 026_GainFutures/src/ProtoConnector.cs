/*
 * Opens a TCP stream to the host and port, then wraps it in a ProtoClient that encodes requests
 * with a cached serializer and decodes responses using the caller's type resolver.
 */
using System;
using GF.Api.Impl.Connection;
using GF.Net;
using GF.ProtoSharp;
using GF.ProtoSharp.Serialization;

internal sealed class ProtoConnector : IConnectProtoClient
{
	public IProtoClient<TRequestMsg, TResponseMsg> Connect<TRequestMsg, TResponseMsg>(Func<int, Type> typeResolver, string host, int port)
	{
		ResponseDecoder<TRequestMsg, TResponseMsg> source = new ResponseDecoder<TRequestMsg, TResponseMsg>();
		source.TypeResolver = typeResolver;
		ProtoSocket protoSocket = new ProtoSocket(new PacketSocket(BeginServerStream.Connect(host, port)));
		// The serializer is stored once per request/response type pair, so later connections of
		// the same types reuse it.
		return new ProtoClient<TRequestMsg, TResponseMsg>(protoSocket, SerializerCache<TRequestMsg, TResponseMsg>.Serializer ?? (SerializerCache<TRequestMsg, TResponseMsg>.Serializer = SerializeMsg<TRequestMsg>.Serialize), source.Decode);
	}

	private sealed class ResponseDecoder<T0, T1>
	{
		public Func<int, Type> TypeResolver;

		internal T1 Decode(byte[] data)
		{
			// TypeResolver must already be set; Connect assigns it before passing Decode on.
			return DeserializeMsg.DeserializeTopMsg<T1>(TypeResolver, new MessageReader(needsToBeFreed: true, data.Length, data));
		}
	}

	private static class SerializerCache<T0, T1>
	{
		public static Func<T0, byte[]> Serializer;
	}
}
