namespace BRARIVIA.Core.Storage.Serialization;

using DataStorage;
using Models;
using Sbe;

/// <summary>
///     Represent serialization context for <see cref="IEntity" />.
/// </summary>
public interface ISerializationContext : ILastTradeContext
{
    /// <summary>
    ///     Gets the key of the entity.
    /// </summary>
    DataStorageKey Key { get; set; }

    /// <summary>
    ///     Gets the default tick size of the entity.
    /// </summary>
    decimal DefaultTickSize { get; set; }

    /// <summary>
    ///     Gets the default lot volume of the entity.
    /// </summary>
    decimal DefaultLotSize { get; set; }

    /// <summary>
    ///     Gets the min tick size.
    /// </summary>
    decimal TickSize { get; set; }

    /// <summary>
    /// Together with TickSize, this scales the decimal prices and volumes below into integer ticks.
    /// </summary>
    decimal LotSize { get; set; }

    /// <summary>
    ///     Gets the offset.
    /// </summary>
    int Offset { get; set; }

    /// <summary>
    /// Price and volume converters turn decimals into integer ticks and back; the signed and
    /// unsigned forms differ in the range they can hold.
    /// </summary>
    int GetInt32Price(decimal value);

    uint GetUInt32Price(decimal value);

    long GetInt64Price(decimal value);

    ulong GetUInt64Price(decimal value);

    uint GetUInt32Volume(decimal value);

    ulong GetUInt64Volume(decimal value);

    int GetInt32Volume(decimal value);

    long GetInt64Volume(decimal value);

    /// <summary>
    /// Converts ticks back into a decimal price, reversing the Get...Price methods.
    /// </summary>
    decimal GetDecimalPrice(int ticks);

    decimal GetDecimalPrice(uint ticks);

    decimal GetDecimalPrice(long ticks);

    decimal GetDecimalPrice(ulong ticks);

    decimal GetDecimalVolume(uint ticks);

    decimal GetDecimalVolume(ulong ticks);

    decimal GetDecimalVolume(int ticks);

    decimal GetDecimalVolume(long ticks);

    T GetMessage<T>() where T : ISbeMessage, new();

    /// <summary>
    /// Each item is checked before it is written.
    /// </summary>
    bool CanSave(IEntity item);

    /// <summary>
    /// Context state can change with each entity handled, so entities must be passed in order.
    /// </summary>
    void Update(IEntity entity);
}
