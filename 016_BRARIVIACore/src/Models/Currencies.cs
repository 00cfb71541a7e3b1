/*
 * Currencies the models can denote; values are implicit, starting with USD = 0.
 */
namespace BRARIVIA.Core.Models;


public enum Currencies
{
    USD,
    EUR,
    GBP,
    JPY,
    RUB,
    AUD
}
