/*
 * Byte form of TradeDirections with the same values 0–2; 255 is null.
 */
namespace BRARIVIA.Core.Sbe.Messages;

public enum SbeSides : byte
{
    Between = 0,
    Buy = 1,
    Sell = 2,
    NULL_VALUE = 255
}
