/*
 * Byte bits 1, 2 and 4 equal SubscriptionTypes' Prints, Best and Quotes; 255 is null.
 */
namespace BRARIVIA.Core.Sbe.Messages;

public enum SbeMarketDataSubscriptionTypes : byte
{
    None = 0,
    Prints = 1,
    Best = 2,
    Quotes = 4,
    NULL_VALUE = 255
}
