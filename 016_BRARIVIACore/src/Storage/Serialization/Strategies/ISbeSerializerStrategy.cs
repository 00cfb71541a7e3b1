namespace BRARIVIA.Core.Storage.Serialization.Strategies;

using Models;
using Sbe;

/// <summary>
///     Represent SBE message serializer.
/// </summary>
/// <typeparam name="T">Serializing type.</typeparam>
public interface ISbeSerializerStrategy<T>
{
    /// <summary>
    ///     Create <see cref="ISerializationContext" />.
    /// </summary>
    /// <param name="contract">Instrument contract.</param>
    /// <returns>A serialization context.</returns>
    ISerializationContext CreateContext(Contract contract);

    /// <summary>
    /// Size that the serialized context takes in the buffer.
    /// </summary>
    int GetContextSize();

    /// <summary>
    /// Writes the context as an SBE message at the given offset.
    /// </summary>
    ISbeMessage SerializeContext(ISerializationContext context, DirectBuffer buffer, int offset);

    /// <summary>
    /// Reads a context back from the buffer for the given contract.
    /// </summary>
    ISerializationContext DeserializeContext(Contract contract, DirectBuffer buffer, int offset);

    /// <summary>
    ///     Gets the size of SBE message size.
    /// </summary>
    /// <param name="context">Serialization context.</param>
    /// <param name="entity">Entity instance.</param>
    /// <returns>Size of message.</returns>
    int GetMessageSize(ISerializationContext context, T entity);

    /// <summary>
    ///     Serialize <see cref="IEntity" /> object to SBE message
    /// </summary>
    /// <param name="context">Serialization context.</param>
    /// <param name="entity">Entity instance.</param>
    /// <param name="buffer">Destinaton byte buffer.</param>
    /// <param name="offset">Offset of byte buffer.</param>
    /// <returns>The encoded SBE message.</returns>
    ISbeMessage Serialize(ISerializationContext context, T entity, DirectBuffer buffer, int offset);

    /// <summary>
    ///     Deserialize SBE message to <see cref="IEntity" />.
    /// </summary>
    /// <param name="context">Serialization context.</param>
    /// <param name="buffer">Source byte buffer.</param>
    /// <param name="templateId">SBE message template Id.</param>
    /// <returns>Deserialized object.</returns>
    T Deserialize(ISerializationContext context, int templateId, DirectBuffer buffer);
}
