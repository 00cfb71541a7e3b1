namespace BRARIVIA.Core.Storage.Serialization;

using Sbe;

/// <summary>
/// Serializes entities of T to and from byte arrays, as the data storages keep them.
/// </summary>
public interface IByteSerializer<T> : IStorageSerializer<T, byte[]>
{
}

/// <summary>
/// Serializes entities of T to and from SBE buffers, as they go over the network.
/// </summary>
public interface IDirectBufferSerializer<T> : IStorageSerializer<T, DirectBuffer>
{
}
