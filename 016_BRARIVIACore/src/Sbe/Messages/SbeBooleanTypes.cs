/*
 * One-byte SBE boolean; 255 marks an absent value.
 */
namespace BRARIVIA.Core.Sbe.Messages;

public enum SbeBooleanTypes : byte
{
    False = 0,
    True = 1,
    NULL_VALUE = 255
}
