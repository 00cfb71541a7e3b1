namespace BRARIVIA.Core.Storage.Serialization;

using Models;
using Sbe;

/// <summary>
/// Turns SBE buffers into stored bytes and back.
/// </summary>
public interface IDirectBufferToBytesSerializer
{
    ISerializationContext CreateContext(Contract contract);

    byte[] Serialize(ISerializationContext context, DirectBuffer obj, out bool append);

    DirectBuffer DeserializeSingle(ISerializationContext context, byte[] byteArray);

    IEnumerable<DirectBuffer> Deserialize(ISerializationContext context, byte[] byteArray);
}
