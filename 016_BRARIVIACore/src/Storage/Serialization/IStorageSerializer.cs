namespace BRARIVIA.Core.Storage.Serialization;

using System.Collections.Generic;
using DataStorage;
using Models;

/// <summary>
///     Represents instrument storage serializer.
/// </summary>
/// <typeparam name="TItem">An item type.</typeparam>
/// <typeparam name="TData">A data type.</typeparam>
public interface IStorageSerializer<TItem, TData>
{
    /// <summary>
    ///     Create <see cref="ISerializationContext" />.
    /// </summary>
    /// <returns>A serialization context.</returns>
    ISerializationContext CreateContext(Contract contract);

    /// <summary>
    /// Size of the serialized context, which is written ahead of the items.
    /// </summary>
    int GetContextSize();

    /// <summary>
    ///     Deserialize context from data.
    /// </summary>
    /// <param name="contract">An instrument contract.</param>
    /// <param name="data">A data.</param>
    /// <returns>Serialized data context.</returns>
    ISerializationContext DeserializeContext(Contract contract, TData data);

    /// <summary>
    ///     Serialize context to data.
    /// </summary>
    /// <param name="context">A context.</param>
    /// <returns>Serialized data.</returns>
    TData SerializeContext(ISerializationContext context);

    /// <summary>
    ///     Serialize a single item to data.
    /// </summary>
    /// <param name="context">A serialization context.</param>
    /// <param name="entity">A trade.</param>
    /// <param name="isContextChanged">Return flag to inform caller to serialized context again.</param>
    /// <returns>Serialized data.</returns>
    TData Serialize(ISerializationContext context, TItem entity, out bool isContextChanged);

    /// <summary>
    ///     Serialize a single item to data.
    /// </summary>
    /// <param name="context">A serialization context.</param>
    /// <param name="entities">A trade collection.</param>
    /// <param name="isContextChanged">Return flag to inform caller to serialized context again.</param>
    /// <returns>Serialized data.</returns>
    TData Serialize(ISerializationContext context, IEnumerable<TItem> entities, out bool isContextChanged);

    /// <summary>
    ///     Deserialize a single item from data.
    /// </summary>
    /// <param name="context">A context.</param>
    /// <param name="data">A data to deserialize.</param>
    /// <returns>Serialized item.</returns>
    TItem DeserializeSingle(ISerializationContext context, TData data);

    /// <summary>
    ///     Deserialize a several items from data.
    /// </summary>
    /// <param name="context">A context.</param>
    /// <param name="data">A data to deserialize.</param>
    /// <returns>A collection of serialized items.</returns>
    IEnumerable<TItem> Deserialize(ISerializationContext context, TData data);
}
