/*
 * Order state codes from 49 to 52, with 0 as null.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum OrdState : byte
    {
        None = 49,
        Active = 50,
        Done = 51,
        Failed = 52,
        NULL_VALUE = 0
    }
}
