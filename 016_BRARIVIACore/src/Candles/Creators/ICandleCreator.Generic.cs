/*
 * Adds a typed Process entry point to the candle creator contract; T is contravariant.
 */
namespace BRARIVIA.Core.Candles.Creators;

public interface ICandleCreator<in T> : ICandleCreator
{
    void Process(T item);
}
