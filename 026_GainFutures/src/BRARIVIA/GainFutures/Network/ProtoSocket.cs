/*
 * Wraps a PacketSocket so callers read and write typed messages instead of raw packets. Outgoing
 * objects are serialized, then encrypted; incoming packets are decrypted, then deserialized or
 * converted. Encryption is optional: until SetCryptoProvider is called, both directions pass bytes
 * through unchanged, and the call switches reads and writes together. Heartbeats are empty packets
 * sent without encryption, and both Read overloads skip empty packets.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using GF.Api;
using GF.Net;
using LanguageExt;
using static LanguageExt.Prelude;

namespace BRARIVIA.GainFutures.Network;

internal sealed class ProtoSocket : IProtoSocket
{
    #region Constructors

    public ProtoSocket(PacketSocket packetSocket)
    {
        _packetSocket = packetSocket;
    }

    #endregion

    #region Data members

    /// <summary>
    /// Close and BeginRead are found by reflection with both public and non-public flags, so they
    /// are invoked whatever their visibility on PacketSocket.
    /// </summary>
    private static readonly MethodInfo s_close = typeof(PacketSocket).GetMethod("Close",
        BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);

    private static readonly MethodInfo s_beginRead = typeof(PacketSocket).GetMethod("BeginRead",
        BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(AsyncCallback) }, null);

    private readonly PacketSocket _packetSocket;

    /// <summary>
    /// Both are null until SetCryptoProvider runs, and null means plain bytes.
    /// </summary>
    private ICryptoTransform? _encryptTransform, _decryptTransform;

    #endregion

    #region Properties

    public bool NoDelay
    {
        set => _packetSocket.NoDelay = value;
    }

    public Option<string> RemoteEndPointAddress => _packetSocket.RemoteEndPointAddress;

    public Option<EndPoint> RemoteEndPoint => _packetSocket.RemoteEndPoint;

    #endregion

    #region IProtoSocket Members

    public Option<EndPoint> LocalEndPoint() => _packetSocket.LocalEndPoint;

    /// <summary>
    /// A null or empty packet, such as a heartbeat, yields null instead of being deserialized.
    /// </summary>
    [DebuggerHidden]
    public T Read<T>() where T : class, new()
        => _packetSocket.Read() is { Length: > 0 } data ? Serializer.Deserialize<T>(Decrypt(data)) : default;

    /// <summary>
    /// A null packet becomes None and an empty one is filtered out, so converter only ever sees
    /// decrypted, non-empty bytes.
    /// </summary>
    public Option<T> Read<T>(Func<byte[], T> converter)
        => Optional(_packetSocket.Read()).Where(static data => data.Length > 0).Map(Decrypt).Map(converter);

    public IAsyncResult BeginRead(AsyncCallback callback) => s_beginRead.Invoke(_packetSocket, new object[] { callback }) as IAsyncResult;

    public void Write<T>(T data) => Write(data, Serializer.Serialize);

    public void Write<TOutput>(TOutput data, Func<TOutput, byte[]> converter) => _packetSocket.Write(Encrypt(converter(data)));

    /// <summary>
    /// The socket itself is passed as the async state object.
    /// </summary>
    public IAsyncResult BeginWrite<T>(T data, AsyncCallback callback) =>
        _packetSocket.BeginWrite(Encrypt(Serializer.Serialize(data)), callback, this);

    public void EndWrite(IAsyncResult asyncResult) => _packetSocket.EndWrite(asyncResult);

    public void Close() => s_close.Invoke(_packetSocket, null);

    public void Dispose() => _packetSocket.Dispose();

    /// <summary>
    /// The empty payload skips Encrypt, so the receiver sees a zero-length packet.
    /// </summary>
    public IAsyncResult WriteHeartbeatAsync(AsyncCallback? callback) =>
        _packetSocket.BeginWrite(Array.Empty<byte>(), callback, this);

    public void WriteHeartbeat() => _packetSocket.Write(Array.Empty<byte>());

    public string GetStats() => _packetSocket.GetStats();

    /// <summary>
    /// Both transforms take the algorithm's key and IV at this moment.
    /// </summary>
    public void SetCryptoProvider(SymmetricAlgorithm algorithm)
    {
        _encryptTransform = algorithm.CreateEncryptor();
        _decryptTransform = algorithm.CreateDecryptor();
    }

    #endregion

    #region Private methods

    private byte[] Decrypt(byte[] buffer)
    {
        var size = buffer.Length;
        return Decrypt(buffer, ref size);
    }

    /// <summary>
    /// On return, outputSize holds the decrypted length, which can be smaller than the input once
    /// padding is removed.
    /// </summary>
    private byte[] Decrypt(byte[] buffer, ref int outputSize)
    {
        if (_decryptTransform is null) return buffer;

        using var sourceStream = new MemoryStream(buffer);
        using var output = new MemoryStream();
        using var stream = new CryptoStream(sourceStream, _decryptTransform, CryptoStreamMode.Read);
        // The input size is used as the copy buffer size, and callers only pass non-empty buffers.
        stream.CopyTo(output, outputSize);
        output.Flush();
        outputSize = (int)output.Length;
        return output.ToArray();
    }

    private byte[] Encrypt(byte[] payload)
    {
        if (_encryptTransform is null) return payload;

        using var output = new MemoryStream();
        using var stream = new CryptoStream(output, _encryptTransform, CryptoStreamMode.Write);
        stream.Write(payload, 0, payload.Length);
        // Writes the final padded block; without it, the last partial block would be missing from
        // output.
        stream.FlushFinalBlock();
        var result = output.ToArray();
        return result;
    }

    #endregion
}
